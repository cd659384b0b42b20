/*
 * Adds no members of its own, so it serializes only what BaseResponse contributes.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class DeleteThirdPartySystemResponse : BaseResponse
    {
        public DeleteThirdPartySystemResponse() 
        { }
    }
}
