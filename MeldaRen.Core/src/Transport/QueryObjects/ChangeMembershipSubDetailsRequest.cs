/*
 * Defines the inputs for fetching subscription details during a change of membership. SubDates
 * holds a subscription's start, end and earliest end dates beside their original values. The
 * request names the subscription, price level, member and site, and may carry variable-priced
 * one-offs. Its switches cover cache, renewal, site display, member price level, web purchase
 * checks and date adjustment.
 */
using MeldaRen.Core.Transport.QueryObjects.Base;
using MeldaRen.Core.Transport.ResultObjects;
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class SubDates
    {
        public int SubRef { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? OriginalStartDate { get; set; }

        public DateTime? OriginalEndDate { get; set; }

        public DateTime? EarliestEndDate { get; set; }

        public DateTime? OriginalEarliestEndDate { get; set; }
    }


    public class ChangeMembershipSubDetailsRequest
    {
        /// <summary>
        /// Starts true, while every other bool here starts false.
        /// </summary>
        public bool IsChangeOfMembership { get; set; } = true;
        public string SubId { get; set; }
        public string PriceLevelId { get; set; }
        public int MemberId { get; set; }
        public bool UseCache { get; set; }
        public bool RenewRequested { get; set; }
        public string SiteId { get; set; }
        public bool ShowSites { get; set; }
        public bool UseMemberPriceLevel { get; set; }
        public bool CheckWebPurchaseIndicator { get; set; }
        public bool AdjustStartAndDebitDate { get; set; }
        public bool UseRealCutOff { get; set; } = false;
        public bool IsDowngrade { get; set; } = false;
        public List<VariablePricedOneOffs> OneOffs { get; set; }
    }
}
