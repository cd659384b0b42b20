namespace MeldaRen.Core.Constants.Subscriptions
{
    /// <summary>
    /// Explicit values 0 and 1, with FromStartDay as the default.
    /// </summary>
    public enum SubStartupType
    {
        FromStartDay = 0,

        Regular = 1,

        /// <summary>
        /// Starts on the earliest day, the selected one: the same as FromStartDay.
        /// </summary>
        Earliest = FromStartDay
    }
}
