using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Buisness {
    /// <summary>
    /// Calendar Buisness Object.
    /// </summary>
    public class Calendar : BaseBusinessObject, ICalendar {
        #region Local variables
        //local variables - use _variablename (starting with underscore) when using within the Calendar class
        private string _description = default(string);
        private string _calendarId = default(string);
        /// <summary>
        /// Keyed by record type. Each weekday type maps to a list of weekly rules, and the
        /// Exception type holds dated overrides. Lookups assume the dictionary has been set by Load
        /// or by the exceptions constructor.
        /// </summary>
        private Dictionary<CalendarExceptionType, List<CalendarException>> _calendarExceptions = default(Dictionary<CalendarExceptionType, List<CalendarException>>);
        #endregion Local variables

        /// <summary>
        /// Gets or Sets the CalendarData Interface. This object will stub out the data layer should you wish to pass a mocked object from unit tests
        /// </summary>
        /// <remarks>DO NOT SET THIS OBJECT IN PRODUCTION CODE. IT WILL OVERWRITE THE DATA LAYER HOOK UP AND RESULT IN INCORRECT DATA BEING SAVED</remarks>
        public ICalendars CalendarData { get; set; }

        #region Constructors

        /// <summary>
        /// Constructor for Calendar
        ///   Default Constructor
        /// </summary>
        public Calendar() {
            // This constructor never fills _calendarExceptions, so every lookup method would
            // dereference null until the exceptions are assigned some other way.
            Reset();
        }

        /// <summary>
        /// Constructor for Calendar
        ///   Create Calendar With Calendar Id
        /// </summary>
        /// <param name="calId">calendarID - Required</param>
        public Calendar(string calId) {
            _calendarId = calId;
            Load();
        }

        /// <summary>
        /// Overload Constructor for Calendar
        ///	  Create and Load From Calendar Data. Use the Default Calendar Id
        ///	  DO NOT USE THIS IN PRODUCTION CODE
        /// </summary>
        public Calendar(ICalendars calendarData) {
            // No Load here, so _calendarExceptions stays null. The injected data layer is only
            // used if Load runs later through another path.
            CalendarData = calendarData;
        }

        /// <summary>
        /// Overload Constructor for Calendar
        ///   Create and Load From Calendar Data
        ///   DO NOT USE THIS IN PRODUCTION CODE
        /// </summary>
        /// <param name="calId">calendarID - Required</param>
        /// <param name="calendarData">calendarData - Required</param>
        public Calendar(string calId, ICalendars calendarData) {
            _calendarId = calId;
            CalendarData = calendarData;
            // CalendarData must be set before Load, because Load falls back to a new Calendars
            // data layer only when this property is null.
            Load();
        }

        /// <summary>
        /// Constructor for Calendar
        ///   Create the calendar Directly from Exceptions
        /// </summary>
        /// <param name="calendarExceptions">calendarExceptions - Required</param>
        public Calendar(Dictionary<CalendarExceptionType, List<CalendarException>> calendarExceptions) {
            // The caller's dictionary is stored as is, not copied. Later changes to it by the
            // caller show up in this calendar.
            _calendarExceptions = calendarExceptions;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Description
        /// </summary>
        public string Description {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Gets or sets the CalendarId
        /// </summary>
        public string CalendarId {
            get { return _calendarId; }
            set { _calendarId = value; }
        }

        #endregion

        #region Public Functions

        public void Reset() {
            //currently this method has no properties to reset
        }

        /// <summary>
        /// Checks if the timeband schedule assigned to the calendar on the Date of the Start Time of the appointment is 
        /// Available to book.
        /// </summary>
        /// <param name="startTime">Start Time of the appointment</param>
        /// <param name="endTime">End Time of the appointment</param>
        /// <param name="checkRestriction">true, if to check TakeApptInd for the fit TimeBands, else false.</param>
        /// <returns>true, if Timeband schedule is available for the Start Time; else false</returns>
        public bool IsTimeAvailable(DateTime startTime, DateTime endTime, bool checkRestriction) {
            var isTimeAvailable = false;

            // Only the start date picks the schedule. An appointment that crosses midnight is
            // still judged against the start day's bands, by time of day only.
            CalendarException timebandSchedule = this.GetTimeBandScheduleExceptionsFromDate(startTime.Date);

            if (timebandSchedule != null) {
                isTimeAvailable = IsScheduleAvailable(startTime, endTime, timebandSchedule, checkRestriction);
            }
            return isTimeAvailable;
        }

        /// <summary>
        /// Checks if any part of the timeband schedule, assigned to the calendar on the Date of the Start Time of the appointment, is 
        /// Available to book. If any part of the given appointment time aligns with the timeband schedule then assume the time is available.
        /// Assumes that the timeband schedules do not overlap with each other.
        /// </summary>
        /// <param name="startTime">Start Time of the appointment.</param>
        /// <param name="endTime">End Time of the appointment.</param>
        /// <param name="checkRestriction">true, if to check TakeApptInd for the overlap TimeBands, else false.</param>
        /// <returns>true, if Timeband schedule is available for any part of the timeband schedule; else false</returns>
        public bool IsAnyPartOfTimeAvailable(DateTime startTime, DateTime endTime, bool checkRestriction) {
            var isAnyPartOfTimeAvailable = false;

            // As in IsTimeAvailable, the schedule comes from the start date alone, and both ends
            // are compared as times of day.
            CalendarException timebandSchedule = this.GetTimeBandScheduleExceptionsFromDate(startTime.Date);

            if (timebandSchedule != null) {
                isAnyPartOfTimeAvailable = IsAnyPartOfScheduleAvailable(startTime, endTime, timebandSchedule, checkRestriction);
            }
            return isAnyPartOfTimeAvailable;
        }

        /// <summary>
        /// Checks if the time band schedule assigned to the calendar is Available to book.
        /// This overloaded method ignores the TakeApptInd of the timeband.
        /// </summary>
        /// <param name="startTime">Start Time of the appointment</param>
        /// <param name="endTime">End Time of the appointment</param>
        /// <returns>true, if Time is available for the Start Time</returns>
        public bool IsTimeAvailable(DateTime startTime, DateTime endTime) {
            return this.IsTimeAvailable(startTime, endTime, false);
        }

        /// <summary>
        /// Checks if the given time lies within the time band schedule assigned to the calendar on that date.
        /// This overloaded method ignores the TakeApptInd of the timeband.
        /// </summary>
        /// <param name="time">Time that to be checked for Availability</param>
        /// <returns>true, if Time is available</returns>
        public bool IsTimeAvailable(DateTime time) {
            // A zero-length range, so the time only has to fall inside a band, inclusive of both
            // band edges.
            return this.IsTimeAvailable(time, time);
        }

        /// <summary>
        /// Returns the object containing the timeband information for the time that is given.
        /// For example: If user is asking for "Time X", e.g. 2013/04/26 10:40 or 2012/05/28 15:10,
        /// the API will extract the time alone(e.g. 10:40 or 15:10) and will get the details from the calendar or timeband.
        /// </summary>
        /// <param name="time">Time. Precise value, the exact minute. No rounding down</param>
        /// <returns>The timeband in the details object, null, if there is no timeband for the given time.</returns>
        public TimeBandDetails GetTimeBandFromTime(DateTime time) {
            TimeBandDetails timeBandDetails = null;
            TimeBandScheduleExceptionDetails details = this.GetTimeBandExceptionFromTime(time);
            if (details != null) {
                timeBandDetails = details.TimeBand;
            }
            return timeBandDetails;
        }

        /// <summary>
        /// Returns the object containing the timeband information for the time that is given. 
        /// </summary>
        /// <param name="startTime">Start Time</param>
        /// <param name="endTime">End Time. The time has to be precise value (down to the minute). </param>
        /// <returns> List of all timebands within the given time period; an empty list, if there are no timebands within the time period</returns>
        public List<TimeBandDetails> GetTimeBandsWithinTime(DateTime startTime, DateTime endTime) {
            List<TimeBandDetails> timeBandDetails = null;
            List<TimeBandScheduleExceptionDetails> details = this.GetTimeBandExceptionsWithinTime(startTime, endTime);
            if (details != null) {
                // The list returned by GetTimeBandExceptionsWithinTime is never null, so this
                // always yields a list. It is empty when no band matches.
                timeBandDetails = details.Select(p => p.TimeBand).ToList();
            }
            return timeBandDetails;
        }

        /// <summary>
        /// Returns the List of TimeBandScheduleException objects that is within the given StartTime and EndTime.
        /// Cross checks the time of day of the given times with the TimeBandScheduleExceptions of the start date;
        /// a timeband is included
        /// 1. if it contains the given start time or
        /// 2. if it contains the given end time
        /// 
        /// Sorts the timebands based on the Start time
        /// </summary>
        /// <param name="startTime">Start Time.</param>
        /// <param name="endTime">End Time. Precise value (the exact minute .No rounding down</param>
        /// <returns>List of TimeBandScheduleExceptions within the given time frame; else an empty list</returns>
        public List<TimeBandScheduleExceptionDetails> GetTimeBandExceptionsWithinTime(DateTime startTime, DateTime endTime) {
            var result = new List<TimeBandScheduleExceptionDetails>();
            CalendarException timeBandSchedule = this.GetTimeBandScheduleExceptionsFromDate(startTime.Date);

            if (timeBandSchedule != null) {
                foreach (TimeBandScheduleExceptionDetails exceptionTimeBand in timeBandSchedule.TimeBandScheduleExceptions) {
                    // A band is kept only if it contains the start or the end. A band lying wholly
                    // inside the span is left out, for example a 10:00-10:30 band inside a
                    // 09:00-12:00 request. Both comparisons are inclusive.
                    if ((exceptionTimeBand.StartTime.TimeOfDay <= startTime.TimeOfDay && exceptionTimeBand.EndTime.TimeOfDay >= startTime.TimeOfDay) ||
                        (exceptionTimeBand.StartTime.TimeOfDay <= endTime.TimeOfDay && exceptionTimeBand.EndTime.TimeOfDay >= endTime.TimeOfDay)) {
                        result.Add(exceptionTimeBand);
                    }
                }
            }

            // OrderBy is a stable sort, so bands with the same start time keep their schedule
            // order.
            var orderedResult = result.OrderBy(p => p.StartTime.TimeOfDay).ToList();

            return orderedResult;
        }

        /// <summary>
        /// Returns the TimeBandScheduleException object that is within the given time and null, if there is no TimeBandScheduleException within the time.
        /// 
        /// </summary>
        /// <remarks>
        /// This will first wirk out the CalendarException based upon the CdaTe and then work out the TimeBandScheduleException based upon the time
        /// </remarks>
        /// <param name="time">Time. Precise value (the exact minute .No rounding down</param>
        /// <returns>TimeBandScheduleException of the given time</returns>
        public TimeBandScheduleExceptionDetails GetTimeBandExceptionFromTime(DateTime time) {
            //Get the timeband schedule by DateTime
            TimeBandScheduleExceptionDetails timeBandScheduleExcetpion = null;

            CalendarException timeBandSchedule = this.GetTimeBandScheduleExceptionsFromDate(time.Date);

            if (timeBandSchedule != null) {
                foreach (TimeBandScheduleExceptionDetails exceptionTimeBand in timeBandSchedule.TimeBandScheduleExceptions) {
                    // There is no break, so if bands overlap the last matching band wins. When an
                    // end time equals the next band's start time, the later band is returned.
                    if (exceptionTimeBand.StartTime.TimeOfDay <= time.TimeOfDay && exceptionTimeBand.EndTime.TimeOfDay >= time.TimeOfDay) timeBandScheduleExcetpion = exceptionTimeBand;
                }
            }
            return timeBandScheduleExcetpion;
        }

        /// <summary>
        /// Check a flag to work out which type the TimeBandSchedule is (Date , WeekDay)
        /// and returns the timeBand schedule to the given date
        /// </summary>
        /// <param name="selectedDate">Selected Date for getting TimeBandSchedule</param>
        /// <returns>TimeBandSchedule Object for the given date. Null if not found</returns>
        public CalendarException GetTimeBandScheduleExceptionsFromDate(DateTime selectedDate) {
            CalendarException timeBandScheduleException = null;
            bool exceptionExist = false;
            List<CalendarException> calExceptions;
            // TryGetValue leaves calExceptions null when no Exception entry exists. The null check
            // below relies on that.
            _calendarExceptions.TryGetValue(CalendarExceptionType.Exception, out calExceptions);

            if (calExceptions != null) {
                if ((from item in calExceptions where item.CDate.Date == selectedDate.Date select item).Count() > 0) {
                    exceptionExist = true;
                }
            }

            // This starts as true so that, with no dated exception, only !exceptionExist decides
            // whether to fall back to the weekday rules.
            bool restrictEntryIndExists = true;
            CalendarException origException = null;
            if (exceptionExist) {
                // With several exceptions on the same date, only the first in list order is used.
                timeBandScheduleException = calExceptions.Find(item => item.CDate.Date == selectedDate.Date);
                origException = timeBandScheduleException;
                restrictEntryIndExists = timeBandScheduleException.TimeBandScheduleExceptions.Any(t => t.TimeBand.RestrictEntryInd);
            }
            // The weekday rule is consulted when there is no dated exception, or when the dated
            // exception has no band with RestrictEntryInd set.
            if (!exceptionExist || !restrictEntryIndExists) {
                _calendarExceptions.TryGetValue(GetCalendarExceptionTypeFromDayOfWeek(selectedDate.DayOfWeek), out calExceptions);
                if (calExceptions != null && calExceptions.Count > 0) {
                    // Prefer the first weekday rule that has a restricted band. Otherwise take the
                    // first rule in the list.
                    timeBandScheduleException = calExceptions.FirstOrDefault(c => c.TimeBandScheduleExceptions.Exists(t => t.TimeBand.RestrictEntryInd));
                    timeBandScheduleException = timeBandScheduleException ?? calExceptions[0];
                }
                // The dated exception is kept unless the weekday rule offers a restricted band. So
                // a restricted band wins over an unrestricted one, and the dated entry wins ties.
                // This dereferences timeBandScheduleException, which is non-null here because it
                // was set from origException above.
                if (exceptionExist) {
                    if (!timeBandScheduleException.TimeBandScheduleExceptions.Any(t => t.TimeBand.RestrictEntryInd))
                        timeBandScheduleException = origException;
                }
            }
            return timeBandScheduleException;
        }

        /// <summary>
        /// Checking the start time is misaligned with the actual scheduling 
        /// </summary>
        /// <param name="startFrequency">Start frequency in minutes in a query string</param>
        /// <returns>Returns true if time bands start time aligning with the actual scheduling, otherwise false</returns>
        public bool AreStartTimesAligned(int startFrequency) {
            // Dated special days before today are excluded by GetAllCalendarExceptions.
            var calendarExceptions = GetAllCalendarExceptions();
            for (int i = 0; i < calendarExceptions.Count; i++) {
                for (int j = i + 1; j < calendarExceptions.Count; j++) {
                    var lowerBandTimeInMinutes = GetStartTimeInMinutes(calendarExceptions[i]);
                    var higherBandTimeInMinutes = GetStartTimeInMinutes(calendarExceptions[j]);
                    // A start time of 0 minutes is treated as "no bands" and skipped, so a band
                    // starting at midnight is ignored too. Example: starts of 540 and 570 with
                    // frequency 15 give a difference of -30, and -30 % 15 is 0, so they are
                    // aligned. A startFrequency of 0 throws DivideByZeroException once two
                    // non-zero starts are compared.
                    if (lowerBandTimeInMinutes != 0 && higherBandTimeInMinutes != 0 && (lowerBandTimeInMinutes - higherBandTimeInMinutes) % startFrequency != 0) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the calendar exception start time in minutes
        /// </summary>
        /// <param name="ce">Calendar exception</param>
        /// <returns>Returns in minutes otherwise 0</returns>
        public int GetStartTimeInMinutes(CalendarException ce) {
            if (ce == null || ce.TimeBandScheduleExceptions == null || ce.TimeBandScheduleExceptions.Count == 0) {
                return 0;
            }

            DateTime minStartTime = ce.TimeBandScheduleExceptions.Min(tb => tb.StartTime);
            // Seconds are dropped. For example, a band starting at 09:30 gives 570.
            return (minStartTime.Hour * 60) + minStartTime.Minute;
        }
        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// Returns all calendar exceptions of the calendar.
        /// RecordTypeInd = 0 is "Dated Special Days". For those records, the date has to be todays date and greater.
        /// Records of every other RecordTypeInd are always included.
        /// </summary>
        /// <returns>List of Calendar exceptions.</returns>
        private List<CalendarException> GetAllCalendarExceptions() {
            var calExceptions = new List<CalendarException>();

            foreach (CalendarExceptionType recordTypeInd in _calendarExceptions.Keys) {
                var calendarExceptionList = _calendarExceptions[recordTypeInd];
                if (calendarExceptionList != null) {
                    foreach (CalendarException calendarException in calendarExceptionList) {
                        if (calendarException != null) {
                            // A dated special day is kept when its date is today or later. Every
                            // other record type is always kept.
                            if ((recordTypeInd == CalendarExceptionType.DatedSpecialDay && calendarException.CDate >= DateTime.Now.Date) || recordTypeInd != CalendarExceptionType.DatedSpecialDay) {
                                calExceptions.Add(calendarException);
                            }
                        }
                    }
                }
            }

            return calExceptions;
        }

        internal IList<BookingException> GetBookingExceptions(string[] resourceIds, string[] resourceGroupIds, DateTime fromDate, DateTime toDate) {
            // Always uses a fresh Calendars data layer and disposes it, ignoring CalendarData.
            using (var calendarData = new Calendars()) {
                return calendarData.GetBookingExceptions(resourceIds, resourceGroupIds, fromDate, toDate);
            }
        }

        /// <summary>
        /// determines Calendar Exception Type from the Day of week.
        /// GL enum is 1 based, .NET day of week enum is 0 based.
        /// </summary>
        /// <param name="day">DayofWeek</param>
        /// <returns>CalendarExceptionType</returns>
        private static CalendarExceptionType GetCalendarExceptionTypeFromDayOfWeek(DayOfWeek day) {
            // Relies on the enum value for each weekday being DayOfWeek + 1. Sunday (0) maps to 1
            // and Saturday (6) maps to 7.
            return (CalendarExceptionType)(day + 1);
        }

        /// <summary>
        /// Private Method to Load the Calendar details
        /// Load Calendar Object
        /// </summary>
        private void Load() {
            Calendars ownedData = this.CalendarData == null ? new Calendars() : null;
            using (ownedData) {
                var calendarData = this.CalendarData ?? ownedData;
                this.SetDetails(calendarData.RetrieveCalendar(_calendarId));
            }
        }

        /// <summary>
        /// Private Method to Set the Calendar Details
        /// </summary>
        /// <param name="details">CalendarDetails</param>
        private void SetDetails(CalendarDetails details) {
            // The id is overwritten with the one returned by the data layer.
            _calendarId = details.CalendarId;
            _description = details.Description;
            // A new dictionary replaces any previously held exceptions. Records are grouped by
            // RecordTypeInd in retrieval order, and that order is what the "first" picks in
            // GetTimeBandScheduleExceptionsFromDate rely on.
            _calendarExceptions = new Dictionary<CalendarExceptionType, List<CalendarException>>();

            foreach (CalendarExceptionDetails calendarExceptionDetails in details.CalendarExceptions) {
                if (_calendarExceptions.ContainsKey(calendarExceptionDetails.RecordTypeInd)) _calendarExceptions[calendarExceptionDetails.RecordTypeInd].Add(new CalendarException(calendarExceptionDetails));
                else _calendarExceptions.Add(calendarExceptionDetails.RecordTypeInd, new List<CalendarException> { new CalendarException(calendarExceptionDetails) });
            }
            _dataState = details.DataState;
        }

        #region IsTimeAvailable Private Functions

        /// <summary>
        /// Checks if the Timeband schedule is Available for the Start and the End Time
        /// </summary>
        /// <param name="startTime">Start Time of an appts</param>
        /// <param name="endTime">End Time of an appts</param>
        /// <param name="timebandSchedule">Timeband Schedule object</param>
        /// <param name="checkRestriction">true, if to check TakeApptInd for the fit TimeBands, else false.</param>
        /// <returns>true, if the Timeband schedule is available for give start time and end time else false</returns>
        private bool IsScheduleAvailable(DateTime startTime, DateTime endTime, CalendarException timebandSchedule, bool checkRestriction) {
            var itemFound = false;

            // Find the first timeband where there is a perfect fit for.
            // startTime and the endTime
            foreach (var timebandStart in timebandSchedule.TimeBandScheduleExceptions) {
                // The whole appointment, taken as times of day, must fit inside a single band. An
                // appointment spanning two adjacent bands therefore fails.
                if (Range.fitsInRange(new Range<TimeSpan>(startTime.TimeOfDay, endTime.TimeOfDay),
                                                                        new Range<TimeSpan>(timebandStart.StartTime.TimeOfDay, timebandStart.EndTime.TimeOfDay))) {
                    // With checkRestriction set, a fitting band that is restricted does not end
                    // the search. A later fitting band that is unrestricted can still match.
                    if (checkRestriction) {
                        // Check if the Availabe Time Band Allows Appointments to be Booked
                        if (timebandStart.TimeBand.RestrictEntryInd == false) {
                            itemFound = true;
                            break;
                        }
                    }
                    else {
                        itemFound = true;
                        break;
                    }
                }
            }

            return itemFound;
        }

        /// <summary>
        /// Checks if Any part of the given start and end time of an appointment aligns with the Timeband schedule.
        /// Assumes that the timeband schedules do not overlap with each other.
        /// </summary>
        /// <param name="startTime">Start Time of an appts</param>
        /// <param name="endTime">End Time of an appts</param>
        /// <param name="timebandSchedule">Timeband Schedule object</param>
        /// <param name="checkRestriction">true, if to check TakeApptInd for the overlap TimeBands, else false.</param>
        /// <returns>true, if the Timeband schedule is available for any part of start and end time of an appointment else false</returns>
        private bool IsAnyPartOfScheduleAvailable(DateTime startTime, DateTime endTime, CalendarException timebandSchedule, bool checkRestriction) {
            bool itemFound = false;

            // Find the first timeband where there is a perfect overlap with the
            // startTime and the endTime
            foreach (var timebandStart in timebandSchedule.TimeBandScheduleExceptions) {
                // Any overlap with one band is enough. The same restriction rule applies as in
                // IsScheduleAvailable.
                if (Range.Overlap(new Range<TimeSpan>(startTime.TimeOfDay, endTime.TimeOfDay),
                                                                        new Range<TimeSpan>(timebandStart.StartTime.TimeOfDay, timebandStart.EndTime.TimeOfDay))) {
                    if (checkRestriction) {
                        // Check if the Availabe Time Band Allows Appointments to be Booked
                        if (timebandStart.TimeBand.RestrictEntryInd == false) {
                            itemFound = true;
                            break;
                        }
                    }
                    else {
                        itemFound = true;
                        break;
                    }
                }
            }

            return itemFound;
        }

        #endregion IsTimeAvailable Private Functions

        #endregion Private Functions
    }
}
