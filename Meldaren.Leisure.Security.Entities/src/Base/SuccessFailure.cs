namespace Meldaren.Leisure.Security.Entities.Base
{
    /// <summary>
    /// Defines successful and non successful
    /// </summary>
    public enum SuccessFailure
    {
        /// <summary>
        /// Gets or sets the values when an error occurs during execution.
        /// </summary>
        Failure = 0,
        /// <summary>
        /// Gets or sets the values when no error occurs during execution.
        /// </summary>
        Success
    }
}
