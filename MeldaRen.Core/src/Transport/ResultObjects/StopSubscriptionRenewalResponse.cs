using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [DataContract]
    public class StopSubscriptionRenewalResponse
    {
        #region Properties

        [DataMember]
        public SuccessFailureWithMessage SuccessFailureWithMessage { get; set; }

        #endregion

        #region CTOR
        /// <summary>
        /// Default ctor
        /// </summary>
        public StopSubscriptionRenewalResponse()
        {
            // Starts with an empty message so that it is never null.
            SuccessFailureWithMessage = new SuccessFailureWithMessage();
        }

        /// <summary>
        /// Ctor to initialize with message
        /// </summary>
        /// <param name="successFailureWithMessage">Success or failure message info</param>
        public StopSubscriptionRenewalResponse(SuccessFailureWithMessage successFailureWithMessage)
        {
            // Stores the argument exactly as given, null included.
            SuccessFailureWithMessage = successFailureWithMessage;
        }

        #endregion
    }
}
