/*
 * Records one swipe event: the swipe value, the response text and whether entry was allowed, the
 * swipe time, member or non-member names, and the site and entry point involved. It holds
 * properties only.
 */
using System;

namespace AccessControl.Models
{
    public class EventModel
    {
        public Int32 EventId { get; set; }
        public String Swipe { get; set; }
        public String Response { get; set; }
        public Boolean AllowEntry { get; set; }
        public DateTime SwipeDate { get; set; }
        public Int32 MemberId { get; set; }
        public String EntryPoint { get; set; }
        public String MemberName { get; set; }
        public String SiteName { get; set; }
        public String EntryPointDescription { get; set; }
        public String NonMemberFirstNames { get; set; }
        public String NonMemberLastName { get; set; }
        public Int32 TypeInd { get; set; }
        public String FirstNames { get; set; }
        public String LastName { get; set; }
        public String Title { get; set; }
    }
}
