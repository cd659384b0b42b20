using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Data contract that returns a list of account details together with a success or failure
    /// message; both properties are DataMembers, so both are serialized.
    /// </summary>
    [DataContract]
    public class AccountDetailsListResult
    {
        [DataMember]
        public List<AccountDetails> AccountDetailsList { get; set; }
        [DataMember]
        public SuccessFailureWithMessage SuccessFailureWithMessage { get; set; }

        public AccountDetailsListResult()
        {
        }

        /// <summary>
        /// Sets only the outcome and leaves AccountDetailsList null.
        /// </summary>
        public AccountDetailsListResult(SuccessFailureWithMessage successFailureWithMessage)
        {
            SuccessFailureWithMessage = successFailureWithMessage;
        }
    }
}
