namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// Ids defined by the system for its operator event log.
    /// </summary>
    public static class SystemDefines
    {
        /// <summary>
        /// Operator event type ids, stored in the event log.
        /// </summary>
        public enum OperatorEventType
        {
            BookingWaitingListRemove = 601,
            LoyaltyPointAwarded = 602
        }
    }
}
