/*
 * Serializable data contract recording one archive run: its id, the user, start, completion and
 * selected completion times, a success flag, and the criteria, detail rows and exceptions tied to
 * that run. UserID starts as an empty string, and times that are never set stay at
 * DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MeldaRen.Core.HelperClasses
{
    [DataContract(Name = "ArchiveJobHistory")]
    public class ArchiveJobHistory
    {
        private int _runid;
        private string _userID = string.Empty;
        private DateTime _timeStarted;
        private DateTime _timeCompleted;
        private DateTime _selectedCompletionTime;
        private bool _successful;


        /// <summary>
        /// The three lists are never created in this class, so they stay null until a caller or the
        /// deserializer assigns them. Code that reads them must handle null.
        /// </summary>
        private List<ArchiveJobCrieteria> _archiveJobCrieterias;

        private List<ArchiveJobHistoryDetail> _archiveJobHistoryDetails;

        private List<ArchiveExceptionList> _archiveExceptionLists;


        [DataMember(Name = "RunId")]
        public int RunId
        {
            get { return _runid; }
            set { _runid = value; }
        }

        [DataMember(Name = "UserID")]
        public string UserID
        {
            get { return _userID; }
            set { _userID = value; }
        }




        [DataMember(Name = "TimeStarted")]
        public DateTime TimeStarted
        {
            get { return _timeStarted; }
            set { _timeStarted = value; }
        }
        [DataMember(Name = "TimeCompleted")]
        public DateTime TimeCompleted
        {
            get { return _timeCompleted; }
            set { _timeCompleted = value; }
        }

        [DataMember(Name = "SelectedCompletionTime")]
        public DateTime SelectedCompletionTime
        {
            get { return _selectedCompletionTime; }
            set { _selectedCompletionTime = value; }
        }

        /// <summary>
        /// Defaults to false, so a run that never sets this flag reads as unsuccessful.
        /// </summary>
        [DataMember(Name = "Successful")]
        public bool Successful
        {
            get { return _successful; }
            set { _successful = value; }
        }


        [DataMember(Name = "ArchiveJobCrieterias")]
        public List<ArchiveJobCrieteria> ArchiveJobCrieterias
        {
            get { return _archiveJobCrieterias; }
            set { _archiveJobCrieterias = value; }
        }

        [DataMember(Name = "ArchiveJobHistoryDetails")]
        public List<ArchiveJobHistoryDetail> ArchiveJobHistoryDetails
        {
            get { return _archiveJobHistoryDetails; }
            set { _archiveJobHistoryDetails = value; }
        }

        [DataMember(Name = "ArchiveExceptionLists")]
        public List<ArchiveExceptionList> ArchiveExceptionLists
        {
            get { return _archiveExceptionLists; }
            set { _archiveExceptionLists = value; }
        }
    }
}
