/*
 * One product line on a sales invoice: quantity, price, tax code and rate, time band, price level,
 * discounts, and links to any credit note or refund.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class CashlessSalesInvoiceProduct
    {
        public int SalesInvoiceId { get; set; }
        public string ProductId { get; set; }
        public string ProductDesc { get; set; }
        public int ProductQuantity { get; set; }
        public decimal ProductPrice { get; set; }
        public decimal TaxRate { get; set; }
        public string TaxCodeId { get; set; }
        public string TaxCodeDesc { get; set; }
        public string TimeBandId { get; set; }
        public string TimeBandDesc { get; set; }
        public string PriceLevelId { get; set; }
        public string PriceLevelDesc { get; set; }
        /// <summary>
        /// Discounts are kept apart as general, corporate and subscription amounts.
        /// </summary>
        public decimal AmountDiscounted { get; set; }
        public decimal Amount { get; set; }
        public decimal CorporateDiscountAmount { get; set; }
        /// <summary>
        /// Plain ints, so these read 0 when never set.
        /// </summary>
        public int CreditNoteId { get; set; }
        public int ProductCounter { get; set; }
        public int RefundId { get; set; }
        public decimal SubscriptionDiscountAmount { get; set; }
    }
}
