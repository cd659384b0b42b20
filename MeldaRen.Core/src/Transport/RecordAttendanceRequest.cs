namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Request to record the attendance by a member who checked in using the self-service check in feature of the Front desk application
    /// </summary>
    public class RecordAttendanceRequest
    {
        /// <summary>
        /// BookingRef identifies the booking the check-in is recorded against.
        /// </summary>
        public int MemberId { get; set; }
        public string EntryPointId { get; set; }
        public int BookingRef { get; set; }
    }
}
