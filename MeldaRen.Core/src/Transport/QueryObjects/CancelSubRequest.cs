/*
 * Carries what is needed to cancel one member subscription: cancellation and effective dates,
 * fees, correspondence and user-field items, and the price level and status to apply today and
 * after cancellation. It also holds the notice period, the cooling-off flag, and the acting user,
 * site and PC.
 */
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Errors;
using static MeldaRen.Core.HelperClasses.SaleDetails;
using MeldaRen.Core.Transport.QueryObjects.Base;
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class CancelSubRequest : BaseRequestObject
    {
        public int MemberId { get; set; }
        public int SubscriptionRef { get; set; }
        public DateTime CancellationDate { get; set; }
        /// <summary>
        /// Nullable, unlike CancellationDate, so the effective date can be left out.
        /// </summary>
        public DateTime? CancellationEffectiveDate { get; set; }
        public SoldProduct[] CancellationFees { get; set; }
        public CorrespondenceDetails[] CorrespondenceItems { get; set; }
        public string PriceLevelIdToday { get; set; }
        public string PriceLevelIdAfterCancellation { get; set; }
        public string StatusIdToday { get; set; }
        public string StatusIdAfterCancellation { get; set; }
        public UserFieldDetails[] UserFieldItems { get; set; }
        public NoticePeriod NoticePeriod { get; set; }
        public bool IsInCoolingOffPeriod { get; set; }
        public string UserId { get; set; }
        public string SiteId { get; set; }
        public int PcId { get; set; }

        /// <summary>
        /// Sets errorMessage to null and returns true without reading any property.
        /// </summary>
        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
