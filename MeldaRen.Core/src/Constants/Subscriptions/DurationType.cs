namespace MeldaRen.Core.Constants.Subscriptions
{
    /// <summary>
    /// Implicit values: Monthly 0, Daily 1, Weekly 2. This is not the same order as SubUnitType.
    /// </summary>
    public enum DurationType
    {
        /// <summary>
        /// DURATION_TYPE_MONTH
        /// </summary>
        Monthly,
        /// <summary>
        /// DURATION_TYPE_DAY
        /// </summary>
        Daily,
        /// <summary>
        /// DURATION_TYPE_WEEK
        /// </summary>
        Weekly,
        /// <summary>
        /// Names used by some callers: Month, Months and DirectDebit (monthly collections) are
        /// Monthly, Days is Daily.
        /// </summary>
        Month = Monthly,
        Months = Monthly,
        DirectDebit = Monthly,
        Days = Daily
    }
}
