
/*
 * Carries string IDs for a price level, product and SubsTypeID, plus an integer
 * ForwardBookingPeriod.
 */
namespace MeldaRen.Core.Data
{
    public class PLOClass
    {
        public string ID { get; set; }
        public string PriceLevelID { get; set; }
        public string ProductID { get; set; }
        public string SubsTypeID { get; set; }
        public int ForwardBookingPeriod { get; set; }
    }
}
