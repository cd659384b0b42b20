/*
 * One payment of an amount by one payment method, covering the listed sales invoices.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    using System.Collections.Generic;

    public class SplittedPaymentAmount
    {
        /// <summary>
        /// Despite its singular name, SalesInvoiceId is a list of invoice ids.
        /// </summary>
        public List<int> SalesInvoiceId { get; set; }

        public decimal Amount { get; set; }

        public string PaymentMethodId { get; set; }
    }
}
