/*
 * Records a member's consent for one communication channel and when it was captured.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class MemberConsentChannel
    {
        public string Channel { get; set; }
        public string ChannelName { get; set; }
        public DateTime CaptureDate { get; set; }
    }
}
