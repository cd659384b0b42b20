/*
 * Holds one member correspondence record: its dates, text, file name, handling and raising users,
 * priority, type and a DataState flag, all as plain settable properties with no logic.
 */
using System;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Data object which contains the details of a member correspondence.
    /// </summary>
    public class CorrespondenceDetails
    {
        /// <summary>
        /// The six dates are non-nullable, so any date left unset reads as DateTime.MinValue rather
        /// than null, and callers must test for that value to spot a missing date.
        /// </summary>
        public DateTime ActivateDate { get; set; }
        public DateTime LastActionDate { get; set; }
        public DateTime RaisedDate { get; set; }
        public DateTime ReminderDate { get; set; }
        public DateTime TerminateDate { get; set; }
        public DateTime NextActionDate { get; set; }
        public string Conclusion { get; set; }
        public string Details { get; set; }
        public string FileName { get; set; }
        public string HandlerUserID { get; set; }
        public string RaisedByUserID { get; set; }
        public string Subject { get; set; }
        public int ID { get; set; }
        public int MemberID { get; set; }
        public short Priority { get; set; }
        public CorrespondenceType Type { get; set; }
        public DataState DataState { get; set; }
    }
}
