/*
 * Holds one member subscription: dates, pricing, instalments, usage, links and payment method.
 * Properties without [XmlIgnore] go through XmlSerializer. The [XmlIgnore] ones, such as display
 * colours, renewal windows, promotion data and the internal Original dates, live only in memory
 * and are reset on deserialization. The constructor creates the renewal and payment holders, so a
 * freshly built instance has them non-null.
 */
using System;

using MeldaRen.Core.Business;
using MeldaRen.Core.Transport.ResultObjects;
using System.Xml.Serialization;
using System.Collections.Generic;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.Transport
{
    public class SubscriptionDetails
    {
        /// <summary>
        /// Initialised to false and excluded from XML, so a deserialized instance reads false.
        /// </summary>
        [XmlIgnore]
        public Boolean BlockNewMembershipEmail { get; set; } = false;
        public SubscriptionDetails()
        {
            // XmlSerializer runs this parameterless constructor, and both holders are [XmlIgnore],
            // so after deserialization they are fresh empty objects.
            SubscriptionRenewalInformation = new SubscriptionDetailsResult();
            SubscriptionPaymentDetails = new SubscriptionPaymentInfo();
        }

        public bool AutoRenewInd { get; set; }
        public DateTime? CreationDate { get; set; }
        public bool DiscountConfiguredInd { get; set; }
        public DateTime? DiscountEndDate { get; set; }
        public bool DiscountPerpetualInd { get; set; }
        public string DiscountReason { get; set; }
        public DateTime? EarliestEndDate { get; set; }
        
        /// <summary>
        /// Not serialized, so it is false on any deserialized instance.
        /// </summary>
        [XmlIgnore]
        public bool AllowDuplicateSubscriptions { get; set; }
        public DateTime? EndDate { get; set; }
        public bool FixedPriceInd { get; set; }
        public DateTime? FixedPriceUntil { get; set; }
        /// <summary>
        /// Instalments and InstalmentDueDay are nullable, so null and 0 are different states.
        /// </summary>
        public int? InstalmentDueDay { get; set; }
        public int? Instalments { get; set; }
        public bool ApplyToLinks { get; set; }
        public bool LinkInd { get; set; }
        public int? LinkReference { get; set; }
        public int MemberId { get; set; }
        public DateTime? NextDebitDate { get; set; }
        public DateTime? OriginalStartDate { get; set; }
        public string PayementMethodId { get; set; }
        public bool PerpetualInd { get; set; }
        public bool PrimaryPaysInd { get; set; }
        public string Reason { get; set; }
        public string Reference { get; set; }
        public DateTime? RenewalStopDate { get; set; }
        public string SiteID { get; set; }
        public DateTime? StartDate { get; set; }
        public int SubscriptionRef { get; set; }
        public string SubTypeId { get; set; }
        /// <summary>
        /// Nullable along with MaximumUsage, unlike the plain ints in SubscriptionSwipeDetails.
        /// </summary>
        public int? UsageRemaining { get; set; }
        public string CalendarID { get; set; }
        public DataState DataState { get; set; }
        public bool checkExpiryDateInd { get; set; }

        public string Description { get; set; }

        public int? MaximumUsage { get; set; }
        /// <summary>
        /// Duration is stored as a bare number beside DurationTypeInd; this class does no date
        /// arithmetic with them.
        /// </summary>
        public Constants.Subscriptions.DurationType DurationTypeInd { get; set; }
        public int Duration { get; set; }
        [XmlIgnore]
        public string BackColor { get; set; }

        [XmlIgnore]
        public string ForeColor { get; set; }

        [XmlIgnore]
        public int Priority { get; set; }

        [XmlIgnore]
        public int PrimaryMemberId { get; set; }

        [XmlIgnore]
        public bool ApplyToCorporateLinks { get; set; }

        public bool WebPurchaseInd { get; set; }

        public string PaymentDescription { get; set; }

        public Constants.Subscriptions.CollectionInterfaceInd CollectionInterfaceInd { get; set; }

        public string SecondLanguageDescription { get; set; }

        public string PayMethodSecondLangDesc { get; set; }

        [XmlIgnore]
        public string SiteDescription { get; set; }

        [XmlIgnore]
        public string SiteSecondLanguageDescription { get; set; }

        [XmlIgnore]
        public string WebComments { get; set; }

        [XmlIgnore]
        public string WebCommentsSecondLanguage { get; set; }

        /// <summary>
        /// EarliestRenewalDuration, GracePeriod and the earliest and latest renewal dates are all
        /// [XmlIgnore], so they must be set again after an XML round trip.
        /// </summary>
        [XmlIgnore]
        public int? EarliestRenewalDuration { get; set; }

        [XmlIgnore]
        public int? GracePeriod { get; set; }

        [XmlIgnore]
        public DateTime? EarliestRenewalDate { get; set; }

        [XmlIgnore]
        public DateTime? LatestRenewalDate { get; set; }

        [XmlIgnore]
        public bool IsRenewable { get; set; }                

        [XmlIgnore]
        public int PreventConcurrencyInd { get; set; }

        [XmlIgnore]
        public SubscriptionDetailsResult SubscriptionRenewalInformation { get; set; }

        [XmlIgnore]
        public SubscriptionPaymentInfo SubscriptionPaymentDetails { get; set; }

        /// <summary>
        /// Internal and [XmlIgnore], so it is invisible outside this assembly and never written to
        /// XML; XmlSerializer skips non-public members anyway.
        /// </summary>
        [XmlIgnore]
        internal ICalendars CalendarData { get; set; }

        /// <summary>
        /// Together with OriginalEndDate and OriginalEarliestEndDate, it is kept beside
        /// RenewalStopDate, EndDate and EarliestEndDate; this class does not fill or compare them.
        /// </summary>
        [XmlIgnore]
        internal DateTime? OriginalRenewalStopDate { get; set; }

        [XmlIgnore]
        internal DateTime? OriginalEndDate { get; set; }

        [XmlIgnore]
        internal DateTime? OriginalEarliestEndDate { get; set; }

        [XmlIgnore]
        public NoticePeriod CancellationNoticePeriod { get; set; }

        [XmlIgnore]
        public string PromotionCodeApplied { get; set; }
        
        [XmlIgnore]
        public int PromotionID { get; set; }
        
        [XmlIgnore]
        public bool RestrictToCorporateLink { get; set; }
        
        [XmlIgnore]
        public int PrimaryMemberIdForPrimaryPays { get; set; }

        [XmlIgnore]
        public int SubStartupType { get; set; }

        [XmlIgnore]
        public int Units { get; set; }

        [XmlIgnore]
        public int UnitType { get; set; }

        [XmlIgnore]
        public bool ProRataInd { get; set; }

        /// <summary>
        /// Null until assigned, so check before iterating.
        /// </summary>
        [XmlIgnore]
        public List<MemberDocument> LinkedDocuments { get; set; }

        /// <summary>
        /// Nullable, so null can mark that there is no email ID.
        /// </summary>
        [XmlIgnore]
        public int? NewMembershipEmailId { get; set; }

        [XmlIgnore]
        public Constants.Subscriptions.NewMembershipEmailSentStatus NewMembershipEmailSent { get; set; }
    }
}
