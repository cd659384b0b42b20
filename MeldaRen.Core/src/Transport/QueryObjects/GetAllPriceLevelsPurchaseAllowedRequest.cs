/*
 * Carries an activity, its start time, a member price level and a site for a price-level purchase
 * check.
 */
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class GetAllPriceLevelsPurchaseAllowedRequest
    {
        public string ActivityId { get; set; }
        public string MemberPriceLevel { get; set; }
        public DateTime ActivityStartDateTime { get; set; }
        public string SiteId { get; set; }
    }
}
