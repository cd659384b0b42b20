namespace Meldaren.Leisure.Security.Entities
{
    /// <summary>
    /// Kept apart from ErrorType; InvalidToken is 1 here but 4 there, so they cannot be cast to
    /// each other.
    /// </summary>
    public enum GSFaultReason
    {
        None = 0,
        InvalidToken = 1,

        /// <summary>
        /// The caller lacks the permission the operation demands.
        /// </summary>
        AccessDenied = 2,
    }
}
