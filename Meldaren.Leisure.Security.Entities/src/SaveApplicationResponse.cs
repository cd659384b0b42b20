/*
 * Data contract returning one integer ApplicationID, which stays 0 unless set after construction.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class SaveApplicationResponse
    {
        [DataMember] public int ApplicationID { get; set; }

        public SaveApplicationResponse()
        { }
    }
}
