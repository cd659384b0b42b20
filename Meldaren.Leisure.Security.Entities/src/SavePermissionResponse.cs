/*
 * Data contract returning one integer PermissionID, which stays 0 until a caller assigns it.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class SavePermissionResponse
    {
        [DataMember]  public int PermissionID { get; set; }

        public SavePermissionResponse()
        { }
    }
}
