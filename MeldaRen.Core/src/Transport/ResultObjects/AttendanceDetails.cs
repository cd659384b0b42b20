/*
 * Groups three attendance shapes: an attendance with site and entry point descriptions and a
 * duration, visit counts over three look-back periods, and an Attendance subtype that adds a
 * third-party user id.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class AttendanceDetails
    {
        public Attendance Attendance { get; set; }

        public string SiteDescription { get; set; }
        public string EntryPointDescription { get; set; }
        public int Duration { get; set; }

        public AttendanceDetails()
        {
            // Creating the nested Attendance here keeps it from being null on a new instance, and
            // it starts with the MinValue defaults from Attendance's constructor.
            this.Attendance = new Attendance();
        }
    }

    public class AttendanceSummary
    {
        public int LastThirtyDayVisits { get; set; }

        public int LastSixMonthVisits { get; set; }

        public int LastYearVisits { get; set; }
    }

    public class AttendanceForIM : Attendance
    {
        public AttendanceForIM()
        {
        }

        /// <summary>
        /// Copies the five base fields one by one and leaves ThirdPartyUserId null; a null argument
        /// throws NullReferenceException.
        /// </summary>
        public AttendanceForIM(Attendance attendance)
        {
            ADateTime = attendance.ADateTime;
            EntryPointID = attendance.EntryPointID;
            MemberID = attendance.MemberID;
            SiteID = attendance.SiteID;
            SwipeID = attendance.SwipeID;
        }

        public string ThirdPartyUserId { get; set; }
    }
}
