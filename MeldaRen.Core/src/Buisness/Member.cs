/*
 * Models a single member record and the operations run against it. State arrives through
 * SetDetails, fed by a MemberDetails from Load, LoadByCardId or a constructor, and leaves through
 * GetDetails, which builds a fresh MemberDetails for the data layer, so those two methods decide
 * which fields travel each way. Data access uses injected IMembersData and ISubscriptionData when
 * present, otherwise default data objects created on the spot or, through GetMembersData, from
 * stored connection settings. On top of the record it validates web logins, restructures primary
 * and linked members, checks and writes billing accounts, and passes card, action and consent
 * requests to the data layer.
 */
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.LoyaltyLink.BusinessObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Buisness.BaseObjects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using ValidationType = MeldaRen.Core.Constants.Members.ValidationType;
using IdentificationType = MeldaRen.Core.Constants.Members.IdentificationType;
using PrimaryAddress = MeldaRen.Core.Constants.Members.PrimaryAddress;
using ValidationMode = MeldaRen.Core.Constants.Members.ValidationMode;
using AccountTypeEnum = MeldaRen.Core.HelperClasses.Enums.AccountTypeEnum;
using AccountStatus = MeldaRen.Core.HelperClasses.Enums.AccountStatus;
using AccountAction = MeldaRen.Core.HelperClasses.Enums.AccountAction;
using SubAccountHolderAction = MeldaRen.Core.HelperClasses.Enums.SubAccountHolderAction;
using ParentalConsentForOnlineServices = MeldaRen.Core.Transport.ParentalConsentForOnlineServices;
using UserFields = MeldaRen.Core.Business.UserFields;
using UserField = MeldaRen.Core.Business.UserField;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// The cached collections (subscriptions, linked members, preferences, user fields) are built
    /// from _MemberId the first time they are read and are not rebuilt when MemberId later changes.
    /// Of these caches only the subscriptions one can be cleared, through UpdateSubscriptions or
    /// its internal setter, so pointing an instance at another member leaves the other three
    /// describing the first one.
    /// </summary>
    public class Member : BaseBusinessObject, IMember
    {
        /// <summary>
        /// Configuration keys read per site by the account methods; a stored value of exactly "1"
        /// counts as the module being enabled, and any other value as disabled.
        /// </summary>
        public const string MODULE_CASHLESS = "CashlessModule";
        public const string MODULE_INVOICING = "InvoicingModule";

        /// <summary>
        /// These two modes decide what UserValidationID and UserIdentificationID fall back to and
        /// which input checks CheckMemberLogin runs. Only the two-mode constructor, the
        /// ValidationType setter and the CheckMemberLogin overloads that take the types set them;
        /// elsewhere they hold the enums' default values.
        /// </summary>
        private ValidationType validationType;
        private IdentificationType identificationType;
        private int _CorporateContactInd;
        private int _CorporateID;
        private int _CorporatePrimaryContactInd;
        private int _IgnoreCorporateSubsInd;
        private DateTime _AddedDate;
        private DateTime _BirthDate;
        private string _CardId;
        private bool _CardRequiredInd;
        private string _FirstNames;
        private string _LastName;
        private string _HomeCountry;
        private string _HomeEmail;
        private string _HomeFax;
        private string _HomeLocality;
        private string _HomePostCode;
        private string _HomeProperty;
        private string _HomeRegion;
        private string _HomeStreet;
        private string _HomeTelephone;
        private string _HomeTelephoneTAPI;
        private string _HomeTown;
        private DateTime _JoinDate;
        private int _LinkedTo;
        private int _LoyaltyPoints;
        private int _MemberId;
        private int _PictureTakenInd;
        /// <summary>
        /// Reset sets this to 0, the parameterless constructor then draws a random value from 1000
        /// to 9999, and SetDetails overwrites it with the stored PIN; GetDetails sends whatever is
        /// held here.
        /// </summary>
        private int _Pin;
        private string _PreferredLockerID;
        private string _Salutation;
        private string _SiteID;
        private int _SmartCardUpdateInd;
        private DateTime _StatusDate;
        private int _IgnorePrimarySubsInd;
        private string _InheritCCWorkAddress;
        private string _InheritHomeAddress;
        private string _InheritWorkAddress;
        private string _MobileTelephone;
        private string _MobileTelephoneTAPI;
        private PrimaryAddress _PrimaryAddressInd;
        private bool _primaryMemberInd;
        private string _TitleId;
        private string _priceLevelId;
        private string _StatusId;
        private string _UserID;
        private int _WebLoginAttempts;
        private string _WorkTelephone;
        private string _WorkTelephoneTAPI;
        private string _WorkCompany;
        private string _WorkDepartment;
        private string _WorkCountry;
        private string _WorkEmail;
        private string _WorkFax;
        private string _WorkJobTitle;
        private string _WorkLocality;
        private string _WorkPostcode;
        private string _WorkProperty;
        private string _WorkRegion;
        private string _WorkStreet;
        private string _WorkTown;
        private string _WorkTelephoneExt;
        /// <summary>
        /// These start empty so the UserValidationID and UserIdentificationID getters fall back to
        /// the stored PIN, password, member id, card id or login id; CheckMemberLogin fills them
        /// with the values typed at login, after which the getters return those instead.
        /// </summary>
        private string userValidationID = "";
        private string userIdentificationID = "";
        private string _LoginId;
        private string _Password;
        private string _InfringementPriceLevelID;
        private string _Title;
        private GenderType _Gender;
        private string _preferredSiteID;
        /// <summary>
        /// Lazily filled caches behind MemberSubscriptions, LinkedMembers, MemberPreferences and
        /// MemberUserFields; null means not yet loaded.
        /// </summary>
        private Business.Subscriptions _memberSubscriptions;
        private Members _linkedMembers;
        private MemberPreferences _memberPreferences;
        private List<MemberUserFields> _memberUserFields;
        private ChangeSubHelper _subHelper;
        /// <summary>
        /// Optional data objects. When null, most methods use ?? to create a default data object
        /// for that one call without storing it, while GetMembersData stores its fallback here, and
        /// CreateLinkMember, LinkMember and UpdateLinkDetails store a default into
        /// SubscriptionData.
        /// </summary>
        private IMembersData MembersData;
        private ISubscriptionData SubscriptionData;
        /// <summary>
        /// MainEmailColumn selects the main email: 0 defers to PrimaryAddressInd in
        /// GetPrimaryEmail, 1 picks home and any other value picks work. Both columns are copied in
        /// by SetDetails and out by GetDetails.
        /// </summary>
        private byte _MainPhoneColumn;
        private byte _MainEmailColumn;
        /// <summary>
        /// Connection settings, filled only by the two constructors that take them. A null
        /// _serverName makes GetMembersData use the default data object, and a null or empty one
        /// makes GetSubHelper do the same.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;
        private DateTime _DateTimeChanged;
        /// <summary>
        /// These have no public accessors: they are copied from the MemberDetails given to
        /// SetDetails into the one built by GetDetails, so they survive a load-and-save round trip
        /// unchanged.
        /// </summary>
        private string _StatusIdSelected;
        private DateTime? _JoinDateSelected;
        private string _CardIdPrefixToGenerate;
        /// <summary>
        /// AdditionalCards and the parental consent object are sent out by GetDetails but not read
        /// back by SetDetails, so they keep whatever Reset, the setters or LoadMemberCards put
        /// there.
        /// </summary>
        private List<MemberCard> _AdditionalCards;
        private ParentalConsentForOnlineServices _ParentalConsentForOnlineServices;
        private int _PrivacyPolicySignedInd;
        private DateTime? _PrivacyPolicySignedDate;
        private bool _canBookForOthers;
        private int? _defaultBookForId;
        private bool _blockLinkedBookingsInd;

        /// <summary>
        /// Reset runs first so that its zero PIN is the value replaced, not the random one. A
        /// parameterless Member has no data objects and no member id, and the CheckMemberLogin
        /// overloads use one as a scratch instance.
        /// </summary>
        public Member()
        {
            Reset();
            // Generate Pin.
            using (RandomNumberGenerator rand = RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[4];
                rand.GetBytes(bytes);
                // Four random bytes are read as an unsigned integer and reduced modulo 9000,
                // giving 0 to 8999, then shifted to 1000 to 9999 so the PIN always has four
                // digits; for a raw value of 12345 the result is 12345 % 9000 = 3345, plus 1000 =
                // 4345. The short cast leaves the value unchanged because 9999 fits.
                _Pin = (short)(1000 + (int)(BitConverter.ToUInt32(bytes, 0) % 9000));
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the instance starts reset with a random PIN,
        /// then stores the data objects that Load, MemberSubscriptions, the link methods and the
        /// other ?? fallbacks will prefer.
        /// </summary>
        public Member(IMembersData membersData, ISubscriptionData subscriptionData)
            : this()
        {
            MembersData = membersData;
            SubscriptionData = subscriptionData;
        }

        public Member(IMembersData membersData, ISubscriptionData subscriptionData, int memberId)
        {
            // The data objects are assigned before Load so the retrieval goes through the injected
            // IMembersData rather than a cached default. This constructor does not chain to the
            // parameterless one, so the PIN stays 0 unless the loaded record supplies it.
            MembersData = membersData;
            SubscriptionData = subscriptionData;
            Reset();
            _MemberId = memberId;
            Load();
        }

        /// <summary>
        /// Without injected data objects or connection settings, Load goes through GetMembersData,
        /// which creates and caches the default data object.
        /// </summary>
        public Member(int Id)
        {
            Reset();
            _MemberId = Id;
            Load();
        }

        public Member(string cardId)
        {
            // Looks the member up by card number instead of member id; on a miss DataState becomes
            // Empty, the reset values remain and MemberId keeps its type default of 0.
            Reset();
            _CardId = cardId;
            LoadByCardId();
        }

        public Member(ValidationType webValidationType, IdentificationType webIdentificationType)
        {
            // Sets only the two modes. Reset is not called, so string fields stay null rather than
            // empty, the PIN is 0 and CardRequiredInd is false.
            validationType = webValidationType;
            identificationType = webIdentificationType;
        }
        public Member(string loginTypeValue, IdentificationType WebIdentificationType)
        {
            // The member id comes from the data layer's lookup of the login value; a negative
            // result makes Load return at once, leaving most fields at their type defaults because
            // Reset is not called here.
            _MemberId = ValidateMemberLoginType(loginTypeValue, WebIdentificationType);

            Load();
        }
        public Member(MemberDetails Details)
        {
            // Builds a member purely from a transport object with no data access; fields
            // MemberDetails does not supply here, such as Title, keep their Reset or type-default
            // values.
            Reset();
            SetDetails(Details);
        }
        public Member(MemberDetails Details, IMembersData membersData)
        {
            // Same as the previous constructor but stores the data object first, so later Load,
            // UpdateMember and member id validation use it.
            MembersData = membersData;
            Reset();
            SetDetails(Details);
        }

        public Member(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            // These copies let GetMembersData and GetSubHelper build data objects against the same
            // connection; the base class receives its own copy. No Reset runs, so string fields
            // start null.
            this._dbName = dbName;
            this._serverName = serverName;
            this._userId = userId;
            this._password = password;
            this._useTrustedSecurity = useTrustedSecurity;
            this._applicationName = applicationName;
        }

        public Member(int Id, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            this._dbName = dbName;
            this._serverName = serverName;
            this._userId = userId;
            this._password = password;
            this._useTrustedSecurity = useTrustedSecurity;
            this._applicationName = applicationName;
            
            // The connection settings are stored before Reset and Load so that Load's retrieval
            // already targets this connection.
            Reset();
            _MemberId = Id;
            Load();
        }

        public DateTime DateTimeChanged
        {
            get { return _DateTimeChanged; }
            set { _DateTimeChanged = value; }
        }

        public byte MainPhoneColumn
        {
            get { return _MainPhoneColumn; }
            set { _MainPhoneColumn = value; }
        }
        public byte MainEmailColumn
        {
            get { return _MainEmailColumn; }
            set { _MainEmailColumn = value; }
        }

        [Lookup("CorporateContactInd")]
        public int CorporateContactInd
        {
            get { return _CorporateContactInd; }
            set { _CorporateContactInd = value; }
        }
        [Lookup("CorporateID")]
        public int CorporateID
        {
            get { return _CorporateID; }
            set { _CorporateID = value; }
        }
        [Lookup("CorporatePrimaryContactInd")]
        public int CorporatePrimaryContactInd
        {
            get { return _CorporatePrimaryContactInd; }
            set { _CorporatePrimaryContactInd = value; }
        }
        [Lookup("IgnoreCorporateSubsInd")]
        public int IgnoreCorporateSubsInd
        {
            get { return _IgnoreCorporateSubsInd; }
            set { _IgnoreCorporateSubsInd = value; }
        }
        [Lookup("AddedDate")]
        public DateTime AddedDate
        {
            get { return _AddedDate; }
            set { _AddedDate = value; }
        }
        [Lookup("BirthDate")]
        public DateTime BirthDate
        {
            get { return _BirthDate; }
            set { _BirthDate = value; }
        }
        [Lookup("CardId")]
        public string CardId
        {
            get { return _CardId; }
            set { _CardId = value; }
        }
        [Lookup("CardRequiredInd")]
        public bool CardRequiredInd
        {
            get { return _CardRequiredInd; }
            set { _CardRequiredInd = value; }
        }
        [Lookup("FirstNames")]
        public string FirstNames
        {
            get { return _FirstNames; }
            set { _FirstNames = value; }
        }
        [Lookup("LastName")]
        public string LastName
        {
            get { return _LastName; }
            set { _LastName = value; }
        }
        [Lookup("HomeCountry")]
        public string HomeCountry
        {
            get { return _HomeCountry; }
            set { _HomeCountry = value; }
        }
        [Lookup("HomeEmail")]
        public string HomeEmail
        {
            get { return _HomeEmail; }
            set { _HomeEmail = value; }
        }
        [Lookup("HomeFax")]
        public string HomeFax
        {
            get { return _HomeFax; }
            set { _HomeFax = value; }
        }
        [Lookup("HomeLocality")]
        public string HomeLocality
        {
            get { return _HomeLocality; }
            set { _HomeLocality = value; }
        }
        [Lookup("HomePostCode")]
        public string HomePostCode
        {
            get { return _HomePostCode; }
            set { _HomePostCode = value; }
        }
        [Lookup("HomeProperty")]
        public string HomeProperty
        {
            get { return _HomeProperty; }
            set { _HomeProperty = value; }
        }
        [Lookup("HomeRegion")]
        public string HomeRegion
        {
            get { return _HomeRegion; }
            set { _HomeRegion = value; }
        }
        [Lookup("HomeStreet")]
        public string HomeStreet
        {
            get { return _HomeStreet; }
            set { _HomeStreet = value; }
        }
        [Lookup("HomeTelephone")]
        public string HomeTelephone
        {
            get { return _HomeTelephone; }
            set { _HomeTelephone = value; }
        }
        [Lookup("HomeTelephone")] //Intentionally searches the same. TAPI represents international telephone no conevrted to no
        public string HomeTelephoneTAPI
        {
            get { return _HomeTelephoneTAPI; }
            set { _HomeTelephoneTAPI = value; }
        }
        [Lookup("HomeTown")]
        public string HomeTown
        {
            get { return _HomeTown; }
            set { _HomeTown = value; }
        }
        [Lookup("JoinDate")]
        public DateTime JoinDate
        {
            get { return _JoinDate; }
            set { _JoinDate = value; }
        }
        [Lookup("LinkedTo")]
        public int LinkedTo
        {
            get { return _LinkedTo; }
            set { _LinkedTo = value; }
        }
        [Lookup("LoyaltyPoints")]
        public int LoyaltyPoints
        {
            get { return _LoyaltyPoints; }
            set { _LoyaltyPoints = value; }
        }
        [Lookup("Id")]
        public int MemberId
        {
            get { return _MemberId; }
            set { _MemberId = value; }
        }

        [Lookup("PictureTakenInd")]
        public int PictureTakenInd
        {
            get { return _PictureTakenInd; }
            set { _PictureTakenInd = value; }
        }

        [Lookup("Salutation")]
        public string Salutation
        {
            get { return _Salutation; }
            set { _Salutation = value; }
        }

        [Lookup("SiteID")]
        public string SiteID
        {
            get { return _SiteID; }
            set { _SiteID = value;}
        }

        [Lookup("SmartCardUpdateInd")]
        public int SmartCardUpdateInd
        {
            get { return _SmartCardUpdateInd; }
            set { _SmartCardUpdateInd = value; }
        }

        [Lookup("IgnorePrimarySubsInd")]
        public int IgnorePrimarySubsInd
        {
            get { return _IgnorePrimarySubsInd; }
            set { _IgnorePrimarySubsInd = value; }
        }

        [Lookup("InheritCCWorkAddress")]
        public string InheritCCWorkAddress
        {
            get { return _InheritCCWorkAddress; }
            set { _InheritCCWorkAddress = value; }
        }

        [Lookup("InheritHomeAddress")]
        public string InheritHomeAddress
        {
            get { return _InheritHomeAddress; }
            set { _InheritHomeAddress = value; }
        }

        [Lookup("InheritWorkAddress")]
        public string InheritWorkAddress
        {
            get { return _InheritWorkAddress; }
            set { _InheritWorkAddress = value; }
        }

        [Lookup("MobileTelephone")]
        public string MobileTelephone
        {
            get { return _MobileTelephone; }
            set { _MobileTelephone = value; }
        }

        [Lookup("PrimaryAddressInd")]
        public PrimaryAddress PrimaryAddressInd
        {
            get { return _PrimaryAddressInd; }
            set { _PrimaryAddressInd = value; }
        }
        public bool PrimaryMember
        {
            get { return _primaryMemberInd; }
            set { _primaryMemberInd = value; }
        }


        [Lookup("TitleId")]
        public string TitleId
        {
            get { return _TitleId; }
            set { _TitleId = value; }
        }

        [Lookup("PriceLevelId")]
        public string PriceLevelId
        {
            get { return _priceLevelId; }
            set { _priceLevelId = value; }
        }

        [Lookup("StatusId")]
        public string StatusId
        {
            get { return _StatusId; }
            set { _StatusId = value; }
        }
        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }

        public int WebLoginAttempts
        {
            get { return _WebLoginAttempts; }
            set { _WebLoginAttempts = value; }
        }

        [Lookup("WorkTelephone")]
        public string WorkTelephone
        {
            get { return _WorkTelephone; }
            set { _WorkTelephone = value; }
        }

        [Lookup("WorkCompany")]
        public string WorkCompany
        {
            get { return _WorkCompany; }
            set { _WorkCompany = value; }
        }

        [Lookup("WorkDepartment")]
        public string WorkDepartment
        {
            get { return _WorkDepartment; }
            set { _WorkDepartment = value; }
        }

        [Lookup("WorkCountry")]
        public string WorkCountry
        {
            get { return _WorkCountry; }
            set { _WorkCountry = value; }
        }

        [Lookup("WorkEmail")]
        public string WorkEmail
        {
            get { return _WorkEmail; }
            set { _WorkEmail = value; }
        }

        [Lookup("WorkFax")]
        public string WorkFax
        {
            get { return _WorkFax; }
            set { _WorkFax = value; }
        }

        [Lookup("WorkTown")]
        public string WorkTown
        {
            get { return _WorkTown; }
            set { _WorkTown = value; }
        }

        [Lookup("InfringementPriceLevelID")]
        public string InfringementPriceLevelID
        {
            get { return _InfringementPriceLevelID; }
            set { _InfringementPriceLevelID = value; }
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public GenderType Gender
        {
            get { return _Gender; }
            set { _Gender = value; }
        }

        [Lookup("Pin")]
        public int Pin
        {
            get { return _Pin; }
            set { _Pin = value; }
        }

        public string PrefferedLockerId
        {
            get { return _PreferredLockerID; }
            set { _PreferredLockerID = value; }
        }

        [Lookup("MobileTelephoneTAPI")]
        public string MobileTelephoneTAPI
        {
            get { return _MobileTelephoneTAPI; }
            set { _MobileTelephoneTAPI = value; }
        }

        public DateTime StatudDate
        {
            get { return _StatusDate; }
            set { _StatusDate = value; }
        }

        [Lookup("WorkJobTitle")]
        public string WorkJobTitle
        {
            get { return _WorkJobTitle; }
            set { _WorkJobTitle = value; }
        }

        [Lookup("WorkLocality")]
        public string WorkLocality
        {
            get { return _WorkLocality; }
            set { _WorkLocality = value; }
        }

        [Lookup("WorkPostcode")]
        public string WorkPostcode
        {
            get { return _WorkPostcode; }
            set { _WorkPostcode = value; }
        }

        [Lookup("WorkRegion")]
        public string WorkRegion
        {
            get { return _WorkRegion; }
            set { _WorkRegion = value; }
        }

        [Lookup("WorkProperty")]
        public string WorkProperty
        {
            get { return _WorkProperty; }
            set { _WorkProperty = value; }
        }

        [Lookup("WorkStreet")]
        public string WorkStreet
        {
            get { return _WorkStreet; }
            set { _WorkStreet = value; }
        }

        [Lookup("WorkTelephoneTAPI")]
        public string WorkTelephoneTAPI
        {
            get { return _WorkTelephoneTAPI; }
            set { _WorkTelephoneTAPI = value; }
        }

        [Lookup("WorkTelephoneExtension")]
        public string WorkTelephoneExt
        {
            get { return _WorkTelephoneExt; }
            set { _WorkTelephoneExt = value; }
        }

        [Lookup("LoginId")]
        public string LoginId
        {
            get { return _LoginId; }
            set { _LoginId = value; }
        }

        [Lookup("Password")]
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        public List<MemberCard> AdditionalCards
        {
            get { return _AdditionalCards; }
            set { _AdditionalCards = value; }
        }

        public ParentalConsentForOnlineServices ParentalConsentForOnlineServices
        {
            get { return _ParentalConsentForOnlineServices; }
            set { _ParentalConsentForOnlineServices = value; }
        }

        [Lookup("PrivacyPolicySignedInd")]
        public int PrivacyPolicySignedInd
        {
            get { return _PrivacyPolicySignedInd; }
            set { _PrivacyPolicySignedInd = value; }
        }

        [Lookup("PrivacyPolicySignedDate")]
        public DateTime? PrivacyPolicySignedDate
        {
            get { return _PrivacyPolicySignedDate; }
            set { _PrivacyPolicySignedDate = value; }
        }

        [Lookup("CanBookForOthers")]
        public bool CanBookForOthers
        {
            get { return _canBookForOthers; }
            set { _canBookForOthers = value; }
        }
        [Lookup("DefaultLinkedIDToBookFor")]
        public int? DefaultLinkedIDToBookFor
        {
            get { return _defaultBookForId; }
            set { _defaultBookForId = value; }
        }

        [Lookup("BlockLinkedBookingsInd")]
        public bool BlockLinkedBookingsInd
        {
            get { return _blockLinkedBookingsInd; }
            set { _blockLinkedBookingsInd = value; }
        }

        public string PreferredSiteID
        {
            get { return _preferredSiteID; }
            set { _preferredSiteID = value; }
        }
        public ValidationType ValidationType
        {
            get { return validationType; }
            set { validationType = value; }
        }
        public string UserValidationID
        {
            get
            {
                // Returns an explicitly set value first, then the PIN as text in PIN mode,
                // otherwise the password. For example, with no value set, PIN mode and PIN 4345
                // the result is "4345"; in any other mode it is the stored password.
                if (!string.IsNullOrEmpty(userValidationID))
                    return userValidationID;
                else if (ValidationType == ValidationType.PIN)
                    return _Pin.ToString();
                else
                    return _Password;
                
            }
            set
            {
                userValidationID = value;
            }
        }

        

        public string UserIdentificationID
        {
            get
            {
                // Resolution order mirrors UserValidationID: an explicit value, else the member id
                // as text in MemberID mode, the card id in CardID mode, and the login id for every
                // other identification type, email included.
                if (!string.IsNullOrEmpty(userIdentificationID))
                    return userIdentificationID;
                else
                    if (identificationType == IdentificationType.MemberID)
                        return _MemberId.ToString();
                    else
                        if (identificationType == IdentificationType.CardID)
                            return _CardId;
                        else
                            return _LoginId;
            }
            set
            {
                userIdentificationID = value;
            }
        }

        /// <summary>
        /// Gets the subscription collection for this member
        /// </summary>
        public Business.Subscriptions MemberSubscriptions
        {
            get
            {
                // Built from _MemberId on first read and then kept, so subscriptions changed in
                // the database afterwards are not seen until UpdateSubscriptions clears the cache.
                if (_memberSubscriptions == null)
                {
                    _memberSubscriptions = new Business.Subscriptions(_MemberId, SubscriptionData);
                }
                return _memberSubscriptions;
            }
            internal set { _memberSubscriptions = value; }
        }

        /// <summary>
        /// Gets the subscriptions filtered by site ID
        /// </summary>
        /// <param name="siteId">Site Id to filter on</param>
        /// <returns>Subscription object collection based on the specified filter</returns>
        public Business.Subscriptions GetMemberSubscriptionsBySite(string siteId)
        {
            // Creates a new site-filtered collection on every call and does not touch the
            // MemberSubscriptions cache.
            return new Business.Subscriptions(_MemberId, SubscriptionData, siteId);
        }

        /// <summary>
        /// Loads the member's subscriptions for one site and keeps those already started by
        /// checkedDate: entries whose OriginalStartDate falls after that day are removed, while
        /// entries with no OriginalStartDate are always kept.
        /// </summary>
        public Business.Subscriptions GetMemberSubscriptionsBySiteWhereNotStarted(string siteId, DateTime checkedDate)
        {
            var subscriptions = new Business.Subscriptions(_MemberId, SubscriptionData, siteId);
            // Walks from the end so RemoveAt does not shift entries still to be examined; a
            // forward loop would skip the element that moves into a removed slot.
            for (int i = subscriptions.Count - 1; i >= 0; i--)
            {
                Subscription sub = subscriptions[i];
                // Only calendar dates are compared, so a start later on the same day as
                // checkedDate still counts as started and is kept, while a start one day after
                // checkedDate is removed.
                if (sub.OriginalStartDate.HasValue && sub.OriginalStartDate.Value.Date > checkedDate.Date)
                {
                    subscriptions.RemoveAt(i);
                }
            }
            return subscriptions;
        }

        public Members LinkedMembers
        {
            get
            {
                // Built once from _MemberId and _primaryMemberInd as they stand at first read;
                // nothing in this class clears it, so a later Load or PrimaryMember change does
                // not refresh it.
                if (_linkedMembers == null)
                {
                    _linkedMembers = new Members(_MemberId, _primaryMemberInd);
                }
                return _linkedMembers;
            }
        }

        public MemberPreferences MemberPreferences
        {
            get
            {
                if (_memberPreferences == null)
                {
                    // Uses a new default data object regardless of injected ones. If the data
                    // layer returns null, an empty MemberPreferences is cached instead, so
                    // CreateMember and UpdateMember always have an object to save.
                    MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();
                    _memberPreferences = memberData.GetMemberPreferences(_MemberId);
                    if (_memberPreferences == null)
                    {
                        _memberPreferences = new MeldaRen.Core.Transport.MemberPreferences();
                    }
                }
                return _memberPreferences;
            }
        }

        public List<MemberUserFields> MemberUserFields
        {
            get
            {
                if (_memberUserFields == null)
                {
                    // Loaded once through a new default data object and cached as returned, with
                    // no empty-list fallback; SaveMemberUserFields and
                    // SetMemberUserFieldDefaultValue edit this same list in place when it is
                    // passed to them.
                    MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();
                    _memberUserFields = memberData.GetMemberUserFields(_MemberId);
                }
                return _memberUserFields;
            }
        }

        #region Public Methods

        public IMembersData GetMembersData()
        {
            // Returns the injected data object, or creates one, stores it in MembersData and
            // returns it: the default constructor when no server name was given, otherwise the
            // stored connection settings. Later calls reuse the stored object.
            return MembersData ?? (MembersData = _serverName == null ? (IMembersData)new Data.Members() : new Data.Members(
                            _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName));
        }

        /// <summary>
        /// Restores field defaults but leaves _MemberId, _AddedDate, Title, Gender,
        /// InfringementPriceLevelID, MainPhoneColumn, DateTimeChanged, the selected status, join
        /// date and card prefix values, the modes, the data objects and all four lazily loaded
        /// caches untouched.
        /// </summary>
        public void Reset()
        {
            // new DateTime(0) is DateTime.MinValue, used here as the unset value for birth, join
            // and status dates.
            _BirthDate = new DateTime(0);
            _CardId = string.Empty;
            // A reset member starts with a card required, unlike the false value a constructor
            // that skips Reset leaves behind.
            _CardRequiredInd = true;
            _FirstNames = string.Empty;
            _HomeCountry = string.Empty;
            _HomeEmail = string.Empty;
            _HomeFax = string.Empty;
            _HomeLocality = string.Empty;
            _HomePostCode = string.Empty;
            _HomeProperty = string.Empty;
            _HomeRegion = string.Empty;
            _HomeStreet = string.Empty;
            _HomeTelephone = string.Empty;
            _HomeTelephoneTAPI = string.Empty;
            _HomeTown = string.Empty;
            _JoinDate = new DateTime(0);
            _LastName = string.Empty;
            _LinkedTo = 0;
            _LoyaltyPoints = 0;
            _MobileTelephone = string.Empty;
            _MobileTelephoneTAPI = string.Empty;
            _PictureTakenInd = 0;
            // Zero here; the parameterless constructor assigns the random PIN only after Reset
            // returns.
            _Pin = 0;
            _PreferredLockerID = string.Empty;
            _priceLevelId = string.Empty;
            _PrimaryAddressInd = PrimaryAddress.Home;
            _Salutation = string.Empty;
            _SiteID = string.Empty;
            _SmartCardUpdateInd = 0;
            _StatusDate = new DateTime(0);
            _StatusId = string.Empty;
            _TitleId = string.Empty;
            _UserID = string.Empty;
            _WorkCompany = string.Empty;
            _WorkCountry = string.Empty;
            _WorkDepartment = string.Empty;
            _WorkEmail = string.Empty;
            _WorkFax = string.Empty;
            _WorkJobTitle = string.Empty;
            _WorkLocality = string.Empty;
            _WorkPostcode = string.Empty;
            _WorkProperty = string.Empty;
            _WorkRegion = string.Empty;
            _WorkStreet = string.Empty;
            _WorkTelephone = string.Empty;
            _WorkTelephoneExt = string.Empty;
            _WorkTelephoneTAPI = string.Empty;
            _WorkTown = string.Empty;
            _CorporateContactInd = 0;
            _CorporateID = 0;
            _primaryMemberInd = false;
            _IgnorePrimarySubsInd = 0;
            // Inheritance flags are the strings "0" and "1", and CreateLinkMember and LinkMember
            // compare against "1" exactly.
            _InheritHomeAddress = "0";
            _InheritWorkAddress = "0";
            _CorporatePrimaryContactInd = 0;
            _IgnorePrimarySubsInd = 0;
            _IgnoreCorporateSubsInd = 0;
            _InheritCCWorkAddress = "0";
            _WebLoginAttempts = 0;
            _LoginId = string.Empty;
            _Password = string.Empty;
            // Stays Empty until SetDetails or Load marks the object Loaded.
            _dataState = DataState.Empty;
            _preferredSiteID = string.Empty;
            // Fresh objects rather than null, so GetDetails hands the data layer a list and a
            // consent object after a Reset.
            _AdditionalCards = new List<MemberCard>();
            _ParentalConsentForOnlineServices = new ParentalConsentForOnlineServices();
            _PrivacyPolicySignedInd = 0;
            _PrivacyPolicySignedDate = null;
            _canBookForOthers = false;
            _MainEmailColumn = 0;
            _defaultBookForId = null;
            _blockLinkedBookingsInd = false;
        }

        public string GetPrimaryEmail()
        {
            // A blank work address gives the home one, a blank home address gives the work one,
            // and when both are set MainEmailColumn decides; whitespace-only counts as blank. For
            // example, with both filled and MainEmailColumn 0, PrimaryAddressInd Home returns the
            // home email and any other value returns the work email.
            if (WorkEmail == null || WorkEmail.Trim() == string.Empty)
            {
                return HomeEmail;
            }
            else if (HomeEmail == null || HomeEmail.Trim() == string.Empty)
            {
                return WorkEmail;
            }
            else
            {
                if (this.MainEmailColumn == 0)
                {
                    return PrimaryAddressInd == PrimaryAddress.Home ? HomeEmail : WorkEmail;
                }
                else if (this.MainEmailColumn == 1)
                {
                    return HomeEmail;
                }
                else
                {
                    return WorkEmail;
                }
            }
        }

        public void UpdateSubscriptions()
        {
            // Only drops the cached subscriptions; the next MemberSubscriptions read reloads them
            // from the database.
            _memberSubscriptions = null;
        }

        public void SetPrimaryEmail(string value)
        {
            // Unlike GetPrimaryEmail, a MainEmailColumn of 0 always writes the home email here,
            // whatever PrimaryAddressInd says; only values other than 0 and 1 write the work
            // email.
            if (this.MainEmailColumn == 1 || this.MainEmailColumn == 0)
            {
                HomeEmail = value;
            }
            else
            {
                WorkEmail = value;
            }
        }

        public bool SaveMemberPreferences(MemberPreferences memPreferences)
        {
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            // Writes through a new default data object and returns the data layer's flag.
            return memberData.UpdateMemberPreferences(memPreferences);
        }

        public bool SaveMemberUserFields(List<MemberUserFields> memUserFields)
        {
            // Entries with a null or empty Val are removed from the caller's list itself, so the
            // passed list, often the cached MemberUserFields, is shorter after the call; the
            // remaining entries are saved under this member's id.
            memUserFields.RemoveAll(muf => string.IsNullOrEmpty(muf.Val));
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            return memberData.UpdateMemberUserFields(this._MemberId, memUserFields, false);
        }

        public bool SaveMemberUserField(MemberUserField memberUserField)
        {
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();
            // The data layer's outcome is not inspected; this returns true once the call returns.
            memberData.SaveMemberUserField(this._MemberId, memberUserField);
            return true;
        }

        public void SetMemberUserFieldDefaultValue(List<MemberUserFields> memUserFields)
        {
            // Fills in defaults for a member's user fields in place: empty values are dropped
            // first, then each configured field with a non-empty default and no entry in the list
            // gets one. Fields that already hold a value are left alone, so defaults do not
            // overwrite member input.
            memUserFields.RemoveAll(muf => string.IsNullOrEmpty(muf.Val));
            UserFields userFields = new UserFields();

            foreach (UserField item in userFields)
            {
                if (!string.IsNullOrEmpty(item.DefaultValue))
                {
                    // The count check adds a default only when the list holds no entry at all for
                    // that field id, so repeated calls do not introduce duplicates.
                    if (memUserFields.Count(m => m.UserFieldId == item.UserFieldId) < 1)
                    {
                        string useDefaultValue = item.DefaultValue;
                        // A date field whose default is option-driven gets a date computed from
                        // the current time and formatted day/month/year instead of the raw default
                        // text.
                        if (item.TypeInd == UserFieldTypeInd.Date && item.DefaultTypeInd == UserFieldTypeInd.Options)
                        {
                            useDefaultValue = item.DoSpecialDateCalculation(item, DateTime.Now).ToString("dd/MM/yyyy");
                        }
                        // New entries are marked Loaded and carry this instance's _MemberId, so
                        // the member id must already be set for them to belong to the right
                        // member.
                        memUserFields.Add(new MemberUserFields()
                        {
                            Val = useDefaultValue,
                            UserFieldId =  item.UserFieldId,
                            MemberId = this._MemberId,
                            DataState = DataState.Loaded
                        });
                    }
                }
            }
        }

        public bool AddMemberUserFields(List<MemberUserFields> memUserFields)
        {
            // Adds defaults to the list in place before saving it, so the caller's list also gains
            // the default entries.
            SetMemberUserFieldDefaultValue(memUserFields);

            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            return memberData.UpdateMemberUserFields(this._MemberId, memUserFields, false);
            
        }


        public bool AddMemberPreferences(MemberPreferences memPreferences)
        {
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            return memberData.AddMemberPreferences(memPreferences);
            
        }
        
        public string GetFullName(bool includeTitle)
        {
            // Joins title, first names and last name with single spaces. SetDetails and Reset do
            // not set Title, so with includeTitle true and no title assigned, StringBuilder
            // appends nothing for the null and the result starts with a space, as in " First
            // Last".
            StringBuilder sb = new StringBuilder();
            if (includeTitle)
            {
                sb.Append(this.Title);
                sb.Append(" ");
            }
            
            sb.Append(this.FirstNames);
            sb.Append(" ");
            sb.Append(this.LastName);

            return sb.ToString();
        }

        public DataTable GetUsersCurrentBookings(DateTime startDate, DateTime endDate)
        {
            // Always queries through a new default data object for this.MemberId within the given
            // date range.
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();
            DataTable results = memberData.GetUsersCurrentBookings(this.MemberId, startDate, endDate);

            return results;
        }

        public DataTable GetUnpaidSalesForPrimaryOrLinks(int memberId)
        {            
            // Convenience overload: not staff-facing, with infringement on sales in the basket
            // switched on.
            return GetUnpaidSalesForPrimaryOrLinks(memberId, false, infringeOnSalesInBasket: true);
        }
        public DataTable GetUnpaidSalesForPrimaryOrLinks(int memberId, bool isStaffFacing, bool infringeOnSalesInBasket)
        {
            // Prefers the injected data object; the fallback default object is not cached.
            IMembersData memberData = MembersData ?? new Data.Members();
            var results = memberData.GetUnpaidSalesForPrimaryOrLinks(memberId, isStaffFacing, infringeOnSalesInBasket);
            return results;
        }

        public int UpdatePassword(ValidationType validationType,
                                    string validationValue, int memberId)
        {
            // Passes an empty salt, which the secure-password branch forwards unchanged.
            return UpdatePassword(validationType, validationValue, memberId, "");
        }

        public int UpdatePassword(ValidationType validationType,
                                    string validationValue, int memberId, string salt)
        {
            // Returns the row count reported by the data layer, or 0 when memberId is negative or
            // the validation type matches none of the three cases.
            int rowsEffected = 0;
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            if (memberId >= 0)
            {
                switch(validationType)
                {
                    case ValidationType.PIN:
                        // The PIN arrives as text and is converted with Convert.ToInt32, which
                        // throws FormatException for non-numeric input and OverflowException for
                        // values beyond the int range.
                        rowsEffected = memberData.UpdatePin(System.Convert.ToInt32(validationValue), memberId);
                        break;
                    case ValidationType.Password:
                        rowsEffected = memberData.UpdatePassword(validationValue, memberId);
                        break;
                    case ValidationType.SecurePassword:
                        // Only this branch passes the salt; the value and salt go to the data
                        // layer as given, with no hashing in this method.
                        rowsEffected = memberData.UpdateSecurePassword(validationValue, memberId, salt);
                        break;

                }
            }

            return rowsEffected;
        }

        public bool UpdateMemberPreferredSite(int memberId, string preferredSiteId)
        {
            // Writes the preferred site for the given member id, which need not be this instance's
            // id, and returns the data layer's flag without updating _preferredSiteID.
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            return memberData.UpdateMemberPreferredSite(memberId, preferredSiteId);
            
        }

        public bool DoesMemberExist(string firstName, string lastName, DateTime birthDate)
        {
            // Duplicate check on first name, last name and birth date, as the data layer defines
            // the match.
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            if (memberData.DoesMemberExist(firstName, lastName, birthDate))
            {
                return true;
            }
            return false;
        }

        public bool DoesMemberEmailExist(string emailAddress)
        {
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            // True when the data layer returns at least one member for the address.
            if (memberData.GetMembersByEmail(emailAddress, 0).Count > 0)
            {
                return true;
            }
            return false;
        }

        public bool CreateMember(bool checkMemberExistsBeforeAdding)
        {
            // Creation runs in this order: optional duplicate check, insert from GetDetails,
            // reload of this object from the returned details, then preferences and user fields
            // for the new id. The first step that fails returns false and skips the rest.
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            if (checkMemberExistsBeforeAdding)
            {
                if (memberData.DoesMemberExist(_FirstNames, _LastName, _BirthDate))
                {
                    return false;
                }
            }
            // ResetParameters runs between the duplicate check and the insert, which share this
            // data object.
            memberData.ResetParameters();
            MemberDetails details = memberData.AddNewMember(GetDetails());

            // A MemberId of -1 in the returned details is how the insert reports failure here.
            if (details.MemberId == -1)
            {
                return false;
            }
            else
            {
                // SetDetails takes the new id and the stored values from the returned details
                // before preferences and user fields are written, because both are keyed on
                // _MemberId.
                SetDetails(details);
                _dataState = DataState.Loaded;

                // The preferences cache may have been built while the id was still the old value,
                // so its MemberId is set explicitly before saving.
                MemberPreferences.MemberId = this._MemberId;
                if (!AddMemberPreferences(MemberPreferences))
                    return false;

                // AddMemberUserFields fills configured defaults into the cached list before saving
                // it.
                if (!AddMemberUserFields(MemberUserFields))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Creates a new link member and copies all the necessary fields from the primary member
        /// </summary>
        /// <param name="checkMemberExistsBeforeAdding">If passed in as true, checks to see if the user already exists</param>
        /// <returns>True if the member is successfully created, otherwise false</returns>
        public bool CreateLinkMember(bool checkMemberExistsBeforeAdding)
        {
            // Unlike CreateMember, the insert goes through AddLinkMember, which receives this
            // member's details, user fields, preferences, the primary's link subscriptions and the
            // primary's details in one call. LinkedTo must already hold the primary's id because
            // the primary is loaded from it.
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();
            
            if (checkMemberExistsBeforeAdding)
            {
                if (memberData.DoesMemberExist(_FirstNames, _LastName, _BirthDate))
                {
                    return false;
                }
            }
            memberData.ResetParameters();
            
            MemberDetails details;
            // Load primary member details
            Member primaryMember = new Member(LinkedTo);

           // 1. Copy Primary Member Address
            if (InheritHomeAddress == "1")
            {
                // Only the home address and telephone fields are copied, and only when
                // InheritHomeAddress is exactly "1"; the home email and all work fields stay as
                // set on this object.
                HomeCountry = primaryMember.HomeCountry;
                HomeFax = primaryMember.HomeFax;
                HomeLocality = primaryMember.HomeLocality;
                HomePostCode = primaryMember.HomePostCode;
                HomeProperty = primaryMember.HomeProperty;
                HomeRegion = primaryMember.HomeRegion;
                HomeStreet = primaryMember.HomeStreet;
                HomeTelephone = primaryMember.HomeTelephone;
                HomeTelephoneTAPI = primaryMember.HomeTelephoneTAPI;
                HomeTown = primaryMember.HomeTown;
            }

            // A default subscription data object is stored in the field when none was injected, so
            // later calls reuse it.
            SubscriptionData = SubscriptionData ?? new Data.Subscriptions();
            // 2. Copy Primary Member subscriptions
            List<SubscriptionDetails> subscriptions = SubscriptionData.GetMemberSubscriptions(primaryMember.MemberId);
            
            // Only link subscriptions to applyToLinks = true
            subscriptions = subscriptions.Where(d => d.ApplyToLinks).ToList();//filtered subs which has ApplyToLinks =true

            //set values for MemberUserFields properties with their default values from BackOfficeUserfield.
            SetMemberUserFieldDefaultValue(MemberUserFields);

            // Every primary subscription with ApplyToLinks is passed here regardless of
            // IgnorePrimarySubsInd, unlike LinkMember. A null result means failure; otherwise
            // SetDetails loads the id and values assigned by the data layer.
            details = memberData.AddLinkMember(GetDetails(), MemberUserFields, MemberPreferences, subscriptions, primaryMember.GetDetails());

            if (details == null)
                return false;

            SetDetails(details);
            return true;
        }

        /// <summary>
        /// Links an already existing member to another member
        /// </summary>
        /// <returns>True if the member is successfully linked to another member</returns>
        public bool LinkMember()
        {
            // Links an existing member to the primary in LinkedTo. The primary is loaded first and
            // refused if it is itself linked, so links stay one level deep: linking to a member
            // that is already a link throws instead of forming a chain.
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();
            List<SubscriptionDetails> subscriptions = new List<SubscriptionDetails>();
            memberData.ResetParameters();
           
            MemberDetails details;
            // Load primary member details
            Member primaryMember = new Member(LinkedTo);
            // A LinkedTo of 0 or less on the primary means it is not a link; any positive value
            // raises a plain Exception before anything is written.
            if (primaryMember.LinkedTo > 0)
            {
                throw new Exception("Linked member is already linked to another member");
            }

            LinkedTo = LinkedTo;

            
            // 5. Copy Primary Member Address
            if (InheritHomeAddress == "1")
            {
                HomeCountry = primaryMember.HomeCountry;
                HomeFax = primaryMember.HomeFax;
                HomeLocality = primaryMember.HomeLocality;
                HomePostCode = primaryMember.HomePostCode;
                HomeProperty = primaryMember.HomeProperty;
                HomeRegion = primaryMember.HomeRegion;
                HomeStreet = primaryMember.HomeStreet;
                HomeTelephone = primaryMember.HomeTelephone;
                HomeTelephoneTAPI = primaryMember.HomeTelephoneTAPI;
                HomeTown = primaryMember.HomeTown;
            }
            // Unlike CreateLinkMember, the work block is copied too when InheritWorkAddress is
            // "1"; email fields are not copied in either block.
            if (InheritWorkAddress == "1")
            {
                WorkCountry = primaryMember.WorkCountry;
                WorkFax = primaryMember.WorkFax;
                WorkLocality = primaryMember.WorkLocality;
                WorkPostcode = primaryMember.WorkPostcode;
                WorkProperty = primaryMember.WorkProperty;
                WorkRegion = primaryMember.WorkRegion;
                WorkStreet = primaryMember.WorkStreet;
                WorkTelephone = primaryMember.WorkTelephone;
                WorkTelephoneExt = primaryMember.WorkTelephoneExt;
                WorkTelephoneTAPI = primaryMember.WorkTelephoneTAPI;
                WorkTown = primaryMember.WorkTown;
            }

            // Subscriptions are taken from the primary only when this member does not ignore them
            // (IgnorePrimarySubsInd 0); with 1 the empty list created above is sent, so no
            // subscriptions are linked.
            if (IgnorePrimarySubsInd == 0)
            {
                SubscriptionData = SubscriptionData ?? new Data.Subscriptions();
                // 6. Copy Primary Member subscriptions
                subscriptions = SubscriptionData.GetMemberSubscriptions(primaryMember.MemberId);
                // Only link subscriptions to applyToLinks = true
                subscriptions = subscriptions.Where(d => d.ApplyToLinks).ToList();
            }
            // A null result returns false without reloading, though the copied address fields stay
            // set on this object; success reloads it from the returned details.
            details = memberData.LinkExistingMember(GetDetails(), subscriptions, primaryMember.GetDetails());

            if (details == null)
                return false;

            SetDetails(details);
            return true;
        }

        public bool UpdateLinkDetails(int linkedTo, bool shareMembership, bool shareHomeAddress, bool shareWorkAddress)
        {
            // Rewrites the link flags and subscriptions for this member against the primary in
            // LinkedTo. Each address block copies primary values only when its share flag is true;
            // turning a flag off leaves previously copied values in place and just stores "0".
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();
            List<SubscriptionDetails> subscriptions = new List<SubscriptionDetails>();
            memberData.ResetParameters();
            
            MemberDetails details;

            // Load primary member details
            Member primaryMember = new Member(LinkedTo);

            
            // 5. Copy Primary Member Address
            if (shareHomeAddress)
            {
                HomeCountry = primaryMember.HomeCountry;
                HomeFax = primaryMember.HomeFax;
                HomeLocality = primaryMember.HomeLocality;
                HomePostCode = primaryMember.HomePostCode;
                HomeProperty = primaryMember.HomeProperty;
                HomeRegion = primaryMember.HomeRegion;
                HomeStreet = primaryMember.HomeStreet;
                HomeTelephone = primaryMember.HomeTelephone;
                HomeTelephoneTAPI = primaryMember.HomeTelephoneTAPI;
                HomeTown = primaryMember.HomeTown;
            }
            if (shareWorkAddress)
            {
                WorkCountry = primaryMember.WorkCountry;
                WorkFax = primaryMember.WorkFax;
                WorkLocality = primaryMember.WorkLocality;
                WorkPostcode = primaryMember.WorkPostcode;
                WorkProperty = primaryMember.WorkProperty;
                WorkRegion = primaryMember.WorkRegion;
                WorkStreet = primaryMember.WorkStreet;
                WorkTelephone = primaryMember.WorkTelephone;
                WorkTelephoneExt = primaryMember.WorkTelephoneExt;
                WorkTelephoneTAPI = primaryMember.WorkTelephoneTAPI;
                WorkTown = primaryMember.WorkTown;
            }

            // Subscription list by case: sharing now while previously ignoring the primary's
            // (IgnorePrimarySubsInd 1) takes the primary's ApplyToLinks subscriptions; not sharing
            // takes this member's own LinkInd subscriptions; sharing and already sharing sends an
            // empty list.
            if (shareMembership && IgnorePrimarySubsInd == 1)
            {
                SubscriptionData = SubscriptionData ?? new Data.Subscriptions();
                // Copy Primary Member subscriptions
                subscriptions = SubscriptionData.GetMemberSubscriptions(primaryMember.MemberId);
                // Only link subscriptions to applyToLinks = true
                subscriptions = subscriptions.Where(d => d.ApplyToLinks).ToList();
            }
            else if (!shareMembership)
            {
                SubscriptionData = SubscriptionData ?? new Data.Subscriptions();
                subscriptions = SubscriptionData.GetMemberSubscriptions(MemberId);
                subscriptions = subscriptions.Where(d => d.LinkInd).ToList();
            }


            // The flags are updated only after the subscription choice because that choice reads
            // the old IgnorePrimarySubsInd; moving these lines above it would make the first
            // branch unreachable.
            InheritHomeAddress = shareHomeAddress ? "1" : "0";
            InheritWorkAddress = shareWorkAddress ? "1" : "0";
            IgnorePrimarySubsInd = shareMembership ? 0 : 1;

            // GetDetails now carries the new flags and any copied addresses; a null result returns
            // false and skips the reload.
            details = memberData.UpdateLinkDetails(GetDetails(), subscriptions);

            if (details == null)
                return false;

            SetDetails(details);
            return true;

        }

        /// <summary>
        /// Updates the Member specified by ID 
        /// </summary>
        /// <returns>True if the member, preferences and user fields were saved</returns>
        public bool UpdateMember()
        {
            // Saves the member row first, then preferences, then user fields. The data object
            // fallback here is not cached.
            IMembersData MemberData = MembersData ?? new Data.Members();
            MemberDetails details = MemberData.UpdateMember(GetDetails());

            // Anything other than a Loaded state on the returned details counts as a failed update
            // and stops before preferences and user fields are touched.
            if (details.DataState != DataState.Loaded)
            {
                return false;
            }
            SetDetails(details);

            _dataState = DataState.Loaded;

            // Both saves use the cached collections; SaveMemberUserFields also removes empty
            // values from the cached user field list.
            if (!SaveMemberPreferences(MemberPreferences))
                return false;

            if (!SaveMemberUserFields(MemberUserFields))
                return false;
            
            return true;

        }

        public bool VerifyPasswordRequest(string linkid, string siteid, int memberId)
        {
            bool result = false;
            
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            
            // Pass-through to the data layer's check of a link id, site and member id.
            result = memberData.VerifyPasswordRequest(linkid, siteid, memberId);
            

            return result;
        }

        public PasswordRequest GetPasswordRequest(int? tokenValidityMinutes, string linkid)
        {
            // Looks up by link id alone, with member id 0 and the given token validity.
            return GetPasswordRequest(linkid,0, tokenValidityMinutes);
        }

        public PasswordRequest GetPasswordRequest(string linkid, int memberId, int? tokenValidityMinutes = null)
        {
            // Maps the first returned row to a PasswordRequest, or returns null when the table is
            // null or empty; any further rows are ignored.
            PasswordRequest result = new PasswordRequest();

            

            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            DataTable resultTable = memberData.GetPasswordRequest(linkid, memberId, tokenValidityMinutes);
            

            if(resultTable != null && resultTable.Rows.Count > 0)
            {
                result.LinkID = resultTable.Rows[0]["LinkID"].ToString();
                // SiteID is read from the MDCFile column of the result.
                result.SiteID = resultTable.Rows[0]["MDCFile"].ToString();
                result.MemberID = Convert.ToInt32(resultTable.Rows[0]["MemberID"]);
                result.RequestDate = Convert.ToDateTime(resultTable.Rows[0]["RequestDate"]);
                result.RequestType = Convert.ToInt32(resultTable.Rows[0]["RequestType"]);

            }
            else
            {
                result = null;
            }

            return result;
        }

        public int ValidateMemberLoginType(string loginTypeValue, IdentificationType WebIdentificationType)
        {
            int result = -1;

            

            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            // Returns whatever id the data layer reports; the constructor taking a login value
            // relies on a negative id to skip Load.
            result = memberData.ValidateMemberLoginType(loginTypeValue, WebIdentificationType);
            

            return result;
        }

        

        public bool InsertPasswordRequest(string randomLink, int memberId, string defaultSiteId, ValidationMode requestType)
        {
           

            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            
            // True only when the data layer reports at least one inserted row;
            // handleSecurePassword calls this to store the random link for a forced reset.
            if (memberData.InsertPasswordRequest(randomLink,memberId,defaultSiteId,requestType) > 0)
            {
                return true;
            }
            

            return false;
        }

        public bool RemovePasswordRequest(string randomLink)
        {
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            // Returns true once the data call returns; the data layer's outcome is not inspected.
            memberData.RemovePasswordRequest(randomLink);

            return true;
        }
        public LoginInfo CheckMemberLogin(IdentificationType userIdentificationType, string userIdentificationId, ValidationType userValidationType, string userValidationID, string defaultSite, int? loginAttempts = null)
        {
            // Defaults allowDuplicates to true and forwards to the overload that works on a
            // scratch instance.
            return CheckMemberLogin(userIdentificationType, userIdentificationId, userValidationType, userValidationID, defaultSite, true, loginAttempts);
        }

        public LoginInfo CheckMemberLogin(IdentificationType userIdentificationType, string userIdentificationId, ValidationType userValidationType, string userValidationID, string defaultSite, bool allowDuplicates)
        {
            return CheckMemberLogin(userIdentificationType, userIdentificationId, userValidationType, userValidationID, defaultSite, allowDuplicates, null);
        }
        public LoginInfo CheckMemberLogin(IdentificationType userIdentificationType, string userIdentificationId, ValidationType userValidationType, string userValidationID, string defaultSite, bool allowDuplicates, int? loginAttempts)
        {
            // A new scratch Member carries the modes and performs the check, so this instance is
            // neither changed nor loaded and only the returned LoginInfo reports the outcome. The
            // scratch instance's random PIN plays no part, since the check reads stored records.
            Member member = new Member();
            member.validationType = userValidationType;
            member.identificationType = userIdentificationType;

            return member.CheckMemberLogin(userIdentificationId, userValidationID, defaultSite, true, allowDuplicates, loginAttempts);
        }

        public LoginInfo CheckMemberLogin(IdentificationType userIdentificationType, string userIdentificationId, ValidationType userValidationType, string userValidationID, string defaultSite, string ApplicationId)
        {
            // Same scratch-instance pattern, passing an application id so the data calls use their
            // application-id forms.
            Member member = new Member();
            member.validationType = userValidationType;
            member.identificationType = userIdentificationType;

            return (member.CheckMemberLogin(userIdentificationId, userValidationID, defaultSite, true, ApplicationId));
        }

        public LoginInfo CheckMemberLogin(string userIdentificationId, string userValidationId, string defaultSite, bool loadDetails)
        {
            // Defaults allowDuplicates to true and loginAttempts to null.
            return CheckMemberLogin(userIdentificationId, userValidationId, defaultSite, loadDetails, true, null);
        }

        public LoginInfo CheckMemberLogin(string userIdentificationId, string userValidationId, string defaultSite, bool loadDetails, bool allowDuplicates)
        {
            return CheckMemberLogin(userIdentificationId, userValidationId, defaultSite, loadDetails, allowDuplicates, null);
        }

        public LoginInfo CheckMemberLogin(string userIdentificationID, string userValidationID, string defaultSite, bool loadDetails, string applicationId)
        {
            // Passes allowDuplicates true and no loginAttempts along with the application id.
            return CheckMemberLogin(userIdentificationID, userValidationID, defaultSite, loadDetails, true, null, applicationId);
        }

        public LoginInfo CheckMemberLogin(string userIdentificationID, string userValidationID, string defaultSite, bool loadDetails, bool allowDuplicates, int? loginAttempts, string applicationId = null)
        {
            // Runs cheap format checks by mode, records the supplied values, then calls
            // ValidateMember. The member id survives only for Success, ForcedPasswordReset,
            // HasParentalConsent and SecurityPolicyUpdate; any other result sets it to -1, and a
            // positive id is copied to _MemberId and optionally loaded.
            LoginInfo result = new LoginInfo();


            
            if (this.validationType == ValidationType.PIN)
            {
                int pin;
                // In PIN mode the value must be at least four characters, parse as an integer and
                // be at least 1: "0123" passes as 123, "123" fails on length and "-100" fails on
                // the minimum, each failure returning PinError without a database call.
                if (!(userValidationID.Length >= 4 && int.TryParse(userValidationID, out pin)) || pin < 1){
                    result.Result = LoginResult.PinError;

                    return result;
                }
            }
            if(this.identificationType == IdentificationType.MemberID) 
            {                
                 // In MemberID mode a non-integer identifier is rejected before ValidateMember
                 // would call Convert.ToInt32 on it.
                 if(!userIdentificationID.IsInteger())
                {
                    result.Result = LoginResult.GeneralFailure;
                    return result;
                }
            }

            if (IdentificationType.HomeEmailAddress == identificationType)
            {
                // In email mode the address must pass Email.IsValid before any lookup.
                if (!Email.IsValid(userIdentificationID))
                {
                    result.Result = LoginResult.GeneralFailure;
                    return result;
                }
            }
            // Storing the typed values makes the UserIdentificationID and UserValidationID getters
            // return them from now on.
            this.userIdentificationID = userIdentificationID;
            this.userValidationID = userValidationID;
            result = ValidateMember(identificationType, userIdentificationID, validationType, userValidationID, defaultSite, allowDuplicates, loginAttempts, applicationId);
            if (result.Result != LoginResult.Success
                && result.Result != LoginResult.ForcedPasswordReset
                && result.Result != LoginResult.HasParentalConsent
                && result.Result != LoginResult.SecurityPolicyUpdate)
            {
                result.MemberID = -1;
            }
            if (result.MemberID > 0)
            {
                _MemberId = result.MemberID;
                // With loadDetails false only _MemberId changes; other fields keep their previous
                // values.
                if (loadDetails)
                {
                    Load();
                }
                
            }
            
            
            return result;
        }

        public LoginInfo CheckMemberLogin(string userIdentificationID, string userValidationID, string defaultSite)
        {
            // Forwards with loadDetails false, so only the member id is recorded on success.
            return CheckMemberLogin(userIdentificationID, userValidationID, defaultSite, false);
        }

       
        public bool CheckMemberDDBankDetailsExist(int memberID, MemberReference.EFTSystemInd eftSystemInd)
        {
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();
            bool result = false;

            // True when the data layer returns any non-null object for the member and EFT system,
            // whose enum value is converted to a 16-bit integer first.
            object objResult = memberData.CheckMemberDDBankDetailsExist(memberID,System.Convert.ToInt16(eftSystemInd));
            
            if (objResult != null)
            {
                result = true;
            }
            

            return result;
        }

        /// <summary>
        /// Populates all MemberDetails 
        /// </summary>
        public bool PopulateMemberDetails(int memberID)
        {
            // Sets the id and loads; the result is true only when the record was found. A negative
            // id leaves DataState as it was because Load returns early.
            MemberId = memberID;
            Load();

            if (DataState == DataState.Loaded)
                return true;

            return false;
        }

        public EntrypointResponse PerformEntryPointCheck(string entyPointId)
        {

            return EntrypointResponse.AllowEntry;
        }


        /// <summary>
        /// 1. Validates Site and Member ID
        /// 2. Retrieves  module_invoicing and module_cashless configuration values for site 
        /// 3. Retrieves Account Summary Items for members and its linked members
        /// 4. Calculates credit limit and status of all accounts 
        /// 5. Adds missing account if enabled in config module
        /// </summary>
        public List<AccountSummary> GetMemberAccountSummary(int memberID, string siteID, DateTime? dueDate = null)
        {
            // Builds one AccountSummary per account type found in the member's rows, then appends
            // NotConfigured placeholders for enabled modules with no account. Validation runs
            // first and throws ArgumentException for non-members, archived or unknown members, and
            // blank or unknown sites.
            List<AccountSummary> accountSummary = new List<AccountSummary>();
            ValidateAccountSummaryParameters(memberID, siteID);
            //Get Configuration Modules clashless & Invoicing status
            var systemConfiguration = new SystemConfiguration();
            // Configuration is read up front so the placeholder step can check module flags; only
            // the cashless and invoicing keys are requested for this site.
            var systemConfigurationCollection = systemConfiguration.GetConfigurationValues(siteID, new List<string> { MODULE_CASHLESS, MODULE_INVOICING }).ToList();

            //Get Member Account Summary
            var members = new Data.Members();
            List<Data.DataEntities.MemberAccountSummary> memberAccountSummary = members.GetMemberAccountSummary(memberID, dueDate);
            // Rows are grouped by their numeric Type; the first row of each group carries the
            // account-level figures and the main holder, while every row may add a sub account
            // holder.
            var groupingByType = from e in memberAccountSummary
                                 group e by e.Type;

            foreach (var g in groupingByType)
            {

                AccountSummary accountSummaryItem = new AccountSummary();
                var summaryItems = g.AsEnumerable().ToList();
                // Types 0, 1 and 2 map to Standard, Cashless and Invoicing; any other key leaves
                // Type at its default value.
                switch (g.Key)
                {
                    case 0:  //Standerd
                        accountSummaryItem.Type = MeldaRen.Core.HelperClasses.Enums.AccountTypeEnum.Standard;
                        break;
                    case 1:  //Cashless
                        accountSummaryItem.Type = MeldaRen.Core.HelperClasses.Enums.AccountTypeEnum.Cashless;
                        break;
                    case 2:  //Invoicing
                        accountSummaryItem.Type = MeldaRen.Core.HelperClasses.Enums.AccountTypeEnum.Invoicing;
                        break;
                }
                // Money values are rounded to two places with Math.Round's default banker's
                // rounding, so 10.125 becomes 10.12 and 10.135 becomes 10.14; TotalPaid and
                // Unallocated are copied unrounded.
                accountSummaryItem.TotalDebt = Math.Round(summaryItems[0].TotalDebt, 2);
                accountSummaryItem.CreditLimit = summaryItems[0].CreditLimit == null ? (decimal?)null : Math.Round((decimal)summaryItems[0].CreditLimit, 2);
                accountSummaryItem.CreditRemaining = summaryItems[0].CreditRemaining == null ? (decimal?)null : Math.Round((decimal)summaryItems[0].CreditRemaining, 2);
                accountSummaryItem.CurrentBalance = Math.Round(summaryItems[0].CurrentBalance, 2);
                accountSummaryItem.DebtToDate = Math.Round(summaryItems[0].DebtToDate, 2);
                accountSummaryItem.PaymentMethodDescription = summaryItems[0].PaymentMethodDescription;
                accountSummaryItem.PaymentMethodID = summaryItems[0].PaymentMethodID;
                accountSummaryItem.ProForma = Math.Round(summaryItems[0].Pro_Forma, 2);
                // Status is 1 when the row says the member has an account, else 0, cast to
                // AccountStatus.
                accountSummaryItem.Status = (AccountStatus)(summaryItems[0].HasAccount ? 1 : 0);
                accountSummaryItem.TotalPaid = summaryItems[0].TotalPaid;
                accountSummaryItem.Unallocated = summaryItems[0].Unallocated;
                // A non-zero MainMemberID means this member spends on someone else's account, so
                // the main holder's limit and spend are filled in and no sub holders are listed; a
                // null spend becomes 0 while a null limit stays null.
                if (summaryItems[0].MainMemberID != null && summaryItems[0].MainMemberID != 0)
                {

                    accountSummaryItem.MainAccountHolder = new AccountHolder();
                    accountSummaryItem.MainAccountHolder.MemberID = summaryItems[0].MainMemberID;
                    accountSummaryItem.MainAccountHolder.CreditLimit = summaryItems[0].MainMemberCreditLimit == null ? (decimal?)null : Math.Round((decimal)summaryItems[0].MainMemberCreditLimit, 2);
                    accountSummaryItem.MainAccountHolder.Spent = summaryItems[0].MainMemberSpent == null ? 0 : Math.Round((decimal)summaryItems[0].MainMemberSpent, 2);
                }
                else
                {
                    // Otherwise every row with a SubMemberID contributes one sub holder entry.
                    accountSummaryItem.SubAccountHolders = new List<AccountHolder>();
                    foreach (Data.DataEntities.MemberAccountSummary summaryItem in summaryItems)
                    {
                        if (summaryItem.SubMemberID != null)
                        {
                            var SubMember = new AccountHolder();
                            SubMember.MemberID = summaryItem.SubMemberID;
                            SubMember.CreditLimit = summaryItem.SubMemberCreditLimit == null ? (decimal?)null : Math.Round((decimal)summaryItem.SubMemberCreditLimit, 2);
                            SubMember.Spent = summaryItem.SubMemberSpend == null ? (decimal?)null : Math.Round((decimal)summaryItem.SubMemberSpend, 2);
                            accountSummaryItem.SubAccountHolders.Add(SubMember);
                        }
                    }
                    // An empty list, or a single entry whose MemberID is 0, is collapsed to null
                    // so callers see no sub holders.
                    if (accountSummaryItem.SubAccountHolders.Count == 0)
                    {
                        accountSummaryItem.SubAccountHolders = null;
                    }
                    else
                        if (accountSummaryItem.SubAccountHolders.Count == 1 && accountSummaryItem.SubAccountHolders[0].MemberID == 0)
                    {
                        accountSummaryItem.SubAccountHolders = null;
                    }
                }
                accountSummary.Add(accountSummaryItem);

            }

            //2.5 Add missing accounts if module enabled
            bool isCashlessAccPresent = accountSummary.Any(e => e.Type == MeldaRen.Core.HelperClasses.Enums.AccountTypeEnum.Cashless);
            // A placeholder is added only when no account of that type was found and the site's
            // module value is "1"; both configuration keys must come back for the site, since the
            // Value of the found entry is read directly.
            bool isCashlessModuleInvoked = systemConfigurationCollection.FirstOrDefault(e => e.SystemConfigurationId == MODULE_CASHLESS).Value == "1";
            if (!isCashlessAccPresent && isCashlessModuleInvoked)
            {
                accountSummary.Add(new AccountSummary()
                {
                    Type = MeldaRen.Core.HelperClasses.Enums.AccountTypeEnum.Cashless,
                    Status = AccountStatus.NotConfigured
                });
            }
            bool isInvoicingAccPresent = accountSummary.Any(e => e.Type == MeldaRen.Core.HelperClasses.Enums.AccountTypeEnum.Invoicing);
            bool isInvoicingModuleInvoked = systemConfigurationCollection.FirstOrDefault(e => e.SystemConfigurationId == MODULE_INVOICING).Value == "1";
            if (!isInvoicingAccPresent && isInvoicingModuleInvoked)
            {
                accountSummary.Add(new AccountSummary()
                {
                    Type = MeldaRen.Core.HelperClasses.Enums.AccountTypeEnum.Invoicing,
                    Status = AccountStatus.NotConfigured
                });
            }

            return accountSummary;
        }

        /// <summary>
        /// Adds, updates, upserts or deletes a cashless account for a sub holder under a main
        /// holder at a site. All checks run before any write, and each violation throws.
        /// </summary>
        public bool AddSubHolderBillingAccount(SubAccountHolderDetails accountDetails, SubAccountHolderAction action, string siteID, int mainAccountHolderID)
        {
            bool isSubMemberHasCashlessAccount = false;
            decimal mainMemberTotalCreditLimit = 0;
            int creditLimitMemberID = 0;

            //Get Configuration Modules clashless & Invoicing status
            var systemConfiguration = new SystemConfiguration();
            // Only Cashless is accepted; any other type throws before anything else runs.
            if (!(accountDetails.AccountType == AccountTypeEnum.Cashless))
            {
                throw new Exception(accountDetails.AccountType + " Account is not supported for this method");
            }
            // ValidateMemberID's errors are replaced: a bad sub holder id surfaces as
            // ArgumentException, a bad main holder id as a plain Exception, each with its own
            // message.
            try { ValidateMemberID(accountDetails.MemberId); } catch { throw new ArgumentException("Invalid Sub Account Holder ID"); }
            try { ValidateMemberID(mainAccountHolderID); } catch { throw new Exception("Invalid Main Account Holder ID"); }
            // A member cannot be its own main holder.
            if (accountDetails.MemberId == mainAccountHolderID)
            {
                throw new ArgumentException("Member Account could not be linked to itself");
            }
            ValidateSiteID(siteID);

            var systemConfigurationCollection = systemConfiguration.GetConfigurationValues(siteID, new List<string> { MODULE_CASHLESS, MODULE_INVOICING }).ToList();
            var isCashlessModuleInvoked = systemConfigurationCollection.FirstOrDefault(e => e.SystemConfigurationId == MODULE_CASHLESS).Value == "1";
            var isInvoicingModuleInvoked = systemConfigurationCollection.FirstOrDefault(e => e.SystemConfigurationId == MODULE_INVOICING).Value == "1";

            bool isMemberHasMainAccountHolder = false;

            // memberAccounts belongs to the sub holder and mainMemberAccounts to the main holder;
            // below, mainMemberCashlessAccountStatus is looked up in memberAccounts and
            // subMemberCashlessAccountStatus in mainMemberAccounts, so read each by the list it
            // comes from.
            List<AccountSummary> memberAccounts = GetMemberAccountSummary(accountDetails.MemberId, siteID);
            List<AccountSummary> mainMemberAccounts = GetMemberAccountSummary(mainAccountHolderID, siteID);

            var mainMemberCashlessAccountStatus = memberAccounts.FirstOrDefault(e => e.Type == AccountTypeEnum.Cashless && (e.Status != AccountStatus.NotConfigured));
            var subMemberCashlessAccountStatus = mainMemberAccounts.FirstOrDefault(e => e.Type == AccountTypeEnum.Cashless && (e.Status != AccountStatus.NotConfigured));

            if (!isCashlessModuleInvoked)
            {
                throw new Exception("Cashless Module is not invoked");
            }
            // The main holder must have a configured cashless account, whose CreditLimit becomes
            // the ceiling for the sub holder's limit. If that account itself has a main holder,
            // the requested main holder is a sub holder elsewhere and the four listed actions are
            // refused.
            if (subMemberCashlessAccountStatus != null)
            {
                mainMemberTotalCreditLimit = (decimal)subMemberCashlessAccountStatus.CreditLimit;
                if (subMemberCashlessAccountStatus.MainAccountHolder != null)
                {
                    creditLimitMemberID = mainAccountHolderID;
                    isMemberHasMainAccountHolder = true;
                }
                if (((action == SubAccountHolderAction.Insert) || (action == SubAccountHolderAction.Update) || (action == SubAccountHolderAction.Upsert) || action == SubAccountHolderAction.Delete) && isMemberHasMainAccountHolder)
                {
                    throw new Exception(string.Format("Main Account Holder ID = {0} is a Sub Account Holder and can't act as Main Account Holder", mainAccountHolderID));
                }
            }
            else
            {
                throw new Exception(string.Format("Main Account Holder ID={0} does not have {1} Account ", mainAccountHolderID, accountDetails.AccountType.ToString()));
            }
            var isMemberHasInvoicingAccount = memberAccounts.Any(e => e.Type == AccountTypeEnum.Invoicing && (e.Status != AccountStatus.NotConfigured));

            // A configured cashless account on the sub holder marks it as already having one. When
            // that account has a credit limit and is attached to a different main holder than the
            // one requested, the ceiling switches to the limit recorded for that existing main
            // holder.
            if (mainMemberCashlessAccountStatus != null)
            {
                isSubMemberHasCashlessAccount = true;
                if (mainMemberCashlessAccountStatus.CreditLimit != null)
                {
                    if (mainMemberCashlessAccountStatus.MainAccountHolder != null && mainAccountHolderID != (mainMemberCashlessAccountStatus.MainAccountHolder.MemberID).ToInt())
                    {
                        mainMemberTotalCreditLimit = (decimal)mainMemberCashlessAccountStatus.MainAccountHolder.CreditLimit;
                        creditLimitMemberID = mainAccountHolderID;
                    }
                }
            }
            if (accountDetails.AccountType == AccountTypeEnum.Cashless)
            {
                if (isCashlessModuleInvoked)
                {
                    // Insert is refused when the sub holder already has a cashless account, and
                    // Update or Delete when it has none; Upsert skips both checks and chooses
                    // later.
                    if ((action == SubAccountHolderAction.Insert) && (isSubMemberHasCashlessAccount))
                    {
                        throw new Exception(string.Format("Sub Account Holder ID = {0} already has Cashless Account", accountDetails.MemberId));
                    }
                    if ((action == SubAccountHolderAction.Update || action == SubAccountHolderAction.Delete) && (!isSubMemberHasCashlessAccount))
                    {
                        throw new Exception(string.Format("Sub Account Holder ID = {0} doesn't have {1} Account", accountDetails.MemberId, accountDetails.AccountType.ToString()));
                    }
                }
                // The requested limit is checked against zero and the ceiling: for a ceiling of
                // 100, a request of 100 passes while 100.01 throws, as does any negative value.
                if (accountDetails.CreditLimit < 0)
                {
                    throw new Exception("Credit limit should be greater than zero");
                }
                if (accountDetails.CreditLimit > mainMemberTotalCreditLimit)
                {
                    throw new Exception(string.Format("Credit limit of Sub-Account Holder MemberId = {0} can not be more than Main Account Holder MemberId= {1} ", accountDetails.MemberId, mainAccountHolderID));
                }
            }
            if (accountDetails.AccountType == AccountTypeEnum.Invoicing)
            {
                if (!isInvoicingModuleInvoked)
                {
                    throw new Exception("Invoicing Module is not invoked");
                }
                else
                       if (action == SubAccountHolderAction.Insert && isMemberHasInvoicingAccount)
                {
                    throw new Exception(string.Format("Sub Account Holder ID = {0} already has Invoicing Account", accountDetails.MemberId));
                }
                if (action == SubAccountHolderAction.Update && !isMemberHasInvoicingAccount)
                {
                    throw new Exception(string.Format("Sub Account Holder ID = {0} doesn't have Invoicing Account", accountDetails.MemberId));

                }
            }

            var addBillingAccountMethodDB = new MeldaRen.Core.Data.Members();
            // Writes happen only after all checks; Delete is sent only with a non-zero main holder
            // id, and Upsert updates when the sub holder already has a cashless account and adds
            // otherwise.
            if (action == SubAccountHolderAction.Insert)
            {
                addBillingAccountMethodDB.AddSubMemberBillingAccount(accountDetails, mainAccountHolderID);
            }
            else
            if (action == SubAccountHolderAction.Update)
            {
                addBillingAccountMethodDB.UpdateSubMemberBillingAccount(accountDetails, mainAccountHolderID);
            }
            else
            if (action == SubAccountHolderAction.Delete && mainAccountHolderID != 0)
            {
                addBillingAccountMethodDB.DeleteSubMemberBillingAccount(accountDetails);
            }
            else
            if (action == SubAccountHolderAction.Upsert)
            {
                if (accountDetails.AccountType == AccountTypeEnum.Cashless)
                {
                    if (isSubMemberHasCashlessAccount)
                        addBillingAccountMethodDB.UpdateSubMemberBillingAccount(accountDetails, mainAccountHolderID);
                    else
                        addBillingAccountMethodDB.AddSubMemberBillingAccount(accountDetails, mainAccountHolderID);
                }

            }

            return true;


        }
        public bool AddBillingAccount(MemberAccountDetails accountDetails, AccountAction action, string siteID)
        {
            // Validates the member, site and payment method, then inserts, updates or upserts one
            // account of the requested type. Validation failures throw ArgumentException, rule
            // violations throw Exception, and nothing is written until every check has passed.
            // These locals shadow the class constants with identical values.
            string MODULE_CASHLESS = Member.MODULE_CASHLESS;
            string MODULE_INVOICING = Member.MODULE_INVOICING;
            // Member id 0 is refused as a non-member and -999 as an archived member, matching
            // ValidateMemberID; an id the data layer cannot find comes back with MemberId 0 and is
            // refused as well.
            if (accountDetails.MemberId == 0)
            {
                throw new ArgumentException("Non Member(s) are not supported for this operation.");
            }
            else
                if (accountDetails.MemberId == -999)
            {
                throw new ArgumentException("Archived Member(s) are not supported for this operation.");
            }
            //Get Member Details

            var membersData = GetMembersData();

            MemberDetails memberDetails = membersData.Retrieve(accountDetails.MemberId);

            if (memberDetails.MemberId == 0)
                throw new ArgumentException("Member with specified ID does not exist");

            //Verify Site ID
            if (string.IsNullOrEmpty(siteID))
            {
                throw new ArgumentException("Site ID is mandatory, but not specified", "SiteID");
            }
            var sites = new MeldaRen.Core.Data.Sites();
            DataTable sitesCollection = sites.GetSiteById(siteID);


            if (sitesCollection == null || sitesCollection.Rows.Count == 0)
            {
                throw new ArgumentException(string.Format("Site Id : {0} does not exist", siteID), "SiteID");
            }
            //Verify Payment Mehtod ID 
            if (string.IsNullOrEmpty(accountDetails.PaymentMethodId))
            {
                throw new ArgumentException("Payment Method ID is mandatory, but not specified", "PaymentMethodID");
            }
            var paymentMethodDetails = new MeldaRen.Core.Data.PaymentMethodDetails();

            DataTable pMethodCondCollection = paymentMethodDetails.ValidatePaymentMethodsIds(new string[] { accountDetails.PaymentMethodId });

            // Any row returned by ValidatePaymentMethodsIds is taken to mean the id does not
            // exist, so a null or empty table is the passing case.
            if (pMethodCondCollection != null && pMethodCondCollection.Rows.Count > 0)
            {
                throw new ArgumentException(string.Format("Payment Method Id : {0} does not exist", accountDetails.PaymentMethodId), "paymentMethodID");

            }



            //Get Configuration Modules clashless & Invoicing status
            var systemConfiguration = new SystemConfiguration();
            var systemConfigurationCollection = systemConfiguration.GetConfigurationValues(siteID, new List<string> { MODULE_CASHLESS, MODULE_INVOICING }).ToList();
            var isCashlessModuleInvoked = systemConfigurationCollection.FirstOrDefault(e => e.SystemConfigurationId == MODULE_CASHLESS).Value == "1";
            var isInvoicingModuleInvoked = systemConfigurationCollection.FirstOrDefault(e => e.SystemConfigurationId == MODULE_INVOICING).Value == "1";
            // The summary also carries NotConfigured placeholders, which the existence flags below
            // exclude by testing Status.
            List<AccountSummary> memberAccounts = GetMemberAccountSummary(accountDetails.MemberId, siteID);
            var isMemberHasInvoicingAccount = memberAccounts.Any(e => e.Type == AccountTypeEnum.Invoicing && (e.Status != AccountStatus.NotConfigured));
            var isMemberHasCashlessAccount = memberAccounts.Any(e => e.Type == AccountTypeEnum.Cashless && (e.Status != AccountStatus.NotConfigured));
            // The Standard account counts as present when its summary carries a payment method id.
            // First requires a Standard group in the summary and throws InvalidOperationException
            // when there is none.
            var isMemberHasStandardAccount = string.IsNullOrEmpty(memberAccounts.First(e => e.Type == AccountTypeEnum.Standard).PaymentMethodID) ? false : true;

            // Per type, Insert is refused when the account exists and Update when it does not;
            // Cashless and Invoicing also need their module enabled for the site. Upsert passes
            // these checks and decides below.
            if (accountDetails.AccountType == AccountTypeEnum.Standard)
            {
                if (action == AccountAction.Insert && isMemberHasStandardAccount)
                {
                    throw new Exception(string.Format("Member ID = {0} already has Standard Account", accountDetails.MemberId));
                }
                if (action == AccountAction.Update && !isMemberHasStandardAccount)
                {

                    throw new Exception(string.Format("Member ID = {0} doesn't have Standard Account", accountDetails.MemberId));
                }

            }
            if (accountDetails.AccountType == AccountTypeEnum.Cashless)
            {
                if (!isCashlessModuleInvoked)
                {
                    throw new Exception("Cashless Module is not invoked");
                }
                else
                       if (action == AccountAction.Insert && isMemberHasCashlessAccount)
                {
                    throw new Exception(string.Format("Member ID = {0} already has Cashless Account", accountDetails.MemberId));
                }
                if (action == AccountAction.Update && !isMemberHasCashlessAccount)
                {
                    throw new Exception(string.Format("Member ID = {0} doesn't have Cashless Account", accountDetails.MemberId));

                }

            }
            if (accountDetails.AccountType == AccountTypeEnum.Invoicing)
            {
                if (!isInvoicingModuleInvoked)
                {
                    throw new Exception("Invoicing Module is not invoked");
                }
                else
                       if (action == AccountAction.Insert && isMemberHasInvoicingAccount)
                {
                    throw new Exception(string.Format("Member ID = {0} already has Invoicing Account", accountDetails.MemberId));
                }
                if (action == AccountAction.Update && !isMemberHasInvoicingAccount)
                {
                    throw new Exception(string.Format("Member ID = {0} doesn't have Invoicing Account", accountDetails.MemberId));

                }
            }


            var addBillingAccountMethodDB = new MeldaRen.Core.Data.Members();
            // Upsert picks update or add from the existence flags computed before any write.
            if (action == AccountAction.Insert)
            {
                addBillingAccountMethodDB.AddMemberBillingAccount(accountDetails);
            }
            else
            if (action == AccountAction.Update)
            {
                addBillingAccountMethodDB.UpdateMemberBillingAccount(accountDetails);
            }
            else
            if (action == AccountAction.Upsert)
            {
                if (accountDetails.AccountType == AccountTypeEnum.Standard)
                {
                    if (isMemberHasStandardAccount)
                        addBillingAccountMethodDB.UpdateMemberBillingAccount(accountDetails);
                    else
                        addBillingAccountMethodDB.AddMemberBillingAccount(accountDetails);
                }
                else if (accountDetails.AccountType == AccountTypeEnum.Cashless)
                {
                    if (isMemberHasCashlessAccount)
                        addBillingAccountMethodDB.UpdateMemberBillingAccount(accountDetails);
                    else
                        addBillingAccountMethodDB.AddMemberBillingAccount(accountDetails);
                }
                else if (accountDetails.AccountType == AccountTypeEnum.Invoicing)
                {
                    if (isMemberHasInvoicingAccount)
                        addBillingAccountMethodDB.UpdateMemberBillingAccount(accountDetails);
                    else
                        addBillingAccountMethodDB.AddMemberBillingAccount(accountDetails);
                }
            }


            return true;


        }

        public BankAccount GetBankAccount(int memberId)
        {
            // Reads the member's bank account through a new default data object.
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            return memberData.GetBankAccount(memberId);
        }

        public int ParentalConsentMarketingAge()
        {
            // Reads the marketing consent age limit from shared configuration on every call.
            var config = new SharedGlobalConfig();
            return config.ParentalConsentMarketingMaxAge();
        }

        public bool IsParentalConsentRequiredForCampaigns(DateTime birthDate)
        {
            // Campaign consent depends only on the marketing age limit, not on the member-facing
            // RequireParentalConsent switch that IsParentalConsentRequired also checks.
            return IsAgeBelowMax(ParentalConsentMarketingAge(), birthDate);
        }
        public bool IsParentalConsentRequired(DateTime birthDate)
        {
            // Both the member-facing switch and the age test must hold; ValidateMember calls this
            // after a successful login.
            var config = new MemberFacingConfig();
            return config.RequireParentalConsent() && IsAgeBelowMax(config.ParentalConsentMaxAge(), birthDate);
        }

        internal bool IsAgeBelowMax(int maxAge, DateTime birthDate)
        {
            // True while the member has not yet reached maxAge plus one, so the whole year at age
            // maxAge still counts as below. The fixed birth date compared first and a maxAge of
            // zero or less both give false.
            if (birthDate == new DateTime(1900, 1, 1) || maxAge <= 0)
            {
                return false;
            }

            // Example with maxAge 16: a member aged 16 years and 11 months has birthDate plus 17
            // years still in the future, so the result is true; once the 17th birthday has begun
            // that moment is past and the result is false.
            return birthDate.AddYears(maxAge + 1) > DateTime.Now;
        }

        #endregion

        #region Private Methods

        private void ValidateAccountSummaryParameters(int memberID, string siteID)
        {
            // Member checks run before site checks, so a bad member id is reported even when the
            // site is also invalid.
            ValidateMemberID(memberID);
            ValidateSiteID(siteID);
        }

        private static void ValidateSiteID(string siteID)
        {
            // Blank ids and ids for which the Sites lookup returns no rows both throw
            // ArgumentException.
            if (string.IsNullOrEmpty(siteID))
            {
                throw new ArgumentException("Site ID is mandatory, but not specified", "paymentSiteID");
            }
            var sites = new MeldaRen.Core.Data.Sites();
            DataTable sitesCollection = sites.GetSiteById(siteID);


            if (sitesCollection == null || sitesCollection.Rows.Count == 0)
            {
                throw new ArgumentException(string.Format("Site Id : {0} does not exist", siteID), "siteID");
            }
        }

        private void ValidateMemberID(int memberID)
        {
            // 0 is rejected as a non-member and -999 as an archived member before any lookup;
            // other ids are retrieved, and a returned MemberId of 0 means no such member. Goes
            // through GetMembersData, so injected or connection-specific data objects apply.
            if (memberID == 0)
            {
                throw new ArgumentException("Non Member(s) are not supported for this operation.");
            }
            else if (memberID == -999)
            {
                throw new ArgumentException("Archived Member(s) are not supported for this operation.");
            }
            var membersData = GetMembersData();

            MemberDetails memberDetails = membersData.Retrieve(memberID);
            if (memberDetails.MemberId == 0)
                throw new ArgumentException("Member with specified ID does not exist");
        }
        private void Load()
        {
            // Negative ids return at once without touching DataState or any field, which the
            // constructor taking a login value relies on when its lookup fails.
            if (MemberId < 0)
            {
                return;
            }

            IMembersData MemberData = GetMembersData();
            MemberDetails details = MemberData.Retrieve(MemberId);
            // On a hit SetDetails copies the mapped fields; on a miss only DataState changes to
            // Empty and the earlier field values remain.
            if (DataState.Loaded == details.DataState)
            {
                SetDetails(details);

                DataState = DataState.Loaded;
            }
            else
            {
                DataState = DataState.Empty;
            }
        }

        private void LoadByCardId()
        {
            // Card lookups use a new default data object, ignoring injected and
            // connection-specific ones.
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            MemberDetails details = memberData.Retrieve(CardId);
            if (DataState.Loaded == details.DataState)
            {
                SetDetails(details);

                DataState = DataState.Loaded;
            }
            else
            {
                details.MemberId = 0;

                DataState = DataState.Empty;
            }
        }

        /// <summary>
        /// Set the properties in this object from the transport object responsible for transporting the member details
        /// </summary>
        /// <param name="details">DataTransport objects that houses the required details to create a Member object</param>
        private void SetDetails(MemberDetails details)
        {
            // Copies the transport fields into this object and marks it Loaded. It does not set
            // Title, AdditionalCards, the parental consent object or DateTimeChanged, which keep
            // their current values; a PrimaryMemberInd of 1 becomes true and anything else false.
            _CardId = details.CardId;
            _CorporateContactInd = details.CorporateContactInd;
            _CorporateID = details.CorporateID;
            _CorporatePrimaryContactInd = details.CorporatePrimaryContactInd;
            _IgnoreCorporateSubsInd = details.IgnoreCorporateSubsInd;
            _AddedDate = details.AddedDate;
            _BirthDate = details.BirthDate;
            _CardRequiredInd = details.CardRequiredInd;
            _FirstNames = details.FirstNames;
            _LastName = details.LastName;
            _HomeCountry = details.HomeCountry;
            _HomeEmail = details.HomeEmail;
            _HomeFax = details.HomeFax;
            _HomeLocality = details.HomeLocality;
            _HomePostCode = details.HomePostCode;
            _HomeProperty = details.HomeProperty;
            _HomeRegion = details.HomeRegion;
            _HomeStreet = details.HomeStreet;
            _HomeTelephone = details.HomeTelephone;
            _HomeTelephoneTAPI = details.HomeTelephoneTAPI;
            _HomeTown = details.HomeTown;
            _JoinDate = details.JoinDate;
            _LinkedTo = details.LinkedTo;
            _LoyaltyPoints = details.LoyaltyPoints;
            _MemberId = details.MemberId;
            _PictureTakenInd = details.PictureTakenInd;
            _Salutation = details.Salutation;
            _SiteID = details.SiteId;
            _SmartCardUpdateInd = details.SmartCardUpdateInd;
            _IgnorePrimarySubsInd = details.IgnorePrimarySubsInd;
            _InheritCCWorkAddress = details.InheritCCWorkAddress;
            _InheritHomeAddress = details.InheritHomeAddress;
            _InheritWorkAddress = details.InheritWorkAddress;
            _MobileTelephone = details.MobileTelephone;
            _PrimaryAddressInd = details.PrimaryAddressInd;
            _primaryMemberInd = 1 == details.PrimaryMemberInd;
            _TitleId = details.TitleId;
            _Gender = details.Gender;
            _priceLevelId = details.priceLevelId;
            _StatusId = details.StatusId;
            _UserID = details.UserID;
            _WebLoginAttempts = details.WebLoginAttempts;
            _WorkTelephone = details.WorkTelephone;
            _WorkCompany = details.WorkCompany;
            _WorkDepartment = details.WorkDepartment;
            _WorkCountry = details.WorkCountry;
            _WorkEmail = details.WorkEmail;
            _WorkFax = details.WorkFax;
            _InfringementPriceLevelID = details.InfringementPriceLevelID;
            _Pin = details.Pin;
            _PreferredLockerID = details.PrefferedLockerId;
            _MobileTelephoneTAPI = details.MobileTelephoneTAPI;
            _StatusDate = details.StatusDate;
            _WorkJobTitle = details.WorkJobTitle;
            _WorkLocality = details.WorkLocality;
            _WorkPostcode = details.WorkPostcode;
            _WorkRegion = details.WorkRegion;
            _WorkProperty = details.WorkProperty;
            _WorkStreet = details.WorkStreet;
            _WorkTown = details.WorkTown;
            _WorkTelephoneTAPI = details.WorkTelephoneTAPI;
            _WorkTelephoneExt = details.WorkTelephoneExt;
            _Password = details.Password;
            _LoginId = details.LoginId;
            _dataState = DataState.Loaded;
            _preferredSiteID = details.PreferredSiteID;
            _PrivacyPolicySignedInd = details.PrivacyPolicySignedInd;
            _PrivacyPolicySignedDate = details.PrivacyPolicySignedDate;
            _canBookForOthers = details.CanBookForOthersInd;
            _defaultBookForId = details.DefaultLinkedIDToBookFor;
            _MainPhoneColumn = details.MainPhoneColumn;
            _MainEmailColumn = details.MainEmailColumn;
            _StatusIdSelected = details.StatusIdSelected;
            _JoinDateSelected = details.JoinDateSelected;
            _CardIdPrefixToGenerate = details.CardIdPrefixToGenerate;
            _blockLinkedBookingsInd = details.BlockLinkedBookingsInd;
        }

        private MemberDetails GetDetails()
        {
            // Builds a fresh MemberDetails from the fields. Gender, PreferredSiteID and the two
            // privacy policy fields are read by SetDetails but not written here, so the returned
            // object holds defaults for them.
            MemberDetails details = new MemberDetails();

            details.CardId = _CardId;
            details.CorporateContactInd = _CorporateContactInd;
            details.CorporateID = _CorporateID;
            details.CorporatePrimaryContactInd = _CorporatePrimaryContactInd;
            details.IgnoreCorporateSubsInd = _IgnoreCorporateSubsInd;
            details.AddedDate = _AddedDate;
            details.BirthDate = _BirthDate;
            details.CardRequiredInd = _CardRequiredInd;
            details.FirstNames = _FirstNames;
            details.LastName = _LastName;
            details.HomeCountry = _HomeCountry;
            details.HomeEmail = _HomeEmail;
            details.HomeFax = _HomeFax;
            details.HomeLocality = _HomeLocality;
            details.HomePostCode = _HomePostCode;
            details.HomeProperty = _HomeProperty;
            details.HomeRegion = _HomeRegion;
            details.HomeStreet = _HomeStreet;
            details.HomeTelephone = _HomeTelephone;
            details.HomeTelephoneTAPI = _HomeTelephoneTAPI;
            details.HomeTown = _HomeTown;
            details.JoinDate = _JoinDate;
            details.LinkedTo = _LinkedTo;
            details.LoyaltyPoints = _LoyaltyPoints;
            details.MemberId = _MemberId;
            details.PictureTakenInd = _PictureTakenInd;
            details.Salutation = _Salutation;
            details.SiteId = _SiteID;
            details.SmartCardUpdateInd = _SmartCardUpdateInd;
            details.IgnorePrimarySubsInd = _IgnorePrimarySubsInd;
            details.InheritCCWorkAddress = _InheritCCWorkAddress;
            details.InheritHomeAddress = _InheritHomeAddress;
            details.InheritWorkAddress = _InheritWorkAddress;
            details.MobileTelephone = _MobileTelephone;
            details.PrimaryAddressInd = _PrimaryAddressInd;
            // The boolean goes back as 1 or 0, the reverse of the mapping in SetDetails.
            details.PrimaryMemberInd = _primaryMemberInd ? 1 : 0;
            details.TitleId = _TitleId;
            details.priceLevelId = _priceLevelId;
            details.StatusId = _StatusId;
            details.UserID = _UserID;
            details.WebLoginAttempts = _WebLoginAttempts;
            details.WorkTelephone = _WorkTelephone;
            details.WorkCompany = _WorkCompany;
            details.WorkDepartment = _WorkDepartment;
            details.WorkCountry = _WorkCountry;
            details.WorkEmail = _WorkEmail;
            details.WorkFax = _WorkFax;
            details.InfringementPriceLevelID = _InfringementPriceLevelID;
            details.Pin = _Pin;
            details.PrefferedLockerId = _PreferredLockerID;
            details.MobileTelephoneTAPI = _MobileTelephoneTAPI;
            details.StatusDate = _StatusDate;
            details.WorkJobTitle = _WorkJobTitle;
            details.WorkLocality = _WorkLocality;
            details.WorkPostcode = _WorkPostcode;
            details.WorkRegion = _WorkRegion;
            details.WorkProperty = _WorkProperty;
            details.WorkStreet = _WorkStreet;
            details.WorkTelephoneTAPI = _WorkTelephoneTAPI;
            details.WorkTelephoneExt = _WorkTelephoneExt;
            details.WorkTown = _WorkTown;
            details.LoginId = _LoginId;
            details.Password = _Password;
            details.MainEmailColumn = _MainEmailColumn;
            details.MainPhoneColumn = _MainPhoneColumn;
            
            details.DateTimeChanged = _DateTimeChanged;
            details.StatusIdSelected = _StatusIdSelected;
            details.JoinDateSelected = _JoinDateSelected;
            details.CardIdPrefixToGenerate = _CardIdPrefixToGenerate;
            
            details.AdditionalCards = _AdditionalCards;
            details.ParentalConsentForOnlineServices = _ParentalConsentForOnlineServices;
            details.CanBookForOthersInd = _canBookForOthers;
            details.DefaultLinkedIDToBookFor = _defaultBookForId;
            details.BlockLinkedBookingsInd = _blockLinkedBookingsInd;
            return details;
        }

        /// <summary>
        /// Determines if the identification ID and the password provided matches those in the database
        /// </summary>
        /// <param name="identificationType">Indicates how the username field is to be extracted from the given table</param>
        /// <param name="identificationID">A customer unique ID based on the identification given in the IdentificationInd</param>
        /// <param name="validationType">The indicator that determines the type of password</param>
        /// <param name="validationID">The value used to authenticate the use</param>
        /// <param name="loginAttempts">Optional. The number of login attempts to set for the member.</param>
        /// <returns>A LoginInfo object containing the result of the login attempt.</returns>
        private LoginInfo ValidateMember(IdentificationType identificationType, string identificationID, ValidationType validationType, string validationID, string defaultSite, bool allowDuplicates, int? loginAttempts, string applicationId = null)
        {
            // Finds the member by the chosen identifier, hashes the password when the stored
            // record uses a salted hash, picks the effective validation type, asks the data layer
            // to log in, then applies parental consent and password policy rules to a successful
            // login. When either the identifier or the validation value is empty, no login call is
            // made and a default LoginInfo is returned.
            LoginInfo result = new LoginInfo();
            MemberDetails member = new MemberDetails();

            //HandleForcedPasswordResetSuccess
            var originalvalidationId = validationID;

            List<MemberDetails> members = new List<MemberDetails>();

            IMembersData MemberData = GetMembersData();

            // This first lookup only fetches the stored record for the checks below; an email
            // address matching several members leaves member as an empty MemberDetails.
            switch (identificationType)
            {
                case IdentificationType.CardID:
                    member = MemberData.Retrieve(identificationID);
                    break;
                case IdentificationType.HomeEmailAddress:
                    members = MemberData.GetMembersByEmail(identificationID, 0);
                    // Only a single email match counts as found; zero or several matches fall
                    // through to the per-member password comparison later.
                    if (members.Count == 1)
                    {
                        member = members.FirstOrDefault();
                    }
                    break;
                case IdentificationType.MemberID:
                    member = MemberData.Retrieve(Convert.ToInt32(identificationID));
                    break;
                // Any identification type other than card, email and member id looks the record up
                // by login id.
                default:
                    member = MemberData.RetrieveByLoginId(identificationID);
                    break;
            }

            // When the record holds both a salt and a secure hash, the typed value is replaced by
            // its bcrypt hash with that salt, so the data layer compares hash to hash. The value
            // as typed is kept separately for the password policy check.
            if (member.DataState == DataState.Loaded && validationType == ValidationType.SecurePassword && !string.IsNullOrEmpty(member.SecurePasswordSalt) && !string.IsNullOrEmpty(member.SecurePassword))
            {
                validationID = Meldaren.Core.HelperClasses.Bcrypt.HashPassword(validationID, member.SecurePasswordSalt);
            }

            // The emptiness test uses the possibly hashed value; when either value is empty no
            // data call happens and the returned LoginInfo keeps its defaults.
            if (!string.IsNullOrEmpty(validationID) && !string.IsNullOrEmpty(identificationID))
            {
                MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();
                DataTable loginTable = null;
               
                // useValidationType starts as the requested type and may be switched below for
                // records that have no secure password yet.
                var useValidationType = validationType;
                switch (identificationType)
                {
                    case IdentificationType.CardID:
                        // Fallback for a record with neither salt nor secure hash when
                        // SecurePassword was requested: a numeric value equal to the stored PIN
                        // logs in as PIN, else a value equal to the stored password logs in as
                        // Password, and otherwise the type stays SecurePassword.
                        if (member.DataState == DataState.Loaded && validationType == ValidationType.SecurePassword && string.IsNullOrEmpty(member.SecurePasswordSalt) && string.IsNullOrEmpty(member.SecurePassword))
                        {
                            if (validationID.IsInteger() && member.Pin == Convert.ToInt32(validationID))
                            {
                                useValidationType = ValidationType.PIN;
                            }
                            else
                            {
                                if (member.Password == validationID)
                                {
                                    useValidationType = ValidationType.Password;
                                }
                            }
                        }
                        // With an application id the data call takes that id, otherwise the
                        // loginAttempts value; card logins never pass both.
                        if (!string.IsNullOrEmpty(applicationId))
                        {
                            loginTable = memberData.MemberLoginCardId(identificationID, useValidationType, validationID, defaultSite, applicationId);
                        }
                        else
                        {
                            loginTable = memberData.MemberLoginCardId(identificationID, useValidationType, validationID, defaultSite, loginAttempts);
                        }
                        break;
                    case IdentificationType.HomeEmailAddress:
                        MemberFacingConfig facingConfig = new MemberFacingConfig();
                        // A single email match follows the same fallback as the other types before
                        // calling the email login.
                        if (member.DataState == DataState.Loaded)
                        {
                            if (validationType == ValidationType.SecurePassword && string.IsNullOrEmpty(member.SecurePasswordSalt) && string.IsNullOrEmpty(member.SecurePassword))
                            {
                                if (validationID.IsInteger() && member.Pin == Convert.ToInt32(validationID))
                                {
                                    useValidationType = ValidationType.PIN;
                                }
                                else
                                {
                                    if (member.Password == validationID)
                                    {
                                        useValidationType = ValidationType.Password;
                                    }
                                }
                            }
                            loginTable = memberData.MemberLoginEmailId(identificationID, useValidationType, validationID, defaultSite, allowDuplicates, loginAttempts, applicationId);
                        }
                        else
                        {
                            // With several or no email matches, each candidate is tested in
                            // memory. With secure passwords enabled and a salted hash on the
                            // record, the typed value is hashed and compared; otherwise the PIN or
                            // plain password comparison runs according to the requested type.
                            List<MemberDetails> matchingMember = new List<MemberDetails>();

                            foreach (var m in members)
                            {
                                if (facingConfig.IsSecurePasswordSet() && !string.IsNullOrEmpty(m.SecurePasswordSalt) && !string.IsNullOrEmpty(m.SecurePassword))
                                {
                                    var hashedValidationID = Meldaren.Core.HelperClasses.Bcrypt.HashPassword(validationID, m.SecurePasswordSalt);
                                    if (m.SecurePassword == hashedValidationID)
                                    {
                                        matchingMember.Add(m);
                                    }
                                }
                                else
                                {
                                    // useValidationType is shared across the loop, so when
                                    // candidates match by different means the last match decides
                                    // the type used below.
                                    if (validationType == ValidationType.SecurePassword)
                                    {
                                        if (validationID.IsInteger() && m.Pin == Convert.ToInt32(validationID))
                                        {
                                            useValidationType = ValidationType.PIN;
                                            matchingMember.Add(m);
                                        }
                                        else
                                        {
                                            if (m.Password == validationID)
                                            {
                                                useValidationType = ValidationType.Password;
                                                matchingMember.Add(m);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (validationType == ValidationType.PIN)
                                        {
                                            if (validationID.IsInteger() && m.Pin == Convert.ToInt32(validationID))
                                            {
                                                matchingMember.Add(m);
                                            }
                                        }
                                        else
                                        {
                                            if (m.Password == validationID)
                                            {
                                                matchingMember.Add(m);
                                            }
                                        }
                                    }
                                }
                            }

                            // Exactly one candidate matched: log in with that member's home email,
                            // sending the stored hash as the validation value when it matched by
                            // hash, otherwise the type and typed value chosen in the loop.
                            if (matchingMember.Count == 1)
                            {
                                member = matchingMember.FirstOrDefault();
                                if (facingConfig.IsSecurePasswordSet() && !string.IsNullOrEmpty(member.SecurePasswordSalt) && !string.IsNullOrEmpty(member.SecurePassword))
                                {
                                    loginTable = memberData.MemberLoginEmailId(member.HomeEmail, ValidationType.SecurePassword, member.SecurePassword, defaultSite, allowDuplicates, loginAttempts);
                                }
                                else
                                {
                                    loginTable = memberData.MemberLoginEmailId(member.HomeEmail, useValidationType, validationID, defaultSite, allowDuplicates, loginAttempts);
                                }
                            }
                            else
                            {
                                // No candidate or several matched: the data call still runs with
                                // the input as given so attempts and status come back, then Result
                                // is overridden with MultipleMatch or MemberMissing and returned
                                // without the consent or policy steps.
                                loginTable = memberData.MemberLoginEmailId(identificationID, validationType, validationID, defaultSite, allowDuplicates, loginAttempts);
                                
                                populateLoginResult(ref result, loginTable);

                                if (matchingMember.Count > 1)
                                {
                                    result.Result = LoginResult.MultipleMatch;
                                }
                                else
                                {
                                    result.Result = LoginResult.MemberMissing;
                                }
                                return result;
                            }
                        }

                        break;
                    case IdentificationType.MemberID:
                    default:
                        if (member.DataState == DataState.Loaded && validationType == ValidationType.SecurePassword && string.IsNullOrEmpty(member.SecurePasswordSalt) && string.IsNullOrEmpty(member.SecurePassword))
                        {
                            if (validationID.IsInteger() && member.Pin == Convert.ToInt32(validationID))
                            {
                                useValidationType = ValidationType.PIN;
                            }
                            else
                            {
                                if (member.Password == validationID)
                                {
                                    useValidationType = ValidationType.Password;
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(applicationId))
                        {
                            loginTable = memberData.MemberLoginIdOrLogonId(identificationType, identificationID, useValidationType, validationID, defaultSite, applicationId);
                        }
                        else
                        {
                            loginTable = memberData.MemberLoginIdOrLogonId(identificationType, identificationID, useValidationType, validationID, defaultSite, loginAttempts);
                        }
                        break;
                }
                // This reads the state of the data object used for the login call, not of the
                // member record; anything other than Loaded ends in GeneralFailure.
                if(memberData.DataState != DataState.Loaded)
                {
                    result.Result = LoginResult.GeneralFailure;
                    return result;
                }
                // The first row's LoginStatus column decides the outcome from here on.
                LoginResult loginStatus = (LoginResult)Convert.ToInt16(loginTable.Rows[0]["LoginStatus"]);


                // Success triggers the consent check first and then the password policy check in
                // handleSecurePassword; both write into result through the wrapper.
                if (loginStatus == LoginResult.Success)
                {
                    var wrapper = new SecurePasswordWrapper()
                    {
                        validationIdBeforeHashed = originalvalidationId,
                        loginResult = result,
                        member = member,
                        loginTable = loginTable,
                        defaultSite = defaultSite
                    };

                    // Consent rules run before the policy check, so an underage member without
                    // recorded consent is stopped even with a correct password.
                    if (IsParentalConsentRequired(member.BirthDate))
                    {
                        // Consent is on record only when both a consent date and a guardian name
                        // exist. Then a policy result from handleSecurePassword wins; otherwise
                        // the result is HasParentalConsent.
                        if (member.OnlineConsentDate.HasValue && !string.IsNullOrEmpty(member.OnlineConsentGuardianName))
                        {
                            handleSecurePassword(wrapper);
                            if (result.Result == LoginResult.ForcedPasswordReset || result.Result == LoginResult.SecurityPolicyUpdate)
                            {
                                return result;
                            }
                            result.Result = LoginResult.HasParentalConsent;
                        }
                        else
                        {
                            // Without recorded consent the login is reported as NotMatched with
                            // the consent flag set, and CheckMemberLogin then clears the member
                            // id.
                            result.IsParentalConsentRequired = true;
                            result.Result = LoginResult.NotMatched;
                            result.LoginAttempts = Convert.ToInt32(loginTable.Rows[0]["WebLoginAttempts"]);
                        }
                        // Both consent branches return here with the member id, skipping
                        // populateLoginResult, so LoginAttempts is filled only in the no-consent
                        // branch or by handleSecurePassword.
                        result.MemberID = Convert.ToInt32(loginTable.Rows[0]["MemberID"]);
                        return result;
                    }

                    handleSecurePassword(wrapper);

                    if (result.Result == LoginResult.ForcedPasswordReset || result.Result == LoginResult.SecurityPolicyUpdate)
                    {
                        return result;
                    }
                   
                }
                // Reached for every non-success status and for successes not turned into a policy
                // result; it copies status, attempts and member id from the login row.
                populateLoginResult(ref result, loginTable);
            }

            return result;
        }

        private void populateLoginResult(ref LoginInfo loginResult, DataTable loginTable) 
        {
            // Reads row 0 directly, so the login table must contain at least one row.
            loginResult.Result = (LoginResult)Convert.ToInt16(loginTable.Rows[0]["LoginStatus"]);
            loginResult.LoginAttempts = Convert.ToInt32(loginTable.Rows[0]["WebLoginAttempts"]);
            loginResult.MemberID = Convert.ToInt32(loginTable.Rows[0]["MemberID"]);
        }

        private void handleSecurePassword(SecurePasswordWrapper wrapper)
        {
            // Applies password policy after a successful login when secure passwords are enabled
            // and this instance's validationType is SecurePassword. It reads the field rather than
            // ValidateMember's parameter; the two match when called through CheckMemberLogin.
            var config = new MemberFacingConfig();
            var secPwdSet = config.IsSecurePasswordSet();
            if (secPwdSet)
            {
                if (validationType == ValidationType.SecurePassword)
                {
                    var regex = new Regex(config.GetPasswordRegex());
                    // A typed password that fails the configured regex while a secure hash exists
                    // forces a reset: a random link is created, stored as a Reset password request
                    // for the member and site, and returned in the result.
                    if (!regex.IsMatch(wrapper.validationIdBeforeHashed) && !string.IsNullOrEmpty(wrapper.member.SecurePassword))
                    {
                        wrapper.loginResult.Result = LoginResult.ForcedPasswordReset;
                        wrapper.loginResult.LoginAttempts = Convert.ToInt32(wrapper.loginTable.Rows[0]["WebLoginAttempts"]);
                        wrapper.loginResult.MemberID = Convert.ToInt32(wrapper.loginTable.Rows[0]["MemberID"]);
                        wrapper.loginResult.LinkId = Randomizer.GetRandonString();
                        InsertPasswordRequest(wrapper.loginResult.LinkId, Convert.ToInt32(wrapper.loginTable.Rows[0]["MemberID"]), wrapper.defaultSite, ValidationMode.Reset);
                    }

                    // A record with no secure hash yet yields SecurityPolicyUpdate; the two
                    // branches cannot both fire because one needs the hash and the other its
                    // absence.
                    if (string.IsNullOrEmpty(wrapper.member.SecurePassword))
                    {
                        wrapper.loginResult.Result = LoginResult.SecurityPolicyUpdate;
                        wrapper.loginResult.LoginAttempts = Convert.ToInt32(wrapper.loginTable.Rows[0]["WebLoginAttempts"]);
                        wrapper.loginResult.MemberID = Convert.ToInt32(wrapper.loginTable.Rows[0]["MemberID"]);
                    }
                }
            }
        }

        #endregion

        public List<MemberDetails> GetMemberSearch(string firstName, string lastName, DateTime birthDate, string sort,
                                           int rowIndex, int maxPageCount, out int totalCount,
                                           bool? compareFirstNameWithSalutation, bool? allowNullBirthDateAsMatched, bool? compareGender, byte? gender)
        {
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();
            // Pass-through search with paging; totalCount receives the data layer's full match
            // count.
            return memberData.GetMemberSearch(firstName, lastName, birthDate, sort, rowIndex, maxPageCount, out totalCount, compareFirstNameWithSalutation, allowNullBirthDateAsMatched, compareGender, gender);
        }

        public List<CorporateMemberDetails> GetCorporateMembers(string siteId)
        {
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();
            return memberData.GetCorporateMembers(siteId);
        }

        public DateTime? GetDateOfLastDowngrade(int memberId)
        {
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();

            return memberData.GetDateOfLastDowngrade(memberId);
        }

        public List<MemberDetailsWithPicture> GetLinksWithPicture(int memberID)
        {
            var member = new MeldaRen.Core.Data.Members();
            return member.GetLinksWithPicture(memberID);
        }

        /// <summary>
        /// Method to make the Member with primary Ind = 1 value. 
        /// Unlinking or becoming primary member, both methods will go through member and links subscriptions and address checking.
        ///     
        /// Validate conditions
        /// 1) Check if the member already primary. (Subscription)
        /// 2) Check if the member is link or not.
        /// 3) Check to see if the member has any subscriptions etc.
        /// </summary>
        public bool MakeMemberPrimary(int memberID)
        {
            // Promotes this member, identified by memberID, to primary of its link group: the old
            // primary becomes one of its links and each other link is repointed to it, all in one
            // BulkUpdate. The checks throw when the member is already primary, is not linked, or
            // shares subscriptions or addresses in the group.
            IMembersData memberData = MembersData ?? new Data.Members();
            ISubscriptionData subsData = SubscriptionData ?? new Data.Subscriptions();
            MemberId = memberID;
            Load();

            // linkMembers holds the members linked to the current primary, read from LinkedTo
            // after Load; the primary itself is loaded separately with the same data objects.
            List<MemberDetails> linkMembers = memberData.GetLinkedMembers(LinkedTo.ToString());
            var primaryMember = new Member(memberData, subsData, LinkedTo);

            // The check either throws or returns true, so the update below runs whenever no
            // exception is raised.
            if (CheckToUnlinkOrBecomePrimary(MemberId, primaryMember, linkMembers))
            {
                foreach (var linkMember in linkMembers)
                {
                    // The promoted member stops inheriting addresses and ignores primary
                    // subscriptions, since it no longer has a primary; the other links move under
                    // it.
                    if (linkMember.MemberId == MemberId)
                    {
                        linkMember.PrimaryMemberInd = 1;
                        linkMember.LinkedTo = 0;
                        linkMember.InheritHomeAddress = "0";
                        linkMember.InheritWorkAddress = "0";
                        linkMember.IgnorePrimarySubsInd = 1;
                    }
                    else
                        linkMember.LinkedTo = MemberId;
                }
                // The former primary joins the batch as a link of the new primary with its primary
                // flag cleared.
                var newLinkDetails = primaryMember.GetDetails();
                newLinkDetails.LinkedTo = MemberId;
                newLinkDetails.PrimaryMemberInd = 0;
                linkMembers.Add(newLinkDetails);

                memberData.BulkUpdate(linkMembers);
            }
            // Returns true on completion; failures are reported only through exceptions.
            return true;
        }

        public void CanMakeBookingsForOthers(int memberId, bool canBookForOthers)
        {
            IMembersData membersData = MembersData ?? new Data.Members();
            // Pass-through, preferring the injected data object.
            membersData.CanMakeBookingsForOthers(memberId, canBookForOthers);
        }

        public int SetCanBookForOthersInd(int memberId, bool canBookForOthers, int linkedToMemberID)
        {
            IMembersData membersData = MembersData ?? new Data.Members();
            int res = 0;
            // Returns the data layer's integer result unchanged.
            res = membersData.SetCanBookForOthersInd(memberId, canBookForOthers, linkedToMemberID);
            return res;
        }

        private bool CheckToUnlinkOrBecomePrimary(int memberId, Member primaryMember, List<MemberDetails> linkMembers)
        {
            // Returns true when nothing blocks unlinking or promotion and otherwise throws
            // CustomException, so callers never receive false. The default fallback here is used
            // for this call only and not stored.
            var subsData = SubscriptionData ?? new Data.Subscriptions();

            // Check 1) If the member is already primary then throw an exception
            if (PrimaryMember)
                throw new CustomException(new Errors.ErrorMessage(Errors.CustomErrorMessages.AlreadyAPrimary));

            // Check 2) Check the linkId, if its not link then throw an exception
            if (LinkedTo <= 0)
                throw new CustomException(new Errors.ErrorMessage(Errors.CustomErrorMessages.MemberNotLinked));


            // Check 3) Check the member subscriptions and link subscriptions or addresses. 
            //  There are two possiblity have to check.
            //    3.1) If the member himself has subscription
            //    3.2) Check the link party to see if the member is inheriting the the address or the the subscription
            var selectedPrimarySubscriptions = new Business.Subscriptions(LinkedTo, subsData);

            List<string> mSubs = new List<string>();
            List<string> lSubs = new List<string>();
            string subsWithAddress = "";
            string subscriptionText = "";
           
            foreach (var mem in linkMembers)
            {
                // For each member, mSubs gathers non-expired subscriptions the primary pays for
                // and lSubs non-expired link-applied ones, each formatted as description followed
                // by SubTypeId in brackets.
                var Subscriptions = new Business.Subscriptions(mem.MemberId, subsData);

                if (Subscriptions.Count(d => d.PrimaryPaysInd && !d.Status.HasFlag(SubscriptionStatus.Expired)) > 0)
                {
                    mSubs.AddRange(Subscriptions.Where(d => d.PrimaryPaysInd && !d.Status.HasFlag(SubscriptionStatus.Expired)).Select(d => string.Format("{0} ({1})", d.Description, d.SubTypeId)));
                }
                if (Subscriptions.Count(d => d.LinkInd && !d.Status.HasFlag(SubscriptionStatus.Expired)) > 0)
                {
                    lSubs.AddRange(Subscriptions.Where(d => d.ApplyToLinks && !d.Status.HasFlag(SubscriptionStatus.Expired)).Select(d => string.Format("{0} ({1})", d.Description, d.SubTypeId)));
                }
            }
            // Duplicates across members are dropped before the entries are joined with commas for
            // the error message.
            subsWithAddress = string.Join(",", mSubs.Distinct().ToArray());
            subscriptionText = string.Join(",", lSubs.Distinct().ToArray());

            string sharedAddress = "";
            // The trigger ignores the member being moved, but when it fires the listed names
            // include every inheriting member in the list, formatted as first name, last name and
            // id.
            if (linkMembers.Count(d => d.MemberId != memberId && (d.InheritHomeAddress == "1" || d.InheritWorkAddress == "1")) > 0)
            {
                sharedAddress = string.Join(",", linkMembers.Where(d => d.InheritHomeAddress == "1" || d.InheritWorkAddress == "1").Select(d => string.Format("{0} {1} ({2})", d.FirstNames, d.LastName, d.MemberId)).ToArray());
            }
            // Shared addresses with subscriptions give SharedSubAndAddress, shared addresses alone
            // give SharedAddress, subscriptions alone give SharedFromOrPaidByPrimarySub, and
            // neither lets the method return true.
            if (!string.IsNullOrEmpty(sharedAddress))
            {
                if (!(string.IsNullOrEmpty(subsWithAddress) && string.IsNullOrEmpty(subscriptionText)))
                {
                    throw new CustomException(new Errors.ErrorMessage(Errors.CustomErrorMessages.SharedSubAndAddress, subscriptionText, subsWithAddress, primaryMember.GetFullName(false),
                        sharedAddress));
                }
                throw new CustomException(new Errors.ErrorMessage(Errors.CustomErrorMessages.SharedAddress, sharedAddress));
            }
            else
            {
                // if no address issues, then there might be subscription issue. so check to see if there is any subscriptions.
                if (!(string.IsNullOrEmpty(subsWithAddress) && string.IsNullOrEmpty(subscriptionText)))
                {
                    throw new CustomException(new Errors.ErrorMessage(Errors.CustomErrorMessages.SharedFromOrPaidByPrimarySub, subscriptionText, subsWithAddress, primaryMember.GetFullName(false)));
                }
            }
            return true;

        }
        public bool UnlinkMember(int memberId, int? linkedTo)
        {
            // Loads memberId, checks only that member's own subscriptions and unlinks through the
            // data layer. The single-entry list means the shared-address test, which skips
            // memberId, does not fire here.
            MeldaRen.Core.Data.Members memberData = new MeldaRen.Core.Data.Members();
            ISubscriptionData subsData = SubscriptionData ?? new Data.Subscriptions();

            MemberId = memberId;
            Load();

            // The primary is loaded from LinkedTo as read by Load, using the same data objects.
            var primaryMember = new Member(memberData, subsData, LinkedTo);

            var selectedSubs = new Business.Subscriptions(memberId, subsData);
            // Subscriptions flagged ApplyToLinks whose status includes Expired are sent with the
            // unlink request.
            List<SubscriptionDetails> addingSubs = selectedSubs.Where(d => d.ApplyToLinks && d.Status.HasFlag( SubscriptionStatus.Expired)).ToSubscriptionDetailsList();
           
            // A blocking condition throws from the check; otherwise the data layer's unlink result
            // is returned.
            if (CheckToUnlinkOrBecomePrimary(memberId, primaryMember, new  List<MemberDetails>() { GetDetails() })) 
                return memberData.UnlinkMember(memberId, linkedTo,addingSubs );

            return true;
        }
       

        public void LoadMemberCards()
        {
            // Replaces AdditionalCards with the cards stored for _MemberId, so a later GetDetails
            // sends that list.
            AdditionalCards = GetMemberCards(_MemberId);
        }

        public List<MemberCard> GetMemberCards(int memberId)
        {
            var dataObject = new MeldaRen.Core.Data.Members();
            return dataObject.RetrieveMemberCardsById(memberId);
        }

        public bool DeleteMemberCard(int memberId, string cardId, bool setAsStolen)
        {
            var dataObject = new MeldaRen.Core.Data.Members();
            return dataObject.RemoveMemberCard(memberId, cardId, setAsStolen);
        }

        public int CheckCardIdInt(int memberId, string cardId, string cardTypeId)
        {
            var dataObject = new MeldaRen.Core.Data.Members();
            return dataObject.CheckCardIdInt(memberId, cardId, cardTypeId);
        }

        public string CheckCardId(int memberId, string cardId, string cardTypeId)
        {
            var dataObject = new MeldaRen.Core.Data.Members();
            // Returns the same integer result as CheckCardIdInt, converted to text.
            return dataObject.CheckCardIdInt(memberId, cardId, cardTypeId).ToString();
        }

        public bool AddMemberCard(int memberId, string cardId, string cardTypeId, bool isLostCardReassigned = false)
        {
            var dataObject = new MeldaRen.Core.Data.Members();

            // Adds a card for any member id; isLostCardReassigned is passed to the data layer
            // unchanged.
            return dataObject.AddMemberCard(memberId, cardId, cardTypeId, isLostCardReassigned);
        }

        public List<CardType> GetCardTypes()
        {
            var dataObject = new MeldaRen.Core.Data.Members();
            return dataObject.GetCardTypes();
        }
        public bool RemoveMemberAddressDetails(int memberId, string addressType)
        {
            var dataObject = new MeldaRen.Core.Data.Members();
            return dataObject.RemoveMemberAddressDetails(memberId, addressType);
        }

        public bool SetMemberAddressAsMain(int memberId, byte? homeOrWork)
        {
            var dataObject = new MeldaRen.Core.Data.Members();
            // homeOrWork is forwarded as given, including null.
            return dataObject.SetMemberAddressAsMain(memberId, homeOrWork);
        }

        /// <summary>
        /// getMemberActions 
        /// </summary>
        public List<MemberAction> GetMemberAction(int memberId)
        {
            MeldaRen.Core.Data.Members members = new MeldaRen.Core.Data.Members();
            return members.GetMemberActions(memberId);
        }
        /// <summary>
        /// RemoveMemberAction-Remove memberId from the memberactions
        /// </summary>
        public bool RemoveMemberActionsByDate(int memberId, DateTime actionDate, int subRef = 0)
        {
            MeldaRen.Core.Data.Members members = new MeldaRen.Core.Data.Members();
            // A positive subRef undoes a subscription cancellation through ChangeSubHelper instead
            // of removing actions by date; actionDate is not passed on that path, and success
            // means a non-null response whose result is Success.
            if (subRef > 0)
            {
                _subHelper = GetSubHelper();
                UndoCancelSubResponse response = _subHelper.UndoCancelSub(new UndoCancelSubRequest { MemberId = memberId, SubscriptionRef = subRef });
                return response != null ? response.Result.SuccessFailure == LoyaltyLink.StoredProcedure.SuccessFailure.Success : false;
            }
            else
                return members.RemoveMemberActionsByDate(memberId, actionDate);
        }

        private ChangeSubHelper GetSubHelper()
        {
            // Mirrors GetMembersData: no server name gives a default helper, otherwise one on the
            // stored connection. A new helper is created on each call.
            if (string.IsNullOrEmpty(this._serverName))
            {
                return new ChangeSubHelper();
            }
            else
            {
                return new ChangeSubHelper(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
        }
        public bool RemoveMemberActionsById(int memberId, int actionId)
        {
            MeldaRen.Core.Data.Members members = new MeldaRen.Core.Data.Members();
            return members.RemoveMemberActionsById(memberId, actionId);
        }
        public bool UpdateMemberAction(int memberId, int actionID, DateTime actionDate, ActionType actionType, string currentSiteId, string actionTypeSelection, string userId)
        {
            MeldaRen.Core.Data.Members members = new MeldaRen.Core.Data.Members();
            // Builds a MemberAction from the arguments and updates the row it identifies.
            MemberAction memberAction = new MemberAction
            {
                MemberId = memberId,
                ActionID = actionID,
                ActionType = actionType,
                SiteID = currentSiteId,
                ActionTypeSelection = actionTypeSelection,
                UserID = userId,
                ActionDate = actionDate
            };
            return members.UpdateMemberAction(memberAction);
        }

        public bool AddMemberAction(int memberId, int actionID, DateTime actionDate, ActionType actionType, string currentSiteId, string actionTypeSelection, string userId)
        {
            MeldaRen.Core.Data.Members members = new MeldaRen.Core.Data.Members();
            MemberAction memberAction = new MemberAction
            {
                MemberId = memberId,
                ActionID = actionID,
                ActionType = actionType,
                SiteID = currentSiteId,
                ActionTypeSelection = actionTypeSelection,
                UserID = userId,
                ActionDate = actionDate
            };
            return members.AddMemberAction(memberAction);
        }

        public bool AddMemberAction(int memberId, int actionID, DateTime actionDate, ActionType actionType, string currentSiteId, string actionTypeSelection, string userId, out int actionId)
        {
            MeldaRen.Core.Data.Members members = new MeldaRen.Core.Data.Members();
            MemberAction memberAction = new MemberAction
            {
                MemberId = memberId,
                ActionID = actionID,
                ActionType = actionType,
                SiteID = currentSiteId,
                ActionTypeSelection = actionTypeSelection,
                UserID = userId,
                ActionDate = actionDate
            };
            var res = members.AddMemberAction(memberAction);
            // actionId returns whatever ActionID the MemberAction holds after the insert, which is
            // the passed actionID unless the data layer writes a new one into the object.
            actionId = memberAction.ActionID;
            return res;
        }

        public bool AddMemberActionAdditionalInfo(int actionId, AssociationType associationType, string additionalInfoJson)
        {
            MeldaRen.Core.Data.Members members = new MeldaRen.Core.Data.Members();

            // Attaches JSON text to an existing action id; the text is not parsed here.
            bool res = members.AddMemberActionAdditionalInfo(actionId, associationType, additionalInfoJson);
            return res;
        }

        public bool RemoveChangeMembershipDetails(int memberID, int actionID, int bpmConfigID)
        {
            var members = new Data.Members();

            // Pass-through delete keyed on member, action and configuration id.
            return members.RemoveChangeMembershipDetails(memberID, actionID, bpmConfigID);
        }

        public List<ExtendedUserFieldDetails> GetUserFieldsDataWithGrouping(int memberId, string screenProfileId)
        {
            MeldaRen.Core.Data.Members members = new MeldaRen.Core.Data.Members();
            return members.GetUserFieldsDataWithGrouping(memberId, screenProfileId);
        }
        
        public MemberBalances GetMemberBalances(int memberId)
        {
            MeldaRen.Core.Data.Members member = new MeldaRen.Core.Data.Members();
            // Balances are read fresh on every call and not cached.
            return member.RetrieveMemberBalances(memberId);
        }

        public List<MemberConsent> GetMemberConsent(int memberId)
        {
            MeldaRen.Core.Data.Members member = new MeldaRen.Core.Data.Members();
            return member.GetMemberConsent(memberId);
        }
        [Obsolete("GetAllCommunicationAgencies is deprecated, please use MeldaRen.Core.Buisness.DataProtection DefinedAgencies, DefinedAgencyCategories instead.")]
        public List<CommunicationAgencies> GetAllCommunicationAgencies()
        {
            MeldaRen.Core.Data.Members member = new MeldaRen.Core.Data.Members();
            return member.GetAllCommunicationAgencies();
        }

        [Obsolete("GetAllCommunicationChannels is deprecated, please use MeldaRen.Core.Buisness.DataProtection DefinedCommunicationChannels instead.")]
        public List<CommunicationChannels> GetAllCommunicationChannels()
        {
            MeldaRen.Core.Data.Members member = new MeldaRen.Core.Data.Members();
            return member.GetAllCommunicationChannels();
        }

        public void SetMemberConsent(ConsentDetailsWrapper data)
        {
            MeldaRen.Core.Data.Members member = new MeldaRen.Core.Data.Members();
            // Stores consent through a new default data object; there is no return value to check.
            member.SetMemberConsent(data);
        }

        public void SetDefaultLinkedIDToBookFor(int memberId, int? defaultBookForId)
        {
            IMembersData membersData = MembersData ?? new Data.Members();
            // Pass-through preferring the injected data object; a null defaultBookForId is
            // forwarded as is, and _defaultBookForId on this instance is not updated.
            membersData.SetDefaultLinkedIDToBookFor(memberId, defaultBookForId);
        }

        public void SetBlockLinkedBookingsInd(int memberId, bool allowLinkedBookings)
        {
            IMembersData membersData = MembersData ?? new Data.Members();
            // Same pattern; BlockLinkedBookingsInd on this instance is not updated by the call.
            membersData.SetBlockLinkedBookingsInd(memberId, allowLinkedBookings);
        }

        /// <summary>
        /// Groups what handleSecurePassword needs after a successful login: the password as typed
        /// for the regex test, the shared LoginInfo it writes into, the member record, the login
        /// row for attempts and id, and the site for a reset request.
        /// </summary>
        private class SecurePasswordWrapper
        {
            public string validationIdBeforeHashed { get; set; }
            public string defaultSite { get; set; }
            public LoginInfo loginResult { get; set; }
            public MemberDetails member { get; set; }
            public DataTable loginTable { get; set; }

    }
    }
}
