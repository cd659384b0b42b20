namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// Event log type ids written when a member notification is read or deleted.
    /// </summary>
    public enum EventLogTransactionType
    {
        ReadMemberNotification = 501,
        DeleteMemberNotification = 502
    }
}
