/*
 * Carries the outcome of an account-details call and a reference string as a data contract; both
 * members are marked DataMember.
 */
using System.Runtime.Serialization;

namespace  MeldaRen.Core.Transport.ResultObjects
{
    [DataContract]
    public class AccountDetailsResult
    {
        [DataMember]
        public string Reference { get; set; }

        [DataMember]
        public SuccessFailureWithMessage SuccessFailureWithMessage { get; set; }

        public AccountDetailsResult()
        {
        }

        public AccountDetailsResult(SuccessFailureWithMessage successFailureWithMessage)
        {
            this.SuccessFailureWithMessage = successFailureWithMessage;
        }

        public override string ToString()
        {
            // Writes the outcome, then a colon, then the reference; string.Format writes a null
            // argument as empty text.
            return string.Format("{0}:{1}", this.SuccessFailureWithMessage, this.Reference);
        }
    }
}
