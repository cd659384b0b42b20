using System;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
    /// <summary>
    /// Get array of available subscription types that can be started at a site on a specified date for given member.
    /// </summary>
    public sealed class GetAllAvailableSubsByStartDateRequest : BaseRequestObject
    {
        /// <summary>
        /// Validation always passes. A null StartDate, SiteID or SubscriptionTypeIDs is not
        /// rejected here.
        /// </summary>
        public string SiteID { get; set; }
        public int MemberID { get; set; }
        public bool WebBookable { get; set; }
        public DateTime ? StartDate { get; set; }
        public bool? UseEFTDateModule { get; set; }
        public DateTime? CollectionRunDate { get; set; }

        public string[] SubscriptionTypeIDs { get; set; }

        public string PromotionCode { get; set; }

        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
