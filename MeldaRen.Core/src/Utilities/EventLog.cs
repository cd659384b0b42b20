using System;
using System.Data.SqlClient;
using System.Management;
using MeldaRen.Core.Data;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport;
using System.Collections.Generic;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport.QueryObjects;

namespace MeldaRen.Core.Utilities
{
    /// <summary>
    /// This class writes Event logs to database
    /// </summary>
    public class EventLog : IEventLogService
    {
        /// <summary>
        /// Writes with empty table, field and before/after values for events that are not field
        /// changes.
        /// </summary>
        public bool WriteEventLog(string siteID,int eventID, string userID, int pcID, long memberID, long bookingID, string details)
        {
            return WriteEventLog(siteID, eventID, userID, pcID, memberID, bookingID, details, "", "", "", "");
        }
        
        /// <summary>
        /// Writes the Event Log
        /// </summary>
        /// <param name="siteID">The site id</param>
        /// <param name="eventID">The event id to be written against</param>
        /// <param name="userID">The user id</param>
        /// <param name="pcID">The pc id</param>
        /// <param name="memberID">The member id</param>
        /// <param name="bookingID">The booking id</param>
        /// <param name="details">Details of the event logged</param>
        /// <param name="tableName">Table name related to event</param>
        /// <param name="fieldName">Field name related to event</param>
        /// <param name="fieldFrom">Field value before change</param>
        /// <param name="fieldTo">Field value after the change </param>
        /// <returns>Success or failure</returns>
        public bool WriteEventLog(string siteID, int eventID, string userID, int pcID, long memberID,
            long bookingID, string details, string tableName, string fieldName, string fieldFrom, string fieldTo)
        {
            // Opened per call and disposed after the write, so nothing is held between calls.
            using (MeldaRen.Core.Data.EventLog eventLog = new MeldaRen.Core.Data.EventLog())
            {
                return eventLog.WriteEventLog(siteID, eventID, userID, pcID, memberID, bookingID, 
                details,tableName, fieldName, fieldFrom, fieldTo);
            }
        }

        /// <summary>
        /// Same as above, with the event time supplied by the caller instead of left to the data
        /// layer.
        /// </summary>
        public bool WriteEventLog(string siteID, int eventID, string userID, int pcID, long memberID,
           long bookingID, string details, string tableName, string fieldName, string fieldFrom, string fieldTo, DateTime eventDateTime)
        {
            using (MeldaRen.Core.Data.EventLog eventLog = new MeldaRen.Core.Data.EventLog())
            {
                return eventLog.WriteEventLog(siteID, eventID, userID, pcID, memberID, bookingID,
                details, tableName, fieldName, fieldFrom, fieldTo, eventDateTime);
            }
        }
        
        public WriteEventLogResponse WriteEventLogDetails(WriteEventLogRequest logDetails)
        {
            SuccessFailureWithMessage resultSF;
            DateTime EventDateTime;
            // A missing event time falls back to local server time, not UTC.
            EventDateTime = (logDetails.EventDateTime != null) ? (DateTime)logDetails.EventDateTime : DateTime.Now;

            using (MeldaRen.Core.Data.EventLog EventLog = new Data.EventLog())
            {
                // Casts on MemberID and PCID throw InvalidOperationException if the request leaves
                // them null, because unlike EventDateTime they are not defaulted.
                resultSF = EventLog.WriteEventLogDetails(logDetails.SiteID, logDetails.UserID, (long)logDetails.MemberID, EventDateTime, (int)logDetails.PCID, logDetails.Events);                    
            }
            return new MeldaRen.Core.Transport.ResultObjects.WriteEventLogResponse(resultSF);
        }

        /// <summary>
        /// This method will take event id and pc id, then return the last access times recorded for this event on this PC.
        /// </summary>
        public IList<UserTime> GetLastAccessTimes(int eventId, int pcId)
        {
            // The list is returned after the data object is disposed, so it must already be fully
            // read and not evaluated lazily.
            using (var eventLog = new Data.EventLog())
            {
                return eventLog.GetLastAccessTimes(eventId, pcId);
            }
        }
    }
}
