/*
 * Sealed response returning a list of SubscriptionType entries, beside the members inherited from
 * BaseResponseObject.
 */
using System.Collections.Generic;
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public sealed class GetAllAvailableSubsByStartDateResponse : BaseResponseObject
    {
        public List<SubscriptionType> Subscription { get; set; }
    }
}
