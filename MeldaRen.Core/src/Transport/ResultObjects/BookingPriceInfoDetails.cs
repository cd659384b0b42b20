/*
 * Tells whether a booking is a party booking and lists its price levels, each with an id,
 * description, price and maximum bookees.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class BookingPriceInfoDetails
    {
        public bool IsPartyBooking { get; set; }
        public List<PartyBookingPriceLevel> PartyBookingPriceLevels { get; set; }
    }

    public class PartyBookingPriceLevel
    {
        public string PriceLevelId { get; set; }
        public string PriceLevelDescription { get; set; }
        public double PriceLevelPrice { get; set; }
        public int MaxBookees { get; set; }
    }
}
