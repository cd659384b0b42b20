/*
 * Names a member, the source and destination subscriptions of a membership change, and an optional
 * downgrade date.
 */
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class MembershipChangeHistoryRequest
    {
        public int MemberID { get; set; }
        public int SourceSubscriptionRef { get; set; }
        public int DestinationSubscriptionRef { get; set; }
        public DateTime? DowngradeDate { get; set; }
    }
}
