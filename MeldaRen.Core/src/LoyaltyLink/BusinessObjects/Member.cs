/*
 * Represents a loyalty member and also works as the service layer that loads, validates, creates
 * and updates members through Data.Members. Core string fields have length limits that apply only
 * after a template is applied. GetTemplateMember or PopulateTemplateMember reads the
 * LengthException and MaxLength configuration, sets TemplateLoaded and ExceptionMode on the member
 * and its sub-objects, and fills the *_MAXLEN values. From then on each setter truncates or
 * throws. ValidateForCreate and ValidateForEdit push every value back through those setters before
 * checking required fields. Lookups turn result tables into fully built Member objects via
 * GetMemberListFromDataTable, and the bank account methods validate, assign references and write
 * event log entries around the data calls.
 */
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.MemberReference;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Errors;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.LoyaltyLink.Configuration;
using EventLog = MeldaRen.Core.Utilities.EventLog;
using Members = MeldaRen.Core.Data.Members;
using SystemConfigurations = MeldaRen.Core.Data.SystemConfigurations;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    /// <summary>
    /// Holds one member's data alongside service methods that work on their own Data.Members
    /// instances, on freshly built Member objects or on the member passed in, never on this
    /// instance's fields, so any instance, even an empty one, can call them.
    /// </summary>
    [Serializable]
    public class Member : IMemberSegment, IMemberService
    {
        #region Constants

        /// <summary>
        /// Number of positions Populate(object[]) requires and ToArray produces; Populate rejects
        /// an array of any other length before touching a field.
        /// </summary>
        public readonly int MEMBER_FIELDCOUNT = 13;

        #endregion

        #region Private Members

        /*
         Maximum Length Properties
         */
        public int CARDID_MAXLEN;
        /// <summary>
        /// Like CARDID_MAXLEN above, these limits start at 0 and are filled by
        /// PopulateMemberMaxLength. They are consulted only while _templateLoaded is true, and a
        /// limit left at 0 makes any non-empty value too long, so it is cut to empty or rejected
        /// depending on the exception mode.
        /// </summary>
        public int FIRSTNAMES_MAXLEN;
        public int LASTNAME_MAXLEN;
        public int PRICELEVELID_MAXLEN;
        public int SALUTATION_MAXLEN;
        public int TITLEID_MAXLEN;
        public int SITEID_MAXLEN;
        public int STATUSID_MAXLEN;
        public int LOGINID_MAXLEN;

        /// <summary>
        /// Stays at DateTime.MinValue until assigned; ValidateForCreate rejects that value because
        /// it lies below the SQL minimum date.
        /// </summary>
        private DateTime _birthDate;
        private DateTime? _lastEditDate;
        /// <summary>
        /// Created on the first read of MemberSubscriptions using the Id current at that moment,
        /// then cached.
        /// </summary>
        private Business.Subscriptions _memberSubscriptions;

        /// <summary>
        /// String fields start empty rather than null, so a fresh Member survives the Length checks
        /// in the setters and the ToUpper calls in SelfValidateProperties.
        /// </summary>
        private string _cardID = string.Empty;
        private string _firstNames = string.Empty;
        private int _id = 0;
        private string _lastName = string.Empty;
        private int _loyaltyPoints = 0;
        private string _priceLevelID = string.Empty;
        private string _salutation = string.Empty;
        private string _siteID = string.Empty;
        private string _statusID = string.Empty;
        private string _titleID = string.Empty;
        /// <summary>
        /// Written directly by both Populate overloads, bypassing the GenderID setter, which
        /// discards whatever is assigned to it.
        /// </summary>
        private string _genderID = string.Empty;
        private string _loginID = string.Empty;

        /// <summary>
        /// Sub-objects are null until assigned; TemplateLoaded, ExceptionMode and the list overload
        /// of PopulateMemberMaxLength skip any that are still null.
        /// </summary>
        private HomeContactDetails _homeContactDetails = null;
        private WorkContactDetails _workContactDetails = null;
        private CorporateDetails _corporateDetails = null;
        private ConnectAndKiosk _connectAndKiosk = null;
        private History _history = null;
        private OtherDetails _otherDetails = null;
        private MembersPreferences _membersPreferences = null;
        private List<MemberUserField> _memberUserFields = null;
        private string _thirdPartySystemName = string.Empty;
        private bool _hotlistCard = false;

        /// <summary>
        /// Set by Populate(DataRow) when the row has no SiteID, and readable or settable through
        /// IsDeleted.
        /// </summary>
        private bool _isDeleted = false; // temporary
        /// <summary>
        /// While false, every length-limited string setter stores its value unchecked, whatever the
        /// *_MAXLEN values hold.
        /// </summary>
        private bool _templateLoaded = false;
        /// <summary>
        /// Once a template is loaded this decides what happens to an over-long string: Truncate
        /// keeps the leading characters, and any other value makes the setter throw
        /// ArgumentException.
        /// </summary>
        private LengthExceptionType _exceptionMode;
        private List<AdditionalCard> _additionalCards = null;
        private ParentalConsentForOnlineServices _parentalConsentForOnlineServices = null;
        #endregion

        #region public properties

        public DateTime BirthDate
        {
            get
            {
                return _birthDate;
            }
            set
            {
                // Only a pure date is accepted. For example, 1990-05-01 00:00:00.000 is stored,
                // while 1990-05-01 08:30 throws ArgumentException. The non-short-circuit & still
                // evaluates all four tests, giving the same result as &&.
                if ((value.Hour == 0) & (value.Minute == 0) & (value.Second == 0) & (value.Millisecond == 0))
                {
                    _birthDate = value;
                }
                else
                {
                    throw new ArgumentException("The BirthDate field should not have an hour, minute, second or millisecond specified. Value entered: " + value.ToString());
                }
            }
        }

        public DateTime? LastEditDate
        {
            get
            {
                return _lastEditDate;
            }
            set
            {
                _lastEditDate = value;
            }
        }

        public string CardID
        {
            get
            {
                return _cardID;
            }
            set
            {
                // This is the pattern every length-limited string setter here follows. With a
                // template loaded and CARDID_MAXLEN at 10, a 14-character value is cut to its
                // first 10 characters in Truncate mode and throws in any other mode. Without a
                // template, any length is stored. A null value only reaches value.Length when a
                // template is loaded, and there it throws NullReferenceException.
                if (_templateLoaded && value.Length > CARDID_MAXLEN)
                {
                    if (_exceptionMode == LengthExceptionType.Truncate)
                        _cardID = value.Substring(0, CARDID_MAXLEN);
                    else
                        throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + CARDID_MAXLEN.ToString() + "for CardID");
                }
                else
                    _cardID = value;
            }
        }

        public string FirstNames
        {
            get
            {
                return _firstNames;
            }
            set
            {
                if (_templateLoaded && value.Length > FIRSTNAMES_MAXLEN)
                {
                    if (_exceptionMode == LengthExceptionType.Truncate)
                        _firstNames = value.Substring(0, FIRSTNAMES_MAXLEN);
                    else
                        throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + FIRSTNAMES_MAXLEN.ToString() + "for FirstNames");
                }
                else
                    _firstNames = value;
            }
        }

        /// <summary>
        /// Checked against this class's LOGINID_MAXLEN; PopulateMemberMaxLength also feeds the same
        /// loginID setting to ConnectAndKiosk.LOGINID_MAXLEN, so both login fields share one limit.
        /// </summary>
        public string LoginID
        {
            get { return _loginID; }
            set
            {
                if (_templateLoaded && (value.Length > LOGINID_MAXLEN))
                {
                    if (_exceptionMode == LengthExceptionType.Truncate)
                        _loginID = value.Substring(0, LOGINID_MAXLEN);
                    else
                        throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + LOGINID_MAXLEN.ToString() + "for LoginID");
                }
                else
                    _loginID = value;
            }
        }

        /// <summary>
        /// 0 marks a member not yet created: ValidateForCreate requires it, and ValidateForEdit
        /// refuses it as the non-member record.
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                if (_templateLoaded && value.Length > LASTNAME_MAXLEN)
                {
                    if (_exceptionMode == LengthExceptionType.Truncate)
                        _lastName = value.Substring(0, LASTNAME_MAXLEN);
                    else
                        throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + LASTNAME_MAXLEN.ToString() + "for LastName");
                }
                else
                    _lastName = value;
            }
        }

        /// <summary>
        /// No range check is applied; any int, negative included, is stored as given.
        /// </summary>
        public int LoyaltyPoints
        {
            get
            {

                return _loyaltyPoints;
            }
            set
            {
                _loyaltyPoints = value;
            }
        }

        /// <summary>
        /// SelfValidateProperties stores this uppercased, as it does TitleID, SiteID and StatusID,
        /// after passing it through the length check.
        /// </summary>
        public string PriceLevelID
        {
            get
            {
                return _priceLevelID;
            }
            set
            {
                if (_templateLoaded && value.Length > PRICELEVELID_MAXLEN)
                {
                    if (_exceptionMode == LengthExceptionType.Truncate)
                        _priceLevelID = value.Substring(0, PRICELEVELID_MAXLEN);
                    else
                        throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + PRICELEVELID_MAXLEN.ToString() + "for PriceLevelID");
                }
                else
                    _priceLevelID = value;
            }
        }

        public string Salutation
        {
            get
            {
                return _salutation;
            }
            set
            {
                if (_templateLoaded && value.Length > SALUTATION_MAXLEN)
                {
                    if (_exceptionMode == LengthExceptionType.Truncate)
                        _salutation = value.Substring(0, SALUTATION_MAXLEN);
                    else
                        throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + SALUTATION_MAXLEN.ToString() + "for Salutation");
                }
                else
                    _salutation = value;
            }
        }

        /// <summary>
        /// Both validation methods require a non-empty value here, and Populate(DataRow) treats a
        /// null SiteID column as a deleted member.
        /// </summary>
        public string SiteID
        {
            get
            {
                return _siteID;
            }
            set
            {
                if (_templateLoaded && value.Length > SITEID_MAXLEN)
                {
                    if (_exceptionMode == LengthExceptionType.Truncate)
                        _siteID = value.Substring(0, SITEID_MAXLEN);
                    else
                        throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + SITEID_MAXLEN.ToString() + "for SiteID");
                }
                else
                    _siteID = value;
            }
        }

        public string StatusID
        {
            get
            {
                return _statusID;
            }
            set
            {
                if (_templateLoaded && value.Length > STATUSID_MAXLEN)
                {
                    if (_exceptionMode == LengthExceptionType.Truncate)
                        _statusID = value.Substring(0, STATUSID_MAXLEN);
                    else
                        throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + STATUSID_MAXLEN.ToString() + "for StatusID");
                }
                else
                    _statusID = value;
            }
        }

        public string TitleID
        {
            get { return _titleID; }

            set
            {
                if (_templateLoaded && value.Length > TITLEID_MAXLEN)
                {
                    if (_exceptionMode == LengthExceptionType.Truncate)
                        _titleID = value.Substring(0, TITLEID_MAXLEN);
                    else
                        throw new ArgumentException("The length of \"" + value + "\" is longer than the maximum allowed of " + TITLEID_MAXLEN.ToString() + "for TitleID");
                }
                else
                    _titleID = value;
            }
        }

        /// <summary>
        /// The setter ignores its value, so the only way in is the direct field assignment in the
        /// Populate overloads; ToArray still reports it.
        /// </summary>
        public string GenderID
        {
            get { return _genderID; }

            set { }
        }

        [System.Xml.Serialization.XmlIgnore]
        public Business.Subscriptions MemberSubscriptions
        {
            // Excluded from XML serialization. It is built lazily from _id on first access and
            // cached, so changing Id afterwards leaves the cached object in place unless the
            // property is assigned again.
            get
            {
                if (_memberSubscriptions == null)
                {
                    _memberSubscriptions = new Business.Subscriptions(_id);
                }

                return _memberSubscriptions;
            }

            set
            {
                _memberSubscriptions = value;
            }

        }


        #endregion

        #region Populate Methods

        /// <summary>
        /// Expects exactly MEMBER_FIELDCOUNT values in this fixed order: BirthDate, CardID,
        /// FirstNames, Id, LastName, LoyaltyPoints, PriceLevelID, Salutation, SiteID, StatusID,
        /// TitleID, gender, PreferredSiteID. DBNull is skipped for BirthDate, Id and LoyaltyPoints,
        /// leaving their current values. String positions turn DBNull into an empty string through
        /// ToString. The casts are exact unboxing, so Id must be a boxed int, not a long or short.
        /// </summary>
        public void Populate(object[] values)
        {
            if (values.Length == MEMBER_FIELDCOUNT)
            {
                try
                {
                    if (values[0] != DBNull.Value)
                        BirthDate = (DateTime)values[0];
                    CardID = values[1].ToString();
                    FirstNames = values[2].ToString();
                    if (values[3] != DBNull.Value)
                        Id = (int)values[3];
                    LastName = values[4].ToString();
                    if (values[5] != DBNull.Value)
                        LoyaltyPoints = (int)values[5];
                    PriceLevelID = values[6].ToString();
                    Salutation = values[7].ToString();
                    SiteID = values[8].ToString();
                    StatusID = values[9].ToString();
                    TitleID = values[10].ToString();
                    _genderID = values[11].ToString();
                    PreferredSiteID = values[12].ToString();
                }
                catch (Exception exc)
                {
                    // Any failure, whether a length violation from a setter, a bad cast or a null
                    // element, is rethrown as a plain Exception carrying the caught message and
                    // the caught exception's InnerException.
                    throw new Exception(exc.Message, exc.InnerException);
                }
            }
            else
            {
                // A wrong-sized array is refused here before any field is assigned; for example,
                // 12 values produce the message with 13 required and 12 provided.
                throw new ArgumentException("Incomplete field count, " + MEMBER_FIELDCOUNT.ToString() + " is required and only " + values.Length + " were provided");
            }
        }

        /// <summary>
        /// Reads columns by name, so the row must contain every column named here. ID is taken
        /// first so that even a deleted row identifies which member it was.
        /// </summary>
        public void Populate(DataRow dr)
        {
            if (dr["ID"] != DBNull.Value)
                Id = (int)dr["ID"];

            if (dr["SiteID"] == DBNull.Value)
            {
                // A null SiteID is taken as a deleted member: only Id is filled and IsDeleted
                // becomes true, leaving every other field untouched.
                _isDeleted = true;
            }
            else
            {
                if (dr["BirthDate"] != DBNull.Value)
                    BirthDate = (DateTime)dr["BirthDate"];
                CardID = dr["CardID"].ToString();
                FirstNames = dr["FirstNames"].ToString();
                LastName = dr["LastName"].ToString();
                if (dr["LoyaltyPoints"] != DBNull.Value)
                    LoyaltyPoints = (int)dr["LoyaltyPoints"];
                PriceLevelID = dr["PriceLevelID"].ToString();
                Salutation = dr["Salutation"].ToString();
                SiteID = dr["SiteID"].ToString();
                StatusID = dr["StatusID"].ToString();
                TitleID = dr["TitleID"].ToString();
                // Gender is read from the column named Gender and, as in the array overload,
                // bypasses the GenderID setter.
                _genderID = dr["Gender"].ToString();
                PreferredSiteID = dr["PreferredSiteID"].ToString();
            }
        }

        /// <summary>
        /// Builds a MEMBER_FIELDCOUNT-length array from the properties. Positions 0 to 10 follow
        /// the order Populate(object[]) reads, and positions 11 and 12 hold PreferredSiteID then
        /// GenderID.
        /// </summary>
        public object[] ToArray()
        {
            object[] values = new object[MEMBER_FIELDCOUNT];
            try
            {
                values[0] = BirthDate;
                values[1] = CardID;
                values[2] = FirstNames;
                values[3] = Id;
                values[4] = LastName;
                values[5] = LoyaltyPoints;
                values[6] = PriceLevelID;
                values[7] = Salutation;
                values[8] = SiteID;
                values[9] = StatusID;
                values[10] = TitleID;
                values[11] = PreferredSiteID;
                values[12] = GenderID;
            }
            catch (Exception exc)
            {
                // Failures are rethrown with the caught message and its InnerException, matching
                // the Populate overload.
                throw new Exception(exc.Message, exc.InnerException);
            }
            return values;
        }

        #endregion

        /// <summary>
        /// For SOAP only - do no use
        /// </summary>
        public Member()
        { }


        #region Sub objects

        /// <summary>
        /// The sub-object properties are plain accessors. An assigned sub-object receives
        /// TemplateLoaded and ExceptionMode only when those are next set, as SelfValidateProperties
        /// does, and its max lengths only when PopulateMemberMaxLength is called again.
        /// </summary>
        public HomeContactDetails HomeContactDetails
        {
            get
            {
                return _homeContactDetails;
            }
            set
            {
                _homeContactDetails = value;
            }
        }

        public WorkContactDetails WorkContactDetails
        {
            get
            {
                return _workContactDetails;
            }
            set
            {
                _workContactDetails = value;
            }
        }

        public CorporateDetails CorporateDetails
        {
            get
            {
                return _corporateDetails;
            }
            set
            {
                _corporateDetails = value;
            }
        }

        public ConnectAndKiosk ConnectAndKiosk
        {
            get
            {
                return _connectAndKiosk;
            }
            set
            {
                _connectAndKiosk = value;
            }
        }

        public History History
        {
            get
            {
                return _history;
            }
            set
            {
                _history = value;
            }
        }

        public OtherDetails OtherDetails
        {
            get
            {
                return _otherDetails;
            }
            set
            {
                _otherDetails = value;
            }
        }

        /// <summary>
        /// Not reached by TemplateLoaded, ExceptionMode or PopulateMemberMaxLength. CreateMember
        /// requires it non-null, and both create and update save it in a separate call after the
        /// main record.
        /// </summary>
        public MembersPreferences MembersPreferences
        {
            get
            {
                return _membersPreferences;
            }
            set
            {
                _membersPreferences = value;
            }
        }

        /// <summary>
        /// Saved through UpdateMemberUserFields after a successful create or update;
        /// CheckAccessValues can be configured to require it non-null.
        /// </summary>
        public List<MemberUserField> MemberUserFields
        {
            get
            {
                return _memberUserFields;
            }
            set
            {
                _memberUserFields = value;
            }
        }


        /// <summary>
        /// Auto-property with no length check; both Populate overloads fill it, but
        /// GetMemberListFromDataTable does not.
        /// </summary>
        public string PreferredSiteID
        {
            get;
            set;
        }

        public bool HotlistCard
        {
            get
            {
                return _hotlistCard;
            }
            set
            {
                _hotlistCard = value;
            }
        }

        #endregion

        #region Methods: Validation

        /// <summary>
        /// Runs the setter checks first, so in Exception mode a length violation surfaces before
        /// any required-field check. Because SelfValidateProperties calls ToUpper on PriceLevelID,
        /// TitleID, SiteID and StatusID, a null in any of them ends there with
        /// NullReferenceException before the explicit null tests below run.
        /// </summary>
        public void ValidateForEdit()
        {
            SelfValidateProperties();

            // Id 0 stands for the non-member record, which may never be edited.
            if (Id == 0)
            {
                throw new ArgumentException("Editing Member 0 (non-member record) is prohibited, please specify a valid memberID");
            }

            if (SiteID == null || StatusID == null)
            {
                throw new ArgumentNullException("SiteID and StatusID cannot be null");
            }

            // Empty SiteID or StatusID is reported with ArgumentNullException, the same type as
            // the null case.
            if (SiteID == string.Empty || StatusID == string.Empty)
            {
                throw new ArgumentNullException("SiteID and StatusID cannot be empty");
            }

            if (FirstNames == null || LastName == null)
            {
                throw new ArgumentException("The FirstNames and LastName fields cannot be null");
            }

            if (FirstNames == string.Empty || LastName == string.Empty)
            {
                throw new ArgumentException("The FirstNames and LastName fields cannot be empty");
            }

            // Password complexity is checked last, only after every structural check has passed.
            ValidateSecurePassword();
        }

        /// <summary>
        /// Method to validate that the Member object required for the creation of a new member
        /// contains correct parameters
        /// </summary>
        public void ValidateForCreate()
        {
            // Follows the same order as ValidateForEdit but with the opposite Id rule and an added
            // BirthDate range check.
            SelfValidateProperties();

            if (Id != 0)
            {
                throw new ArgumentException("An ID of 0 must be specified when creating a new member");
            }

            // Test for SiteID being populated - this is required
            if (SiteID == null || SiteID == string.Empty)
            {
                throw new ArgumentNullException("SiteID must be specified");
            }

            // Test for StatusID being populated - this is required
            if (StatusID == null || StatusID == string.Empty)
            {
                throw new ArgumentNullException("StatusID must be specified");
            }

            // SqlDateTime spans 1753-01-01 to 9999-12-31. A BirthDate never assigned
            // (DateTime.MinValue, year 1) therefore fails here, as does 1700-01-01, while
            // 1990-05-01 passes. The non-short-circuit | evaluates both comparisons.
            if ((BirthDate < SqlDateTime.MinValue.Value) | (BirthDate > SqlDateTime.MaxValue.Value))
            {
                throw new ArgumentException("BirthDate must be between the SQL minimum value (" + SqlDateTime.MinValue.ToString() + ") and the SQL maximum value (" + SqlDateTime.MaxValue.ToString() + "). Value specified: " + BirthDate.ToString());
            }

            // Test for name being populated - this is required
            if (FirstNames == null || LastName == null)
            {
                throw new ArgumentException("The FirstNames and LastName fields cannot be null");
            }

            // Test for name being populated - this is required
            if (FirstNames == string.Empty || LastName == string.Empty)
            {
                throw new ArgumentException("The FirstNames and LastName fields cannot be empty");
            }

            ValidateSecurePassword();
        }

        /// <summary>
        /// Checks only ConnectAndKiosk.StrongPassword, and only when it is non-empty, so a member
        /// without ConnectAndKiosk or without a strong password passes. The rules live in
        /// SecurePassword.MeetsComplexityRequirements; its error text becomes the exception
        /// message, with SecurePassword as the parameter name.
        /// </summary>
        private void ValidateSecurePassword()
        {
            if (this.ConnectAndKiosk != null && !string.IsNullOrEmpty(this.ConnectAndKiosk.StrongPassword))
            {
                string errorMessage;
                if (!SecurePassword.MeetsComplexityRequirements(this.ConnectAndKiosk.StrongPassword, out errorMessage))
                {
                    throw new ArgumentException(errorMessage, "SecurePassword");
                }
            }
        }

        /// <summary>
        /// Temporary Property - need to know if member is deleted
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                return _isDeleted;
            }
            set
            {
                _isDeleted = value;
            }
        }

        #region Implimentation of IMemberSegment


        public LengthExceptionType ExceptionMode
        {
            set
            {
                // Setting the mode copies it to each non-null sub-object except
                // MembersPreferences; a sub-object attached later keeps its own mode until this is
                // set again.
                _exceptionMode = value;
                if (this.HomeContactDetails != null)
                    this.HomeContactDetails.ExceptionMode = value;
                if (this.WorkContactDetails != null)
                    this.WorkContactDetails.ExceptionMode = value;
                if (this.CorporateDetails != null)
                    this.CorporateDetails.ExceptionMode = value;
                if (this.ConnectAndKiosk != null)
                    this.ConnectAndKiosk.ExceptionMode = value;
                if (this.History != null)
                    this.History.ExceptionMode = value;
                if (this.OtherDetails != null)
                    this.OtherDetails.ExceptionMode = value;
            }
            get
            {
                return _exceptionMode;
            }


        }
        /// <summary>
        /// Template loaded set for all sub types
        /// </summary>
        public bool TemplateLoaded
        {
            set
            {
                // Turning this on enables the setter length checks here and in the sub-objects
                // present at that moment. It does not re-check values already stored;
                // SelfValidateProperties does that by reassigning them.
                _templateLoaded = value;
                if (this.HomeContactDetails != null)
                    this.HomeContactDetails.TemplateLoaded = value;
                if (this.WorkContactDetails != null)
                    this.WorkContactDetails.TemplateLoaded = value;
                if (this.CorporateDetails != null)
                    this.CorporateDetails.TemplateLoaded = value;
                if (this.ConnectAndKiosk != null)
                    this.ConnectAndKiosk.TemplateLoaded = value;
                if (this.History != null)
                    this.History.TemplateLoaded = value;
                if (this.OtherDetails != null)
                    this.OtherDetails.TemplateLoaded = value;
            }
            get
            {
                return _templateLoaded;
            }
        }
        /// <summary>
        /// Sets the Maximum member data Length for all sub types
        /// </summary>
        /// <param name="properties"></param>
        public void PopulateMemberMaxLength(List<AppConfigurationProperty> properties)
        {
            //Set values for properties in this class
            CARDID_MAXLEN = properties.GetPropertyValue("cardID", 0);
            // Each lookup falls back to 0 when its key is absent. Combined with TemplateLoaded, a
            // 0 limit makes any non-empty value too long, so every field in use needs its key in
            // the MaxLength section.
            FIRSTNAMES_MAXLEN = properties.GetPropertyValue("firstNames", 0);
            LASTNAME_MAXLEN = properties.GetPropertyValue("lastName", 0);
            PRICELEVELID_MAXLEN = properties.GetPropertyValue("priceLevelID", 0);
            SALUTATION_MAXLEN = properties.GetPropertyValue("salutation", 0);
            TITLEID_MAXLEN = properties.GetPropertyValue("titleID", 0);
            SITEID_MAXLEN = properties.GetPropertyValue("siteID", 0);
            STATUSID_MAXLEN = properties.GetPropertyValue("statusID", 0);
            LOGINID_MAXLEN = properties.GetPropertyValue("loginID", 0);
            //Set values for properties in HomeContactDetails class
            if (this.HomeContactDetails != null)
            {
                // Sub-objects that are null are skipped and keep their limits at whatever they
                // were; a sub-object attached later needs this method called again.
                this.HomeContactDetails.HOMECOUNTRY_MAXLEN = properties.GetPropertyValue("homeCountry", 0);
                this.HomeContactDetails.HOMEEMAIL_MAXLEN = properties.GetPropertyValue("homeEmail", 0);
                this.HomeContactDetails.HOMEFAX_MAXLEN = properties.GetPropertyValue("homeFax", 0);
                this.HomeContactDetails.HOMELOCALITY_MAXLEN = properties.GetPropertyValue("homeLocality", 0);
                this.HomeContactDetails.HOMEPOSTCODE_MAXLEN = properties.GetPropertyValue("homePostcode", 0);
                this.HomeContactDetails.HOMEPROPERTY_MAXLEN = properties.GetPropertyValue("homeproperty", 0);
                this.HomeContactDetails.HOMEREGION_MAXLEN = properties.GetPropertyValue("homeRegion", 0);
                this.HomeContactDetails.HOMESTREET_MAXLEN = properties.GetPropertyValue("homeStreet", 0);
                this.HomeContactDetails.HOMETELEPHONE_MAXLEN = properties.GetPropertyValue("homeTelephone", 0);
                this.HomeContactDetails.HOMETELEPHONETAPI_MAXLEN = properties.GetPropertyValue("homeTelephoneTAPI", 0);
                this.HomeContactDetails.HOMETOWN_MAXLEN = properties.GetPropertyValue("homeTown", 0);
                this.HomeContactDetails.INHERITHOMEADDRESS_MAXLEN = properties.GetPropertyValue("inheritHomeAddress", 0);
                this.HomeContactDetails.MOBILETELEPHONE_MAXLEN = properties.GetPropertyValue("mobileTelephone", 0);
                this.HomeContactDetails.MOBILETELEPHONETAPI_MAXLEN = properties.GetPropertyValue("mobileTelephoneTAPI", 0);
            }
            //Set values for properties in WorkContactDetails class
            if (this.WorkContactDetails != null)
            {
                this.WorkContactDetails.INHERITWORKADDRESS_MAXLEN = properties.GetPropertyValue("inheritWorkAddress", 0);
                this.WorkContactDetails.WORKCOMPANY_MAXLEN = properties.GetPropertyValue("workCompany", 0);
                this.WorkContactDetails.WORKCOUNTRY_MAXLEN = properties.GetPropertyValue("workCountry", 0);
                this.WorkContactDetails.WORKDEPARTMENT_MAXLEN = properties.GetPropertyValue("workDepartment", 0);
                this.WorkContactDetails.WORKEMAIL_MAXLEN = properties.GetPropertyValue("workEmail", 0);
                this.WorkContactDetails.WORKFAX_MAXLEN = properties.GetPropertyValue("workFax", 0);
                this.WorkContactDetails.WORKJOBTITLE_MAXLEN = properties.GetPropertyValue("workJobTitle", 0);
                this.WorkContactDetails.WORKLOCALITY_MAXLEN = properties.GetPropertyValue("workLocality", 0);
                this.WorkContactDetails.WORKPOSTCODE_MAXLEN = properties.GetPropertyValue("workPostcode", 0);
                this.WorkContactDetails.WORKPROPERTY_MAXLEN = properties.GetPropertyValue("workProperty", 0);
                this.WorkContactDetails.WORKREGION_MAXLEN = properties.GetPropertyValue("workRegion", 0);
                this.WorkContactDetails.WORKSTREET_MAXLEN = properties.GetPropertyValue("workStreet", 0);
                this.WorkContactDetails.WORKTELEPHONE_MAXLEN = properties.GetPropertyValue("workTelephone", 0);
                this.WorkContactDetails.WORKTELEPHONEEXTENSION_MAXLEN = properties.GetPropertyValue("workTelephoneExtension", 0);
                this.WorkContactDetails.WORKTELEPHONETAPI_MAXLEN = properties.GetPropertyValue("workTelephoneTAPI", 0);
                this.WorkContactDetails.WORKTOWN_MAXLEN = properties.GetPropertyValue("workTown", 0);
            }
            //Set values for properties in CorporateDetails class
            if (this.CorporateDetails != null)
            {
                this.CorporateDetails.INHERITCCWORKADDRESS_MAXLEN = properties.GetPropertyValue("inheritCCWorkAddress", 0);
            }
            //Set values for properties in ConnectAndKiosk class
            if (this.ConnectAndKiosk != null)
            {
                // The same loginID setting limits both Member.LoginID and ConnectAndKiosk.LoginID.
                this.ConnectAndKiosk.LOGINID_MAXLEN = properties.GetPropertyValue("loginID", 0);
                this.ConnectAndKiosk.PASSWORD_MAXLEN = properties.GetPropertyValue("password", 0);
            }
            //Set values for properties in History class
            if (this.History != null)
            {
                this.History.USERID_MAXLEN = properties.GetPropertyValue("userID", 0);
            }
            //Set values for properties in OtherDetails class
            if (this.OtherDetails != null)
            {
                this.OtherDetails.PREFERREDLOCKERID_MAXLEN = properties.GetPropertyValue("preferredLockerID", 0);
            }
        }

        /// <summary>
        /// Copies every limit from a typed MaxLength object. Unlike the list overload, it writes to
        /// all six sub-objects with no null checks. HomeContactDetails, WorkContactDetails,
        /// CorporateDetails, ConnectAndKiosk, History and OtherDetails must therefore all be
        /// assigned first, or a NullReferenceException stops it partway, after the member's own
        /// limits are already set.
        /// </summary>
        public void PopulateMemberMaxLength(MeldaRen.Core.LoyaltyLink.Configuration.MaxLength _max)
        {
            CARDID_MAXLEN = _max.cardID;
            FIRSTNAMES_MAXLEN = _max.firstNames;
            LASTNAME_MAXLEN = _max.lastName;
            PRICELEVELID_MAXLEN = _max.priceLevelID;
            SALUTATION_MAXLEN = _max.salutation;
            TITLEID_MAXLEN = _max.titleID;
            SITEID_MAXLEN = _max.siteID;
            STATUSID_MAXLEN = _max.statusID;
            LOGINID_MAXLEN = _max.loginID;
            // HomeContactDetails
            this.HomeContactDetails.HOMECOUNTRY_MAXLEN = _max.homeCountry;
            this.HomeContactDetails.HOMEEMAIL_MAXLEN = _max.homeEmail;
            this.HomeContactDetails.HOMEFAX_MAXLEN = _max.homeFax;
            this.HomeContactDetails.HOMELOCALITY_MAXLEN = _max.homeLocality;
            this.HomeContactDetails.HOMEPOSTCODE_MAXLEN = _max.homePostcode;
            this.HomeContactDetails.HOMEPROPERTY_MAXLEN = _max.homeproperty;
            this.HomeContactDetails.HOMEREGION_MAXLEN = _max.homeRegion;
            this.HomeContactDetails.HOMESTREET_MAXLEN = _max.homeStreet;
            this.HomeContactDetails.HOMETELEPHONE_MAXLEN = _max.homeTelephone;
            this.HomeContactDetails.HOMETELEPHONETAPI_MAXLEN = _max.homeTelephoneTAPI;
            this.HomeContactDetails.HOMETOWN_MAXLEN = _max.homeTown;
            this.HomeContactDetails.INHERITHOMEADDRESS_MAXLEN = _max.inheritHomeAddress;
            this.HomeContactDetails.MOBILETELEPHONE_MAXLEN = _max.mobileTelephone;
            this.HomeContactDetails.MOBILETELEPHONETAPI_MAXLEN = _max.mobileTelephoneTAPI;
            // WorkContactDetails
            this.WorkContactDetails.INHERITWORKADDRESS_MAXLEN = _max.inheritWorkAddress;
            this.WorkContactDetails.WORKCOMPANY_MAXLEN = _max.workCompany;
            this.WorkContactDetails.WORKCOUNTRY_MAXLEN = _max.workCountry;
            this.WorkContactDetails.WORKDEPARTMENT_MAXLEN = _max.workDepartment;
            this.WorkContactDetails.WORKEMAIL_MAXLEN = _max.workEmail;
            this.WorkContactDetails.WORKFAX_MAXLEN = _max.workFax;
            this.WorkContactDetails.WORKJOBTITLE_MAXLEN = _max.workJobTitle;
            this.WorkContactDetails.WORKLOCALITY_MAXLEN = _max.workLocality;
            this.WorkContactDetails.WORKPOSTCODE_MAXLEN = _max.workPostcode;
            this.WorkContactDetails.WORKPROPERTY_MAXLEN = _max.workProperty;
            this.WorkContactDetails.WORKREGION_MAXLEN = _max.workRegion;
            this.WorkContactDetails.WORKSTREET_MAXLEN = _max.workStreet;
            this.WorkContactDetails.WORKTELEPHONE_MAXLEN = _max.workTelephone;
            this.WorkContactDetails.WORKTELEPHONEEXTENSION_MAXLEN = _max.workTelephoneExtension;
            this.WorkContactDetails.WORKTELEPHONETAPI_MAXLEN = _max.workTelephoneTAPI;
            this.WorkContactDetails.WORKTOWN_MAXLEN = _max.workTown;
            // CorporateDetails
            this.CorporateDetails.INHERITCCWORKADDRESS_MAXLEN = _max.inheritCCWorkAddress;
            // ConnectAndKiosk
            this.ConnectAndKiosk.LOGINID_MAXLEN = _max.loginID;
            this.ConnectAndKiosk.PASSWORD_MAXLEN = _max.password;
            // History
            this.History.USERID_MAXLEN = _max.userID;
            // OtherDetails
            this.OtherDetails.PREFERREDLOCKERID_MAXLEN = _max.preferredLockerID;
        }
        /// <summary>
        /// Runs the Validate method on sub objects within member object.
        /// </summary>
        private void SelfValidateProperties()
        {
            // Reassigning the two flags to themselves pushes them down to sub-objects attached
            // since they were last set. The self-assignments that follow are then checked in the
            // member's mode.
            TemplateLoaded = TemplateLoaded;
            ExceptionMode = ExceptionMode;
            // member properties
            CardID = CardID;
            // Each self-assignment runs the stored value back through its setter; this is how
            // values are length-checked after a template is loaded. In Truncate mode it
            // permanently shortens the stored value, and in any other mode the first violation
            // throws and stops the remaining checks.
            FirstNames = FirstNames;
            LastName = LastName;
            // These four codes are normalised to upper case here, so validation alters the member
            // itself; a null code throws NullReferenceException at ToUpper.
            PriceLevelID = PriceLevelID.ToUpper();
            Salutation = Salutation;
            TitleID = TitleID.ToUpper();
            SiteID = SiteID.ToUpper();
            StatusID = StatusID.ToUpper();
            // Home Contact details properties
            if (this.HomeContactDetails != null)
            {
                // Sub-object fields are re-assigned the same way, and only for sub-objects that
                // are present; MembersPreferences and the user fields are not revisited.
                this.HomeContactDetails.HomeCountry = this.HomeContactDetails.HomeCountry;
                this.HomeContactDetails.HomeEmail = this.HomeContactDetails.HomeEmail;
                this.HomeContactDetails.HomeFax = this.HomeContactDetails.HomeFax;
                this.HomeContactDetails.HomeLocality = this.HomeContactDetails.HomeLocality;
                this.HomeContactDetails.HomePostCode = this.HomeContactDetails.HomePostCode;
                this.HomeContactDetails.HomeProperty = this.HomeContactDetails.HomeProperty;
                this.HomeContactDetails.HomeRegion = this.HomeContactDetails.HomeRegion;
                this.HomeContactDetails.HomeStreet = this.HomeContactDetails.HomeStreet;
                this.HomeContactDetails.HomeTelephone = this.HomeContactDetails.HomeTelephone;
                this.HomeContactDetails.HomeTelephoneTAPI = this.HomeContactDetails.HomeTelephoneTAPI;
                this.HomeContactDetails.HomeTown = this.HomeContactDetails.HomeTown;
                this.HomeContactDetails.InheritHomeAddress = this.HomeContactDetails.InheritHomeAddress;
                this.HomeContactDetails.MobileTelephone = this.HomeContactDetails.MobileTelephone;
                this.HomeContactDetails.MobileTelephoneTAPI = this.HomeContactDetails.MobileTelephoneTAPI;
            }
            // Work Contact Details Properties
            if (this.WorkContactDetails != null)
            {
                this.WorkContactDetails.WorkCompany = this.WorkContactDetails.WorkCompany;
                this.WorkContactDetails.WorkCountry = this.WorkContactDetails.WorkCountry;
                this.WorkContactDetails.WorkDepartment = this.WorkContactDetails.WorkDepartment;
                this.WorkContactDetails.WorkEmail = this.WorkContactDetails.WorkEmail;
                this.WorkContactDetails.WorkFax = this.WorkContactDetails.WorkFax;
                this.WorkContactDetails.WorkJobTitle = this.WorkContactDetails.WorkJobTitle;
                this.WorkContactDetails.WorkLocality = this.WorkContactDetails.WorkLocality;
                this.WorkContactDetails.WorkPostCode = this.WorkContactDetails.WorkPostCode;
                this.WorkContactDetails.WorkProperty = this.WorkContactDetails.WorkProperty;
                this.WorkContactDetails.WorkRegion = this.WorkContactDetails.WorkRegion;
                this.WorkContactDetails.WorkStreet = this.WorkContactDetails.WorkStreet;
                this.WorkContactDetails.WorkTelephone = this.WorkContactDetails.WorkTelephone;
                this.WorkContactDetails.WorkTelephoneExtension = this.WorkContactDetails.WorkTelephoneExtension;
                this.WorkContactDetails.WorkTelephoneTAPI = this.WorkContactDetails.WorkTelephoneTAPI;
                this.WorkContactDetails.WorkTown = this.WorkContactDetails.WorkTown;
                this.WorkContactDetails.InheritWorkAddress = this.WorkContactDetails.InheritWorkAddress;
            }
            // Corporate Details Properties
            if (this.CorporateDetails != null)
            {
                this.CorporateDetails.InheritCCWorkAddress = this.CorporateDetails.InheritCCWorkAddress;
            }
            // Connect And Kiosk Properties
            if (this.ConnectAndKiosk != null)
            {
                this.ConnectAndKiosk.LoginID = this.ConnectAndKiosk.LoginID;
                this.ConnectAndKiosk.Password = this.ConnectAndKiosk.Password;
            }
            // History Properties
            if (this.History != null)
            {
                this.History.UserID = this.History.UserID;
            }
            // Other Details Properties
            if (this.OtherDetails != null)
            {
                this.OtherDetails.PreferredLockerID = this.OtherDetails.PreferredLockerID;
            }
        }

        #endregion

        #endregion

        #region Member Methods

        public void AddMemberPicture(int memberId, byte[] image, string siteId = null, int? pcId = null, string userId = null)
        {
            // Uses a Data.Members built with DatabasePrefix.Pictures; siteId, pcId and userId are
            // optional and passed through unchanged.
            Data.Members member = new Data.Members(Data.BaseObjects.BaseDataObject.DatabasePrefix.Pictures);
            member.InsertMemberPicture(memberId, image, siteId, pcId, userId);
        }

        #region Check member Exists

        /// <summary>
        /// Returns the data layer's answer for the name and birth date check; the overload below
        /// adds the member statuses as a further filter.
        /// </summary>
        public bool CheckMemberExists(string firstNames, string lastName, DateTime DOB)
        {
            Data.Members Members = new Data.Members();

            if (Members.CheckMember(firstNames, lastName, DOB))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// method to check member existance by checking firstnames, lastname, DateofBirth and MemberStatus
        /// </summary>
        /// <param name="firstNames"></param>
        /// <param name="lastName"></param>
        /// <param name="DOB"></param>
        /// <param name="memberStatuses"></param>
        /// <returns></returns>
        public bool CheckMemberExists(string firstNames, string lastName, DateTime DOB, List<string> memberStatuses)
        {
            Data.Members Members = new Data.Members();

            if (Members.CheckMember(firstNames, lastName, DOB, memberStatuses))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when GetMembersByEmail returns at least one member for the address, passing 0 as
        /// its maxRows argument.
        /// </summary>
        public bool DoesMemberEmailExist(string emailAddress)
        {
            Data.Members Members = new Data.Members();

            if (Members.GetMembersByEmail(emailAddress, 0).Count > 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Populates a blank Template Member with maximum field size and Lengthexception mode values from AppConfiguration's webconfig
        /// </summary>
        /// <param name="member"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public Member PopulateTemplateMember(Member member, string appId)
        {
            // Applies configuration to the member passed in and returns that same instance. Both
            // section names are lowercased for the request and compared lowercased against the
            // returned names. If no LengthException section comes back, TemplateLoaded is never
            // set, so MaxLength limits are stored but not enforced.
            try
            {
                AppConfigHelper appConfigHelper = new AppConfigHelper();
                List<AppConfiguration> configurations = appConfigHelper.GetListOfWebConfigValues(new string[] { "LengthException".ToLower()
                                                                                                                , "MaxLength".ToLower()}, appId);
                if (configurations != null && configurations.Count > 0)
                {
                    // Template Loaded and Exception Mode
                    AppConfiguration lengthException = configurations.FirstOrDefault(c => c.Name.ToLower() == "LengthException".ToLower());
                    if (lengthException != null)
                    {
                        // A missing LengthException property falls back to the Exception default
                        // passed here, so over-long values are rejected rather than truncated.
                        LengthExceptionType exceptionMode = appConfigHelper.GetPropertyEnumValue<LengthExceptionType>
                                                                                                (typeof(LengthExceptionType)
                                                                                                , lengthException.AppConfigurationProperties
                                                                                                , "LengthException"
                                                                                                , LengthExceptionType.Exception);
                        // TemplateLoaded is set before ExceptionMode and the limits. No setter
                        // runs in between, and values already stored are only checked later, when
                        // SelfValidateProperties reassigns them.
                        member.TemplateLoaded = true;
                        member.ExceptionMode = exceptionMode;
                    }

                    // Max Length
                    AppConfiguration maxLength = configurations.FirstOrDefault(c => c.Name.ToLower() == "MaxLength".ToLower());
                    if (maxLength != null)
                    {
                        member.PopulateMemberMaxLength(maxLength.AppConfigurationProperties);
                    }
                }

            }
            catch (Exception exc)
            {
                // Any failure, including one from the configuration lookup, is rethrown with its
                // message and its InnerException.
                throw new Exception(exc.Message, exc.InnerException);
            }
            return member;
        }

        /// <summary>
        /// Initialises a template Member with values from the Loyalty Link Settings XML
        /// </summary>
        /// <param name="fileName">Filename to use for the template. If null, default filename will be used</param>
        ///<param name="appId">Loyaty Link application id</param>
        public Member GetTemplateMember(string fileName, string appId)
        {
            Member templateMember = null;
            try
            {
                // Starts from the member defined in the template file, then applies the same
                // LengthException and MaxLength configuration as PopulateTemplateMember; here the
                // mode is read with GetPropertyValue rather than GetPropertyEnumValue.
                templateMember = Configuration.appConfig.LoadTemplateMember(fileName);

                AppConfigHelper appConfigHelper = new AppConfigHelper();
                List<AppConfiguration> configurations = appConfigHelper.GetListOfWebConfigValues(new string[] 
                {
                    "LengthException".ToLower(),
                    "MaxLength".ToLower()
                }, appId);

                if (configurations != null && configurations.Count > 0)
                {
                    // Template Loaded and Exception Mode
                    AppConfiguration lengthException = configurations.FirstOrDefault(c => c.Name.ToLower() == "LengthException".ToLower());
                    if (lengthException != null)
                    {
                        LengthExceptionType exceptionMode = appConfigHelper.GetPropertyValue<LengthExceptionType>
                                                                                                (lengthException.AppConfigurationProperties
                                                                                                , "LengthException"
                                                                                                , LengthExceptionType.Exception);
                        // The flags, and later the limits, reach only the sub-objects that the
                        // template file already created.
                        templateMember.TemplateLoaded = true;
                        templateMember.ExceptionMode = exceptionMode;
                    }

                    // Max Length
                    AppConfiguration maxLength = configurations.FirstOrDefault(c => c.Name.ToLower() == "MaxLength".ToLower());
                    if (maxLength != null)
                    {
                        templateMember.PopulateMemberMaxLength(maxLength.AppConfigurationProperties);
                    }
                }

            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message, exc.InnerException);
            }
            return templateMember;

        }


        public bool AddMemberBankAccountDetails(int memberId, string accountName, string accountNumber, string sortCode, string memberReference)
        {
            Data.Members member = new Data.Members();

            // Returns the data layer's success flag directly, with no validation or event logging,
            // unlike AddMemberAccountDetails.
            return member.AddMemberBankAccountDetails(memberId, accountName, accountNumber, sortCode, memberReference);
        }


        /// <summary>
        /// Adds or updates bank acc details for given member
        /// </summary>
        /// <param name="bankAccount"></param>
        /// <returns></returns>
        public bool AddUpdateMemberBankAccountDetails(AccountDetails bankAccount)
        {
            Data.Members member = new Data.Members();

            // Passes the whole AccountDetails to the data layer and returns its success flag.
            return member.AddUpdateMemberBankAccountDetails(bankAccount);
        }


        /// <summary>
        /// Adds member account details
        /// </summary>
        /// <param name="accountDetails"></param>
        /// <param name="message"></param>
        /// <param name="generatedReference"></param>
        /// <returns></returns>
        public bool AddMemberAccountDetails(AccountDetails accountDetails, AccountDetails.Actions action, string userId, out ErrorMessage message, out string generatedReference, bool addEventLog = false, string siteID = "HO", int pcdID = 0)
        {
            // Both out parameters are assigned on every return path: generatedReference starts
            // null and is filled only when a reference is created or reused for SmartDebit, or
            // created for the BACS-style systems below.
            generatedReference = null;

            //First we need to get memberId from cardID
            Member member = null;

            // Only a positive MemberId that resolves to an existing member goes on. 0 and negative
            // ids fail with IdentifierNotFound without a query.
            if (accountDetails.MemberId > 0)
            {
                member = new Member().GetMemberById(accountDetails.MemberId);
                if (member == null)
                {
                    message = new ErrorMessage(CustomErrorMessages.IdentifierNotFound, "Member", accountDetails.MemberId);
                    return false;
                }
            }
            else
            {
                message = new ErrorMessage(CustomErrorMessages.IdentifierNotFound, "Member", accountDetails.MemberId);
                return false;
            }

            // EftSystemId is an int cast straight to the enum, so an id with no named member
            // simply matches none of the branches below.
            EftSystem eftSystemIdType = (EftSystem)accountDetails.EftSystemId;

            //We need to find out if account needs validation on insert/update but not on delete
            AccountValidation.SepaMode sepaMode = AccountValidation.SepaMode.Off;
            // Deletes skip validation entirely and sepaMode stays Off, which also keeps the German
            // branch below from firing.
            if (action != AccountDetails.Actions.Delete)
            {
                AccountValidation validation = new AccountValidation();

                bool found;
                sepaMode = validation.UsingSepa(accountDetails.EftSystemId, accountDetails.SiteId, out found);

                // UsingSepa reports through found whether it could decide the mode. If not, or if
                // Validate rejects the details, validation.ErrorMessage is returned and nothing is
                // saved.
                if (!found || !validation.Validate(accountDetails, sepaMode))
                {
                    message = validation.ErrorMessage;
                    return false;
                }
            }

            //If we are adding or updating member account either DD or CC and there is no reference we should create a new one.
            //Value of member reference is stored in SmartDebit against each member
            if (eftSystemIdType == EftSystem.SmartDebitDd && string.IsNullOrEmpty(accountDetails.Reference) && action != AccountDetails.Actions.Delete && action != AccountDetails.Actions.Delete)
            {
                //We would need to generate member reference from the memberId
                MemberReference.MemberReference memberReferenceService = new MemberReference.MemberReference();

                // An existing stored reference for the member is reused first; a new unique one is
                // generated and saved only when none exists.
                string mBReference = memberReferenceService.GetMemberReferenceFromMemberReference(accountDetails.MemberId);
                if (string.IsNullOrEmpty(mBReference))
                {
                    mBReference = memberReferenceService.GetUniqueReferenceNumber(accountDetails.MemberId, member.SiteID, 50, Convert.ToInt32(eftSystemIdType));

                    int result = memberReferenceService.AddMemberReference(accountDetails.MemberId, mBReference, Convert.ToInt32(eftSystemIdType));
                    // AddMemberReference results 0 and -2 are both accepted; any other result
                    // stops with FailedToSave before account details are written.
                    if (result != 0 && result != -2)
                    {
                        message = new ErrorMessage(CustomErrorMessages.FailedToSave);
                        return false;
                    }
                }

                // The reference, new or reused, is written onto accountDetails so it is saved with
                // the account, and it is also handed back to the caller.
                accountDetails.Reference = mBReference;
                generatedReference = mBReference;
            }

            // for bacs the member ref is always LL number
            if (eftSystemIdType == EftSystem.BacsAccessEuropeDd
                || eftSystemIdType == EftSystem.AustralianDd
                || eftSystemIdType == EftSystem.BacsAccessEuropeCc
                || eftSystemIdType == EftSystem.AustralianCc
                || (eftSystemIdType == EftSystem.German && (sepaMode == AccountValidation.SepaMode.Live || sepaMode == AccountValidation.SepaMode.Test))
                || eftSystemIdType == EftSystem.AustralianCc
                || eftSystemIdType == EftSystem.AustralianDd)
            {
                //Will only find a reference if it is an update

                //BACS - generate member reference from memberid if the reference is empty

                if (string.IsNullOrEmpty(accountDetails.Reference) && action != AccountDetails.Actions.Delete && action != AccountDetails.Actions.Update)
                {
                    // Runs on any action other than Delete and Update when no reference was given.
                    // The reference is the site's BankAccRefPrefix followed by the member id
                    // padded to at least six digits. With prefix XY, id 4521 gives XY004521 and id
                    // 1234567 gives XY1234567.
                    SystemConfiguration refPrefix = new SystemConfiguration("BankAccRefPrefix", member.SiteID);
                    generatedReference = String.Format("{0}{1:D6}", refPrefix.Value, accountDetails.MemberId);
                    accountDetails.Reference = generatedReference;
                }

            }


            Data.Members memberData = new Data.Members();

            // If the data layer reports failure, no event is logged and FailedToSave is returned.
            if (!memberData.AddMemberAccountDetails(accountDetails, action))
            {
                message = new ErrorMessage(CustomErrorMessages.FailedToSave);
                return false;
            }
            else
            {
                int eventType = 0;

                // Maps the action to an event log type. Any action not listed leaves eventType at
                // 0.
                switch (action)
                {
                    case AccountDetails.Actions.Insert:
                        {
                            eventType = 6;  // Added
                            break;
                        }
                    case AccountDetails.Actions.Update:
                    case AccountDetails.Actions.Upsert:
                        {
                            eventType = 3; // Updated
                            break;
                        }
                    case AccountDetails.Actions.Delete:
                        {
                            eventType = 4; // Deleted
                            break;
                        }
                }

                string details = string.Empty;

                if (addEventLog)
                {
                    // Masking keeps the first two characters and stars the rest. Sort code 123456
                    // becomes 12****, account 12345678 becomes 12******, and values shorter than
                    // two characters are logged as empty.
                    string sortCodeMasked = string.IsNullOrEmpty(accountDetails.SortCode) || accountDetails.SortCode.Length < 2
                        ? string.Empty
                        : accountDetails.SortCode.Substring(0, 2) + new string('*', accountDetails.SortCode.Length - 2);


                    string bacAccount = string.IsNullOrEmpty(accountDetails.AccountNumber) || accountDetails.AccountNumber.Length < 2
                        ? string.Empty
                        : accountDetails.AccountNumber.Substring(0, 2) + new string('*', accountDetails.AccountNumber.Length - 2);

                    details = string.Format("{0} : Bank account details for Member ID {1} added successfully.Sort Code: {2} , Account: {3}",
                        "Bank account details added",
                        accountDetails.MemberId,
                        sortCodeMasked,
                        bacAccount
                            );
                }
                else
                {
                    // Without addEventLog, the entry records only the EFT system's enum name and
                    // no account data.
                    details = eftSystemIdType.ToString();
                }

                //Write Event Log
                EventLog eventLog = new EventLog();

                // The entry is written against the siteID and pcdID arguments, which default to HO
                // and 0, under the BankAccounts table name; message is cleared only after logging.
                eventLog.WriteEventLog(siteID, eventType, userId, pcdID, accountDetails.MemberId, 0, details,
                    "BankAccounts", string.Empty, string.Empty, string.Empty);


                message = null;
                return true;
            }
        }

        public List<AccountDetailsMasked> GetMemberAccountDetails(int memberId, out ErrorMessage errorMessage)
        {
            // Three outcomes are possible. A positive id that exists returns its bank accounts
            // with a null error. Id 0 returns an empty list without touching the database. A
            // negative or unknown id returns null with IdentifierNotFound.
            Member member = null;
            List<AccountDetailsMasked> bankAccounts = new List<AccountDetailsMasked>();

            //Get all details
            //- allow member id of 0 for testing purposes
            if (memberId > 0)
            {
                member = new Member().GetMemberById(memberId);
                if (member == null)
                {
                    errorMessage = new ErrorMessage(CustomErrorMessages.IdentifierNotFound, "Member", memberId);
                    return null;
                }
            }
            else if (memberId == 0)
            {
                // return empty details 
                errorMessage = null;
                return bankAccounts;
            }
            else
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.IdentifierNotFound, "Member", memberId);
                return null;
            }

            Members dataMember = new Members();

            // Replaces the empty list with whatever the data layer returns for the member.
            bankAccounts = dataMember.GetMemberBankAccountDetails(memberId);

            errorMessage = null;
            return bankAccounts;
        }

        public Member GetMemberByFirstNameLastNameEmail(string firstName, string lastName, string emailAddress)
        {
            Data.Members DataMembers = new Data.Members();
            // Returns the first member built from the matching rows, or null when none match;
            // which row comes first is up to the query.
            DataTable MemberDetails = DataMembers.GetMemberByFirstNameLastNameEmail(firstName, lastName, emailAddress);

            List<Member> membersList = GetMemberListFromDataTable(DataMembers, MemberDetails);

            if (membersList.Count > 0)
            {
                return membersList.First();
            }
            else
            {
                return null;
            }

        }

        public List<Member> GetMembersByFirstNameLastNameEmail(string firstName, string lastName, string emailAddress)
        {
            Data.Members DataMembers = new Data.Members();
            // Same query as above but returns every match, possibly an empty list.
            DataTable MemberDetails = DataMembers.GetMemberByFirstNameLastNameEmail(firstName, lastName, emailAddress);

            List<Member> membersList = GetMemberListFromDataTable(DataMembers, MemberDetails);
            return membersList;
        }
        public List<Member> GetMembers(string firstName, string lastName, string emailAddress,
            bool emailAddressMustMatch, DateTime dateOfBirth, bool dateOfBirthMustMatch)
        {
            Data.Members DataMembers = new Data.Members();
            // Passes all six criteria to Data.Members.MemberSearch and builds a full Member for
            // each returned row.
            DataTable MemberDetails = DataMembers.MemberSearch(firstName, lastName, emailAddress, emailAddressMustMatch,
                dateOfBirth, dateOfBirthMustMatch);

            List<Member> membersList = GetMemberListFromDataTable(DataMembers, MemberDetails);

            return membersList;
        }

        public Member GetMemberByCardIdAndDOB(string cardId, DateTime dateOfBirth)
        {
            Data.Members DataMembers = new Data.Members();
            // Returns the first match for the card and birth date, or null.
            DataTable MemberDetails = DataMembers.GetMemberByCardIdAndDOB(cardId, dateOfBirth);

            List<Member> membersList = GetMemberListFromDataTable(DataMembers, MemberDetails);

            if (membersList.Count > 0)
            {
                return membersList.First();
            }
            else
            {
                return null;
            }
        }

        public bool isPrimaryMember(int memberId)
        {
            Data.Members _members = new Data.Members();
            // Returns the data layer's answer unchanged.
            return _members.IsPrimaryMember(memberId);
        }

        public Member GetMemberById(int memberId)
        {
            Data.Members DataMembers = new Data.Members();
            // The bank account methods use this to confirm a member exists; it returns null when
            // the id matches no row.
            DataTable MemberDetails = DataMembers.GetMemberByID(memberId);

            List<Member> membersList = GetMemberListFromDataTable(DataMembers, MemberDetails);

            if (membersList.Count > 0)
            {
                return membersList.First();
            }
            else
            {
                return null;
            }
        }

        public Member GetFullMemberByLoginId(string loginId)
        {
            Data.Members DataMembers = new Data.Members();
            // Builds from the full-member query for the login and returns the first result, or
            // null.
            DataTable MemberDetails = DataMembers.GetFullMemberByLoginId(loginId);

            List<Member> membersList = GetMemberListFromDataTable(DataMembers, MemberDetails);

            if (membersList.Count > 0)
            {
                return membersList.First();
            }
            else
            {
                return null;
            }
        }

        public Member GetMemberByEmailAddress(string addy)
        {
            Data.Members DataMembers = new Data.Members();
            // Returns the first member whose email matches, or null; GetMembersByEmail below
            // returns summaries of all matches instead.
            DataTable MemberDetails = DataMembers.GetMemberByEmailAddress(addy);

            List<Member> membersList = GetMemberListFromDataTable(DataMembers, MemberDetails);

            if (membersList.Count > 0)
            {
                return membersList.First();
            }
            else
            {
                return null;
            }
        }

        public Member GetMemberByNavigation(int memberId, NavigationMode navTo)
        {
            Data.Members DataMembers = new Data.Members();
            // Passes memberId and navTo to the data layer and returns the first resulting member,
            // or null.
            DataTable MemberDetails = DataMembers.GetMemberByNavigation(memberId, navTo);

            List<Member> membersList = GetMemberListFromDataTable(DataMembers, MemberDetails);

            if (membersList.Count > 0)
            {
                return membersList.First();
            }
            else
            {
                return null;
            }
        }

        private List<Member> GetMemberListFromDataTable(Data.Members dataMembers, DataTable memberDetails)
        {
            // Turns each row into a complete Member with core fields, corporate, login, history,
            // preferences, contact, other details and user fields. The new Members have
            // TemplateLoaded false, so no length limits apply while loading. Only
            // HasAccountDetails, CardId, AccountNumber and the preference columns are tested for
            // presence; every other column named here must exist in every query using this method,
            // or the indexer throws.
            List<Member> memberList = new List<BusinessObjects.Member>();

            //Check if row has account details
            bool hasAccountDetailsCol = memberDetails != null && memberDetails.Columns.Contains("HasAccountDetails");

            //Check if dataset has card id included in it
            bool hasCardId = memberDetails != null && memberDetails.Columns.Contains("CardId");

            // Each row costs one extra GetMemberUserFields query on dataMembers, so a result of n
            // rows makes n further calls.
            foreach (DataRow dr in memberDetails.Rows)
            {
                //Populate member core object
                Member m = new Member();

                // ID goes through ToString and Convert.ToInt32, so a null ID (empty text) throws
                // FormatException.
                m.Id = Convert.ToInt32(dr["ID"].ToString());
                m.FirstNames = dr["FirstNames"].ToString();
                m.LastName = dr["LastName"].ToString();

                // A DBNull BirthDate yields empty text and is skipped, leaving DateTime.MinValue.
                if (!string.IsNullOrEmpty(dr["BirthDate"].ToString()))
                {
                    m.BirthDate = Convert.ToDateTime(dr["BirthDate"]);
                }

                m.PriceLevelID = dr["PriceLevelID"].ToString();
                m.SiteID = dr["SiteID"].ToString();
                m.StatusID = dr["StatusID"].ToString();
                m.TitleID = dr["TitleID"].ToString();
                // LoyaltyPoints has no empty-value guard, so the column must hold a number for
                // Convert.ToInt32 to succeed.
                m.LoyaltyPoints = Convert.ToInt32(dr["LoyaltyPoints"].ToString());

                // Only some queries return CardId; without it CardID stays empty.
                if (hasCardId)
                {
                    m.CardID = dr["CardId"].ToString();
                }

                //Get corporate details
                m.CorporateDetails = new CorporateDetails()
                {
                    CorporatePrimaryContactInd = Convert.ToByte(dr["CorporatePrimaryContactInd"].ToString() == string.Empty ? (object)0 : dr["CorporatePrimaryContactInd"]),
                    CorporateContactInd = Convert.ToByte(dr["CorporateContactInd"].ToString() == string.Empty ? (object)0 : dr["CorporateContactInd"]),
                    CorporateID = Convert.ToInt32(dr["CorporateID"].ToString() == string.Empty ? (object)0 : dr["CorporateID"]),
                    IgnoreCorporateSubsInd = Convert.ToByte(dr["IgnoreCorporateSubsInd"].ToString() == string.Empty ? (object)0 : dr["IgnoreCorporateSubsInd"]),
                    InheritCCWorkAddress = dr["InheritCCWorkAddress"].ToString()
                };

                // In the corporate details above and the other details below, a column whose text
                // is empty, as DBNull is, becomes 0 before Convert.ToByte or ToInt32, so null
                // flags read as 0; a byte column above 255 throws OverflowException. LoginID is
                // read both onto the Member and into ConnectAndKiosk.
                m.LoginID = dr["LoginID"].ToString();

                //Get connect and kiosk
                m.ConnectAndKiosk = new ConnectAndKiosk()
                {
                    LoginID = dr["LoginID"].ToString(),
                    Password = dr["Password"].ToString(),
                    PIN = (short)(dr["PIN"].ToString() == "" ? (object)(short)0 : dr["PIN"])
                };


                //Get History
                m.History = new History();
                // The PIN above unboxes the column straight to short, so it must be a 16-bit
                // integer; empty text becomes 0. Each History date here is set only when its
                // column is non-empty, so nulls leave History's own defaults.
                if (!string.IsNullOrEmpty(dr["AddedDate"].ToString()))
                {
                    m.History.AddedDate = Convert.ToDateTime(dr["AddedDate"]);
                }
                if (!string.IsNullOrEmpty(dr["DateTimeChanged"].ToString()))
                {
                    m.History.DateTimeChanged = Convert.ToDateTime(dr["DateTimeChanged"]);
                }
                if (!string.IsNullOrEmpty(dr["FirstBookingDateTime"].ToString()))
                {
                    m.History.FirstBookingDateTime = Convert.ToDateTime(dr["FirstBookingDateTime"]);
                }
                if (!string.IsNullOrEmpty(dr["JoinDate"].ToString()))
                {
                    m.History.JoinDate = Convert.ToDateTime(dr["JoinDate"]);
                }
                if (!string.IsNullOrEmpty(dr["StatusDate"].ToString()))
                {
                    m.History.StatusDate = Convert.ToDateTime(dr["StatusDate"]);
                }

                // UserID is copied even when empty; CreateMember and UpdateMember replace an empty
                // or null UserID with the configured default before saving.
                m.History.UserID = dr["UserID"].ToString();

                //Get members preferences
                m.MembersPreferences = this.GetMemberPreserence(dr, dr.Table.Columns);

                //Get Home contact details
                m.HomeContactDetails = new HomeContactDetails()
                {
                    HomeCountry = dr["HomeCountry"].ToString(),
                    HomeEmail = dr["HomeEmail"].ToString(),
                    HomeTelephone = dr["HomeTelephone"].ToString(),
                    HomeFax = dr["HomeFax"].ToString(),
                    HomeLocality = dr["HomeLocality"].ToString(),
                    HomePostCode = dr["HomePostCode"].ToString(),
                    HomeProperty = dr["HomeProperty"].ToString(),
                    HomeRegion = dr["HomeRegion"].ToString(),
                    HomeStreet = dr["HomeStreet"].ToString(),
                    HomeTelephoneTAPI = dr["HomeTelephoneTAPI"].ToString(),
                    HomeTown = dr["HomeTown"].ToString(),
                    MobileTelephone = dr["MobileTelephone"].ToString(),
                    MobileTelephoneTAPI = dr["MobileTelephoneTAPI"].ToString()
                };

                //Get Work contact details
                m.WorkContactDetails = new WorkContactDetails()
                {
                    WorkCountry = dr["WorkCountry"].ToString(),
                    WorkEmail = dr["WorkEmail"].ToString(),
                    WorkTelephone = dr["WorkTelephone"].ToString(),
                    WorkFax = dr["WorkFax"].ToString(),
                    WorkLocality = dr["WorkLocality"].ToString(),
                    WorkPostCode = dr["WorkPostCode"].ToString(),
                    WorkProperty = dr["WorkProperty"].ToString(),
                    WorkRegion = dr["WorkRegion"].ToString(),
                    WorkStreet = dr["WorkStreet"].ToString(),
                    WorkTelephoneTAPI = dr["WorkTelephoneTAPI"].ToString(),
                    WorkTown = dr["WorkTown"].ToString(),
                    InheritWorkAddress = dr["InheritWorkAddress"].ToString(),
                    WorkCompany = dr["WorkCompany"].ToString(),
                    WorkDepartment = dr["WorkDepartment"].ToString(),
                    WorkJobTitle = dr["WorkJobTitle"].ToString(),
                    WorkTelephoneExtension = dr["WorkTelephoneExtension"].ToString()
                };

                //Get Other details
                m.OtherDetails = new OtherDetails()
                {
                    CardRequiredInd = Convert.ToByte(dr["CardRequiredInd"].ToString() == string.Empty ? (object)0 : dr["CardRequiredInd"]),
                    IgnorePrimarySubsInd = Convert.ToByte(dr["IgnorePrimarySubsInd"].ToString() == string.Empty ? (object)0 : dr["IgnorePrimarySubsInd"]),
                    LinkedTo = Convert.ToInt32(dr["LinkedTo"]),
                    PictureTakenInd = Convert.ToByte(dr["PictureTakenInd"].ToString() == string.Empty ? (object)0 : dr["PictureTakenInd"]),
                    PreferredLockerID = dr["PreferredLockerID"].ToString(),
                    PrimaryAddressInd = Convert.ToByte(dr["PrimaryAddressInd"].ToString() == string.Empty ? (object)0 : dr["PrimaryAddressInd"]),
                    PrimaryMemberInd = Convert.ToByte(dr["PrimaryMemberInd"].ToString() == string.Empty ? (object)0 : dr["PrimaryMemberInd"]),
                    SmartCardUpdateInd = Convert.ToByte(dr["SmartCardUpdateInd"].ToString() == string.Empty ? (object)0 : dr["SmartCardUpdateInd"]),
                    HasBankAccount = false,
                    HasValidBankAccount = hasAccountDetailsCol && (dr["HasAccountDetails"].IsNotNull() ? Convert.ToBoolean(dr["HasAccountDetails"].ToString()) : false)
                };

                // HasValidBankAccount, set above, comes from HasAccountDetails when that column
                // exists and holds a value, otherwise false. LinkedTo has no empty-value guard, so
                // that column must hold a number. HasBankAccount starts false and turns true only
                // when an AccountNumber column exists and its text is non-empty.
                if (dr.Table.Columns["AccountNumber"] != null)
                {
                    if (dr["AccountNumber"] != null)
                    {
                        if (!string.IsNullOrEmpty(dr["AccountNumber"].ToString()))
                        {
                            m.OtherDetails.HasBankAccount = true;
                        }

                    }
                }

                // User fields come from a separate query per member. Both Description and Val take
                // the field's Val, and UserFieldId must fit in a byte or Convert.ToByte throws
                // OverflowException.
                List<Transport.MemberUserFields> resultSet = dataMembers.GetMemberUserFields(m.Id);
                m.MemberUserFields = new List<MemberUserField>();
                foreach (Transport.MemberUserFields transportField in resultSet)
                {
                    m.MemberUserFields.Add(new MemberUserField()
                    {
                        ID = Convert.ToByte(transportField.UserFieldId),
                        Description = transportField.Val,
                        Val = transportField.Val
                    });
                }

                memberList.Add(m);
            }
            return memberList;

        }

        private MembersPreferences GetMemberPreserence(DataRow memberRow, DataColumnCollection columnCollection)
        {
            // Five flags start at 0, while MailsForMktgInd keeps the MembersPreferences default.
            // Each flag is then read only if its column exists, with empty or null text read as 0,
            // so a query without preference columns yields 0 for those five.
            MembersPreferences membersPreference = new MembersPreferences();
            membersPreference.FaxForMktgInd = 0;
            membersPreference.EmailsForMktgInd = 0;
            membersPreference.SMSForMktgInd = 0;
            membersPreference.TelephonesForMktgInd = 0;
            membersPreference.ThirdPartyMktgInd = 0;

            if (columnCollection["EmailsForMktgInd"] != null)
            {
                membersPreference.EmailsForMktgInd = Convert.ToByte(memberRow["EmailsForMktgInd"].ToString() == string.Empty ? (object)0 : memberRow["EmailsForMktgInd"]);
            }
            if (columnCollection["FaxForMktgInd"] != null)
            {
                membersPreference.FaxForMktgInd = Convert.ToByte(memberRow["FaxForMktgInd"].ToString() == string.Empty ? (object)0 : memberRow["FaxForMktgInd"]);
            }
            if (columnCollection["MailsForMktgInd"] != null)
            {
                membersPreference.MailsForMktgInd = Convert.ToByte(memberRow["MailsForMktgInd"].ToString() == string.Empty ? (object)0 : memberRow["MailsForMktgInd"]);
            }
            if (columnCollection["SMSForMktgInd"] != null)
            {
                membersPreference.SMSForMktgInd = Convert.ToByte(memberRow["SMSForMktgInd"].ToString() == string.Empty ? (object)0 : memberRow["SMSForMktgInd"]);
            }
            if (columnCollection["TelephonesForMktgInd"] != null)
            {
                membersPreference.TelephonesForMktgInd = Convert.ToByte(memberRow["TelephonesForMktgInd"].ToString() == string.Empty ? (object)0 : memberRow["TelephonesForMktgInd"]);
            }
            if (columnCollection["ThirdPartyMktgInd"] != null)
            {
                membersPreference.ThirdPartyMktgInd = Convert.ToByte(memberRow["ThirdPartyMktgInd"].ToString() == string.Empty ? (object)0 : memberRow["ThirdPartyMktgInd"]);
            }

            return membersPreference;

        }

        public string GetWebDefaultStatus(string siteId)
        {
            SystemConfigurations sysConfig = new SystemConfigurations();

            // Reads the WebDefault_Status system configuration for the given site and returns it
            // unchanged.
            string statusId = sysConfig.GetConfigurationValue(SystemConfigurations.WebDefault_Status, siteId);

            return statusId;
        }

        public int CreateMember(Member newMember, string appId)
        {
            // Returns the new id, or 0 when newMember is null or the data layer returns 0; a null
            // member is not treated as an error.
            int newMemberId = 0;

            Data.Members DataMembers = new Data.Members();

            try
            {
                if (newMember != null)
                {
                    // All four checks use the non-short-circuit &, so every sub-object is tested;
                    // any missing one aborts with ArgumentNullException, which the catch below
                    // wraps.
                    if (newMember.CorporateDetails != null & newMember.ConnectAndKiosk != null & newMember.History != null & newMember.MembersPreferences != null)
                    {
                        AppConfigHelper helper = new AppConfigHelper();
                        // Configured required-part checks run before ValidateForCreate, so a
                        // missing required sub-object is reported ahead of field errors.
                        List<AppConfiguration> config = CheckAccessValues(newMember, helper, appId);

                        newMember.ValidateForCreate();
                        newMember.History.Validate();

                        AppConfiguration eventLog = config.FirstOrDefault(c => c.Name.ToLower() == "EventLog".ToLower());
                        // The EventLog section's userID, defaulting to 0, becomes History.UserID
                        // when the caller left it null or empty. For example, an empty UserID with
                        // configured userID 12 is saved as 12.
                        int userId = helper.GetPropertyValue<int>(eventLog.AppConfigurationProperties, "userID", 0);

                        if (newMember.History.UserID != null)
                        {
                            if (newMember.History.UserID == string.Empty)
                            {
                                newMember.History.UserID = userId.ToString();
                            }
                        }
                        else
                        {
                            newMember.History.UserID = userId.ToString();
                        }

                        // User fields and preferences are saved only after the base record returns
                        // a non-zero id, and against that returned id rather than newMember.Id.
                        newMemberId = DataMembers.CallCreateMemberBase(newMember, appId);

                        if (newMemberId != 0)
                        {
                            DataMembers.UpdateMemberUserFields(newMemberId, newMember.MemberUserFields);
                            DataMembers.UpdateMemberPreferences(newMemberId, newMember.MembersPreferences);
                        }
                    }
                    else
                    {
                        throw new ArgumentNullException("Member can not be added");
                    }


                }
                else
                {
                    //not required to throw exception as it may be something valid 
                }
            }
            catch (Exception exc)
            {
                // Any failure is wrapped with the member's first and last names and carries the
                // original exception as its inner exception.
                throw new Exception(string.Format("Member can not be added: {0} {1}", newMember.FirstNames, newMember.LastName), exc);
            }
            return newMemberId;
        }


        public int UpdateMember(Member newMember, string appId)
        {
            MemberUpdatesForEventLog updateEventLog = null;

            // Convenience overload that updates without writing per-field event log entries.
            return this.UpdateMember(newMember, appId, updateEventLog);
        }

        public int UpdateMember(Member newMember, string appId, MemberUpdatesForEventLog updateEventLog)
        {
            // History must be non-null here, because the UserID defaulting reads it directly.
            // CheckAccessValues applies the same required-part rules it applies on create.
            int memberIdUpdated = 0;

            Data.Members DataMembers = new Data.Members();

            try
            {
                if (newMember != null)
                {
                    AppConfigHelper helper = new AppConfigHelper();
                    List<AppConfiguration> config = CheckAccessValues(newMember, helper, appId);

                    AppConfiguration eventLog = config.FirstOrDefault(c => c.Name.ToLower() == "EventLog".ToLower());
                    int userId = helper.GetPropertyValue<int>(eventLog.AppConfigurationProperties, "userID", 0);

                    if (newMember.History.UserID != null)
                    {
                        if (newMember.History.UserID == string.Empty)
                        {
                            newMember.History.UserID = userId.ToString();
                        }
                    }
                    else
                    {
                        newMember.History.UserID = userId.ToString();
                    }

                    // Returns the id the data layer reports; 0 skips the user field and preference
                    // saves.
                    memberIdUpdated = DataMembers.UpdateMember(newMember);

                    if (memberIdUpdated != 0)
                    {
                        DataMembers.UpdateMemberUserFields(memberIdUpdated, newMember.MemberUserFields);
                        DataMembers.UpdateMemberPreferences(memberIdUpdated, newMember.MembersPreferences);
                    }

                    // Adding events to eventLog.
                    if (updateEventLog != null)
                    {
                        // Writes one event log entry of type 3 per change listed in
                        // updateEventLog, using the caller's table, field and from/to values.
                        // These entries are written whether or not the update returned a non-zero
                        // id.
                        if (updateEventLog.eventLogDetails != null)
                        {
                            foreach (InfoForEventLog member in updateEventLog.eventLogDetails)
                            {
                                EventLog newEventLog = new EventLog();

                                newEventLog.WriteEventLog(newMember.SiteID, 3,
                                    updateEventLog.userId, updateEventLog.pcId, newMember.Id, 0, string.Empty,
                                    member.tableName, member.fieldName, member.fieldFrom, member.fieldTo);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures are rethrown with the caught message and its InnerException, as in the
                // other service methods.
                throw new Exception(exc.Message, exc.InnerException);
            }
            return memberIdUpdated;
        }

        private List<AppConfiguration> CheckAccessValues(Member newMember, AppConfigHelper helper, string appId)
        {
            //Get dual access 
            List<AppConfiguration> configurations =
                        helper.GetListOfWebConfigValues(new string[] { "MemberCreateRequiredParts".ToLower()
                                                                       ,"MemberEditAccess".ToLower()
                                                                       ,"EventLog".ToLower()
                                                                      }, appId);
            if (configurations != null && configurations.Count > 0)
            {

                // check required parts to be populated for create
                AppConfiguration memberCreateRequiredParts = configurations.FirstOrDefault(c => c.Name.ToLower() == "MemberCreateRequiredParts".ToLower());

                //hc
                bool isHomeContactDetailsRequired =
                    helper.GetPropertyValue<bool>(memberCreateRequiredParts.AppConfigurationProperties, "homeContactDetails", false);

                // For example, with homeContactDetails set to true in that section, a member whose
                // HomeContactDetails is null is refused with ArgumentNullException.
                if (isHomeContactDetailsRequired)
                    if (newMember.HomeContactDetails == null)
                    {
                        throw new ArgumentNullException("The homeContactDetails object is null. This has been configured to be required for member creation");
                    }

                //wc
                bool isWorkContactDetailsRequired =
                    helper.GetPropertyValue<bool>(memberCreateRequiredParts.AppConfigurationProperties, "workContactDetails", false);

                if (isWorkContactDetailsRequired)
                    if (newMember.WorkContactDetails == null)
                    {
                        throw new ArgumentNullException("The workContactDetails object is null. This has been configured to be required for member creation");
                    }

                //other
                bool isOtherDetailsRequired =
                    helper.GetPropertyValue<bool>(memberCreateRequiredParts.AppConfigurationProperties, "otherDetails", false);
                if (isOtherDetailsRequired)
                    if (newMember.OtherDetails == null)
                    {
                        throw new ArgumentNullException("The otherDetails object is null. This has been configured to be required for member creation");
                    }

                //user fields
                bool isUserFieldRequired =
                    helper.GetPropertyValue<bool>(memberCreateRequiredParts.AppConfigurationProperties, "userFields", false);

                if (isUserFieldRequired)
                {
                    if (newMember.MemberUserFields == null)
                    {
                        throw new ArgumentNullException("The memberOtherDetails object is null. This has been configured to be required for member creation");
                    }
                }
            }

            return configurations;
        }

        #region End Point Type methods

        public List<MemberDetails> GetMembersByEmail(string emailAddress, int maxRows)
        {
            Members members = new Members();

            // Returns the data layer's MemberDetails directly, without building Member objects;
            // maxRows is passed through unchanged.
            return members.GetMembersByEmail(emailAddress, maxRows);
        }

        #endregion

        #endregion

        #region Implement interface MemberService

        public string SystemName
        {
            // Holds the name set through the IMemberService interface; nothing else in this class
            // reads it.
            get { return _thirdPartySystemName; }
            set { _thirdPartySystemName = value; }
        }

        public int GetCountOfMembersAgainstEmailAddress(string emailAddress)
        {
            int membersCount = 0;

            Data.Members DataMembers = new Data.Members();

            try
            {
                // Exceptions from the count query are rethrown as a plain Exception with the same
                // message and InnerException.
                membersCount = DataMembers.GetMembersCountByEmailAddress(emailAddress);
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message, exc.InnerException);
            }

            return membersCount;

        }

        public List<DateTime> GetMemberBankAccountCollectionDates(int memberId)
        {
            Data.Members DataMembers = new Data.Members();

            // Returns the data layer's list of collection dates for the member unchanged.
            List<DateTime> collectionDates = DataMembers.GetMemberBankAccountCollectionDates(memberId);

            return collectionDates;
        }

        public List<SubscriptionDuration> GetMemberSubscriptionDurations(int memberId)
        {
            Data.Members DataMembers = new Data.Members();
            // Returns the data layer's subscription durations for the member unchanged.
            List<SubscriptionDuration> durations = DataMembers.GetMemberSubscriptionDurations(memberId);
            return durations;
        }
        /// <summary>
        /// Member Operation Codes
        /// </summary>
        public enum LoginIdentificationType : int
        {
            /// <summary>
            /// Login by Member Id
            /// </summary>
            MemberID,
            /// <summary>
            /// Login by Login Id
            /// </summary>
            LoginID,
            /// <summary>
            /// Login by Card Id
            /// </summary>
            CardID
        }

        /// <summary>
        /// Member Validation Codes
        /// </summary>
        public enum LoginValidationType : int
        {
            /// <summary>
            /// Validate by Pin code
            /// </summary>
            Pin,
            /// <summary>
            /// Validate  by Password
            /// </summary>
            Password
        }
        #endregion

        #region Additional Card Properties
        /// <summary>
        /// Plain list holder; the load, create and update paths in this class neither read nor fill
        /// it.
        /// </summary>
        public List<AdditionalCard> AdditionalCards
        {
            get
            {
                return _additionalCards;
            }
            set
            {
                _additionalCards = value;
            }
        }
        #endregion

        #region ParentalConsentForOnlineServices
              
        /// <summary>
        /// Plain holder, null until assigned; not touched by the loading or saving code in this
        /// class.
        /// </summary>
        public ParentalConsentForOnlineServices ParentalConsentForOnlineServices
        {
            get
            {
                return _parentalConsentForOnlineServices;
            }
            set
            {
                _parentalConsentForOnlineServices = value;
            }
        }
        #endregion

        #region Privacy Policy

        /// <summary>
        /// Defaults to DateTime.MinValue and is not filled by GetMemberListFromDataTable.
        /// </summary>
        public DateTime PrivacyPolicySignedDate
        {
            get;
            set;
        }

        #endregion

        #region Consent Campaings and channel
        /// <summary>
        /// Null until assigned; like ConsentedChannels below, not read by the create, update or
        /// load code in this class.
        /// </summary>
        public List<ConsentedCampaign> ConsentedCampaigns { get; set; }

        public List<ConsentedChannel> ConsentedChannels { get; set; }
        #endregion
    }
}
