using System;
using System.Linq;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// One price window for a product; purchase permission and price level can differ between
    /// windows of the same product.
    /// </summary>
    public class PriceWithTime
    {
        /// <summary>
        /// The Price
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// Whether or not purchase is allowed
        /// </summary>
        public bool PurchaseAllowed { get; set; }

        /// <summary>
        /// The date this applies from
        /// </summary>
        public DateTime From { get; set; } 

        /// <summary>
        /// The date this applies to
        /// </summary>
        public DateTime To { get; set; }

        public string PriceLevelId { get; set; }

        public string GroupId { get; set; }
    }
}
