/*
 * Reads calendar, time-band schedule exception and booking exception data through stored
 * procedures and maps the rows into transport objects. Each method first calls ResetParameters and
 * binds its own inputs with SetInputParameter. It then runs one procedure via ExecuteStoredProc
 * and reads the result inside a using block, so the reader is disposed when the method returns.
 * Calendar, calendar exception and time-band rows are marked DataState.Loaded.
 * GetBookingExceptions builds plain BookingException results without setting a state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq.SqlClient;
using System.Data.SqlClient;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

// ReSharper disable once CheckNamespace

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// This part has no members; they are listed in ICalendars.cs.
    /// </summary>
    public partial interface ICalendars
    {
    }

    /// <summary>
    /// Class for storing and retrieve Calendars information
    /// </summary>
    internal class Calendars : BaseDataObject, ICalendars
    {
        #region

        public Calendars()
        {
            
        }
        public Calendars(string dbName, string serverName, string userId, string password, bool useTrustedSecurity,
                         string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {}

        #endregion

        /// <summary>
        /// Retrieves the calendar.
        /// </summary>
        /// <param name="calId">The cal id.</param>
        /// <returns></returns>
        public CalendarDetails RetrieveCalendar(string calId)
        {
            ResetParameters();

            SetInputParameter("@CalendarId", SqlDbType.NVarChar, 15, calId);

            using (SqlDataReader reader = ExecuteStoredProc("GCUSP_GetCalendarDetails"))
            {
                // Each row is read as one calendar exception plus the calendar's own columns. The
                // header fields are rewritten on every row, so they end up holding the last row's
                // values.
                var calendar = new CalendarDetails();
                calendar.CalendarExceptions = new List<CalendarExceptionDetails>();
                // With no rows, the result is still a new CalendarDetails with an empty exception
                // list and no CalendarId, and its DataState is never set to Loaded.
                while (reader.Read())
                {
                    calendar.CalendarId = Convert.ToString(reader["CalendarId"]);
                    calendar.Description = Convert.ToString(reader["CalendarDescription"]);
                    calendar.DataState = DataState.Loaded;

                    var exception = new CalendarExceptionDetails();
                    exception.CalendarId = Convert.ToString(reader["CalendarId"]);
                    exception.CDate = Convert.ToDateTime(reader["CDATE"]);
                    // RecordTypeInd is read as an int and cast to CalendarExceptionType, so the
                    // stored numbers must match that enum.
                    exception.RecordTypeInd = (Constants.CalendarExceptionType)Convert.ToInt32(reader["RecordTypeInd"]);
                    exception.TimeBandScheduleId = Convert.ToString(reader["TimeBandScheduleId"]);
                    exception.DataState = DataState.Loaded;

                    calendar.CalendarExceptions.Add(exception);
                }

                // Returning inside the using block disposes the reader before the caller receives
                // the calendar.
                return calendar;
            }
        }


        /// <summary>
        /// Retrieves details of the calendar exception time band schedule exceptions.
        /// </summary>
        /// <param name="timeBandScheduleId">The time band schedule id.</param>
        /// <returns></returns>
        public List<TimeBandScheduleExceptionDetails> GetCalendarExceptionTimeBandScheduleExceptions(string timeBandScheduleId)
        {
            ResetParameters();
            
            SetInputParameter("@TimeBandScheduleId", SqlDbType.NVarChar, 15, timeBandScheduleId);
            using (SqlDataReader reader = ExecuteStoredProc("GCUSP_GetTimeBandScheduleExceptionDetails"))
            {
                // Each row becomes one exception carrying its own new TimeBandDetails and
                // TimeBandScheduleDetails. Rows that share a time band or schedule still get
                // separate objects, not shared references.
                var inExceptions = new List<TimeBandScheduleExceptionDetails>();
                while (reader.Read())
                {
                    var ex = new TimeBandScheduleExceptionDetails();

                    // Convert.ToDateTime throws on DBNull, so both time columns must be filled on
                    // every row.
                    ex.StartTime = Convert.ToDateTime(reader["StartTime"]);
                    ex.EndTime = Convert.ToDateTime(reader["EndTime"]);
                    ex.TimeBand = new TimeBandDetails
                    {
                        RestrictEntryInd = Convert.ToBoolean(reader["RestrictEntryInd"]),
                        Description = Convert.ToString(reader["TimeBandDescription"]),
                        TimeBandId = Convert.ToString(reader["TimeBandId"]),
                        DataState = DataState.Loaded,
                    };
                    ex.TimeBandSchedule = new TimeBandScheduleDetails
                                      {
                                          Description = Convert.ToString(reader["TimeBandScheduleDescription"]),
                                          TimeBandScheduleId = Convert.ToString(reader["TimeBandScheduleId"]),
                                          DataState = DataState.Loaded,
                                      };
                    ex.DataState = DataState.Loaded;

                    inExceptions.Add(ex);
                }

                return inExceptions;
            }

        }



        internal IList<BookingException> GetBookingExceptions(string[] resourceIds, string[] resourceGroupIds, DateTime fromDate, DateTime toDate)
        {
            var results = new List<BookingException>();
            ResetParameters();
            // The id arrays are sent as comma-joined strings, e.g. {"R1","R2"} becomes "R1,R2" and
            // an empty array becomes an empty string. A null array makes string.Join throw
            // ArgumentNullException before the procedure runs.
            SetInputParameter("@ResourceIds", SqlDbType.NVarChar, 4000, string.Join(",", resourceIds));
            SetInputParameter("@ResourceGroupIds", SqlDbType.NVarChar, 4000, string.Join(",", resourceGroupIds));
            // The date range is bound as DateTime parameters, which take no length argument,
            // unlike the string parameters.
            SetInputParameter("@FromDateTime", SqlDbType.DateTime, fromDate);
            SetInputParameter("@ToDateTime", SqlDbType.DateTime, toDate);
            using (SqlDataReader reader = ExecuteStoredProc("GCUSP_GetRestrictEntryTimeBandExceptionsForResourcesAndDates"))
            {
                while (reader.Read())
                {
                    // Each row yields one BookingException whose ResourceProducts holds only that
                    // row's ProductID. Several products for the same ID therefore arrive as
                    // separate entries rather than one merged entry.
                    results.Add(new Transport.ResultObjects.BookingException
                        {
                            StartTime = Convert.ToDateTime(reader["StartDateTime"]),
                            EndTime = Convert.ToDateTime(reader["EndDateTime"]),
                            ID = Convert.ToString(reader["ID"]),
                            Description = Convert.ToString(reader["Description"]),
                            ResourceProducts = new[] { new Product { ID = Convert.ToString(reader["ProductID"]) } }
                        });
                }

            }
            // The list is returned after the using block has disposed the reader; it is empty when
            // no row matches.
            return results;
        }
    }
}
