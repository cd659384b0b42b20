using System;
using System.Collections.Generic;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness {
    /// <summary>
    /// The CalendarException Class, which represents a one-by-one record in the calendarException table shown in GLImr2k.
    /// Calendar Exception Contains Multiple Timeband schedules
    /// </summary>
    public class CalendarException : BaseBusinessObject {
        #region Local variables
        //local variables - use _variablename (starting with underscore) when using within the CalendarException class
        private string _calendarId = default(string);
        /// <summary>
        /// Only the date part is compared when matching a dated exception. The time of day is
        /// ignored.
        /// </summary>
        private DateTime _cDate = default(DateTime);
        private CalendarExceptionType _recordTypeInd = CalendarExceptionType.DatedSpecialDay;
        private string _timeBandScheduleId = default(string);
        /// <summary>
        /// Null means the bands are not yet loaded. The property getter loads them lazily.
        /// </summary>
        internal List<TimeBandScheduleExceptionDetails> _timeBandScheduleExceptions = default(List<TimeBandScheduleExceptionDetails>);

        /// <summary>
        /// Taken from the details object. When it is null, a new Calendars data layer is created on
        /// each lazy load.
        /// </summary>
        private ICalendars DataCalendars = null;

        #endregion Local variables

        #region Constructors

        /// <summary>
        /// Constructor for CalendarException
        ///   Default Constructor
        /// </summary>
        public CalendarException() {
            Reset();
        }

        /// <summary>
        /// Create Calendar Exception with details
        /// </summary>
        /// <param name="calendarExceptionDetails">Details object containing the parameters to create the object with.</param>
        public CalendarException(CalendarExceptionDetails calendarExceptionDetails) {
            SetDetails(calendarExceptionDetails);
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the CalendarId
        ///   CalendarID is Required
        /// </summary>
        public string CalendarId {
            get { return _calendarId; }
            set { _calendarId = value; }
        }

        /// <summary>
        /// Gets or sets the CDate
        ///   CDate is Required
        /// </summary>
        public DateTime CDate {
            get { return _cDate; }
            set { _cDate = value; }
        }

        /// <summary>
        /// Gets or sets the RecordTypeInd
        ///   RecordTypeInd is Required
        /// </summary>
        public CalendarExceptionType RecordTypeInd {
            get { return _recordTypeInd; }
            set { _recordTypeInd = value; }
        }

        /// <summary>
        /// Gets or sets the TimeBandScheduleId
        ///   TimeBandScheduleID is Required
        /// </summary>
        public string TimeBandScheduleId {
            get { return _timeBandScheduleId; }
            set { _timeBandScheduleId = value; }
        }

        /// <summary>
        /// Gets or sets the TimeBandScheduleExceptions
        ///   Timeband schedules that is a part of the calendar exception.
        ///   TimeBandScheduleExceptions is Required
        /// </summary>
        public List<TimeBandScheduleExceptionDetails> TimeBandScheduleExceptions {
            // The first read hits the data layer. If the data layer returns null, every later read
            // queries it again.
            get { if (_timeBandScheduleExceptions == null) GetTimeBandScheduleExceptions(_timeBandScheduleId); return _timeBandScheduleExceptions; }
            set { _timeBandScheduleExceptions = value; }
        }

        #endregion Public Properties

        #region Public Functions

        /// <summary>
        /// Resets the properties to default values.
        /// </summary>
        public void Reset() {
            //currently this method has no properties to reset
        }

        /// <summary>
        /// Checks if the start time of the given timeBandScheduleExceptionDetails is continuous with the time band end time.
        /// Stores this time als end time.
        /// Loops through all time bands - for each loop sets a new start time.
        /// Checks if the End time is within 1 minute of the new start and then moves to the next start date.
        /// If all time band are within 1 minute of the start time then the band is continuos.
        /// </summary>
        /// <param name="timebandToCheck">TimeBandDetails to check for the length of the gap between the end time of itemTimeBand and start time of a TimeBand. Should be in minutes</param>
        /// <returns>true, if start and end time are continuous else false.</returns>
        public bool IsTimebandContinuos(TimeBandScheduleExceptionDetails timebandToCheck) {
            var itemFound = false;
            foreach (TimeBandScheduleExceptionDetails timebandStart in TimeBandScheduleExceptions) {
                DateTime endTime = timebandStart.EndTime;
                // The check allows exactly one minute between a band's end and the next start. A
                // band ending at 09:59 is continuous with one starting at 10:00.
                TimeSpan tsEndtime = endTime.TimeOfDay.Add(new TimeSpan(0, 1, 0));
                // TimeOfDay is under one day, so adding a minute gives at most exactly one day.
                // Days is therefore never above 1 and this skip never triggers. A band ending at
                // 23:59 produces one day, which cannot equal any TimeOfDay start.
                if (tsEndtime.Days > 1) {
                    // end time shouldn't be second day of the month
                    continue;
                }
                endTime = timebandStart.EndTime;
                // Matching is exact to the tick, so seconds on either time break continuity.
                if (endTime.TimeOfDay.Add(new TimeSpan(0, 1, 0)) == timebandToCheck.StartTime.TimeOfDay) {
                    itemFound = true;
                    break;
                }
            }
            return itemFound;
        }

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// Set the CalendarException Properties from the Data Transfer Object
        /// (i.e. the CalendarException Details)
        /// </summary>
        /// <param name="details">Details object containing the parameters to create the object with.</param>
        private void SetDetails(CalendarExceptionDetails details) {
            _calendarId = details.CalendarId;
            _cDate = details.CDate;
            _recordTypeInd = details.RecordTypeInd;
            _timeBandScheduleId = details.TimeBandScheduleId;
            _dataState = details.DataState;
            DataCalendars = details.DataCalendars;
        }

        /// <summary>
        /// Get the list of time band schedule exceptions for the given Id.
        /// </summary>
        /// <param name="timeBandScheduleId">Id to get the List of TimeBandsScheduleException objects for</param>
        private void GetTimeBandScheduleExceptions(string timeBandScheduleId) {
            ICalendars calendarsDataLayer = DataCalendars ?? new Calendars();
            _timeBandScheduleExceptions = calendarsDataLayer.GetCalendarExceptionTimeBandScheduleExceptions(timeBandScheduleId);
        }

        #endregion Private Functions
    }
}
