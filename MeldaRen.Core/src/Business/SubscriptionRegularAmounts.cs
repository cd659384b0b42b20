/*
 * Holds one regular-amount row per subscription and collection date; the schedule code in
 * Subscriptions matches rows by SubscriptionRef and may rebuild Amount from DirectDebitPrice and
 * InvoiceTotal.
 */
using System;
namespace MeldaRen.Core.Business
{
    public class SubscriptionRegularAmounts
    {
        public int ForMemberId { get; set; }
        public int SubscriptionRef { get; set; }
        public string SubTypeId { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public DateTime CollectionDate { get; set; }
        public decimal DirectDebitPrice { get; set; }
        public decimal InvoiceTotal { get; set; }
    }
}
