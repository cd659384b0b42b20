namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// Event log type ids written by the subscription and member change helpers. The numbers are
    /// stored in the event log, so existing members must not be renumbered.
    /// </summary>
    public enum LogType
    {
        MeldaRen360_SUBSCRIPTION_DELETED = 301,
        OBDEREN_SUBSCRIPTION_MODIFIED = 302,
        OBDEREN_MEMBER_PRICE_LEVEL_CHANGED = 303,
        OBDEREN_MEMBER_STATUS_CHANGED = 304,
        OBDEREN_MEMBER_ACTION_CREATED = 305
    }
}
