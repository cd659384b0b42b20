/*
 * Validates and stores member correspondence records, passing all storage to an
 * ICorrespondencesData instance. Every public operation first calls GetCorrespondencesData. That
 * call returns an instance injected through the constructor, or else builds one from the saved
 * connection settings on first use and keeps it for later calls. AddCorrespondence runs
 * ValidateCorrespondenceToAdd unless told not to, draws a new ID from SystemConfiguration, writes
 * it onto the object and only then passes the object to the data layer. Validation rules depend on
 * CorrespondenceType and report only the first property that fails.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport.QueryObjects;

using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Allow the creation of correspondences
    /// </summary>
    public class CorrespondenceHelper : ICorrespondenceHelper
    {
        /// <summary>
        /// Data layer used by every call. It is set by the injecting constructor or created on
        /// first use by GetCorrespondencesData, then reused for the life of this helper.
        /// </summary>
        private ICorrespondencesData _correspondencesData;

        /// <summary>
        /// Connection settings kept only to build the data layer. They are read just once, on the
        /// first GetCorrespondencesData call.
        /// </summary>
        string _dbName;
        string _serverName;
        string _userId;
        string _password;
        bool _useTrustedSecurity;
        string _applicationName;

        internal ICorrespondencesData GetCorrespondencesData()
        {
            // The data layer is created only once. An instance injected through the constructor
            // skips this block, so the connection fields are never read in that case.
            if (_correspondencesData == null)
            {
                // A null server name, as left by the parameterless constructor, selects the data
                // class's default constructor. Any other value, even an empty string, passes all
                // six settings through.
                if (_serverName == null)
                    _correspondencesData = new MeldaRen.Core.Data.Correspondences();
                else
                    _correspondencesData = new MeldaRen.Core.Data.Correspondences(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            return _correspondencesData;
        }

        /// <summary>
        /// Leaves every connection field null, so the first data call builds the data layer with
        /// its default constructor.
        /// </summary>
        public CorrespondenceHelper()
        {
        }

        /// <summary>
        /// Uses the given data layer as it is, so callers can supply their own
        /// ICorrespondencesData. The connection fields stay null and unused.
        /// </summary>
        public CorrespondenceHelper(ICorrespondencesData correspondencesData)
        {
            _correspondencesData = correspondencesData;
        }

        /// <summary>
        /// Create a object to uses when interacting with the CorrespondenceHelper object
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="useTrustedSecurity"></param>
        public CorrespondenceHelper(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            // The settings are only stored here. No data layer is built until an operation first
            // needs one.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }


        /// <summary>
        /// Modify the details of a specific correspondence
        /// </summary>
        /// <param name="correspondence"></param>
        public void Modify(CorrespondenceDetail correspondence)
        {
            // Unlike AddCorrespondence, this applies no validation; the object reaches the data
            // layer unchanged.
            ICorrespondencesData Correspondences = this.GetCorrespondencesData();
            Correspondences.Modify(correspondence);
        }

        /// <summary>
        /// Get the complete details for the specific correspondence
        /// </summary>
        /// <param name="correspondenceId"></param>
        /// <returns></returns>
        public CorrespondenceDetail GetMemberCorrespondence(int correspondenceId)
        {
            ICorrespondencesData correspondences = this.GetCorrespondencesData();
            return correspondences.GetCorrespondence(correspondenceId);
        }

        /// <summary>
        /// Get a list of correspondences for the specified member, limited by the correspondence request settings.  If no correspondence are 
        /// present for the member a empty list will be returned
        /// </summary>
        /// <param name="requestDetails"></param>
        /// <returns></returns>
        public List<CorrespondenceDetail> GetMemberCorrespondences(CorrespondenceRequest requestDetails)
        {
            // Passes a row count of -1, the value this class uses when the caller gives no limit.
            return this.GetMemberCorrespondences(requestDetails, -1);
        }

        /// <summary>
        /// Get a list of correspondences for the specified member, limited by the correspondence request settings.  If no correspondence are 
        /// present for the member a empty list will be returned, this method limits the number to return
        /// </summary>
        /// <param name="requestDetails"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        public List<CorrespondenceDetail> GetMemberCorrespondences(CorrespondenceRequest requestDetails, int rowCount)
        {
            ICorrespondencesData correspondences = this.GetCorrespondencesData();
            // Both arguments are passed on as given; this method neither checks nor clamps
            // rowCount.
            return correspondences.GetMemberCorrespondence(requestDetails, rowCount);
        }

        /// <summary>
        /// Gets the available correspondences categories
        /// </summary>
        /// <returns></returns>
        public CorrespondenceCategoryGroup GetCorrespondenceCategories()
        {
            ICorrespondencesData Correspondences = this.GetCorrespondencesData();
            return Correspondences.GetCorrespondenceCategories();
        }

        /// <summary>
        /// Checks to see that the correspondence object is valid for a add operation
        /// </summary>
        /// <param name="correspondence"></param>
        /// <returns></returns>
        public ArgumentCheckResult ValidateCorrespondenceToAdd(CorrespondenceDetail correspondence)
        {
            // Checks run in a fixed order and stop at the first failure, so a result names one
            // property even when several are wrong. A MemberID of 0 or below counts as missing.
            if (correspondence.MemberID < 1)
                return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Required, PropertyName = "MemberId" };

            if (string.IsNullOrEmpty(correspondence.RaisedByUserID))
                return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Required, PropertyName = "RaisedbyUserId" };

            if (string.IsNullOrEmpty(correspondence.HandlerUserID))
                return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Required, PropertyName = "HandlerUserId" };

            // Type rules treat DateTime.MinValue as the marker for an unset date. Each branch
            // either requires a date to be set or requires it to stay at that marker.
            switch (correspondence.CorrespondenceType)
            {
                // Office and reception messages need Subject, both activation dates and Details,
                // and may not carry Conclusion, FileName, NextActionDate or ReminderDate. For
                // example, a ReceptionMessage with Subject set but ActivateDate left at
                // DateTime.MinValue returns Required for ActivateDate, and the later checks are
                // never reached.
                case CorrespondenceType.OfficeMessage:
                case CorrespondenceType.ReceptionMessage:

                    if (string.IsNullOrEmpty(correspondence.Subject))
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Required, PropertyName = "Subject" };

                    if (correspondence.ActivateDate == DateTime.MinValue)
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Required, PropertyName = "ActivateDate" };

                    if (correspondence.TerminateDate == DateTime.MinValue)
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Required, PropertyName = "TerminateDate" };

                    if (string.IsNullOrEmpty(correspondence.Details))
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Required, PropertyName = "Details" };

                    if (!string.IsNullOrEmpty(correspondence.Conclusion))
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Prohibited, PropertyName = "Conclusion" };

                    if (!string.IsNullOrEmpty(correspondence.FileName))
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Prohibited, PropertyName = "FileName" };

                    if (correspondence.NextActionDate != DateTime.MinValue)
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Prohibited, PropertyName = "NextActionDate" };

                    if (correspondence.ReminderDate != DateTime.MinValue)
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Prohibited, PropertyName = "ReminderDate" };
                    break;

                // Appointments, calls, tasks and notes need Subject and Details and may not have
                // activation dates or a FileName. Conclusion, NextActionDate and ReminderDate are
                // not checked, so they are allowed.
                case CorrespondenceType.Appointment:
                case CorrespondenceType.Call:
                case CorrespondenceType.Task:
                case CorrespondenceType.Note:

                    if (string.IsNullOrEmpty(correspondence.Subject))
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Required, PropertyName = "Subject" };

                    if (string.IsNullOrEmpty(correspondence.Details))
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Required, PropertyName = "Details" };

                    if (correspondence.ActivateDate != DateTime.MinValue)
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Prohibited, PropertyName = "ActivateDate" };

                    if (correspondence.TerminateDate != DateTime.MinValue)
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Prohibited, PropertyName = "TerminateDate" };

                    if (!string.IsNullOrEmpty(correspondence.FileName))
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Prohibited, PropertyName = "FileName" };
                    break;

                // Documents need Subject and FileName and may not have activation dates,
                // Conclusion or Details.
                case CorrespondenceType.Document:

                    if (string.IsNullOrEmpty(correspondence.Subject))
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Required, PropertyName = "Subject" };

                    if (string.IsNullOrEmpty(correspondence.FileName))
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Required, PropertyName = "FileName" };

                    if (correspondence.ActivateDate != DateTime.MinValue)
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Prohibited, PropertyName = "ActivateDate" };

                    if (correspondence.TerminateDate != DateTime.MinValue)
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Prohibited, PropertyName = "TerminateDate" };

                    // FileName is always non-empty here because of the required check above, so
                    // any Conclusion on a Document is rejected.
                    if (!string.IsNullOrEmpty(correspondence.FileName))
                        if (!string.IsNullOrEmpty(correspondence.Conclusion))
                            return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Prohibited, PropertyName = "Conclusion" };

                    if (!string.IsNullOrEmpty(correspondence.Details))
                        return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Prohibited, PropertyName = "Details" };

                    break;

                // MailMerge throws instead of returning a result, so AddCorrespondence with
                // validation turned on also throws for this type.
                case CorrespondenceType.MailMerge:
                    throw new NotImplementedException("MailMerge");


                default:
                    // Any CorrespondenceType value outside the listed cases, such as an integer
                    // cast to the enum, throws instead of returning a result.
                    throw new ArgumentOutOfRangeException("CorrespondenceType");
            }

            // Reached only when every check for the type passes; PropertyName is left null.
            return new ArgumentCheckResult() { Result = ArgumentCheckResult.ValidationResult.Ok };
        }

        /// <summary>
        /// Add a the specified correspondence to the database, returns the id of the created correspondence
        /// </summary>
        /// <param name="correspondence"></param>
        /// <returns></returns>
        public int AddCorrespondence(CorrespondenceDetail correspondence, string siteId)
        {
            // This overload always validates; the three-argument overload can skip validation.
            return this.AddCorrespondence(correspondence, siteId, true);
        }

        /// <summary>
        /// Add a the specified correspondence to the database, returns the id of the created correspondence.  A parameter exists
        /// to force/suppress validation of the correspondence
        /// </summary>
        /// <param name="correspondence"></param>
        /// <param name="validate"></param>
        /// <returns></returns>
        public int AddCorrespondence(CorrespondenceDetail correspondence, string siteId, bool validate)
        {
            // A failed check throws ArgumentException with the property name as its message. This
            // happens before any ID is drawn or any data is written.
            if (validate)
            {
                ArgumentCheckResult resulta = this.ValidateCorrespondenceToAdd(correspondence);
                if (resulta.Result != ArgumentCheckResult.ValidationResult.Ok)
                {
                    throw new ArgumentException(resulta.PropertyName);
                }
            }

            // A new SystemConfiguration is created on each add, and the next NextCorrespondenceID
            // value is read for the given site. That value must convert to an int, or
            // Convert.ToInt32 throws.
            SystemConfiguration systemConfiguration = new SystemConfiguration();
            int Id = Convert.ToInt32(systemConfiguration.GetNextItemValue("NextCorrespondenceID", siteId, true));
            // The ID is written onto the caller's object before Add, so the data layer receives
            // the record with its ID set and the caller's instance carries it too.
            correspondence.ID = Id;

            ICorrespondencesData Correspondences = this.GetCorrespondencesData();
            Correspondences.Add(correspondence);

            return Id;
        }

        /// <summary>
        /// Outcome of ValidateCorrespondenceToAdd: Ok, or Required or Prohibited together with the
        /// name of the property that failed.
        /// </summary>
        public class ArgumentCheckResult
        {
            public enum ValidationResult
            {
                Ok,
                Required,
                Prohibited
            }

            public ValidationResult Result { get; set; }
            public string PropertyName { get; set; }
        }
    }
}
