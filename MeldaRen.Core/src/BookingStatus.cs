namespace MeldaRen.Core
{
    /// <summary>
    /// Represents status IDs that could be assigned to a booking.
    /// </summary>
    public enum BookingStatus
    {
        /// <summary>
        /// Represents booked status.
        /// </summary>
        Booked = 1,

        /// <summary>
        /// Represents not booked status.
        /// </summary>
        NotBooked = 2
    }
}
