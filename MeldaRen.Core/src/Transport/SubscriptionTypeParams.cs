/*
 * Bundles the criteria for fetching subscription types: site, member, group, price level, gender,
 * app id, start date and a UseSubTypePriceLevel flag.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class SubscriptionTypeParams
    {
        public string SiteId { get; set; }
        public int MemberId { get; set; }
        public string SubTypeGroupId { get; set; }
        public string PriceLevelId { get; set; }
        public int GenderId { get; set; }
        public string AppId { get; set; }
        public bool UseSubTypePriceLevel { get; set; }
        public DateTime StartDate { get; set; }
    }
}
