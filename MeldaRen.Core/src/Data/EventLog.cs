/*
 * Writes event log records and reads them back through stored procedures, using the parameter
 * helpers inherited from BaseDataObject. Every call first runs ResetParameters, then adds its own
 * inputs, then executes, because the parameter list is state held on the object and would
 * otherwise carry over from the previous call. Single events go out in one call. A list of events
 * is written as a batch: the batch is begun under a new GUID, then inserted in comma-joined chunks
 * below MaxVarCharLength, then committed, or rolled back if anything fails. The read methods turn
 * the returned DataTable rows into UserTime, EventLogItem or EventLogDetail objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using System.Text;

namespace MeldaRen.Core.Data
{
    public class EventLog : BaseDataObject, IEventLogData
    {
        /// <summary>
        /// The batch strings use ',' between values, so any comma inside a text value is swapped
        /// for this character before appending; otherwise one value would read as two.
        /// </summary>
        private const char CommaReplaceChar = '~';
        /// <summary>
        /// Upper bound for each comma-joined batch string; it is also the declared size of those
        /// NVarChar parameters in InsertEventLogWorkArray.
        /// </summary>
        private const int MaxVarCharLength = 3999;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventLog"/> class.
        /// </summary>
        public EventLog() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventLog"/> class.
        /// </summary>
        public EventLog(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EventLog"/> class.
        /// </summary>
        /// <param name="shareConnectionWithObject">The share connection with object.</param>
        public EventLog(BaseDataObject shareConnectionWithObject)
            : base(shareConnectionWithObject)
        {
        }

        /// <summary>
        /// Writes the event log.
        /// </summary>
        public bool WriteEventLog(DBEventLogMessage dBEvent)
        {
            // Clears parameters left from an earlier call on this object before this call adds its
            // own set.
            ResetParameters();
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, dBEvent.SiteID);
            // EventID and PcID are sent as SmallInt, so their int values must fit that type's
            // range.
            SetInputParameter("@EventID", SqlDbType.SmallInt, dBEvent.EventID);
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, dBEvent.UserID);
            SetInputParameter("@PCID", SqlDbType.SmallInt, dBEvent.PcID);
            // The long MemberID and BookingID are sent as Int, so they must fit in 32 bits.
            SetInputParameter("@MemberID", SqlDbType.Int, dBEvent.MemberID);
            SetInputParameter("@BookingID", SqlDbType.Int, dBEvent.BookingID);
            SetInputParameter("@Details", SqlDbType.NVarChar, 500, dBEvent.Details);
            SetInputParameter("@TableName", SqlDbType.NVarChar, 50, dBEvent.TableName);
            SetInputParameter("@FieldName", SqlDbType.NVarChar, 100, dBEvent.FieldName);
            SetInputParameter("@FieldFrom", SqlDbType.NVarChar, 500, dBEvent.FieldFrom);
            SetInputParameter("@FieldTo", SqlDbType.NVarChar, 500, dBEvent.FieldTo);

            // With a timestamp set, @EDateTime is added and the WithDateTime procedure runs;
            // otherwise that parameter is left out and the plain procedure runs.
            if (dBEvent.EventDateTime != null)
            {
                SetInputParameter("@EDateTime", SqlDbType.DateTime, dBEvent.EventDateTime);
                ExecuteScalar("GCUSP_WriteEventLogWithDateTime", CommandType.StoredProcedure);
            }
            else
                ExecuteScalar("GCUSP_WriteEventLog", CommandType.StoredProcedure);
            // The scalar result is discarded; the method returns true whenever the execute call
            // returns normally.
            return true;
        }

        [Obsolete("This method is deprecated. Use WriteEventLog(DBEventLogMessage) instead.")]
        public bool WriteEventLog(string siteID, int eventID, string userID, int pcID, long memberID, long bookingID, string details, string tableName, string fieldName, string fieldFrom, string fieldTo)
        {
            // Copies the positional arguments into a message with EventDateTime left null, so the
            // write goes to the procedure variant without a date.
            DBEventLogMessage dbEvent = new DBEventLogMessage()
            {
                SiteID = siteID,
                EventID = eventID,
                UserID = userID,
                PcID = pcID,
                MemberID = memberID,
                BookingID = bookingID,
                Details = details,
                TableName = tableName,
                FieldName = fieldName,
                FieldFrom = fieldFrom,
                FieldTo = fieldTo
            };
            return WriteEventLog(dbEvent);
        }

        [Obsolete("This method is deprecated. Use WriteEventLog(DBEventLogMessage) instead.")]
        public bool WriteEventLog(string siteID, int eventID, string userID, int pcID, long memberID, long bookingID, string details, string tableName, string fieldName, string fieldFrom, string fieldTo, DateTime eventDateTime)
        {
            // Like the other obsolete overload, but it sets EventDateTime, so the write goes
            // through the procedure that takes @EDateTime.
            DBEventLogMessage dbEvent = new DBEventLogMessage()
            {
                SiteID = siteID,
                EventID = eventID,
                UserID = userID,
                PcID = pcID,
                MemberID = memberID,
                BookingID = bookingID,
                Details = details,
                TableName = tableName,
                FieldName = fieldName,
                FieldFrom = fieldFrom,
                FieldTo = fieldTo,
                EventDateTime = eventDateTime
            };
            return WriteEventLog(dbEvent);
        }

        /// <summary>
        /// Writes the event log periodic.
        /// </summary>
        /// <param name="siteID">The site ID.</param>
        /// <param name="eventID">The event ID.</param>
        /// <param name="userID">The user ID.</param>
        /// <param name="pcID">The pc ID.</param>
        /// <param name="memberID">The member ID.</param>
        /// <param name="bookingID">The booking ID.</param>
        /// <param name="details">The details.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fieldFrom">The field from.</param>
        /// <param name="fieldTo">The field to.</param>
        /// <param name="delayMinutes">The delay minutes.</param>
        /// <returns>bool</returns>
        public bool WriteEventLogPeriodic(string siteID, int eventID, string userID, int pcID, long memberID, long bookingID, string details, string tableName, string fieldName, string fieldFrom, string fieldTo, int delayMinutes)
        {
            // Uses the same parameters as a single write plus @Minutes, which carries
            // delayMinutes. This method has no message overload and no date variant.
            ResetParameters();
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteID);
            SetInputParameter("@EventID", SqlDbType.SmallInt, eventID);
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, userID);
            SetInputParameter("@PCID", SqlDbType.SmallInt, pcID);
            SetInputParameter("@Minutes", SqlDbType.Int, delayMinutes);
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);
            SetInputParameter("@Details", SqlDbType.NVarChar, 500, details);
            SetInputParameter("@TableName", SqlDbType.NVarChar, 50, tableName);
            SetInputParameter("@FieldName", SqlDbType.NVarChar, 100, fieldName);
            SetInputParameter("@FieldFrom", SqlDbType.NVarChar, 500, fieldFrom);
            SetInputParameter("@FieldTo", SqlDbType.NVarChar, 500, fieldTo);

            // The scalar result is ignored, and true is returned once the call completes.
            ExecuteScalar("GCUSP_WriteEventLog_Periodic", CommandType.StoredProcedure);
            return true;
        }

        /// <summary>
        /// Writes the event log details for a bunch of events.
        /// </summary>
        /// <param name="siteID">The site ID.</param>
        /// <param name="userID">The user ID.</param>
        /// <param name="memberId">The member id.</param>
        /// <param name="eventTime">The event time.</param>
        /// <param name="pcId">The pc ID.</param>
        /// <param name="events">The events.</param>
        /// <returns></returns>
        public SuccessFailureWithMessage WriteEventLogDetails(string siteID, string userID, long memberId, DateTime eventTime, int pcId, Event[] events)
        {
            // Forwards with an empty table name, which is then sent with every chunk of the batch.
            return WriteEventLogDetails(siteID, userID, memberId, eventTime, pcId, String.Empty, events);
        }

        /// <summary>
        /// Writes the event log details for a bunch of events.
        /// </summary>
        /// <param name="siteID">The site ID.</param>
        /// <param name="userID">The user ID.</param>
        /// <param name="memberId">The member id.</param>
        /// <param name="eventTime">The event time.</param>
        /// <param name="pcId">The pc ID.</param>
        /// <param name="tableName">The table name for each of the events.</param>
        /// <param name="events">The events.</param>
        /// <returns></returns>
        public SuccessFailureWithMessage WriteEventLogDetails(string siteID, string userID, long memberId, DateTime eventTime, int pcId, string tableName, Event[] events)
        {
            // One GUID ties the begin call, every chunk insert and the final commit or rollback to
            // the same batch.
            Guid workBatchId = Guid.NewGuid();

            // The begin procedure's status is checked first. A bad member or site ID returns a
            // failure before anything is inserted, and any other status, Ok included, goes on to
            // insert.
            switch (BeginEventLogWork(workBatchId, memberId, siteID))
            {
                case BeginEventLogWorkStatus.BadMemberId:
                    return new SuccessFailureWithMessage(new ErrorMessage(CustomErrorMessages.IdentifierNotFound, "Member", memberId));

                case BeginEventLogWorkStatus.BadSiteId:
                    return new SuccessFailureWithMessage(new ErrorMessage(CustomErrorMessages.IdentifierNotFound, "Site", siteID));

                default:

                    try
                    {
                        // Five parallel builders each hold one column, so the nth entry in each
                        // belongs to the same event.
                        StringBuilder eventIDs = new StringBuilder();
                        StringBuilder details = new StringBuilder();
                        StringBuilder fieldNames = new StringBuilder();
                        StringBuilder fieldFroms = new StringBuilder();
                        StringBuilder fieldTos = new StringBuilder();

                        // Counts the events in the current chunk so the total can be compared with
                        // the row count the insert reports.
                        int numInBatch = 0;

                        // With an empty array the loop does nothing and the batch is committed
                        // with no inserts. A null array throws inside the try block, so the batch
                        // is rolled back.
                        for (int i = 0; i < events.Length; i++)
                        {
                            Event eventToAdd = events[i];
                            Event nextEvent = null;

                            // The next event's nulls are cleared now because the size check below
                            // reads its string lengths.
                            if (i < events.Length - 1)
                            {
                                nextEvent = events[i + 1];
                                SetNullFieldsEmpty(nextEvent);
                            }

                            // SetNullFieldsEmpty must run before Replace here, which would fail on
                            // a null string.
                            SetNullFieldsEmpty(eventToAdd);

                            // Each value is followed by a comma, so events with IDs 5 and 12 give
                            // "5,12," with a trailing separator.
                            eventIDs.AppendFormat("{0},", (eventToAdd.EventID));
                            details.AppendFormat("{0},", eventToAdd.Detail.Replace(',', CommaReplaceChar));
                            fieldNames.AppendFormat("{0},", eventToAdd.FieldName.Replace(',', CommaReplaceChar));
                            fieldFroms.AppendFormat("{0},", eventToAdd.FieldFrom.Replace(',', CommaReplaceChar));
                            fieldTos.AppendFormat("{0},", eventToAdd.FieldTo.Replace(',', CommaReplaceChar));
                            numInBatch++;

                            // Only checked when a following event exists; the last event takes the
                            // else branch, which always flushes.
                            if (nextEvent != null)
                            // if the next string is longer than the max varchar value, stop and submit the current batch
                            {
                                // Looks ahead one event. For example, if details holds 3900
                                // characters and the next detail has 120, then 3900 + 120 + 1 =
                                // 4021 >= 3999, so the current chunk is sent and the next event
                                // starts a new one. Swapping commas for '~' keeps the same length,
                                // so the raw next value gives the length that will be appended.
                                if (eventIDs.Length + nextEvent.EventID.ToString().Length + 1 >= MaxVarCharLength
                                    || details.Length + nextEvent.Detail.Length + 1 >= MaxVarCharLength
                                    || fieldNames.Length + nextEvent.FieldName.Length + 1 >= MaxVarCharLength
                                    || fieldFroms.Length + nextEvent.FieldFrom.Length + 1 >= MaxVarCharLength
                                    || fieldTos.Length + nextEvent.FieldTo.Length + 1 >= MaxVarCharLength)
                                {
                                    // The insert reports how many rows it added. A count that
                                    // differs from numInBatch throws, and the catch below turns
                                    // that into a rollback of the whole batch.
                                    int checkNumInserted = InsertEventLogWorkArray(workBatchId, siteID, userID, memberId, pcId, eventTime, eventIDs.ToString(), details.ToString(), fieldNames.ToString(), fieldFroms.ToString(), fieldTos.ToString(), tableName);
                                    if (checkNumInserted != numInBatch)
                                    {
                                        throw new Exception("insert mismatch");
                                    }

                                    // The builders and the counter restart empty, so the next
                                    // event begins a fresh chunk under the same batch GUID.
                                    numInBatch = 0;
                                    eventIDs = new StringBuilder();
                                    details = new StringBuilder();
                                    fieldNames = new StringBuilder();
                                    fieldFroms = new StringBuilder();
                                    fieldTos = new StringBuilder();
                                }
                            }
                            else
                            // submit the string because it is the last string
                            {
                                // The last event flushes whatever remains in the builders, even a
                                // chunk holding only that event.
                                int checkNumInserted = InsertEventLogWorkArray(workBatchId, siteID, userID, memberId, pcId, eventTime, eventIDs.ToString(), details.ToString(), fieldNames.ToString(), fieldFroms.ToString(), fieldTos.ToString(), tableName);
                                if (checkNumInserted != numInBatch)
                                {
                                    throw new Exception("insert mismatch");
                                }
                            }
                        }

                        // The commit runs only after every chunk has been inserted and its count
                        // matched.
                        CommitEventLogWork(workBatchId);
                        return new SuccessFailureWithMessage();
                    }
                    catch (Exception)
                    {
                        // Any exception while building or inserting undoes the batch by its GUID.
                        // The caller gets a generic saving error, and the exception itself is not
                        // passed on.
                        RollbackEventLogWork(workBatchId);
                        return new SuccessFailureWithMessage(new ErrorMessage(CustomErrorMessages.ExceptionOccuredWhileSaving, "Event"));
                    }
            }
        }

        /// <summary>
        /// Replaces null strings on the event in place, so the caller's Event objects are changed.
        /// Most events pass through twice, first as the next event and then as the current one, and
        /// the second pass changes nothing.
        /// </summary>
        private void SetNullFieldsEmpty(Event e)
        {
            e.Detail = e.Detail ?? String.Empty;
            e.FieldName = e.FieldName ?? String.Empty;
            e.FieldFrom = e.FieldFrom ?? String.Empty;
            e.FieldTo = e.FieldTo ?? String.Empty;
        }

        /// <summary>
        /// The numbers match the integer that BeginEventLogWork casts from the procedure's scalar
        /// result.
        /// </summary>
        private enum BeginEventLogWorkStatus
        {
            Ok = 0,
            BadMemberId = 1,
            BadSiteId = 2
        }

        private BeginEventLogWorkStatus BeginEventLogWork(Guid workBatchId, long memberId, string siteId)
        {
            ResetParameters();
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteId);
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@WorkBatchID", SqlDbType.UniqueIdentifier, workBatchId);
            var retVal = ExecuteScalar("GCUSP_BeginEventLogWork", CommandType.StoredProcedure);
            // The result is converted through Int16 and then cast. A null result converts to 0,
            // which is Ok. A number not listed becomes an unnamed value and falls to the switch's
            // default branch.
            return (BeginEventLogWorkStatus)Convert.ToInt16(retVal);
        }

        /// <summary>
        /// Sends one chunk of comma-joined columns, and tableName applies to every event in it.
        /// </summary>
        private int InsertEventLogWorkArray(Guid workBatchId, string siteId, string userId, long memberId, int pcId, DateTime logDateTime,
                                            string eventIds, string details, string fieldNames, string fieldFroms, string fieldTos, string tableName)
        {
            ResetParameters();
            SetInputParameter("@WorkBatchID", SqlDbType.UniqueIdentifier, workBatchId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteId);
            SetInputParameter("@EDateTime", SqlDbType.DateTime, logDateTime);
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, userId);
            SetInputParameter("@PCID", SqlDbType.SmallInt, pcId);
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@EventID", SqlDbType.NVarChar, MaxVarCharLength, eventIds);
            SetInputParameter("@Details", SqlDbType.NVarChar, MaxVarCharLength, details);
            SetInputParameter("@FieldName", SqlDbType.NVarChar, MaxVarCharLength, fieldNames);
            SetInputParameter("@FieldFrom", SqlDbType.NVarChar, MaxVarCharLength, fieldFroms);
            SetInputParameter("@FieldTo", SqlDbType.NVarChar, MaxVarCharLength, fieldTos);
            // Unlike the other string parameters, TableName is set without a size.
            SetInputParameter("@TableName", SqlDbType.NVarChar, tableName);

            int insertedCount = 0;
            // ExecuteStoredProc fills insertedCount through the ref argument, and the caller
            // checks that count against the size of the chunk.
            ExecuteStoredProc("GCUSP_InsertEventLogWork", ref insertedCount);

            return insertedCount;
        }

        private void CommitEventLogWork(Guid guid)
        {
            // Finalizes every chunk written under this GUID.
            ResetParameters();
            SetInputParameter("@WorkBatchID", SqlDbType.UniqueIdentifier, guid);
            ExecuteNonQuery("GCUSP_CommitEventLogWork");
        }

        private void RollbackEventLogWork(Guid guid)
        {
            // Discards every chunk written under this GUID. It runs from the catch path, including
            // after a partial set of inserts.
            ResetParameters();
            SetInputParameter("@WorkBatchID", SqlDbType.UniqueIdentifier, guid);
            ExecuteNonQuery("GCUSP_RollbackEventLogWork");
        }

        /// <summary>
        /// Gets the last access times for a certain device and a certain event id.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="pcId">The device id.</param>
        /// <returns></returns>
        internal IList<UserTime> GetLastAccessTimes(int eventId, int pcId)
        {
            ResetParameters();
            SetInputParameter("@PcId", SqlDbType.Int, pcId);
            SetInputParameter("@EventId", SqlDbType.Int, eventId);

            // Each row must have "time" and "userId" columns; the list is sized up front from the
            // row count.
            DataTable timesTable = ExecuteDataTable("GCUSP_GetLastAccessTimes", CommandType.StoredProcedure);

            List<UserTime> times = new List<UserTime>(timesTable.Rows.Count);

            foreach (DataRow r in timesTable.Rows)
            {
                times.Add(new UserTime()
                {
                    Time = Convert.ToDateTime(r["time"]),
                    UserId = Convert.ToString(r["userId"])
                });
            }

            return times;
        }

        public List<EventLogItem> GetEventLogHistory(int memberId, int daysInPast, DateTime? now = null)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@DaysInPast", SqlDbType.Int, daysInPast);
            // @Now is added only when a value is passed, so without one the procedure runs with no
            // @Now parameter at all.
            if (now != null)
                SetInputParameter("@Now", SqlDbType.DateTime, now);

            DataTable eventsTable = ExecuteDataTable("GCUSP_GetEventLogHistory", CommandType.StoredProcedure);

            List<EventLogItem> items = new List<EventLogItem>();
            foreach (DataRow row in eventsTable.Rows)
            {
                // Each row becomes one item, with columns read by name. EventID and zIdentity are
                // converted to Int32, and text columns go through Convert.ToString.
                items.Add(new EventLogItem()
                {
                    EventDateTime = Convert.ToDateTime(row["EDateTime"]),
                    EventDescription = Convert.ToString(row["EventDescription"]),
                    EventId = Convert.ToInt32(row["EventID"]),
                    EventIdName = Convert.ToString(row["EventIDName"]),
                    SiteId = Convert.ToString(row["SiteID"]),
                    SiteDescription = Convert.ToString(row["SiteDescription"]),
                    TableName = Convert.ToString(row["TableName"]),
                    UserId = Convert.ToString(row["UserID"]),
                    UserName = Convert.ToString(row["UserName"]),
                    ZIdentity = Convert.ToInt32(row["zIdentity"])
                });
            }
            return items;
        }

        public EventLogDetail GetEventLogDetail(int zIdentity)
        {
            ResetParameters();
            SetInputParameter("@ZIdentity", SqlDbType.Int, zIdentity);

            DataTable detailsTable = ExecuteDataTable("GCUSP_GetEventLogDetails", CommandType.StoredProcedure);
            // A detail is returned only when exactly one row comes back. No table, no rows or
            // several rows all give null.
            if (detailsTable != null && detailsTable.Rows != null && detailsTable.Rows.Count == 1)
            {
                DataRow row = detailsTable.Rows[0];

                return new EventLogDetail()
                {
                    ZIdentity = Convert.ToInt32(row["zIdentity"]),
                    EventDateTime = Convert.ToDateTime(row["EDateTime"]),
                    UserId = Convert.ToString(row["UserID"]),
                    UserName = Convert.ToString(row["UserName"]),
                    PcId = Convert.ToInt32(row["PCID"]),
                    SiteDescription = Convert.ToString(row["SiteDescription"]),
                    EventId = Convert.ToInt32(row["EventID"]),
                    SystemTextDescription = Convert.ToString(row["SystemTextDescription"]),
                    SystemTextAdditionsDescription = Convert.ToString(row["SystemTextAdditionsDescription"]),
                    TableName = Convert.ToString(row["TableName"]),
                    Detail = Convert.ToString(row["Detail"]),
                    FieldName = Convert.ToString(row["FieldName"]),
                    FieldFrom = Convert.ToString(row["FieldFrom"]),
                    FieldTo = Convert.ToString(row["FieldTo"])
                };
            }
            return null;
        }
    }
}
