/*
 * Data contract carrying activity group ids; validation rejects any id longer than 4000
 * characters.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
    [DataContract]
    public class GetActivityGroupDetailsRequest : BaseRequestObject
    {
        [DataMember]
        public string[] ActivityGroupIds { get; set; }

        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            // A null or empty array passes; otherwise each id's length is checked. For example,
            // one id of 4001 characters fails with ValidationMaxLength for ActivityGroupId, while
            // one of exactly 4000 passes.
            if (ActivityGroupIds != null && ActivityGroupIds.Length > 0)
            {
                if (ActivityGroupIds.Where(a => a.Length > 4000).Count() > 0)
                {
                    errorMessage = new ErrorMessage(Errors.CustomErrorMessages.ValidationMaxLength, "ActivityGroupId");
                    return false;
                }
            }
            
            errorMessage = null;
            return true;
        }
    }
}
