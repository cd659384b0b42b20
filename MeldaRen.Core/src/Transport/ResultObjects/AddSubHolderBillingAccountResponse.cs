/*
 * Adds no members, so this response carries only what BaseResponseObject defines.
 */
using MeldaRen.Core.Transport.ResultObjects.Base;



namespace MeldaRen.Core.Transport.ResultObjects
{
    public sealed class AddSubHolderBillingAccountResponse : BaseResponseObject
    {
    }
}
