/*
 * Records a member's consent for an agency, with its category, the guardian's name, and capture
 * and expiry dates that cannot be null.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class MemberConsentAgency
    {
        public string Agency { get; set; }
        public string AgencyName { get; set; }
        public string GuardianName { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime CaptureDate { get; set; }
        public string Category { get; set; }
    }
}
