/*
 * Wraps a list of Role objects in a data contract, keeping the caller's list reference.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class RolesResponse
    {
        [DataMember] public List<Role> Roles { get; set; }

        public RolesResponse(List<Role> roles)
        {
            Roles = roles;
        }
    }
}
