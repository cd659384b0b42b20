/*
 * Serializable response for registering a member with a third-party system; it adds no members,
 * and its two constructors only pass through to BaseResponseObject's constructors.
 */
using MeldaRen.Core.Transport.ResultObjects.Base;
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [Serializable]
    public class RegisterMemberForThirdPartySystemResponse : BaseResponseObject
    {
        public RegisterMemberForThirdPartySystemResponse()
            : base()
        {
        }

        public RegisterMemberForThirdPartySystemResponse(SuccessFailureWithMessage message)
            : base(message)
        {
        }
    }
}
