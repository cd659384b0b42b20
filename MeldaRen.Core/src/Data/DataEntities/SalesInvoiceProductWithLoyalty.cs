/*
 * Holds one invoice product line joined with its description and loyalty data: whether points are
 * awarded, how many, and the amount over the loyalty threshold.
 */
namespace MeldaRen.Core.Data.DataEntities
{
    public class SalesInvoiceProductWithLoyalty
    {
        public int SalesInvoiceId { get; set; }

        public string ProductId { get; set; }

        public string ProductDesc { get; set; }

        public int ResourceInd { get; set; }

        public string PriceLevelId { get; set; }

        public string TimeBandId { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// Quantity is an int here, unlike the decimal Quantity of SalesInvoiceProduct.
        /// </summary>
        public int Quantity { get; set; }

        public decimal Total { get; set; }

        public string ProductSecondLanguageDesc { get; set; }

        public bool AwardLoyaltyPoints { get; set; }

        public int LoyaltyPoints { get; set; }

        public decimal AmountOverLoyaltyPointThreshold { get; set; }
    }
}
