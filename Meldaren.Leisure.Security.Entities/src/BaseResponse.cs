/*
 * Common result envelope for service responses: a message text plus an ErrorType value that
 * derived responses inherit.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class BaseResponse
    {
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public ErrorType ErrorType { get; set; }
    }
}
