/*
 * Returns a list of Permission objects in a data contract, and unlike LoginResponse it carries no
 * BaseResponse members.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class PermissionsResponse
    {
        [DataMember] public List<Permission> Permissions { get; set; }

        public PermissionsResponse(List<Permission> permissions)
        {
            Permissions = permissions;
        }
    }
}
