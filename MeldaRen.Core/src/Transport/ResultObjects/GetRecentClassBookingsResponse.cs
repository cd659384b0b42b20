/*
 * Carries a member, row count, site, entry point, facing type, basket setting, party booking
 * indicator and price level for recent class bookings.
 */
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class GetRecentClassBookingsResponse
    {
        public int MemberId { get; set; }
        public int RowCount { get; set; }
        public string SiteId { get; set; }
        public string EntryPointId { get; set; }
        public ApplicationFacingType FacingType { get; set; }
        public bool InfringeOnUnpaidSalesInBasket { get; set; }
        public int PartyBookingIndicator { get; set; }
        public string PriceLevelId { get; set; }
    }
}
