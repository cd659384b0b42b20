using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    /// <summary>
    /// The detail of the fault the security service sends when it refuses a call (the
    /// FaultContract of ISecurityAdminService); the client's permission checks throw it too.
    /// </summary>
    [DataContract(Name = "SecurityFault", Namespace = "http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
    public class SecurityFault
    {
        public SecurityFault(string message)
        {
            Message = message;
        }

        [DataMember]
        public string Message { get; set; }
    }
}
