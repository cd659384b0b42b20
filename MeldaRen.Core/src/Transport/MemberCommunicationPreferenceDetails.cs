/*
 * Bundles a member's contact permissions for email, bulk email, SMS, booking and course with the
 * member id, PCID and user id, plus the WriteToEventLog and IsContactManagerFound flags, as input
 * for a save; it holds no logic.
 */
namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// contact preference info object for save method
    /// </summary>
    public class MemberCommunicationPreferenceDetails
    {
        public bool WriteToEventLog { get; set; }
        public int MemberId { get; set; }
        public int PCID { get; set; }
        public string UserId { get; set; }
        public bool AllowEmail { get; set; }
        public bool AllowBulkEmail { get; set; }
        public bool AllowSms { get; set; }
        public bool IsContactManagerFound { get; set; }
        public bool AllowBooking { get; set; }
        public bool AllowCourse { get; set; }
    }
}
