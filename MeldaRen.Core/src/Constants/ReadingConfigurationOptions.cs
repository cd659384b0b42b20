namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// Key names for the reading identifier sequences; other code looks these up by the exact
    /// string, so a renamed value no longer finds its sequence.
    /// </summary>
    public static class ReadingConfigurationOptions
    {
        /// <summary>
        /// The identifier used to create the Next Z reading identifier sequence
        /// </summary>
        public const string NextZReadingId = "NextZReadingId";
        /// <summary>
        /// The identifier used to create the Next X reading identifier sequence
        /// </summary>
        public const string NextXReadingId = "NextXReadingId";
        /// <summary>
        /// The identifier used to create the Next Terminal reading identifier sequence
        /// </summary>
        public const string NextTerminalReadingId = "NextTerminalReadingId";
        /// <summary>
        /// The identifier used to create the Next User reading identifier sequence
        /// </summary>
        public const string NextUserReadingId = "NextUserReadingId";
    }
}
