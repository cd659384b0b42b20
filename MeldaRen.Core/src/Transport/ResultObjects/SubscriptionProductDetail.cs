/*
 * Describes one product within a subscription: its original, adjusted, renewal and
 * start-of-subscription prices, and the discount settings applied to it. SubscriptionProducts sums
 * these prices across its items to price the whole subscription.
 */
using System.Xml.Serialization;



namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Properties marked XmlIgnore are left out of XML serialization and come back empty or
    /// zero after a round trip.
    /// </summary>
    public class SubscriptionProductDetail
    {
        /// <summary>
        /// AdjustedPrice is the price after discount; ToString shows it beside
        /// OriginalProductPrice.
        /// </summary>
        public decimal AdjustedPrice { get; set; }
        public int AllocationTypeInd { get; set; }
        /// <summary>
        /// DiscountRoundTo, DiscountToApply and DiscountTypeInd are held here, but nothing in this
        /// class applies them.
        /// </summary>
        public decimal DiscountRoundTo { get; set; }
        public decimal DiscountToApply { get; set; }
        public int DiscountTypeInd { get; set; }
        public decimal OriginalProductPrice { get; set; }
        public string ProductId { get; set; }
        [XmlIgnore]
        public string Description { get; set; }
        public decimal ProductRenewalPrice { get; set; }
        [XmlIgnore]
        public decimal SubsequentProductRenewalPrice { get; set; }
        [XmlIgnore]
        public decimal OriginalSubsequentProductRenewalPrice { get; set; }
        [XmlIgnore]
        public bool IsOneOff { get; set; }
        [XmlIgnore]
        public bool VariablePriceInd { get; set; }
        [XmlIgnore]
        public decimal OriginalProductRenewalPrice { get; set; }
        [XmlIgnore]
        public decimal ProductPriceOnStartOfSub { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances when reading.
        /// </summary>
        public SubscriptionProductDetail()
        {
        }

        /// <summary>
        /// Sets only the product id; every price stays 0 until assigned.
        /// </summary>
        public SubscriptionProductDetail(string productId)
        {
            ProductId = productId;
        }

        public override string ToString()
        {
            // Uses the current culture's currency format, so ProductId "P1" with prices 50 and 45
            // under en-US gives "P1-$50.00($45.00)".
            return string.Format("{0}-{1:C}({2:C})", ProductId, OriginalProductPrice, AdjustedPrice);
        }
    }
}
