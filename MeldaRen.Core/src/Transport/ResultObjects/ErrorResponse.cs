/*
 * Sealed response carrying an error code and an error message as strings, beside
 * BaseResponseObject's members.
 */
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public sealed class ErrorResponse : BaseResponseObject
    {
        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }
    }
}
