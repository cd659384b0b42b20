/*
 * Records consent to one campaign in a category, with the capture date, the opt-in choice and the
 * guardian who gave it.
 */
namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    using System;

    [Serializable]
    public class ConsentedCampaign
    {
        public string Id { get; set; }
        public string CategoryId { get; set; }
        public DateTime CaptureDate { get; set; }
        public string GuardianName { get; set; }
        public int GuardianId { get; set; }
        public bool OptedIn { get; set; }
    }
}
