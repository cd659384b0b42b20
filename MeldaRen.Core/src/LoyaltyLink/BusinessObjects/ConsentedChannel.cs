/*
 * Records whether consent was given for one channel and when it was captured.
 */
namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    using System;

    [Serializable]
    public class ConsentedChannel
    {
        public string Id { get; set; }
        public DateTime CaptureDate { get; set; }
        public bool OptedIn { get; set; }
    }
}
