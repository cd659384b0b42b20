/*
 * Turns rows of a DataTable into CourseSession objects, one per row, reading each column by a name
 * held in the public static string fields at the end of the class. Map(DataTable) walks the rows
 * in order and hands each to Map(DataRow), so the list order matches the table's row order.
 */
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.DataEntities;

namespace MeldaRen.Core.Data.Map
{
    public class CourseSessionMap
    {
        /// <summary>
        /// Text columns go through ToString, so a DBNull value becomes an empty string, while the
        /// Convert calls for dates and integers throw InvalidCastException on DBNull.
        /// </summary>
        public static CourseSession Map(DataRow row)
        {
            var courseSession = new CourseSession();

            courseSession.ActivityId = row[ACTIVITYID].ToString();
            courseSession.BookingDisplayName = row[BOOKINGDISPLAYNAME].ToString();
            courseSession.Comments = row[COMMENTS].ToString();
            courseSession.EndDateTime = System.Convert.ToDateTime(row[ENDDATETIME]);
            courseSession.Id = System.Convert.ToInt32(row[ID]);
            courseSession.MaxBookees = System.Convert.ToInt32(row[MAXBOOKEES]);
            courseSession.MergedSlotCount = System.Convert.ToInt32(row[MERGEDSLOTCOUNT]);
            courseSession.MinBookees = System.Convert.ToInt32(row[MINBOOKEES]);
            courseSession.PCID = System.Convert.ToInt32(row[PCID]);
            courseSession.StartDateTime = System.Convert.ToDateTime(row[STARTDATETIME]);
            courseSession.UserId = row[USERID].ToString();
            
            return courseSession;
        }

        /// <summary>
        /// Expects a non-null table; a table with no rows gives an empty list.
        /// </summary>
        public static List<CourseSession> Map(DataTable table)
        {
            var courseSessionList = new List<CourseSession>();
            foreach(DataRow row in table.Rows)
            {
                courseSessionList.Add(Map(row));
            }

            return courseSessionList;
        }
        
        /// <summary>
        /// These fields are not readonly, so reassigning one changes which column every later Map
        /// call reads.
        /// </summary>
        public static string ACTIVITYID = "ActivityID";
        public static string BOOKINGDISPLAYNAME = "BookingDisplayName";
        public static string COMMENTS = "Comments";
        public static string ENDDATETIME = "EndDateTime";
        public static string ID = "ID";
        public static string MAXBOOKEES = "MaxBookees";
        public static string MERGEDSLOTCOUNT = "MergedSlotCount";
        public static string MINBOOKEES = "MinBookees";
        public static string PCID = "PCID";
        public static string STARTDATETIME = "StartDateTime";
        public static string USERID = "UserID";        
    }
}
