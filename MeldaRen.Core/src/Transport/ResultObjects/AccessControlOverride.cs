/*
 * Records which user overrode access for a member, and when.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class AccessControlOverride
    {
        public int MemberId { get; set; }
        public string UserId { get; set; }
        public DateTime OverrideDate { get; set; }
    }
}
