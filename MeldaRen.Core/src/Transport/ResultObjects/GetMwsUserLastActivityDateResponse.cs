using System;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Pairs a user with one time value.
    /// </summary>
    [DataContract]
    public class UserTime
    {
        [DataMember]
        public string UserId {get;set;}

        [DataMember]
        public DateTime Time {get;set;}
    }

    [DataContract]
    public class GetMwsUserLastActivityDateResponse
    {
        /// <summary>
        /// This is the corresponding user last activity date. Date may be Date.MinValue if there is not last activity date for the user.
        /// </summary>
        [DataMember]
        public UserTime[] UserTimes { get; set; }
    }
}
