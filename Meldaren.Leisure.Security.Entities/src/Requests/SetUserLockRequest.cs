/*
 * Carries a user's lock state, naming the user by integer id and sending a LastModifiedDate
 * alongside the IsLocked flag.
 */
using System;
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities.Requests
{
    [DataContract]
    public class SetUserLockRequest : BaseRequest 
    {
        [DataMember] public int UserId { get; set; }

        [DataMember] public bool IsLocked { get; set; }

        [DataMember] public DateTime LastModifiedDate { get; set; }

        public SetUserLockRequest() 
        { }
    }
}
