using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using System;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Storage contract for reading and writing event log entries.
    /// </summary>
    public interface IEventLogData
        : IBaseDataObject
    {
        /// <summary>
        /// Reaches daysInPast days back from now; when now is null the implementation chooses the
        /// reference time.
        /// </summary>
        List<EventLogItem> GetEventLogHistory(int memberId, int daysInPast, DateTime? now = null);
        /// <summary>
        /// Fetches a single event log entry by its identity.
        /// </summary>
        EventLogDetail GetEventLogDetail(int zIdentity);
        /// <summary>Write the supplied entry into the D/B EventLog file</summary>
        /// <returns>Return True/False to indicate success/fail</returns>
        bool WriteEventLog(string siteID, int eventID, string userID, int pcID, long memberID, long bookingID, string details, string tableName, string fieldName, string fieldFrom, string fieldTo);
        /// <summary>
        /// Overload of WriteEventLog that takes an explicit eventDateTime for the entry.
        /// </summary>
        bool WriteEventLog(string siteID, int eventID, string userID, int pcID, long memberID, long bookingID, string details, string tableName, string fieldName, string fieldFrom, string fieldTo, DateTime eventDateTime);
        /// <summary>Write the supplied member's event details into the D/B EventLog file</summary>        
        SuccessFailureWithMessage WriteEventLogDetails(string siteID, string userID, long memberId, DateTime eventTime, int pcId, string tableName, Event[] events);
    }
}
