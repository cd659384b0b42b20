/*
 * Holds the products of one subscription as a list and prices the subscription by summing one
 * price field across all items. The totals are recomputed on every read, so they follow any change
 * to the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;


namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// XmlSerializer writes a List-derived type only as its items, so properties declared on this
    /// class are not written by it.
    /// </summary>
    public class SubscriptionProducts : List<SubscriptionProductDetail>
    {
        public string SubscriptionId { get; set; }

        /// <summary>
        /// SubscriptionPrice is stored, not summed, so it can differ from the item totals.
        /// </summary>
        public decimal SubscriptionPrice { get; set; }

        public decimal SubscriptionRenewalPrice
        {
            // Sums ProductRenewalPrice over the items: items at 30 and 20 give 50, and an empty
            // list gives 0.
            get { return this.Sum(c => c.ProductRenewalPrice); }
        }

        [XmlIgnore]
        public decimal OriginalSubscriptionRenewalPrice
        {
            // The XmlIgnore totals sum fields that SubscriptionProductDetail also marks XmlIgnore.
            get { return this.Sum(c => c.OriginalProductRenewalPrice); }
        }

        [XmlIgnore]
        public decimal OriginalSubsequentSubscriptionRenewalPrice
        {
            get { return this.Sum(c => c.OriginalSubsequentProductRenewalPrice); }
        }

        [XmlIgnore]
        public decimal SubsequentSubscriptionRenewalPrice
        {
            get { return this.Sum(c => c.SubsequentProductRenewalPrice); }
        }

        [XmlIgnore]
        public decimal SubscriptionPriceAtStartOfSub
        {
            get { return this.Sum(c => c.ProductPriceOnStartOfSub); }
        }

        /// <summary>
        /// Null when the discount has no end date; IsPerpetual marks one that never ends.
        /// </summary>
        public DateTime? DiscountUntilDate { get; set; }

        public int DiscountTypeInd { get; set; }

        public string DiscountsReason { get; set; }

        public bool IsPerpetual { get; set; }
    }
}
