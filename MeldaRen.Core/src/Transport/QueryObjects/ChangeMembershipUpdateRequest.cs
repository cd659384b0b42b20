/*
 * Bundles a change of membership: the cancel request for the previous subscription, that
 * subscription's earliest end date, the new subscription's parameters and a downgrade flag.
 */
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class ChangeMembershipUpdateRequest : BaseRequestObject
    {
        public bool IsDowngrade { get; set; }
        public DateTime PreviousSubEarliestEndDate { get; set; }
        public CancelSubRequest PreviousSubscriptionToCancel { get; set; }
        public AddSubscriptionParameters SubscriptionDetails { get; set; }

        /// <summary>
        /// Accepts any values, because no property is checked.
        /// </summary>
        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
