/*
 * Records a member's move from one subscription to another, with a downgrade date that stays null
 * when not set.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class MembershipChangeHistoryDetails
    {
        public int ID { get; set; }

        public int MemberID { get; set; }

        public int SourceSubscriptionRef { get; set; }

        public int DestinationSubscriptionRef { get; set; }

        public DateTime? DowngradeDate { get; set; }
    }
}
