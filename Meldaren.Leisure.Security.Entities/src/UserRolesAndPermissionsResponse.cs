/*
 * Carries only a list of Role objects in a data contract, with no member of its own for
 * permissions.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class UserRolesAndPermissionsResponse
    {
        [DataMember] public List<Role> Roles { get; set; }

        public UserRolesAndPermissionsResponse(List<Role> roles)
        {
            Roles = roles;
        }
    }
}
