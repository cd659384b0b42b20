namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Container for getting Cancelling an entire booking request including all its bookee bookings.
    /// </summary>
    public class CancelBookingByRefRequest
    {
        /// <summary>
        /// Cancels the whole booking, including the bookings of every bookee on it.
        /// </summary>
        public int MemberId { get; set; }
        public int BookingId { get; set; }
        public string BookingRef { get; set; }
        /// <summary>
        /// Says whether any usage taken by the booking is given back.
        /// </summary>
        public bool ReturnUsage { get; set; }
    }
}
