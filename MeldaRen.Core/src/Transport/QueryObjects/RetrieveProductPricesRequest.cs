/*
 * Carries product ids with an optional member, site, price level and time for a price lookup; it
 * has no validation.
 */
using System;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class RetrieveProductPricesRequest
    {
        public string[] ProductIds { get; set; }

        public Nullable<int> MemberId { get; set; }

        public string SiteId { get; set; }

        public string PriceLevelId { get; set; }

        public DateTime? AtTime { get; set; }
    }
}
