/*
 * Describes one member's consent for a channel and campaign, holding names beside IDs plus capture
 * and expiry dates.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class MemberConsent
    {
        public MemberConsent()
        {
            // New records start consented, so a refusal must set isConsented to false explicitly.
            isConsented = true;
        }

        public int MemberID { get; set; }
        public string ChannelId { get; set; }
        public string ChannelName { get; set; }
        public string CampaignId { get; set; }
        public string CampaignName { get; set; }
        public DateTime CaptureDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public int MemberDocumentId { get; set; }
        public bool isConsented { get; set; }
        public string GuardianName { get; set; }
    }
}
