/*
 * Declares a calendar that answers availability questions for time ranges and single instants,
 * resolves time bands and schedule exceptions, and exposes its backing data, id and description as
 * settable properties.
 */
namespace MeldaRen.Core.Buisness
{
    using System;
    using System.Collections.Generic;
    using MeldaRen.Core.Data;
    using MeldaRen.Core.Transport;

    public interface ICalendar
    {
        int GetStartTimeInMinutes(CalendarException ce);

        TimeBandScheduleExceptionDetails GetTimeBandExceptionFromTime(DateTime time);

        List<TimeBandScheduleExceptionDetails> GetTimeBandExceptionsWithinTime(DateTime startTime, DateTime endTime);

        TimeBandDetails GetTimeBandFromTime(DateTime time);

        CalendarException GetTimeBandScheduleExceptionsFromDate(DateTime selectedDate);

        List<TimeBandDetails> GetTimeBandsWithinTime(DateTime startTime, DateTime endTime);

        bool IsAnyPartOfTimeAvailable(DateTime startTime, DateTime endTime, bool checkRestriction);

        /// <summary>
        /// Three IsTimeAvailable overloads exist: a range, a range with a restriction check switch,
        /// and a single instant.
        /// </summary>
        bool IsTimeAvailable(DateTime startTime, DateTime endTime);

        bool IsTimeAvailable(DateTime startTime, DateTime endTime, bool checkRestriction);

        bool IsTimeAvailable(DateTime time);

		bool AreStartTimesAligned(int startFrequency);

        /// <summary>
        /// Reset takes no arguments and returns nothing, so whatever it clears is held inside the
        /// implementation.
        /// </summary>
        void Reset();

        ICalendars CalendarData
        {
            get;
            set;
        }

        string CalendarId
        {
            get;
            set;
        }

        string Description
        {
            get;
            set;
        }
    }
}
