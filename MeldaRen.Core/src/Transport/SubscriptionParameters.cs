/*
 * Bundles the inputs for a subscription operation: the subscription details result, reference,
 * site, member and paying member, price levels, user, dates, acceptance notes and payment method.
 */
using System;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Transport
{
    public class SubscriptionParameters
    {
        public SubscriptionDetailsResult SubscriptionDetails { get; set; }
        public int SubscriptionRef { get; set; }
        public string SiteId { get; set; }
        public int MemberId { get; set; }
        /// <summary>
        /// The nullable ids and dates here can be absent, while EarliestEndDate and AmountPaid
        /// always hold a value, DateTime.MinValue or zero when unset.
        /// </summary>
        public int? PayingMemberId { get; set; }
        public string PriceLevelId { get; set; }
        public string UserId { get; set; }
        public DateTime EarliestEndDate { get; set; }
        public int? PcId { get; set; }
        public string OriginalPriceLevelId { get; set; }
        public string OriginalStatusId { get; set; }
        public decimal AmountPaid { get; set; }
        public DateTime? TermsAcceptedDate { get; set; }
        public DateTime? HealthStatementAcceptedDate { get; set; }
        public DateTime? NextDebitDate { get; set; }
        public string TermsAcceptanceNote { get; set; }
        public string HealthStatementAcceptanceNote { get; set; }
        public string PaymentMethodIdToPay { get; set; }

        public DateTime? PreviousStartDate { get; set; }
        public DateTime? PreviousEndDate { get; set; }

        /// <summary>
        /// PrimaryPays is a nullable bool, so it has three states: true, false and not set.
        /// </summary>
        public bool? PrimaryPays { get; set; }
    }
}
