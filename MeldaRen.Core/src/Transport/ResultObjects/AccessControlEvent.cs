/*
 * Records one access-control swipe: who swiped, at which entry point and site, whether entry was
 * allowed or may be overridden, and the reply given.
 */
using MeldaRen.Core.Constants;
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class AccessControlEvent
    {
        public int EventId { get; set; }
        public string Swipe { get; set; }
        public int MemberId { get; set; }
        public bool AllowEntry { get; set; }
        /// <summary>
        /// Nullable, so an event can carry no swipe time.
        /// </summary>
        public DateTime? SwipeDate { get; set; }
        public string Response { get; set; }
        public string EntryPointId { get; set; }
        public string MemberName { get; set; }
        public string SiteName { get; set; }
        public string EntryPointDescription { get; set; }
        /// <summary>
        /// Separate name fields for a non-member, kept next to MemberName and the FirstNames,
        /// LastName and Title fields.
        /// </summary>
        public string NonMemberFirstNames { get; set; }
        public string NonMemberLastName { get; set; }
        public int TypeInd { get; set; }
        public bool OverrideAllowed { get; set; }
        public string FirstNames { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
    }
}
