/*
 * Carries one booking's data as plain settable properties with no logic: its times, capacity and
 * bookee counts, waiting-list status, attendance, site and descriptions in two languages, and a
 * DataState.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class BookingDetails
    {
        public string ActivityId { get; set; }
        public string Comments { get; set; }
        public DateTime EndDateTime { get; set; }
        public int BookingId { get; set; }
        /// <summary>
        /// MaxBookees, MergedSlotCount and MinBookes are short, so they cannot hold values above
        /// 32767.
        /// </summary>
        public short MaxBookees { get; set; }
        public short MergedSlotCount { get; set; }
        public short MinBookes { get; set; }
        public int PCID { get; set; }
        public DateTime StartDateTime { get; set; }
        public string UserID { get; set; }
        public string BookingDisplayName { get; set; }
        public bool WaitingList { get; set; }
        public string Description { get; set; }
        public int SwipeCheckPeriod { get; set; }
        public int BookeesCount { get; set; }
        public string SecondLanguageDescription { get; set; }
        public bool IsPartyBooking { get; set; }
        public string SiteDescription { get; set; }
        public string SecondLanguageSiteDescription { get; set; }
        /// <summary>
        /// Nothing here ties WaitingListPosition to the WaitingList flag; keeping them consistent
        /// is up to callers.
        /// </summary>
        public int WaitingListPosition { get; set; }
        public bool IsAttended { get; set; }
        public string SiteID { get; set; }
        public DataState DataState { get; set; }
    }
}
