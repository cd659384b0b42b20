/*
 * Data contract of fixed-price settings carried in AssignSubTypeToMemberRequest.FixedPriceDetails:
 * a flag, an end date, a perpetual flag and a reason.
 */
using System;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport.QueryObjects
{
    [DataContract]
    public class FixedPriceSubscriptionInfo
    {
        [DataMember]
        public bool Price { get; set; }
        [DataMember]
        public DateTime FixPriceUntil { get; set; }
        [DataMember]
        public bool Perpetual { get; set; }
        [DataMember]
        public string Reason { get; set; }
    }
}
