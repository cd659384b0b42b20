/*
 * Holds one product line of a sales invoice, tied to it by SalesInvoiceID, with its price,
 * quantity, discounts, tax code and rate, and its credit-note and refund ids.
 */
using System;

namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class SalesInvoiceProduct
    {
        public decimal Amount { get; set; }

        public decimal AmountDiscounted { get; set; }

        public decimal CorporateDiscountAmount { get; set; }

        public int CreditNoteID { get; set; }

        public string PriceLevelID { get; set; }

        public int ProductCounter { get; set; }

        public string ProductID { get; set; }

        /// <summary>
        /// Quantity is a decimal, so fractional quantities are allowed.
        /// </summary>
        public decimal Quantity { get; set; }

        public int RefundID { get; set; }

        public int SalesInvoiceID { get; set; }

        public decimal SubscriptionDiscountAmount { get; set; }

        public string TaxCodeID { get; set; }

        public decimal TaxRate { get; set; }

        public string TimeBandID { get; set; }

        public Guid rowguid { get; set; }
    }
}
