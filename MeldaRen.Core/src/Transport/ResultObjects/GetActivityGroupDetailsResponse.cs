/*
 * Returns the activity groups found by a lookup, together with the success or failure state from
 * BaseResponseObject.
 */
using System.Collections.Generic;

using System.Runtime.Serialization;
using MeldaRen.Core.Transport.ResultObjects.Base;



namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Only ActivityGroups is marked DataMember here, so it is the only member of this class that
    /// DataContract serialization writes.
    /// </summary>
    [DataContract]
    public class GetActivityGroupDetailsResponse : BaseResponseObject
    {
        public GetActivityGroupDetailsResponse()
        {
        }

        /// <summary>
        /// Passes the message to the base constructor, typically so a failed call can be returned
        /// without groups.
        /// </summary>
        public GetActivityGroupDetailsResponse(SuccessFailureWithMessage message)
            : base(message)
        {
        }

        [DataMember]
        public List<ActivityGroup> ActivityGroups { get; set; }
    }
}
