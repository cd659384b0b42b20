/*
 * Holds a member's marketing-consent flags and booking and course indicators, each tagged with a
 * Lookup attribute whose name equals the property name; DataState carries no Lookup tag.
 */
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Transport
{
    public class MemberPreferences
    {
        [Lookup("EmailsForMktgInd")]
        public bool EmailsForMktgInd { get; set; }

        [Lookup("FaxForMktgInd")]
        public bool FaxForMktgInd { get; set; }

        [Lookup("MailsForMktgInd")]
        public bool MailsForMktgInd { get; set; }

        [Lookup("MemberId")]
        public int MemberId { get; set; }

        [Lookup("SMSForMktgInd")]
        public bool SMSForMktgInd { get; set; }

        [Lookup("TelephonesForMktgInd")]
        public bool TelephonesForMktgInd { get; set; }

        [Lookup("ThirdPartyMktgInd")]
        public bool ThirdPartyMktgInd { get; set; }

        public DataState DataState { get; set; }

        /// <summary>
        /// Unlike the other flags these two are nullable, so an unset value stays distinct from
        /// both true and false.
        /// </summary>
        [Lookup("ComBookingInd")]
        public bool? ComBookingInd { get; set; }

        [Lookup("ComCourseInd")]
        public bool? ComCourseInd { get; set; }
    }
}
