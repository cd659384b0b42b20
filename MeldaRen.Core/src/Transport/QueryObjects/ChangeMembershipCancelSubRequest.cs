/*
 * Carries the subscription, an optional cancellation date and the cooling-off flag for cancelling
 * a subscription during a change of membership.
 */
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class ChangeMembershipCancelSubRequest
    {
        public bool IsChangeOfMembership { get; set; }
        public int SubscriptionRef { get; set; }
        public DateTime? CancellationDate { get; set; }
        public bool IsInCoolingOffPeriod { get; set; }
    }
}
