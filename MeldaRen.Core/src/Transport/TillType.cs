namespace MeldaRen.Core.Transport
{
    public enum TillType
    {
        /// <summary>
        /// EPOS is 0 and is the default.
        /// </summary>
        EPOS = 0,
        SystemMonitor = 1,
        CheckIn = 2,
        /// <summary>
        /// The layout of the configuration screen.
        /// </summary>
        Configuration = 3
    }
}
