/*
 * One time window inside a calendar exception, tying start and end times to a schedule and a time
 * band, with a DataState; nothing checks their order.
 */
using System;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.Transport
{
    public class TimeBandScheduleExceptionDetails
    {
        public DateTime EndTime { get; set; }
        public DateTime StartTime { get; set; }
        public TimeBandScheduleDetails TimeBandSchedule { get; set; }
        public TimeBandDetails TimeBand { get; set; }
        /// <summary>
        /// Returns the DataState of the record.
        /// </summary>
        public DataState DataState { get; set; }
    }
}
