/*
 * Returns correspondence search results together with a success or failure outcome.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [DataContract]
	public class CorrespondenceResult
    {
        [DataMember]
        public SuccessFailureWithMessage SuccessFailureWithMessage { get; set; }

        /// <summary>
        /// Stays null unless assigned; the constructor that takes an outcome sets only the outcome,
        /// so a failure can be returned without a list.
        /// </summary>
        [DataMember]
        public List<CorrespondenceDetail> searchResult { get; set; }

        public CorrespondenceResult()
        {
        }

        public CorrespondenceResult(SuccessFailureWithMessage successFailureWithMessage)
        {
            this.SuccessFailureWithMessage = successFailureWithMessage;
        }
    }
}
