/*
 * Holds fixed prices per product and subscription, in a list type that totals them.
 */
using System.Collections.Generic;
using System.Linq;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class FixedPriceSubscriptionProduct
    {
        public decimal FixedPrice { get; set; }
        public string ProductID { get; set; }
        public int SubscriptionRef { get; set; }
    }

    public class FixedPriceSubscriptionProducts : List<FixedPriceSubscriptionProduct>
    {
        /// <summary>
        /// Summed on each read; an empty list gives 0, and prices 10.00 and 15.50 give 25.50.
        /// </summary>
        public decimal TotalPrice => this.Sum(d => d.FixedPrice);
    }
}
