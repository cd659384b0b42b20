/*
 * Gathers the inputs for a booking manager lookup for one member: activities, look-ahead window,
 * optional start date, site, booking and reservation, plus cache and midnight-offset switches.
 */
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class BookingManagerRequest
    {
        public int MemberId { get; set; }
        public string[] ActivityIds { get; set; }
        public int LookAheadDays { get; set; }
        public bool UseCache { get; set; }
        public bool VisibleTillMidnight { get; set; }
        public bool IsInfringing { get; set; }
        public DateTime? StartDate { get; set; }
        public string SiteId { get; set; }
        public int? BookingId { get; set; }
        public DateTime? GetPastDatesFrom { get; set; }
        /// <summary>
        /// Plain int, so it is 0 when a caller leaves it unset.
        /// </summary>
        public int MidnightOffset { get; set; }
        public bool UseSessionSiteForMidnightOffSet { get; set; }
        public string ReservationId { get; set; }
    }
}
