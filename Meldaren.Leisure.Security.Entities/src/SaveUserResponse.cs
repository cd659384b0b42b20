/*
 * Data contract holding one integer UserId, which stays 0 unless assigned.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class SaveUserResponse
    {
        [DataMember] public int UserId { get; set; }

        public SaveUserResponse()
        { }
    }
}
