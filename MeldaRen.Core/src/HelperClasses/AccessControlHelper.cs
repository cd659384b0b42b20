/*
 * Checks a set of external access-control details and, if they pass, writes them through the data
 * layer's AccessControl object, returning an enum result that explains success or the first failed
 * check. The two constructors fill separate groups of fields: the first sets the insert details,
 * the second sets database connection details that only DbName and ServerName expose.
 * InsertAccessControlExternalData runs CheckProvidedDetails first and reaches the database only on
 * ValidationOK. Validation can also change state, because it raises a swipe count below 1 to 1
 * before the insert reads it.
 */
namespace MeldaRen.Core.HelperClasses
{
    using System;
    using MeldaRen.Core.Data;
    using MeldaRen.Core.Data.BaseObjects;

    /// <summary>
    /// This Helper accepts connection information to the access control database
    /// 
    /// It will allow extremely useful methods such as easy insert of external data
    /// without having to go through stored procedures outside of the data layer
    /// </summary>
    [Serializable]
    public class AccessControlHelper: IBaseDataObject
    {
        #region Members

        #region Private Members

        /// <summary>
        /// These connection details are set only by the second constructor, and the insert path
        /// does not read them.
        /// </summary>
        private string _dbName = null;
        private string _serverName = null;
        private string _userId = null;
        private string _password = null;
        private bool _useTrustedSecurity = false;
        private string _applicationName = null;
        /// <summary>
        /// These private auto-properties hold the insert details and are filled only by the first
        /// constructor.
        /// </summary>
        private string _originatingApp { get; set; }
        private int? _memberId { get; set; }
        private string _accessID { get; set; }
        private string _integrationID { get; set; }
        private DateTime _dateTimeFrom { get; set; }
        private DateTime _dateTimeTo { get; set; }
        private int _noOfSwipes { get; set; }

        #endregion 

        #region Public Members

        public string DbName
        {
            get { return _dbName; }
        }

        public string ServerName
        {
            get { return _serverName; }
        }

        #endregion 
        #endregion

        #region Ctor

        /// <summary>
        /// After this constructor the connection fields stay null, so DbName and ServerName return
        /// null.
        /// </summary>
        public AccessControlHelper(string originatingApp, int? memberId, String accessID, String integrationID, DateTime dateTimeFrom, DateTime dateTimeTo, int noOfSwipes)
        {
            _originatingApp = originatingApp;
            _memberId = memberId;
            _accessID = accessID;
            _integrationID = integrationID;
            _dateTimeFrom = dateTimeFrom;
            _dateTimeTo = dateTimeTo;
            _noOfSwipes = noOfSwipes;
        }

        /// <summary>
        /// This constructor leaves the insert fields at their defaults (null IDs, MinValue dates,
        /// zero swipes), so a later insert returns AllIDFieldsBlank.
        /// </summary>
        public AccessControlHelper(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        #endregion

        #region Methods
        /// <summary>
        /// insert external data
        /// 
        /// allows a quick way to insert external data
        /// </summary>
        public HelperClasses.Enums.AccessControlInsertResult InsertAccessControlExternalData()
        {
            // check details first
            HelperClasses.Enums.AccessControlInsertResult result = CheckProvidedDetails();

            // Any code other than ValidationOK is returned unchanged at the else branch, and no
            // database call is made.
            if (result == HelperClasses.Enums.AccessControlInsertResult.ValidationOK)
            {
                AccessControl ACData = new AccessControl();

                // _noOfSwipes is read here after validation, so a value of 0 passed to the
                // constructor arrives as 1.
                int recordsAffected = ACData.InsertExternalData(_originatingApp, _memberId, _accessID, _integrationID, _dateTimeFrom, _dateTimeTo, _noOfSwipes);

                // Only a positive affected-row count counts as success; zero or a negative count
                // gives NoRecordsAdded.
                if (recordsAffected > 0)
                    return HelperClasses.Enums.AccessControlInsertResult.AddedSuccessfully;
                else
                    return HelperClasses.Enums.AccessControlInsertResult.NoRecordsAdded;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure wins. For example, memberId null,
        /// accessID "A" and integrationID "" skip the all-blank check but return
        /// IntergrationIDNull.
        /// </summary>
        private HelperClasses.Enums.AccessControlInsertResult CheckProvidedDetails()
        {
            // check fields
            if (_memberId == null && _accessID == null && String.IsNullOrEmpty(_integrationID))
                return HelperClasses.Enums.AccessControlInsertResult.AllIDFieldsBlank;

            // An integration ID is required even when a member ID or access ID is given, so the
            // all-blank result is reached only when all three are missing.
            if (String.IsNullOrEmpty(_integrationID))
                return HelperClasses.Enums.AccessControlInsertResult.IntergrationIDNull;

            // An unset DateTime equals MinValue, so a date left at its default fails here.
            if (_dateTimeFrom == DateTime.MinValue || _dateTimeTo == DateTime.MinValue)
                return HelperClasses.Enums.AccessControlInsertResult.BadStartOrEndDate;

            // validate the member id
            if (_memberId != null && _memberId > 0)
            {
                // The member lookup runs only for a positive ID; a null, zero or negative ID skips
                // this check.
                Buisness.Member member = new Buisness.Member(_memberId.ToString(),Constants.Members.IdentificationType.IDMembers);

                // Any data state other than Loaded is treated as an unknown member.
                if (member.DataState != Transport.DataState.Loaded)
                    return HelperClasses.Enums.AccessControlInsertResult.InvalidMemberID;
            }

            // check the originating app and the integration id
            AccessControl ACData = new AccessControl();

            // The originating app and integration ID must together map to a non-empty entry point.
            String entryPoint = ACData.GetExternalDataEntryPoint(_originatingApp, _integrationID);

            if (String.IsNullOrEmpty(entryPoint))
                return HelperClasses.Enums.AccessControlInsertResult.InvalidEntryPoint;

            // default to 1 if not provided
            if (_noOfSwipes < 1)
                _noOfSwipes = 1;

            // By this point the swipe count is at least 1.
            return HelperClasses.Enums.AccessControlInsertResult.ValidationOK;
        }

        #endregion
    }
}
