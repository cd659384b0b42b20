using System;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Date arithmetic shared by subscription and user-field calculations.
    /// </summary>
    public static class DateHelper
    {
        /// <summary>
        /// Builds a date whose day is pulled back to the last day of the month when the month is
        /// shorter; for example 2023, 2, 31 gives 28/02/2023.
        /// </summary>
        public static DateTime GetSafeDateTime(int year, int month, int day)
        {
            int daysInMonth = DateTime.DaysInMonth(year, month);
            return new DateTime(year, month, Math.Max(1, Math.Min(day, daysInMonth)));
        }

        /// <summary>
        /// True when the date falls on the last day of its month (the time part is ignored).
        /// </summary>
        public static bool IsLastDayOfMonth(DateTime date)
        {
            return date.Day == DateTime.DaysInMonth(date.Year, date.Month);
        }
    }
}
