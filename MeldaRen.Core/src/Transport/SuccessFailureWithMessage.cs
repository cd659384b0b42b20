/*
 * Wraps an outcome as a SuccessFailure status plus an error code and message. The parameterless
 * constructor means success; the ErrorMessage constructors copy its Message and Code and use
 * Failure unless a status is passed. ToString joins status, code and message with colons.
 */
using MeldaRen.Core.Errors;
using MeldaRen.Core.LoyaltyLink.StoredProcedure;

namespace MeldaRen.Core.Transport
{
    public class SuccessFailureWithMessage
    {
        public SuccessFailure SuccessFailure { get; set; }
        public string ErrorMessage { get; set; }
        public int ErrorCode { get; set; }

        public SuccessFailureWithMessage()
        {
            // ErrorCode stays 0 and ErrorMessage stays null on this path.
            this.SuccessFailure = SuccessFailure.Success;
        }

        public SuccessFailureWithMessage(ErrorMessage errorMessage)
        {
            this.SuccessFailure = SuccessFailure.Failure;
            this.ErrorMessage = errorMessage.Message;
            this.ErrorCode = errorMessage.Code;
        }

        public SuccessFailureWithMessage(ErrorMessage errorMessage, SuccessFailure status)
        {
            this.SuccessFailure = status;
            this.ErrorMessage = errorMessage.Message;
            this.ErrorCode = errorMessage.Code;
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}:{2}", this.SuccessFailure, this.ErrorCode, this.ErrorMessage);
        }
    }
}
