/*
 * Extends BaseResponse with one integer Level, which reads 0 when nothing sets it.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities.Responses
{
    [DataContract]
    public class GetPasswordComplexityResponse : BaseResponse
    {
        [DataMember] public int Level { get; set; }

        public GetPasswordComplexityResponse()
        { }
    }
}
