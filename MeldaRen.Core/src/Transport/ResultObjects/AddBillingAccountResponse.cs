using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport.ResultObjects.Base;



namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Response parameters object for the <see cref="Business.Member.AddBillingAccount"/> method.
    /// </summary>
    public sealed class AddBillingAccountResponse:BaseResponseObject
    {
    }
}
