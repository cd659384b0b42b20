using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Exception applied to one calendar date. RecordTypeInd gives its kind, and the time band
    /// schedule or the per-band exceptions supply the detail.
    /// </summary>
    public class CalendarExceptionDetails
    {
        public string CalendarId { get; set; }
        public DateTime CDate { get; set; }
        public CalendarExceptionType RecordTypeInd { get; set; }
        public string TimeBandScheduleId { get; set; }
        public List<TimeBandScheduleExceptionDetails> TimeBandScheduleExceptions { get; set; }
        /// <summary>
        /// Gets or sets the {@see MeldaRen.Core.DataState} for the calendar exception.
        /// </summary>
        public DataState DataState { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Data.ICalendars"/> data provider.
        /// </summary>
        [XmlIgnore()]
        internal ICalendars DataCalendars { get; set; }
    }
}
