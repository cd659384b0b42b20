namespace MeldaRen.Core.Transport.EntryPoint
{
    /// <summary>
    /// Event log type ids written for what happens at an entry point.
    /// </summary>
    public enum EventLogEvents
    {
        /// <summary>
        /// A swipe was refused entry.
        /// </summary>
        InvalidEntry = 150
    }
}
