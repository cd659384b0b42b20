/*
 * Summarizes payment for a subscription: status string, amount paid, outstanding amount and total,
 * payment method id and descriptions, and an optional last payment date.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class SubscriptionPaymentInfo
    {
        public string PaymentStatus { get; set; }
        public decimal AmountPaid { get; set; }
        public string PaymentMethodID { get; set; }
        public string PayMethodDesc { get; set; }
        public string PayMethodSecondLangDesc { get; set; }
        public decimal Total { get; set; }
        public decimal OutstandingAmount { get; set; }
        public DateTime? LastPaymentDate { get; set; }
    }
}
