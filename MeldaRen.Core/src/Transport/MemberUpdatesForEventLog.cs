/*
 * Groups field changes for an event log with the PC and user id behind them. Each change names its
 * table and field and holds the old and new values as strings.
 */
using System.Collections.Generic;


namespace MeldaRen.Core.Transport
{
    public class MemberUpdatesForEventLog
    {
        public List<InfoForEventLog> eventLogDetails { get; set; }
        public int pcId { get; set; }
        public string userId { get; set; }
    }

    public class InfoForEventLog
    {
        public string fieldFrom;
        public string fieldTo;
        public string fieldName;
        public string tableName;
    }
}
