using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Request to CancelClass booking and Make Booking
    /// </summary>
    public class MoveBooking
    {
        /// <summary>
        /// Both halves of the move travel in one request, so the cancellation and the new booking
        /// stay paired.
        /// </summary>
        public CancelBookingRequest MoveFromBooking { get; set; }
        public MakeBookingRequest MoveToBooking { get; set; }
        public ApplicationFacingType FacingType { get; set; }
    }

    /// <summary>
    /// Response Object for Move booking request.
    /// </summary>
    public class MoveBookingResponse
    {
        /// <summary>
        /// The cancel and the rebook are reported separately, so a cancelled booking can still come
        /// back with NewBookingId 0.
        /// </summary>
        public bool IsBookingCancelled { get; set; }
        public int NewBookingId { get; set; }
    }
}
