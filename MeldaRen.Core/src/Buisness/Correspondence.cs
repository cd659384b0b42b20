using System;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness {
    /// <summary>
    /// The Correspondence Class, which represents a one-by-one record in the Correspondence table
    /// </summary>
    public class Correspondence : BaseBusinessObject {
        #region private members
        private DateTime _activateDate = default(DateTime);
        private DateTime _lastActionDate = default(DateTime);
        private DateTime _raisedDate = default(DateTime);
        private DateTime _reminderDate = default(DateTime);
        private DateTime _terminateDate = default(DateTime);
        private DateTime _nextActionDate = default(DateTime);
        private string _conclusion = default(string);
        private string _details = default(string);
        private string _fileName = default(string);
        private string _handlerUserID = default(string);
        private string _raisedByUserID = default(string);
        private string _subject = default(string);
        private int _iD = default(int);
        private int _memberID = default(int);
        private short _priority = default(short);
        private CorrespondenceType _type = default(CorrespondenceType);
        #endregion private members

        #region public properties

        /// <summary>
        /// Gets or sets the ActivateDate
        /// </summary>
        public DateTime ActivateDate {
            get { return _activateDate; }
            set { _activateDate = value; }
        }

        /// <summary>
        /// Gets or sets the LastActionDate
        /// </summary>
        public DateTime LastActionDate {
            get { return _lastActionDate; }
            set { _lastActionDate = value; }
        }

        /// <summary>
        /// Gets or sets the RaisedDate
        /// </summary>
        public DateTime RaisedDate {
            get { return _raisedDate; }
            set { _raisedDate = value; }
        }

        /// <summary>
        /// Gets or sets the ReminderDate
        /// </summary>
        public DateTime ReminderDate {
            get { return _reminderDate; }
            set { _reminderDate = value; }
        }

        /// <summary>
        /// Gets or sets the TerminateDate
        /// </summary>
        public DateTime TerminateDate {
            get { return _terminateDate; }
            set { _terminateDate = value; }
        }

        /// <summary>
        /// Gets or sets the NextActionDate
        /// </summary>
        public DateTime NextActionDate {
            get { return _nextActionDate; }
            set { _nextActionDate = value; }
        }

        /// <summary>
        /// Gets or sets the Conclusion
        /// </summary>
        public string Conclusion {
            get { return _conclusion; }
            set { _conclusion = value; }
        }

        /// <summary>
        /// Gets or sets the Details
        /// </summary>
        public string Details {
            get { return _details; }
            set { _details = value; }
        }

        /// <summary>
        /// Gets or sets the FileName
        /// </summary>
        public string FileName {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Gets or sets the HandlerUserID
        /// </summary>
        public string HandlerUserID {
            get { return _handlerUserID; }
            set { _handlerUserID = value; }
        }

        /// <summary>
        /// Gets or sets the RaisedByUserID
        /// </summary>
        public string RaisedByUserID {
            get { return _raisedByUserID; }
            set { _raisedByUserID = value; }
        }

        /// <summary>
        /// Gets or sets the Subject
        /// </summary>
        public string Subject {
            get { return _subject; }
            set { _subject = value; }
        }

        /// <summary>
        /// Gets or sets the ID
        /// </summary>
        public int ID {
            get { return _iD; }
            set { _iD = value; }
        }

        /// <summary>
        /// Gets or sets the MemberID
        /// </summary>
        public int MemberID {
            get { return _memberID; }
            set { _memberID = value; }
        }

        /// <summary>
        /// Gets or sets the Priority
        /// </summary>
        public short Priority {
            get { return _priority; }
            set { _priority = value; }
        }

        /// <summary>
        /// Gets or sets the type
        /// </summary>
        public CorrespondenceType Type {
            get { return _type; }
            set { _type = value; }
        }
        #endregion public properties

        /// <summary>
        /// Constructor for Correspondence Class
        ///	Default Constructor
        /// </summary>
        public Correspondence() {
            // Reset sets the strings to empty rather than null and sets the type to None.
            Reset();
        }

        /// <summary>
        /// Constructor for Correspondence Class
        /// </summary>
        /// <param name="details">Correspondence object containing the detail attributes to create the item with</param>
        public Correspondence(CorrespondenceDetails details) {
            // Reset runs first, but SetDetails then overwrites every field, including copying any
            // null strings from details.
            this.Reset();
            SetDetails(details);
        }

        /// <summary>
        /// Resets the properties to default values.
        /// </summary>
        public void Reset() {
            _activateDate = default(DateTime);
            _lastActionDate = default(DateTime);
            _raisedDate = default(DateTime);
            _reminderDate = default(DateTime);
            _terminateDate = default(DateTime);
            _nextActionDate = default(DateTime);
            _conclusion = string.Empty;
            _details = string.Empty;
            _fileName = string.Empty;
            _handlerUserID = string.Empty;
            _raisedByUserID = string.Empty;
            _subject = string.Empty;
            _iD = default(int);
            _memberID = default(int);
            _priority = default(short);
            // None is not one of the four types counted in Correspondences, so a reset record is
            // never counted.
            _type = CorrespondenceType.None;
            // This marks the object as not loaded from data. SetDetails replaces it with the state
            // from details.
            _dataState = DataState.Empty;

        }

        #region private methods

        /// <summary>
        /// Set the Correspondence Properties from the Data Transfer Object
        /// (i.e the Correspondence Details)
        /// </summary>
        /// <param name="details">Correspondence object containing the detail attributes of the item to update current class instance with</param>
        private void SetDetails(CorrespondenceDetails details) {
            _activateDate = details.ActivateDate;
            _lastActionDate = details.LastActionDate;
            _raisedDate = details.RaisedDate;
            _reminderDate = details.ReminderDate;
            _terminateDate = details.TerminateDate;
            _nextActionDate = details.NextActionDate;
            _conclusion = details.Conclusion;
            _details = details.Details;
            _fileName = details.FileName;
            _handlerUserID = details.HandlerUserID;
            _raisedByUserID = details.RaisedByUserID;
            _subject = details.Subject;
            _iD = details.ID;
            _memberID = details.MemberID;
            _priority = details.Priority;
            _type = details.Type;
            _dataState = details.DataState;
        }

        #endregion private methods
    }
}
