/*
 * Carries the values of one event log entry into EventLog.WriteEventLog, which copies each
 * property into a stored procedure parameter. A null EventDateTime makes that method call the
 * procedure variant that takes no date parameter.
 */
using System;

namespace MeldaRen.Core.Data
{
    public class DBEventLogMessage
    {
        public string SiteID { get; set; }
        public int EventID { get; set; }
        public string UserID { get; set; }
        public int PcID { get; set; }
        public long MemberID { get; set; }
        public long BookingID { get; set; }       
        public string Details { get; set; }
        public string TableName { get; set; }
        public string FieldName { get; set; }
        public string FieldFrom { get; set; }
        public string FieldTo { get; set; }
        /// <summary>
        /// Hidden from debugger views, so the value is inspected through EventDateTime only.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Nullable<DateTime> edatetime;

        /// <summary>
        /// If not set, the current time will be used as default value.
        /// </summary>
        public Nullable<DateTime> EventDateTime
        {
            get { return edatetime; }
            set { edatetime = value; }
        }
    }
}
