/*
 * Holds the details of one activity booking as a plain set of settable properties, with no logic
 * or checks of its own.
 */
using System;

namespace MeldaRen.Core.Buisness
{
    public class BookingTicketInfo
    {
        public string ActivityId { get; set; }
        public string ActivityDescription { get; set; }
        public string SwipeCheckPeriod { get; set; }
        /// <summary>
        /// Each booking time is held both as a DateTime and as separate date and time strings.
        /// Nothing here keeps them in step, so whoever fills this object must set both forms.
        /// </summary>
        public DateTime BookingStart { get; set; }
        public string BookingStartDate { get; set; }
        public string BookingStartTime { get; set; }
        public DateTime BookingEnd { get; set; }
        public string BookingEndDate { get; set; }
        public string BookingEndTime { get; set; }
        public DateTime BookedDateTime { get; set; }
        public string DateBooked { get; set; }
        public string TimeBooked { get; set; }
        public string NonMemberFirstNames { get; set; }
        public string NonMemberLastName { get; set; }
        public string MemberInfo { get; set; }
        public string ActivityGroupID { get; set; }
        public string ActivityGroupDescription { get; set; }
        public string ActivityComments { get; set; }
        public string BookingComments { get; set; }
        public string ResourceProductId { get; set; }
        public string ResourceProductDesc { get; set; }
        public string PriceProductId { get; set; }
        public string PriceProductDesc { get; set; }
        public string ProductGroupId { get; set; }
        public string ProductGroupDesc { get; set; }
        /// <summary>
        /// Bookee limits and party size are strings, so nothing here checks that they hold numbers.
        /// </summary>
        public string MaxBookees { get; set; }
        public string MinBookees { get; set; }
        public string PartySize { get; set; }
        public string BarcodeText { get; set; }
        /// <summary>
        /// BarcodeText and BookingReferenceBarcode are separate values, and nothing here links one
        /// to the other.
        /// </summary>
        public string BookingReferenceBarcode { get; set; }
        public string BookingId { get; set; }
        public string BookingRef { get; set; }
    }
}
