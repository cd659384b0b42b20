/*
 * Holds one product price level row: price, scheduled price change and date, level id, description
 * and non-members indicator.
 */
using System;

namespace MeldaRen.Core.HelperClasses
{
    public class PriceLevelsByProductId
    {
        public double Price { get; set; }
        public double PriceChange { get; set; }
        public DateTime? PriceChangeDate { get; set; }
        public string PriceLevelID { get; set; }
        public string Description { get; set; }
        public int NonMembersInd { get; set; }
    }
}
