/*
 * Records a password request for a member and link at a site, with its date and type.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class PasswordRequest
    {
        public string LinkID { get; set; }
        public string SiteID { get; set; }
        public int MemberID { get; set; }
        public DateTime RequestDate { get; set; }
        public int RequestType { get; set; }
    }
}
