/*
 * One price level line on a party booking: booking reference, key bookee indicator, quantity, cost
 * and description.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class PartyBookingDetails
    {
        public int BookingRef { get; set; }
        public int KeyBookeeInd { get; set; }
        public string PriceLevelID { get; set; }
        public int Quantity { get; set; }
        public decimal PriceLevelCost { get; set; }
        public string Description { get; set; }
    }
}
