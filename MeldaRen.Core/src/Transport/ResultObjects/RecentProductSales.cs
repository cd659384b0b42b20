/*
 * Lists a product a member bought recently, with its price and date, whether it may be bought
 * again, the price level charged, and whether the price was variable.
 */
using System;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport.ResultObjects {
    public class RecentProductSales {
        #region Properties

        public string ProductId { get; set; }

        public string ProductDescription { get; set; }

        public decimal TotalPrice { get; set; }

        public DateTime RaisedDate { get; set; }

        public bool IsPurchasedAllowed { get; set; }

        /// <summary>
        /// Carries the entry-point check result alongside IsPurchasedAllowed.
        /// </summary>
        public EntrypointResponse EntrypointResponse { get; set; }

        public string ChargedPriceLevelId { get; set; }

        public bool IsVariablePrice { get; set; }

        /// <summary>
        /// ProductTypeInd is a plain int indicator.
        /// </summary>
        public int ProductTypeInd { get; set; }

        #endregion
    }
}
