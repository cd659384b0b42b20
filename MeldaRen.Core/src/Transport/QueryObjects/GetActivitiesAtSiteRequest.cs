/*
 * Carries site group ids, a web-bookable filter and a start/end time window for listing
 * activities. Validation accepts every value.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public sealed class GetActivitiesAtSiteRequest : BaseRequestObject
    {
        public List<string> SiteGroupIds { get; set; }

        /// <summary>
        /// When true, asks for web-bookable activities only.
        /// </summary>
        public bool WebBookableOnly { get; set; }

        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }

        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
