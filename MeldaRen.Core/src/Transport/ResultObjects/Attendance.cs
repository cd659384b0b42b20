/*
 * Records one attendance swipe: when it happened, at which site and entry point, and by which
 * member.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class Attendance
    {
        public Attendance()
        {
            // Date and member start at their type's minimum, so comparing against MinValue shows
            // whether they were assigned.
            ADateTime = DateTime.MinValue;
            MemberID = int.MinValue;
        }

        public DateTime ADateTime { get; set; }
        public string EntryPointID { get; set; }
        public int MemberID { get; set; }
        public string SiteID { get; set; }
        public string SwipeID { get; set; }
    }
}
