/*
 * Gathers what a booking cancellation request carries: booking, member and web user ids, the
 * booking reference, the calling app and two option flags.
 */
namespace MeldaRen.Core.Transport
{
    public class CancelBookingDetail
    {
        public int BookingId { get; set; }
        public int MemberId { get; set; }
        public string BookingRef { get; set; }
        public bool ReturnUsage { get; set; }
        public string WebUserId { get; set; }
        public string AppId { get; set; }
        public bool OverrideBookingRestriction { get; set; }
    }
}
