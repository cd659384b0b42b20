using System;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// One email sent to a member, as kept in the correspondence log.
    /// </summary>
    public class CorrespondenceEmail
    {
        public int ID { get; set; }
        public int MemberId { get; set; }
        public int CommunicationType { get; set; }
        public int ApplicationId { get; set; }
        public DateTime DateSentUtc { get; set; }
        public string From { get; set; }
        public string Recipient { get; set; }
        public string Subject { get; set; }
        public string MessageBody { get; set; }
        public short Status { get; set; }
        public string ReferenceText { get; set; }
    }
}
