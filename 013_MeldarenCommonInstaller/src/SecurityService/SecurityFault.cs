namespace Meldaren.Leisure.Security.Entities
{
    /// <summary>
    /// The fault the security service sends when it refuses a call (the FaultContract of
    /// ISecurityAdminService). It belongs with the service's other data types.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "SecurityFault", Namespace = "http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
    public class SecurityFault
    {
        public SecurityFault(string message)
        {
            Message = message;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
    }
}
