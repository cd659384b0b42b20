/*
 * Holds the outcome of confirming a booking. BookingTotal is nullable, so a missing total stays
 * null rather than zero, and startDate and endDate keep their lower-case names.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class BookingConfirmResult
    {
        public int BookingID { get; set; }
        public int BookingRef { get; set; }
        public bool ConfirmedInd { get; set; }
        public string Description { get; set; }
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public string SiteDescription { get; set; }
        public string SiteDescriptionSecondLanguage { get; set; }
        public string Duration { get; set; }
        public decimal? BookingTotal { get; set; }
        public bool PartyInd { get; set; }
        public string SiteID { get; set; }
    }
}
