/*
 * Extends BaseResponse with one integer SystemID, which stays 0 until a caller assigns it.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class SaveThirdPartySystemResponse : BaseResponse
    {
        [DataMember] public int SystemID { get; set; }

        public SaveThirdPartySystemResponse()
        { }
    }
}
