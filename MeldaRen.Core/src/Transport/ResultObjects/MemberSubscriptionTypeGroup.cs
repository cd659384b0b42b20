/*
 * Links a subscription type to a group; it is marked for both binary and data contract
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [Serializable]
    [DataContract]
    public class MemberSubscriptionTypeGroup
    {
        [DataMember]
        public string SubTypeId{ get; set; }
        [DataMember]
        public string SubTypeGroupId { get; set; }
    }
}
