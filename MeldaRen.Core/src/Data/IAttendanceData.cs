/*
 * Declares member attendance queries by member and site: a history, a detailed history and a
 * summary.
 */
using System;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport.ResultObjects;


namespace MeldaRen.Core.Data
{
    public interface IAttendanceData : IBaseDataObject
    {
        /// <summary>
        /// Both date bounds are nullable, so either may be passed as null.
        /// </summary>
        Transport.ResultObjects.Attendance[] GetAttendanceHistory(int memberID, DateTime? startDateTime, DateTime? endDateTime, string siteID);
        AttendanceDetails[] GetAttendanceDetailHistory(int memberID, DateTime? startDateTime, DateTime? endDateTime, string siteID);
        AttendanceSummary GetAttendanceSummary(int memberID, string siteID);
    }

}
