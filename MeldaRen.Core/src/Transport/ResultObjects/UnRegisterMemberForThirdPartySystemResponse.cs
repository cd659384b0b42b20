/*
 * Serializable response for unregistering a member from a third-party system; it adds no members,
 * and its two constructors only pass through to BaseResponseObject's constructors.
 */
using MeldaRen.Core.Transport.ResultObjects.Base;
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [Serializable]
    public class UnRegisterMemberForThirdPartySystemResponse : BaseResponseObject
    {
        public UnRegisterMemberForThirdPartySystemResponse()
            : base()
        {
        }

        public UnRegisterMemberForThirdPartySystemResponse(SuccessFailureWithMessage message)
            : base(message)
        {
        }
    }
}
