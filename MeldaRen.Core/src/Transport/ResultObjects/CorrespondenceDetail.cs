/*
 * Data contract for one correspondence record of a member: subject, details, conclusion, type,
 * priority, attached file name and category ids, plus the users and dates for raising, handling,
 * reminders, next and last actions, activation and termination.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [DataContract]
    public class CorrespondenceDetail
    {
        #region Properties

        /// <summary>
        /// Ids of the categories this record is filed under; the array starts null.
        /// </summary>
        [DataMember]
        public String[] CategoryIds { get; set; }

        /// <summary>
        /// Every DateTime member here is non-nullable, so an unset date reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        [DataMember]
        public DateTime ActivateDate { get; set; }

        [DataMember]
        public String Conclusion { get; set; }

        [DataMember]
        public CorrespondenceType CorrespondenceType { get; set; }

        [DataMember]
        public String Details { get; set; }

        [DataMember]
        public String FileName { get; set; }

        [DataMember]
        public String HandlerUserID { get; set; }

        [DataMember]
        public String HandlerUserName { get; set; }

        /// <summary>
        /// ID is an int, so a record without an assigned id reads zero rather than null.
        /// </summary>
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public DateTime LastActionDate { get; set; }

        [DataMember]
        public int MemberID { get; set; }

        [DataMember]
        public DateTime RaisedDate { get; set; }

        [DataMember]
        public DateTime ReminderDate { get; set; }

        [DataMember]
        public String RaisedByUserID { get; set; }

        [DataMember]
        public String RaisedByUserName { get; set; }

        /// <summary>
        /// Priority is a plain int, and no range is checked here.
        /// </summary>
        [DataMember]
        public int Priority { get; set; }

        [DataMember]
        public String LastActionUserId { get; set; }

        [DataMember]
        public String LastActionUserName { get; set; }

        [DataMember]
        public DateTime TerminateDate { get; set; }

        [DataMember]
        public DateTime NextActionDate { get; set; }

        [DataMember]
        public String Subject { get; set; }
        #endregion

        #region CTOR
        /// <summary>
        /// default ctor
        /// </summary>
        public CorrespondenceDetail()
        {
        }
        #endregion
    }
}
