/*
 * Holds a guardian's consent to online services, with nullable date and opt-in fields for when
 * none was recorded.
 */
namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    using System;

    public class ParentalConsentForOnlineServices
    {
        public int GuardianId { get; set; }
        public string GuardianName { get; set; }
        public DateTime? ConsentDate { get; set; }
        public bool? OptIn { get; set; }
    }
}
