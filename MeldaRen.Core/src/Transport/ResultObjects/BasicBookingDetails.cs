using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Business class to hold details of booking from the database.
    /// </summary>
    public class BasicBookingDetails
    {
        /// <summary>
        /// Plain ids and dates read straight from the booking record.
        /// </summary>
        public int BookingID { get; set; }
        public int MemberID { get; set; }
        public string ActivityID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// These names are for a non-member bookee.
        /// </summary>
        public string NonMemberFirstNames { get; set; }
        public string NonMemberLastName { get; set; }
    }
}
