/*
 * Reads a member's attendance records through stored procedures and maps the returned rows into
 * transport objects. Each public method clears the inherited parameter set, adds its inputs, and
 * runs a procedure through the base class. The resulting DataTable then goes to a private
 * converter, or is mapped inline for the summary. Both history methods call
 * GCUSP_GetAttendanceHistory with identical parameters and differ only in how rows are shaped. The
 * detail shape also reads SiteName, EntryPointDesc and Duration. The summary method calls
 * GCUSP_GetAttendanceSummary and reads only its first row.
 */
using System;
using System.Data.SqlClient;
using MeldaRen.Core.Transport.ResultObjects;
using System.Data;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
	public class Attendance : BaseDataObject, IAttendanceData
	{
		#region Constructors
		public Attendance()
		{
		}

		/// <summary>
		/// Passes the connection settings straight to BaseDataObject; the parameterless constructor
		/// above adds nothing of its own.
		/// </summary>
		public Attendance(string dbName, string serverName, string userId, string password, 
			bool useTrustedSecurity, string applicationName) : base(dbName, serverName, userId, password,
			useTrustedSecurity, applicationName)
		{	
		}
		#endregion

        #region Public Methods

		public Transport.ResultObjects.Attendance[] GetAttendanceHistory(
            int memberID, DateTime? startDateTime, DateTime? endDateTime, string siteID)
		{
            // Runs before any parameter is added, so the procedure receives only the inputs set in
            // this call.
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteID);
                
            // When no start is given, no @StartDateTime parameter is added at all, unlike the end
            // date below.
            if (startDateTime.HasValue)
            {
                SetInputParameter("@StartDateTime", SqlDbType.DateTime, startDateTime);
            }
               
			// A missing end date is still sent, as SQL NULL, so @EndDateTime is always present on
			// the command.
			if (endDateTime == null)
			{
			   SetInputParameter("@EndDateTime", SqlDbType.DateTime, System.Data.SqlTypes.SqlDateTime.Null);
			}
			else
			{
				SetInputParameter("@EndDateTime", SqlDbType.DateTime, endDateTime.Value);
			}

            DataTable attendanceDataTable = ExecuteDataTable("GCUSP_GetAttendanceHistory", CommandType.StoredProcedure);

            // The converter iterates the table's rows directly, so it needs a non-null table; a
            // table with no rows gives an empty array.
            return ConvertDataTableToAttendanceHistory(attendanceDataTable);
		}

        /// <summary>
        /// Uses the same procedure and parameters as GetAttendanceHistory, so its result set must
        /// also carry the SiteName, EntryPointDesc and Duration columns read by the detail
        /// converter.
        /// </summary>
        public AttendanceDetails[] GetAttendanceDetailHistory(
           int memberID, DateTime? startDateTime, DateTime? endDateTime, string siteID)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteID);

            if (startDateTime.HasValue)
            {
                SetInputParameter("@StartDateTime", SqlDbType.DateTime, startDateTime);
            }

            if (endDateTime == null)
            {
                SetInputParameter("@EndDateTime", SqlDbType.DateTime, System.Data.SqlTypes.SqlDateTime.Null);
            }
            else
            {
                SetInputParameter("@EndDateTime", SqlDbType.DateTime, endDateTime.Value);
            }

            DataTable attendanceDataTable = ExecuteDataTable("GCUSP_GetAttendanceHistory", CommandType.StoredProcedure);

            return ConvertDataTableToAttendanceDetailHistory(attendanceDataTable);
        }

		public AttendanceSummary GetAttendanceSummary(int memberID, string siteID)
		{
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteID);

			DataTable attendanceDataTable = ExecuteDataTable("GCUSP_GetAttendanceSummary", CommandType.StoredProcedure);

			AttendanceSummary attendanceSummary = null;

			// Returns null when the procedure yields no table or no rows; otherwise only row 0 is
			// mapped and any further rows are ignored.
			if (attendanceDataTable != null && attendanceDataTable.Rows.Count > 0)
			{
				attendanceSummary = new AttendanceSummary();
				
				// A NULL count leaves that property at whatever value a new AttendanceSummary
				// holds.
				if (!attendanceDataTable.Rows[0].IsNull("LastThirtyDayVisits")) attendanceSummary.LastThirtyDayVisits = Convert.ToInt32(attendanceDataTable.Rows[0]["LastThirtyDayVisits"]);
				if (!attendanceDataTable.Rows[0].IsNull("LastSixMonthVisits"))  attendanceSummary.LastSixMonthVisits = Convert.ToInt32(attendanceDataTable.Rows[0]["LastSixMonthVisits"]);
				if (!attendanceDataTable.Rows[0].IsNull("LastYearVisits"))      attendanceSummary.LastYearVisits = Convert.ToInt32(attendanceDataTable.Rows[0]["LastYearVisits"]);
			}

			return attendanceSummary;
		}
        #endregion

        #region private methods

		/// <summary>
		/// Builds one Attendance per row, in row order. SiteID is read without a NULL check, so a
		/// DBNull there becomes an empty string. Every other column is assigned only when it is not
		/// NULL.
		/// </summary>
		private MeldaRen.Core.Transport.ResultObjects.Attendance[] ConvertDataTableToAttendanceHistory(DataTable attendanceDataTable)
		{
			List<Transport.ResultObjects.Attendance> attendances = 
                new List<Transport.ResultObjects.Attendance>();

			foreach (DataRow row in attendanceDataTable.Rows)
			{
				Transport.ResultObjects.Attendance attendance = new Transport.ResultObjects.Attendance();

                attendance.SiteID = Convert.ToString(row["SiteID"]);

				if (!row.IsNull("ADateTime"))
				{
                    DateTime attDateTime = Convert.ToDateTime(row["ADateTime"]);

                    attendance.ADateTime = attDateTime;
				}
					
				if (!row.IsNull("EntryPointID"))
				{
                    string entryPointTime = Convert.ToString(row["EntryPointID"]);

                    attendance.EntryPointID = entryPointTime;
				}

				// DataRow column lookup falls back to a case-insensitive match, so "MemberId" also
				// finds a column named MemberID.
				if (!row.IsNull("MemberId"))   
				{
                    int memberId = Convert.ToInt32(row["MemberId"]);
                    attendance.MemberID = memberId;
				}
					
				if (!row.IsNull("SwipeID"))
				{
                    string swipeId = Convert.ToString(row["SwipeID"]);
                    attendance.SwipeID = swipeId;
				}

				attendances.Add(attendance);
			}
	
			return attendances.ToArray();
		}

        private AttendanceDetails[] ConvertDataTableToAttendanceDetailHistory(DataTable attendanceDataTable)
        {
            List<AttendanceDetails> attendances = new List<AttendanceDetails>();

            foreach (DataRow row in attendanceDataTable.Rows)
            {
                AttendanceDetails details = new AttendanceDetails();
                // The attendance values are written through the object that details exposes rather
                // than through a separately created Attendance.
                MeldaRen.Core.Transport.ResultObjects.Attendance attendance = details.Attendance;
                attendance.SiteID = Convert.ToString(row["SiteID"]);
                // SiteName and EntryPointDesc are read without a NULL check: a DBNull becomes an
                // empty string, and a missing column throws.
                details.SiteDescription = Convert.ToString(row["SiteName"]);
                details.EntryPointDescription = Convert.ToString(row["EntryPointDesc"]);


                // Duration is optional; when it is NULL the property keeps its default.
                if (!row.IsNull("Duration")) details.Duration = Convert.ToInt32(row["Duration"]);
                if (!row.IsNull("ADateTime"))
                {
                    DateTime attDateTime = Convert.ToDateTime(row["ADateTime"]);

                    attendance.ADateTime = attDateTime;
                }

                if (!row.IsNull("EntryPointID"))
                {
                    string entryPointTime = Convert.ToString(row["EntryPointID"]);

                    attendance.EntryPointID = entryPointTime;
                }

                if (!row.IsNull("MemberId"))
                {
                    int memberId = Convert.ToInt32(row["MemberId"]);
                    attendance.MemberID = memberId;
                }

                if (!row.IsNull("SwipeID"))
                {
                    string swipeId = Convert.ToString(row["SwipeID"]);
                    attendance.SwipeID = swipeId;
                }

                attendances.Add(details);
            }

            return attendances.ToArray();
        }

        #endregion

    }

		
}
