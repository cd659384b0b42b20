/*
 * Records which guardian gave parental consent for online services and, optionally, when.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class ParentalConsentForOnlineServices
    {
        public int GuardianId { get; set; }
        public string GuardianName { get; set; }
        public DateTime? ConsentDate { get; set; }
    }
}
