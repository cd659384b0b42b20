/*
 * Data contract holding one integer RoleID, which stays 0 unless assigned.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class SaveRoleResponse
    {
        [DataMember] public int RoleID { get; set; }

        public SaveRoleResponse()
        { }
    }
}
