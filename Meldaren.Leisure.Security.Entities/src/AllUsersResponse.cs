/*
 * Carries a list of User objects in a data contract, stored exactly as the caller passes it.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class AllUsersResponse
    {
        [DataMember] public List<User> Users { get; set; }

        public AllUsersResponse(List<User> users)
        {
            Users = users;
        }
    }
}
