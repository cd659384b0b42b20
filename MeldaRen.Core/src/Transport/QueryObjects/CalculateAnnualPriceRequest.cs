/*
 * Carries a list of price levels as input to an annual price calculation, each with duration,
 * duration type, order, price and rounding direction.
 */
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants.Subscriptions;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.QueryObjects
{
    /// <summary>
    /// DTO for CalculateAnnualPrice and CalculateAnnualPricesMany methods
    /// </summary>
    public class CalculateAnnualPriceRequest
    {
        /// <summary>
        /// Not initialised, so it is null until a caller assigns a list.
        /// </summary>
        public List<PriceLevelDetails> PriceLevelDetails { get; set; }
    }

    public class PriceLevelDetails
    {
        public int Duration { get; set; }
        public DurationType DurationType { get; set; }
        public int Order { get; set; }
        public decimal Price { get; set; }
        public RoundDirection Rounding { get; set; }
    }
}
