/*
 * Pairs a table name with a date, plus an optional database date.
 */
using System;

namespace MeldaRen.Core.Data.DataEntities
{
    public class LastPOSReadingDate
    {
        public DateTime EDateTime { get; set; }

        public string TableName { get; set; }

        public DateTime? TodaysDBDateTime { get; set; }
    }
}
