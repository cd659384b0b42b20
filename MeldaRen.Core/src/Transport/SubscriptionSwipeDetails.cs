/*
 * A minimal subscription view with plain, non-nullable dates and usage counts, so unset values
 * read DateTime.MinValue or 0.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class SubscriptionSwipeDetails
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int MemberId { get; set; }
        public int MaximumUsage { get; set; }
        public int UsageRemaining { get; set; }
        public string SubTypeId { get; set; }
    }
}
