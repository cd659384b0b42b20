/*
 * Extends BaseResponse with a list of users and an integer RunId, and the constructor starts Users
 * as an empty list rather than null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class GetUserChangesResponse : BaseResponse
    {
        [DataMember] public List<User> Users { get; set; }

        [DataMember] public int RunId { get; set; }

        public GetUserChangesResponse()
        {
            Users = new List<User>();
        }
    }
}
