/*
 * Declares calendar lookups: fetching one calendar by identifier and listing the time-band
 * schedule exceptions for a schedule identifier. The interface is partial, so its other parts may
 * add members.
 */
using MeldaRen.Core.Transport;
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
    public partial interface ICalendars
    {
        List<TimeBandScheduleExceptionDetails> GetCalendarExceptionTimeBandScheduleExceptions(string timeBandScheduleId);
        CalendarDetails RetrieveCalendar(string calId);
    }
}
