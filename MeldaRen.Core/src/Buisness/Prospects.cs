using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.LoyaltyLink.BusinessObjects;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// General buisness code for Prospects, Member Interactions and Member Needs Analysis processing
    /// </summary>
    public class Prospects
    {
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;
        private IProspects _prospectsData;
        private IMembersData _membersData;

        /// <summary>
        /// Gets the prospects data.
        /// </summary>
        /// <value>
        /// The prospects data.
        /// </value>
        private IProspects ProspectsData
        {
            // Data access is created on first use, so constructing this class never opens a
            // connection.
            get
            {
                //Only instantiate  opbject when required
                if (_prospectsData == null)
                {
                    // A null database name means the parameterless constructor was used, so the
                    // data layer falls back to its own default connection settings.
                    if (_dbName == null)
                        _prospectsData = new MeldaRen.Core.Data.Prospects();
                    else
                    {
                        _prospectsData = new MeldaRen.Core.Data.Prospects(_dbName, _serverName, _userId, _password,
                            _useTrustedSecurity, _applicationName);
                    }
                }

                return _prospectsData;
            }
        }

        /// <summary>
        /// Gets the members data.
        /// </summary>
        /// <value>
        /// The members data.
        /// </value>
        private IMembersData MembersData
        {
            get
            {
                //Only instantiate  opbject when required
                if (_membersData == null)
                {
                    // Same rule as ProspectsData: a null database name selects the data layer's
                    // default connection.
                    if (_dbName == null)
                        _membersData = new MeldaRen.Core.Data.Members();
                    else
                    {
                        _membersData = new MeldaRen.Core.Data.Members(_dbName, _serverName, _userId, _password,
                            _useTrustedSecurity, _applicationName);
                    }
                }

                return _membersData;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Prospects"/> class.
        /// </summary>
        public Prospects()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Prospects"/> class.
        /// </summary>
        /// <param name="dbName">Name of the db.</param>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="password">The password.</param>
        /// <param name="useTrustedSecurity">if set to <c>true</c> [use trusted security].</param>
        /// <param name="applicationName">Name of the application.</param>
        public Prospects(string dbName, string serverName, string userId, string password, bool useTrustedSecurity,
            string applicationName)
        {
            // These settings are only read when ProspectsData or MembersData is first touched, so
            // they must be set before any call that reaches the data layer.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Gets the prospect source and sub source.
        /// </summary>
        /// <param name="memberId">The member id.</param>
        /// <param name="source">The source.</param>
        /// <param name="subSource">The sub source.</param>
        /// <param name="sourceId"></param>
        /// <returns>Member Id</returns>
        public string GetProspectSourceAndSubSource(int memberId, out string source, out string subSource,
            out string sourceId)
        {
            return ProspectsData.GetProspectSourceAndSubSource(memberId, out source, out subSource, out sourceId);
        }

        /// <summary>
        /// Gets the propect personal details.
        /// </summary>
        /// <param name="memberId">The member id.</param>
        /// <param name="screenProfileId"></param>
        /// <returns>Member Personal Details</returns>
        public ProspectPersonalDetails GetPropectPersonalDetails(int memberId, string screenProfileId)
        {
            // Retrieve is expected to return a member; a missing member would fail at the
            // WorkCompany read below.
            MemberDetails memberDetails = MembersData.Retrieve(memberId);
            ProspectPersonalDetails prospectPersonalDetails = new ProspectPersonalDetails();
            prospectPersonalDetails.MemberID = memberId;

            string phoneType = string.Empty;
            // The out phone type is "1", "2" or "3" when a main phone column is set, and empty
            // otherwise.
            prospectPersonalDetails.MainPhone = GetMainPhoneNumber(memberDetails, out phoneType);
            prospectPersonalDetails.MainEmailAddress = GetMainEmail(memberDetails);
            prospectPersonalDetails.CompanyName = memberDetails.WorkCompany;

            prospectPersonalDetails.PhoneType = phoneType;

            var exUserFields = MembersData.GetUserFieldsDataWithGrouping(memberId, screenProfileId);
            // Only user fields in the "standard" section belong to personal details; the section
            // match ignores case. When none match, PersonalDetailsUserFields keeps its default
            // value.
            if (exUserFields != null && exUserFields.Count > 0 && exUserFields.Any(e => e.SectionName.ToLower() == "standard"))
            {
                prospectPersonalDetails.PersonalDetailsUserFields = (from e in exUserFields
                                                                     where e.SectionName.ToLower() == "standard"
                                                                     select e).ToList();
            }

            return prospectPersonalDetails;
        }

        /// <summary>
        /// Saves the prospect personal details.
        /// </summary>
        /// <param name="prospectPersonalDetails">The prospect personal details.</param>
        /// <param name="screenProfileId"></param>
        /// <param name="siteIdForLogging"></param>
        /// <param name="pcIdForLogging"></param>
        /// <param name="userId"></param>
        /// <returns>Member Id</returns>
        public bool SaveProspectPersonalDetails(ProspectPersonalDetails prospectPersonalDetails, string screenProfileId, string siteIdForLogging, int pcIdForLogging, string userId)
        {
            int memberId = prospectPersonalDetails.MemberID;
            // The member is reloaded so that original values can be captured before
            // SetMainPhoneNumber and SetMainEmail overwrite them in place.
            MemberDetails memberDetails = MembersData.Retrieve(memberId);
            string changeDphoneFieldValue = string.Empty;
            string changeDphoneFieldName = string.Empty;
            string changeDphoneFieldOrginalValue = string.Empty;
            string changedEmailFieldValue = string.Empty;
            string changedEmailFieldName = string.Empty;
            string changedEmailFieldOrginalValue = string.Empty;
            string phoneChanePreviousFieldName = string.Empty;
            bool isPhoneFieldChanged = true;
            bool isEmailFieldChanged = true;
            // The company name is copied before the overwrite below, because the audit entry needs
            // the old value.
            string companyNameOriginalValue = memberDetails.WorkCompany;
            bool isCompanyNameChanged = true;

            // The company counts as changed on any difference, including null against empty, so a
            // null stored value saved back as empty is still logged.
            isCompanyNameChanged = memberDetails.WorkCompany == prospectPersonalDetails.CompanyName ? false : true;
            // The phone and email setters change memberDetails directly and report what changed
            // through their out parameters; those values feed the event log after the update.
            SetMainPhoneNumber(memberDetails, prospectPersonalDetails.MainPhone, prospectPersonalDetails.PhoneType,
                out changeDphoneFieldName, out changeDphoneFieldOrginalValue, out changeDphoneFieldValue,
                out isPhoneFieldChanged, out phoneChanePreviousFieldName);

            SetMainEmail(memberDetails, prospectPersonalDetails.MainEmailAddress, out changedEmailFieldName,
                out changedEmailFieldOrginalValue, out changedEmailFieldValue, out isEmailFieldChanged);
            // A null company name is stored as empty, never as null.
            memberDetails.WorkCompany = string.IsNullOrEmpty(prospectPersonalDetails.CompanyName) ? string.Empty : prospectPersonalDetails.CompanyName;
            // The member row is saved before the audit entries are written, so a failed save
            // leaves no log entries, but a failed log write happens after the data has already
            // changed.
            MembersData.UpdateMember(memberDetails);
            WriteToEventLogMemberPersonalDetails(memberId, memberDetails, isPhoneFieldChanged,
                changeDphoneFieldOrginalValue, changeDphoneFieldValue, changeDphoneFieldName, siteIdForLogging, userId,
                pcIdForLogging, isEmailFieldChanged, changedEmailFieldOrginalValue, changedEmailFieldValue,
                changedEmailFieldName, isCompanyNameChanged, companyNameOriginalValue, phoneChanePreviousFieldName);

            // User fields are saved after the core member row, and only when the caller supplied
            // at least one.
            if (prospectPersonalDetails.PersonalDetailsUserFields != null &&
                prospectPersonalDetails.PersonalDetailsUserFields.Count > 0)
            {
                UpdateUserFieldsAndEventLog(memberId, screenProfileId, siteIdForLogging, pcIdForLogging, userId,
                    prospectPersonalDetails.PersonalDetailsUserFields);
            }
            // This always returns true; failures surface only as exceptions from the data layer.
            return true;
        }

        /// <summary>
        /// Writes to event log member personal details.
        /// </summary>
        /// <param name="memberId">The member id.</param>
        /// <param name="reterivedMemberDetails">The reterived member details.</param>
        /// <param name="isPhoneFieldChanged">if set to <c>true</c> [is phone field changed].</param>
        /// <param name="phoneFieldOriginalValue">The phone field original value.</param>
        /// <param name="phoneFieldValue">The phone field value.</param>
        /// <param name="phoneFieldName">Name of the phone field.</param>
        /// <param name="siteIdForLogging">The site id for logging.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="pcIdForLogging">The pc id for logging.</param>
        /// <param name="isEmailFieldChanged">if set to <c>true</c> [is email field changed].</param>
        /// <param name="emailAddFieldOriginalValue">The email add field original value.</param>
        /// <param name="emailAddFieldValue">The email add field value.</param>
        /// <param name="emailAddFieldName">Name of the email add field.</param>
        /// <param name="isCompanyFieldChanged">if set to <c>true</c> [is company field changed].</param>
        /// <param name="companyOriginalFieldValue">The company original field value.</param>
        /// <param name="previousFieldName">Name of the previous field.</param>
        private void WriteToEventLogMemberPersonalDetails(int memberId, MemberDetails reterivedMemberDetails, bool isPhoneFieldChanged, string phoneFieldOriginalValue, string phoneFieldValue
            , string phoneFieldName, string siteIdForLogging, string userId, int pcIdForLogging
            , bool isEmailFieldChanged, string emailAddFieldOriginalValue, string emailAddFieldValue, string emailAddFieldName
            , bool isCompanyFieldChanged, string companyOriginalFieldValue, string previousFieldName)
        {
            // One timestamp is shared by every entry, so all changes from a single save carry the
            // same event time.
            EventLog eventLog = GetEventLog();
            DateTime eventDateTime = DateTime.Now;
            // Event id 3 is used for every field change written here.
            string tableName = "Members";
            //write to event log if fields have changed
            if (isPhoneFieldChanged)
            {
                //if select field name has changed, original row doesn't exist anymore so pass in blank
                if (phoneFieldName != previousFieldName)
                {
                    phoneFieldOriginalValue = string.Empty;
                }
                WriteToEventLog(eventLog, string.Empty, tableName, !string.IsNullOrEmpty(phoneFieldOriginalValue) ? phoneFieldOriginalValue : string.Empty
                    , phoneFieldValue, phoneFieldName, eventDateTime, 3, siteIdForLogging, userId, memberId, pcIdForLogging);
            }
            if (isEmailFieldChanged)
            {
                WriteToEventLog(eventLog, string.Empty, tableName, !string.IsNullOrEmpty(emailAddFieldOriginalValue) ? emailAddFieldOriginalValue : string.Empty
                    , emailAddFieldValue, emailAddFieldName, eventDateTime, 3, siteIdForLogging, userId, memberId, pcIdForLogging);
            }
            if (isCompanyFieldChanged)
            {
                // The "to" value comes from memberDetails, which SaveProspectPersonalDetails has
                // already set to the new company name.
                WriteToEventLog(eventLog, string.Empty, tableName, !string.IsNullOrEmpty(companyOriginalFieldValue) ? companyOriginalFieldValue : string.Empty
                    , reterivedMemberDetails.WorkCompany, "Work Company", eventDateTime, 3, siteIdForLogging, userId, memberId, pcIdForLogging);
            }
        }

        /// <summary>
        /// Gets the propect inspire and support.
        /// </summary>
        /// <param name="memberId">The member id.</param>
        /// <param name="screenProfileId"></param>
        /// <param name="pageName"></param>
        /// <returns>Prospect Inspire and support</returns>
        public ProspectInspireAndSupport GetPropectInspireAndSupport(int memberId, string screenProfileId, string pageName)
        {
            ProspectInspireAndSupport inspireAndSupport = new ProspectInspireAndSupport();

            var exUserFields = MembersData.GetUserFieldsDataWithGrouping(memberId, screenProfileId);
            // This works like the personal details lookup, except the section name comes from
            // pageName; a null pageName throws only once some user fields exist.
            if (exUserFields != null && exUserFields.Count > 0 && exUserFields.Any(e => e.SectionName.ToLower() == pageName.ToLower()))
            {
                inspireAndSupport.InspireAndSupportUserFields = (from e in exUserFields
                                                                 where e.SectionName.ToLower() == pageName.ToLower()
                                                                 select e).ToList();
            }

            return inspireAndSupport;
        }

       
        /// <summary>
        /// Updates the user field.
        /// </summary>
        /// <param name="memberId">The member id.</param>
        /// <param name="userFieldId">The user field id.</param>
        /// <param name="fieldValue">The field value.</param>
        /// <returns>Result</returns>
        public bool UpdateUserField(int memberId, short userFieldId, string fieldValue)
        {
            // The user field id and value are passed straight to the save with no check that the
            // field exists; the result is always true.
            MemberUserField mu = new MemberUserField
            {
                ID = userFieldId,
                Val = fieldValue
            };
            MembersData.SaveMemberUserField(memberId, mu);
            return true;
        }

      
        /// <summary>
        /// Gets the main phone number.
        /// </summary>
        /// <param name="memberDetails">The member details.</param>
        /// <param name="phoneType">Type of the phone.</param>
        /// <returns>Phone Number</returns>
        public string GetMainPhoneNumber(MemberDetails memberDetails, out string phoneType)
        {
            string phoneNumber = string.Empty;
            phoneType = string.Empty;
            // MainPhoneColumn 1 is home and 2 is work; any other positive value is treated as
            // mobile. Zero leaves both the number and the type empty.
            if (memberDetails.MainPhoneColumn > 0)
            {
                if (memberDetails.MainPhoneColumn == 1)
                {
                    phoneNumber = memberDetails.HomeTelephone;
                    phoneType = "1";
                }
                else if (memberDetails.MainPhoneColumn == 2)
                {
                    phoneNumber = memberDetails.WorkTelephone;
                    phoneType = "2";
                }
                else
                {
                    phoneNumber = memberDetails.MobileTelephone;
                    phoneType = "3";
                }
            }

            return phoneNumber;
        }

        /// <summary>
        /// Sets the main phone number.
        /// </summary>
        /// <param name="memberDetails">The member details.</param>
        /// <param name="phoneNumber">The phone number.</param>
        /// <param name="phoneType">Type of the phone.</param>
        /// <param name="changedFieldName">Name of the changed field.</param>
        /// <param name="changeFieldOrginalValue">The change field orginal value.</param>
        /// <param name="changedFieldValue">The changed field value.</param>
        /// <param name="isPhoneFieldChanged">if set to <c>true</c> [is phone field changed].</param>
        /// <param name="previousFieldName">Name of the previous field.</param>
        public void SetMainPhoneNumber(MemberDetails memberDetails, string phoneNumber, string phoneType, out string changedFieldName, out string changeFieldOrginalValue, out string changedFieldValue, out bool isPhoneFieldChanged, out string previousFieldName)
        {
            // A null phone number is normalised to empty, so comparisons and storage never see
            // null.
            string newPhoneFieldValue = string.IsNullOrEmpty(phoneNumber) ? string.Empty : phoneNumber;
            changedFieldValue = newPhoneFieldValue;
            isPhoneFieldChanged = true;
            string orginalPhoneFieldValue = string.Empty;
            previousFieldName = string.Empty;
            //which column was the old phone number
            switch (memberDetails.MainPhoneColumn)
            {
                case 1: orginalPhoneFieldValue = memberDetails.HomeTelephone; previousFieldName = "Home Telephone"; break;
                case 2: orginalPhoneFieldValue = memberDetails.WorkTelephone; previousFieldName = "Work Telephone"; break;
                case 3: orginalPhoneFieldValue = memberDetails.MobileTelephone; previousFieldName = "Mobile Telephone"; break;
            }
            changeFieldOrginalValue = orginalPhoneFieldValue;

            //which column do we want to use
            memberDetails.MainPhoneColumn = !string.IsNullOrEmpty(phoneType) ? Convert.ToByte(phoneType) : Convert.ToByte(1);
            // An empty type writes to the home number, matching the column set above; other types
            // apart from "1" and "2" write to the mobile number. For example, with phoneType "" the
            // column becomes 1 and the number is stored in HomeTelephone.
            if (phoneType == "1" || string.IsNullOrEmpty(phoneType))
            {
                // The changed flag compares only against the target column's current value, so
                // switching columns with an equal number is not logged.
                isPhoneFieldChanged = memberDetails.HomeTelephone == newPhoneFieldValue ? false : true;
                memberDetails.HomeTelephone = newPhoneFieldValue;
                changedFieldName = "Home Telephone";
            }
            else if (phoneType == "2")
            {
                isPhoneFieldChanged = memberDetails.WorkTelephone == newPhoneFieldValue ? false : true;
                memberDetails.WorkTelephone = newPhoneFieldValue;
                changedFieldName = "Work Telephone";
            }
            else
            {
                isPhoneFieldChanged = memberDetails.MobileTelephone == newPhoneFieldValue ? false : true;
                memberDetails.MobileTelephone = newPhoneFieldValue;
                changedFieldName = "Mobile Telephone";
            }
        }

        /// <summary>
        /// Gets the main email.
        /// </summary>
        /// <param name="memberDetails">The member details.</param>
        /// <returns>Main Email Address</returns>
        public string GetMainEmail(MemberDetails memberDetails)
        {
            string emailType = string.Empty;
            // MainEmailColumn 1 is home email; any other positive value is treated as work email.
            // Zero returns empty.
            if (memberDetails.MainEmailColumn > 0)
            {
                if (memberDetails.MainEmailColumn == 1)
                {
                    emailType = memberDetails.HomeEmail;
                }
                else
                {
                    emailType = memberDetails.WorkEmail;
                }
            }

            return emailType;
        }

        /// <summary>
        /// Sets the main email.
        /// </summary>
        /// <param name="memberDetails">The member details.</param>
        /// <param name="emailAddress">The email address.</param>
        /// <param name="changedFieldName">Name of the changed field.</param>
        /// <param name="changeFieldOrginalValue">The change field orginal value.</param>
        /// <param name="changedFieldValue">The changed field value.</param>
        /// <param name="isEmailFieldChanged">if set to <c>true</c> [is email field changed].</param>
        public void SetMainEmail(MemberDetails memberDetails, string emailAddress, out string changedFieldName, out string changeFieldOrginalValue, out string changedFieldValue, out bool isEmailFieldChanged)
        {
            // A null address is normalised to empty before both the comparison and the stored
            // value.
            isEmailFieldChanged = true;
            string newEmailFieldValue = !string.IsNullOrEmpty(emailAddress) ? emailAddress : string.Empty;
            changedFieldValue = newEmailFieldValue;

            // When no main email column is set, the address goes to home email, the column becomes
            // 1, and the change is always logged with an empty original value.
            if (memberDetails.MainEmailColumn > 0)
            {
                if (memberDetails.MainEmailColumn == 1) //home email
                {
                    isEmailFieldChanged = memberDetails.HomeEmail == newEmailFieldValue ? false : true;
                    changeFieldOrginalValue = memberDetails.HomeEmail;
                    memberDetails.HomeEmail = newEmailFieldValue;
                    changedFieldName = "Home Email";
                }
                else
                {
                    isEmailFieldChanged = memberDetails.WorkEmail == newEmailFieldValue ? false : true;
                    changeFieldOrginalValue = memberDetails.WorkEmail;
                    //otherwise leave it on work email
                    memberDetails.WorkEmail = newEmailFieldValue;
                    changedFieldName = "Work Email";
                }
            }
            else
            {
                //otherwise default to home email
                isEmailFieldChanged = true;
                changeFieldOrginalValue = string.Empty;
                memberDetails.MainEmailColumn = 1;
                memberDetails.HomeEmail = newEmailFieldValue;
                changedFieldName = "Home Email";
            }
        }

        /// <summary>
        /// Gets the needs analysis.
        /// </summary>
        /// <param name="memberId">The member id.</param>
        /// <returns> ProspectNeedsAnalysis</returns>
        public ProspectNeedsAnalysis GetNeedsAnalysis(int memberId)
        {
            ProspectNeedsAnalysis prospectNeedsAnalysis = new ProspectNeedsAnalysis();
            prospectNeedsAnalysis.MemberId = memberId;
            DataTable dt = ProspectsData.GetProspectNeedsAnalysis(memberId);
            // Only the first row is read; a member is treated as having at most one needs analysis
            // record. When no row exists, Id stays at its default and the object carries only
            // MemberId.
            if (dt != null && dt.Rows.Count > 0)
            {
                prospectNeedsAnalysis.Id = Convert.ToInt32(dt.Rows[0]["Id"]);
                prospectNeedsAnalysis.Comments = Convert.ToString(dt.Rows[0]["Comments"]);
                prospectNeedsAnalysis.RaisedByUserId = Convert.ToString(dt.Rows[0]["RaisedByUserId"]);
                prospectNeedsAnalysis.LastActionUserId = Convert.ToString(dt.Rows[0]["LastActionUserId"]);
                // Nullable dates keep DBNull as null instead of throwing from Convert.ToDateTime.
                prospectNeedsAnalysis.RaisedDate = dt.Rows[0]["RaisedDate"] == DBNull.Value
                    ? (DateTime?)null : Convert.ToDateTime(dt.Rows[0]["RaisedDate"]);
                prospectNeedsAnalysis.LastActionDate = dt.Rows[0]["LastActionDate"] == DBNull.Value
                    ? (DateTime?)null : Convert.ToDateTime(dt.Rows[0]["LastActionDate"]);
                prospectNeedsAnalysis.RaisedByUserName = Convert.ToString(dt.Rows[0]["RaisedByUserName"]);
                prospectNeedsAnalysis.LastActionUserName = Convert.ToString(dt.Rows[0]["LastActionUserName"]);
            }

            return prospectNeedsAnalysis;
        }

        /// <summary>
        /// Gets the prospect source and sub source list.
        /// </summary>
        /// <returns>Prospect Source List</returns>
        public List<ProspectSource> GetProspectSourceAndSubSourceList()
        {
            List<ProspectSource> prospectSources = new List<ProspectSource>();
            prospectSources = GetProspectSource();
            List<ProspectSubSource> prospectSubSources = new List<ProspectSubSource>();
            List<ProspectSubSource> subSourceBySourceId;

            if (prospectSources != null && prospectSources.Count > 0)
            {
                // A null source id fetches every sub source in one query, and they are grouped in
                // memory instead of one query per source.
                prospectSubSources = GetProspectSubSources(null);
                if (prospectSubSources != null && prospectSubSources.Count > 0)
                {
                    // Sources are matched to sub sources by comparing Id strings. A source with no
                    // matching sub sources gets an empty list, but when no sub sources exist at
                    // all, SubSources is left untouched.
                    foreach (var item in prospectSources)
                    {
                        subSourceBySourceId = (from e in prospectSubSources where e.SourceId == item.Id select e).ToList();
                        if (item.SubSources == null)
                        {
                            item.SubSources = new List<ProspectSubSource>();
                        }
                        item.SubSources = subSourceBySourceId;
                    }
                }
            }
            return prospectSources;
        }

        /// <summary>
        /// Method responsible for getting the source details by source id
        /// </summary>
        /// <returns>List of Prospect Source</returns>
        public List<ProspectSource> GetProspectSource()
        {
            var prospectSources = new List<ProspectSource>();
            var prospectSourceForFilter = new DataTable();
            prospectSourceForFilter = ProspectsData.GetProspectSource();

            if (prospectSourceForFilter != null && prospectSourceForFilter.Rows.Count > 0)
            {
                foreach (DataRow dr in prospectSourceForFilter.Rows)
                {
                    var source = new ProspectSource();
                    source.Id = Convert.ToString(dr["ID"]);
                    source.Description = Convert.ToString(dr["Description"]);
                    source.SecondLanguageDescription = Convert.ToString(dr["SecondLanguageDescription"]);
                    prospectSources.Add(source);
                }
            }

            return prospectSources;
        }


        /// <summary>
        /// Gets the security service users.
        /// </summary>
        /// <returns>Security Service Users</returns>
        public List<UserInfo> GetSecurityServiceUsers()
        {
            var securityServiceUsers = new List<UserInfo>();
            var prospectSecurityUsers = new DataTable();
            prospectSecurityUsers = ProspectsData.GetAllSecurityServiceUsers();

            if (prospectSecurityUsers != null && prospectSecurityUsers.Rows.Count > 0)
            {
                foreach (DataRow dr in prospectSecurityUsers.Rows)
                {
                    var user = new UserInfo();
                    // The user's Id is filled from the UserName column, not from a numeric key.
                    user.Id = Convert.ToString(dr["UserName"]);
                    user.Name = Convert.ToString(dr["DisplayName"]);
                    securityServiceUsers.Add(user);
                }
            }

            return securityServiceUsers;
        }

        /// <summary>
        /// Gets the prospect sub sources.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <returns>Prospect Sub Sources</returns>
        public List<ProspectSubSource> GetProspectSubSources(string sourceId)
        {
            var prospectSubSources = new List<ProspectSubSource>();
            var prospectSubSourceForFilter = new DataTable();
            // A null sourceId is passed through; GetProspectSourceAndSubSourceList relies on it
            // returning sub sources for all sources.
            prospectSubSourceForFilter = ProspectsData.GetProspectSubSourceId(sourceId);

            if (prospectSubSourceForFilter != null && prospectSubSourceForFilter.Rows.Count > 0)
            {
                foreach (DataRow dr in prospectSubSourceForFilter.Rows)
                {
                    var sorceType = new ProspectSubSource();

                    sorceType.Id = Convert.ToString(dr["ID"]);
                    sorceType.Description = Convert.ToString(dr["Description"]);
                    sorceType.SecondLanguageDescription = Convert.ToString(dr["SecondLanguageDescription"]);
                    sorceType.SourceId = Convert.ToString(dr["SourceID"]);
                    sorceType.SourceDescription = Convert.ToString(dr["SourceDescription"]);
                    prospectSubSources.Add(sorceType);
                }
            }

            return prospectSubSources;
        }

        /// <summary>
        /// Method responsible to save member need analysis
        /// </summary>
        /// <param name="prospectNeedsAnalysis">The prospect needs analysis.</param>
        /// <returns>Result</returns>
        public bool SaveNeedAnalysis(ProspectNeedsAnalysis prospectNeedsAnalysis)
        {
            // A null argument returns false without touching the database.
            bool result = false;
            if (prospectNeedsAnalysis != null)
            {
                //Update
                if (prospectNeedsAnalysis.Id > 0)
                {
                    // Saving an existing record with empty comments deletes that record, not
                    // stores a blank note.
                    if (string.IsNullOrEmpty(prospectNeedsAnalysis.Comments)) //if nothing in comment then delete the existing one
                    {
                        result = ProspectsData.DeleteProspectNeedsAnalysis(prospectNeedsAnalysis.Id);
                    }
                    else
                    {
                        result = ProspectsData.UpdateProspectNeedsAnalysis(prospectNeedsAnalysis.Id, prospectNeedsAnalysis.Comments, prospectNeedsAnalysis.LastActionUserId, prospectNeedsAnalysis.LastActionDate);
                    }
                }
                else
                {
                    // A new record with empty comments is never inserted, and the call still
                    // reports success.
                    if (!string.IsNullOrEmpty(prospectNeedsAnalysis.Comments))
                    {
                        result = ProspectsData.InsertProspectNeedsAnalysis(prospectNeedsAnalysis.MemberId, prospectNeedsAnalysis.Comments, prospectNeedsAnalysis.RaisedByUserId,
                            prospectNeedsAnalysis.RaisedDate, prospectNeedsAnalysis.LastActionUserId, prospectNeedsAnalysis.LastActionDate);
                    }
                    else
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Method responsible for save interaction details
        /// </summary>
        /// <param name="interaction">The interaction.</param>
        /// <param name="siteIdForLogging">The site id for logging.</param>
        /// <param name="pcIdForLogging">The pc id for logging.</param>
        /// <param name="isAssignedToMe"></param>
        /// <returns>Result</returns>
        public int AddUpdateInteraction(ProspectInteraction interaction, string siteIdForLogging, int pcIdForLogging, bool isAssignedToMe = false)
        {
            bool interactionOutcomeRevmoved = false;
            ProspectInteraction originalInteraction = new ProspectInteraction();
            // The original row is loaded only for existing interactions (Id > 0), both to check
            // assignment and to spot a removed outcome.
            if (interaction.Id > 0)
            {
                originalInteraction = ProspectsData.GetInteractionById(interaction.Id);
                //checking assigned to me functionality
                if (isAssignedToMe)
                {
                    if (originalInteraction != null && originalInteraction.Id > 0)
                    {
                        // For "assign to me", an interaction that already has a ScheduledWithId is
                        // refused, so two users cannot both claim it; the message tells the UI to
                        // refresh.
                        if (!string.IsNullOrEmpty(originalInteraction.ScheduledWithId))
                        {
                            throw new Exception("This interaction is already assinged. Please close this message and the interaction items will be refreshed");
                        }
                    }
                }

                // Only removing an outcome (set to null) is logged here; setting or changing an
                // outcome writes no entry in this method.
                if (originalInteraction != null && originalInteraction.Id > 0 && originalInteraction.OutcomeOfInteractionTypeId != null && interaction.OutcomeOfInteractionTypeId == null)
                {
                    interactionOutcomeRevmoved = true;
                }
            }
            // The save happens before the audit entry, so the entry is written only after the data
            // layer call returns.
            int interactionId = ProspectsData.AddUpdateInteraction(interaction, siteIdForLogging, pcIdForLogging, isAssignedToMe);

            if (interactionOutcomeRevmoved)
            {
                EventLog eventLog = GetEventLog();
                DateTime eventDateTime = DateTime.Now;
                int eventId = 3;
                string wronglogDetails = "OutcomeOfInteractionTypeId field has been changed from " + originalInteraction.OutcomeOfInteractionTypeId.Value.ToString() + " to none";
                // The old outcome id is logged as the "from" value, with empty as "to". A missing
                // member id is logged as 0.
                WriteToEventLog(eventLog, wronglogDetails, "Prospect_Interactions", originalInteraction.OutcomeOfInteractionTypeId.Value.ToString(), string.Empty,
                    "OutcomeOfInteractionTypeId", eventDateTime, eventId, siteIdForLogging, interaction.LastActionUserId,
                    interaction.MemberId.HasValue ? Convert.ToInt32(interaction.MemberId) : 0, pcIdForLogging);
            }
      

            return interactionId;
        }

        /// <summary>
        /// Method responsible for get iteraction by interaction id
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>Prospect Interaction</returns>
        public ProspectInteraction GetInteractionById(int id)
        {
            return ProspectsData.GetInteractionById(id);
        }

        /// <summary>
        /// Methods responsible to get member interaction by member id
        /// </summary>
        /// <param name="memberId">The member id.</param>
        /// <returns>List of Prospect interaction</returns>
        public List<ProspectInteraction> GetInteractionByMemberId(int memberId)
        {
            return ProspectsData.GetInteractionByMemberId(memberId);
        }

        public List<ProspectInteraction> GetInteractions(int? interactionId, int? memberId, string lastActionUserId, string raisedUserId, string scheduledWith, string scheduledBy, string interactionSubTypeId, DateTime? nextActionDate, DateTime? startDate, DateTime? endDate)
        {
            return ProspectsData.GetInteractions(interactionId, memberId, lastActionUserId, raisedUserId, scheduledWith, scheduledBy, interactionSubTypeId, nextActionDate, startDate, endDate);
        }

        /// <summary>
        /// Methods responsible to get interaction types
        /// </summary>
        /// <param name="activeOnly">if set to <c>true</c> [active only].</param>
        /// <returns>List of Interaction</returns>
        public List<InteractionType> GetInteractionTypes(bool activeOnly = true)
        {
            return ProspectsData.GetInteractionTypes(activeOnly);
        }

        /// <summary>
        /// Method responsible for save interaction type
        /// </summary>
        /// <param name="interactionType">Type of the interaction.</param>
        /// <returns>Result</returns>
        public string SaveInteractionType(InteractionType interactionType)
        {
            return ProspectsData.SaveInteractionType(interactionType);
        }

        /// <summary>
        /// Methods responsive to get interaction sub types
        /// </summary>
        /// <param name="interactionTypeId">The interaction type id.</param>
        /// <param name="activeOnly">if set to <c>true</c> [active only].</param>
        /// <returns>List of Interaction Types</returns>
        public List<InteractionSubType> GetInteractionSubTypes(string interactionTypeId, bool activeOnly = true)
        {
            return ProspectsData.GetInteractionSubTypes(interactionTypeId, activeOnly);
        }

        /// <summary>
        /// Method responsible for save interation sub type
        /// </summary>
        /// <param name="interactionSubType">Type of the interaction sub.</param>
        /// <returns>Result</returns>
        public string SaveInteractionSubType(InteractionSubType interactionSubType)
        {
            return ProspectsData.SaveInteractionSubType(interactionSubType);
        }

        /// <summary>
        /// Methods responsible to remove interaction sub types
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>Result</returns>
        public bool RemoveInteractionSubTypes(string id)
        {
           return ProspectsData.RemoveInteractionSubTypes(id);
        }

        /// <summary>
        /// Method responsible to remove Interaction Outcome Type 
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>Result</returns>
        public bool RemoveInteractionOutcomeType(int id)
        {
            return ProspectsData.RemoveInteractionOutcomeType(id);
        }

        /// <summary>
        /// Method responsible to remove Interaction Outcome
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>Result</returns>
        public bool RemoveInteractionOutcome(int id)
        {
            return ProspectsData.RemoveInteractionOutcome(id);
        }

        /// <summary>
        /// Methos responsible for getting the list of Intraction Outcomes
        /// </summary>
        /// <param name="activeOnly">if set to <c>true</c> [active only].</param>
        /// <returns>List of Interaction Outcomes</returns>
        public List<InteractionOutcome> GetInteractionOutcomes(bool activeOnly = true)
        {
            return ProspectsData.GetInteractionOutcomes(activeOnly);
        }

        /// <summary>
        /// Methods responsible to save the outcome
        /// </summary>
        /// <param name="outcome">The outcome.</param>
        /// <returns>Result</returns>
        public int SaveOutcome(InteractionOutcome outcome)
        {
            return ProspectsData.SaveOutcome(outcome);
        }

        /// <summary>
        /// Methods responsible to save type of the outcome
        /// </summary>
        /// <param name="outcomeType">Type of the outcome.</param>
        /// <returns>Result</returns>
        public int SaveOutcomeType(InteractionOutcomeType outcomeType)
        {
            return ProspectsData.SaveOutcomeType(outcomeType);
        }

        public List<InteractionOutcome> GetInteractionOutcomes(string typeName, bool activeOnly = true)
        {
            return ProspectsData.GetInteractionOutcomes(typeName, activeOnly);
        }

        public List<InteractionOutcomeType> GetInteractionOutcomeTypes()
        {
            return ProspectsData.GetInteractionOutcomeTypes();
        }

        /// <summary>
        /// Method responsible to Remove ProspectInteraction
        /// </summary>
        /// <param name="interactionId">The interaction id.</param>
        /// <param name="memberId">The member id.</param>
        /// <param name="siteIdForLogging">The site id for logging.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="pcIdForLogging">The pc id for logging.</param>
        /// <returns>Result</returns>
        public bool RemoveProspectInteraction(int interactionId, int memberId, string siteIdForLogging, string userId, int pcIdForLogging)
        {
            // A false result means the row was not removed, for example because it was already
            // changed or deleted; this is reported as an exception, not as false.
            var res = ProspectsData.RemoveProspectInteraction(interactionId);
            if (!res)
            {
                throw new Exception("The item of interaction may have been updated or removed. Please close this message and the interaction items will be refreshed");
            }

            EventLog eventLog = GetEventLog();

            string id = interactionId.ToString();
            string table = "Prospect_Interactions", fieldName = string.Empty,
                   fieldTo = string.Empty, details = string.Empty;
            // Event id 4 is used for removals, while field changes use 3.
            int eventId = 4;

            if (!eventLog.WriteEventLog(siteIdForLogging, eventId, userId, pcIdForLogging, memberId, 0, id,
                                        table, details, fieldName, fieldTo))
            {
                // A false return here means the row is already deleted but the audit write failed.
                return false;
            }
            
            return res;
        }

        /// <summary>
        /// Gets the event log.
        /// </summary>
        /// <returns>EventLog</returns>
        private EventLog GetEventLog()
        {
            // The event log reuses the concrete data object's connection settings when one is
            // available; otherwise it uses its own default.
            if (this.ProspectsData is MeldaRen.Core.Data.Prospects)
            {
                return new EventLog(this.ProspectsData as MeldaRen.Core.Data.Prospects);
            }

            return new EventLog();
        }

         /// <summary>
         /// Updates the user fields and event log.
         /// </summary>
         /// <param name="memberId">The member id.</param>
         /// <param name="screenProfileId">The screen profile id.</param>
         /// <param name="siteIdForLogging">The site id for logging.</param>
         /// <param name="pcIdForLogging">The pc id for logging.</param>
         /// <param name="userId">The user id.</param>
         /// <param name="userFields">The user fields.</param>
        private void UpdateUserFieldsAndEventLog(int memberId, string screenProfileId, string siteIdForLogging
            , int pcIdForLogging, string userId, List<ExtendedUserFieldDetails> userFields)
        {
            // Stored values are read before any update in the loop, so every comparison is against
            // the values as they were before this save.
            List<ExtendedUserFieldDetails> reterivedUserFields = GetUserFields(memberId, screenProfileId);
            if (userFields != null && userFields.Count > 0)
            {
                foreach (var userField in userFields)
                {
                    // Every supplied field is saved, even when unchanged; only the audit entry is
                    // skipped. The cast to short assumes field ids fit that range.
                    UpdateUserField(memberId, (short)userField.UserFieldId, userField.UserFieldValue);

                    var reterivedUserField = reterivedUserFields.FirstOrDefault(d => d.UserFieldId == userField.UserFieldId);
                    // A field that had no stored value and is still empty is not logged.
                    if (reterivedUserField == null && string.IsNullOrEmpty(userField.UserFieldValue))
                    {
                        continue;
                    }
                    if (reterivedUserField == null || reterivedUserField.UserFieldValue != userField.UserFieldValue)
                    {
                        // One entry is written per changed field, each with its own timestamp and
                        // event id 3.
                        EventLog eventLog = GetEventLog();
                        string details = string.Empty;
                        string tableName = "Members";
                        string fieldFrom = reterivedUserField == null ? string.Empty : reterivedUserField.UserFieldValue;
                        string fieldTo = userField.UserFieldValue;
                        // Example field name: id 12 with description "Goal" is logged as
                        // "UserField 12 [Goal]".
                        string fieldName = string.Format("UserField {0} [{1}]", userField.UserFieldId, userField.Description);
                        DateTime eventDateTime = DateTime.Now;
                        int eventId = 3;
                        eventLog.WriteEventLog(siteIdForLogging, eventId, userId, pcIdForLogging, memberId, 0
                            , details, tableName, fieldName, fieldFrom, fieldTo, eventDateTime);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the user fields.
        /// </summary>
        /// <param name="memberId">The member id.</param>
        /// <param name="screenProfileId">The screen profile id.</param>
        /// <returns>List of User Fields</returns>
        private List<ExtendedUserFieldDetails> GetUserFields(int memberId, string screenProfileId)
        {
            //get all userfield values stored. this can have any kind of sectionname
            var exUserFields = MembersData.GetUserFieldsDataWithGrouping(memberId, screenProfileId);

            //Get only standard sectioned userfields
            List<ExtendedUserFieldDetails> standardUserFields = new List<ExtendedUserFieldDetails>();
            // Only "standard" section values are compared, so fields from other sections are
            // always treated as new and logged with an empty "from" value.
            if (exUserFields != null && exUserFields.Count > 0 && exUserFields.Any(e => e.SectionName.ToLower() == "standard"))
            {
                standardUserFields = (from e in exUserFields
                                      where e.SectionName.ToLower() == "standard"
                                      select e).ToList();
            }

            return standardUserFields;
        }

        /// <summary>
        /// Writes to event log.
        /// </summary>
        /// <param name="eventLog">The event log.</param>
        /// <param name="details">The details.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="fieldFrom">The field from.</param>
        /// <param name="fieldTo">The field to.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="eventDateTime">The event date time.</param>
        /// <param name="eventId">The event id.</param>
        /// <param name="siteIdForLogging">The site id for logging.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="memberId">The member id.</param>
        /// <param name="pcIdForLogging">The pc id for logging.</param>
        /// <returns>Result</returns>
        private bool WriteToEventLog(EventLog eventLog, string details, string tableName, string fieldFrom, string fieldTo, string fieldName, DateTime eventDateTime, int eventId
            , string siteIdForLogging, string userId, int memberId, int pcIdForLogging)
        {
            // The second id argument is always 0 for these entries.
            return eventLog.WriteEventLog(siteIdForLogging, eventId, userId, pcIdForLogging, memberId, 0, details, tableName, fieldName, fieldFrom, fieldTo, eventDateTime);
        }
    }
}
