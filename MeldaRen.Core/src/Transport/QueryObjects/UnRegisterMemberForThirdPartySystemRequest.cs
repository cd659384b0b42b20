using System;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
    /// <summary>
    /// Holds the request for unregister member for third party system
    /// </summary>
    [Serializable]
    public class UnRegisterMemberForThirdPartySystemRequest : BaseRequestObject
    {
        /// <summary>
        /// Gets / sets the third party system name
        /// </summary>
        public string ThirdPartySystemName { get; set; }
        /// <summary>
        /// Gets / sets the member ids
        /// </summary>
        public int[] MemberIds { get; set; }

        /// <summary>
        /// Validates the parameters
        /// </summary>
        /// <param name="errorMessage">error message</param>
        /// <returns>true if validations are successful, false otherwise</returns>
        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            // Name first, then ids. Only the first missing field is reported.
            if (string.IsNullOrEmpty(ThirdPartySystemName))
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.ValidationFieldRequired, "ThirdPartySystemName");
                return false;
            }

            // An empty array is rejected the same way as null.
            if (null == MemberIds || MemberIds.Length < 1)
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.ValidationFieldRequired, "MemberIds");
                return false;
            }

            errorMessage = null;
            return true;
        }


        /// <summary>
        /// Overrides the ToString method
        /// </summary>
        /// <returns>string representation of the object</returns>
        public override string ToString()
        {
            // Relies on MemberIds being non-null. Call this after successful validation.
            return string.Format("ThirdPartySystemName:{0}, MemberIds: {1}", ThirdPartySystemName, string.Join(",", Array.ConvertAll(MemberIds, a => a.ToString())));
        }
    }
}
