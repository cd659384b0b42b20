/*
 * Holds a prospect's main email and phone, phone type, company, source and subsource as both
 * descriptions and ids, and a list of extended user fields.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport
{
    public class ProspectPersonalDetails
    {
        public int MemberID{ get; set; }
        public string MainEmailAddress{ get; set; }
        public string MainPhone { get; set; }
        public string CompanyName { get; set; }
        public string Source { get; set; }
        public string SubSource { get; set; }
        public string SourceId { get; set; }
        public string SubSourceId { get; set; }
        public string PhoneType { get; set; }
        /// <summary>
        /// Not initialized, so the list is null until it is set.
        /// </summary>
        public List<ExtendedUserFieldDetails> PersonalDetailsUserFields { get; set; }
    }
}
