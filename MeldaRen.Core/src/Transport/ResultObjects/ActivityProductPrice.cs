/*
 * Carries the price of one product charged for an activity resource between StartTime and EndTime,
 * with the quantity, time band, tax code and price level it was priced under. ItemPrice and
 * ProductPrice are set separately, and nothing here computes one from the other.
 */
using System;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Activity;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class ActivityProductPrice
    {
        public string ActivityId { get; set; }

        public ActivityType ActivityType { get; set; }

        public int ResourceInd { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int ProductRecipeType { get; set; }

        public string ProductId { get; set; }

        public int ResourceQuantity { get; set; }

        public string TimeBandID { get; set; }

        public string TaxCodeID { get; set; }

        public string PriceLevelID { get; set; }

        public decimal ItemPrice { get; set; }

        public decimal ProductPrice { get; set; }
    }
}
