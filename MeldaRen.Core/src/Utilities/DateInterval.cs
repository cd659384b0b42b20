using System;

namespace MeldaRen.Core.Utilities
{
    /// <summary>
    /// Enum for Date increment for iterations
    /// </summary>
    public enum DateInterval
    {
        /// <summary>
        /// Says whether an iteration steps a date by months or by days.
        /// </summary>
        Month,
        Day
    }
}
