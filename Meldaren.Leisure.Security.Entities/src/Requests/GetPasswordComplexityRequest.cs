/*
 * Request data contract with no members beyond those inherited from BaseRequest.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities.Requests
{
    [DataContract]
    public class GetPasswordComplexityRequest : BaseRequest 
    {
        public GetPasswordComplexityRequest() 
        { }
    }
}
