/*
 * Wraps a list of User objects in a data contract, storing the list passed to the constructor
 * unchanged.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class GetUsersGridResponse
    {
        [DataMember] public List<User> Users { get; set; }

        public GetUsersGridResponse(List<User> users)
        {
            Users = users;
        }
    }
}
