using System;
using System.Collections.Generic;
using System.Linq;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Member record contract. Properties tagged with Lookup carry the key they are looked up by,
    /// so renaming a property leaves its key unchanged, but changing the attribute text moves the
    /// mapping.
    /// </summary>
    public interface IMember
    {
        /// <summary>
        /// The Corporate* and Ignore*SubsInd flags are ints, not bools, so values other than 0 and
        /// 1 can reach callers.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("CorporateContactInd")]
        int CorporateContactInd { get; set; }
        /// <summary>
        /// Corporate association identifier
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("CorporateID")]
        int CorporateID { get; set; }
        /// <summary>
        /// Members Corporate Primary Contact Indicator
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("CorporatePrimaryContactInd")]
        int CorporatePrimaryContactInd { get; set; }
        /// <summary>
        /// Gets value that determines whether this member will ignore his corporate subscriptions, allowing
        /// him to use only his personal terms.  Updated Apr 2008 to become a 3 way flag - 0 reverts to old way 
        /// of handling subscriptions so is does not have enough data. 1 means that the member subscriptions were
        /// ignored for this member and should be if the corporate is deleted.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("IgnoreCorporateSubsInd")]
        int IgnoreCorporateSubsInd { get; set; }
        /// <summary>
        /// Original date the entity was added
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("AddedDate")]
        DateTime AddedDate { get; set; }
        /// <summary>
        /// Gets or sets the Members date of birth
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("BirthDate")]
        DateTime BirthDate { get; set; }
        /// <summary>
        /// Card Identifier
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("CardId")]
        string CardId { get; set; }
        /// <summary>
        /// Gets value that determines whether this member requires a card when joining this entity
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("CardRequiredInd")]
        bool CardRequiredInd { get; set; }
        /// <summary>
        /// Gets or sets the Members first names
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("FirstNames")]
        string FirstNames { get; set; }
        /// <summary>
        /// Gets or sets the Members last name
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("LastName")]
        string LastName { get; set; }
        /// <summary>
        /// Example: UK
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("HomeCountry")]
        string HomeCountry { get; set; }
        /// <summary>
        /// Gets or sets the Members home email address
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("HomeEmail")]
        string HomeEmail { get; set; }
        /// <summary>
        /// Gets or sets the Members Home Fax number
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("HomeFax")]
        string HomeFax { get; set; }
        /// <summary>
        /// Gets and sets the text value that identifies the member's home locality
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("HomeLocality")]
        string HomeLocality { get; set; }
        /// <summary>
        /// Looked up as "HomePostCode", while the work counterpart uses "WorkPostcode" with a
        /// lower-case c, so the keys must be copied exactly.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("HomePostCode")]
        string HomePostCode { get; set; }
        /// <summary>
        /// Gets or sets the Members Home Property
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("HomeProperty")]
        string HomeProperty { get; set; }
        /// <summary>
        /// Gets or sets the Members home Region
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("HomeRegion")]
        string HomeRegion { get; set; }
        /// <summary>
        /// Gets or sets the members Home street
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("HomeStreet")]
        string HomeStreet { get; set; }
        /// <summary>
        /// Gets or sets the Members Home Telephone Number
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("HomeTelephone")]
        string HomeTelephone { get; set; }
        /// <summary>
        /// Shares the "HomeTelephone" lookup key with HomeTelephone, so both properties resolve to
        /// the same source field.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("HomeTelephone")]
        string HomeTelephoneTAPI { get; set; }
        [MeldaRen.Core.Utilities.Lookup("HomeTown")]
        string HomeTown { get; set; }
        /// <summary>
        /// Gets or sets the date the member joined.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("JoinDate")]
        DateTime JoinDate { get; set; }

        /// <summary>
        /// Member who is the associating party.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("LinkedTo")]
        int LinkedTo { get; set; }
        /// <summary>
        /// Gets or sets members current loyalty points
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("LoyaltyPoints")]
        int LoyaltyPoints { get; set; }
        /// <summary>
        /// Member identifier
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("Id")]
        int MemberId { get; set; }
        /// <summary>
        /// Indicates whether a front facing picture of the member is attached
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("PictureTakenInd")]
        int PictureTakenInd { get; set; }
        /// <summary>
        /// Gets or sets the salutation used to greet members
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("Salutation")]
        string Salutation { get; set; }
        /// <summary>
        /// Site identifier
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("SiteID")]
        string SiteID { get; set; }
        /// <summary>
        /// Integer indicator with no bool conversion, so any stored value is passed through as is.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("SmartCardUpdateInd")]
        int SmartCardUpdateInd { get; set; }
        /// <summary>
        /// Gets value that determines whether this member will ignore his Primary subscriptions, allowing
        /// him to use only his personal terms.  Date written added and 3 way flag - 0 reverts to old way 
        /// of handling subscriptions so is does not have enough data. 1 means that the member subscriptions were
        /// ignored for this member and should be if the corporate is deleted.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("IgnorePrimarySubsInd")]
        int IgnorePrimarySubsInd { get; set; }
        /// <summary>
        /// The Inherit*Address members are strings even though their names read as flags.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("InheritCCWorkAddress")]
        string InheritCCWorkAddress { get; set; }
        [MeldaRen.Core.Utilities.Lookup("InheritHomeAddress")]
        string InheritHomeAddress { get; set; }
        [MeldaRen.Core.Utilities.Lookup("InheritWorkAddress")]
        string InheritWorkAddress { get; set; }
        /// <summary>
        /// Gets or sets the Members Mobile Telephone
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("MobileTelephone")]
        string MobileTelephone { get; set; }
        /// <summary>
        /// Gets or sets whether the address stored against the member is the home of work address.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("PrimaryAddressInd")]
        Core.Constants.Members.PrimaryAddress PrimaryAddressInd { get; set; }
        /// <summary>
        /// Gets or sets whether the Member is the primary member of the account
        /// </summary>
        bool PrimaryMember { get; set; }
        /// <summary>
        /// Gets or sets Titile ID
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("TitleId")]
        string TitleId { get; set; }
        [MeldaRen.Core.Utilities.Lookup("PriceLevelId")]
        string PriceLevelId { get; set; }
        [MeldaRen.Core.Utilities.Lookup("StatusId")]
        string StatusId { get; set; }
        /// <summary>
        /// UserID and WebLoginAttempts carry no Lookup attribute, so they are not mapped by key.
        /// </summary>
        string UserID { get; set; }
        int WebLoginAttempts { get; set; }
        /// <summary>
        /// Gets or sets the Members Work Telephone
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("WorkTelephone")]
        string WorkTelephone { get; set; }
        /// <summary>
        /// Gets or sets the name of the Members company
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("WorkCompany")]
        string WorkCompany { get; set; }
        /// <summary>
        /// Gets or sets the department the member works in
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("WorkDepartment")]
        string WorkDepartment { get; set; }
        /// <summary>
        /// Gets or sets the Members work country
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("WorkCountry")]
        string WorkCountry { get; set; }
        /// <summary>
        /// Gets or sets the Members work email address
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("WorkEmail")]
        string WorkEmail { get; set; }
        /// <summary>
        /// Gets or sets the Members Work Fax number
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("WorkFax")]
        string WorkFax { get; set; }
        /// <summary>
        /// Gets or sets the Members work Town
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("WorkTown")]
        string WorkTown { set; get; }

        [MeldaRen.Core.Utilities.Lookup("InfringementPriceLevelID")]
        string InfringementPriceLevelID { get; set; }

        /// <summary>
        /// Title, Gender, PrefferedLockerId and StatudDate have no Lookup key. Their names stay as
        /// spelled because callers bind to them.
        /// </summary>
        string Title { get; set; }

        Core.Constants.GenderType Gender { get; set; }

        [MeldaRen.Core.Utilities.Lookup("Pin")]
        int Pin { get; set; }

        string PrefferedLockerId { get; set; }

        [MeldaRen.Core.Utilities.Lookup("MobileTelephoneTAPI")]
        string MobileTelephoneTAPI { get; set; }

        DateTime StatudDate { get; set; }

        [MeldaRen.Core.Utilities.Lookup("WorkJobTitle")]
        string WorkJobTitle { get; set; }

        [MeldaRen.Core.Utilities.Lookup("WorkLocality")]
        string WorkLocality { get; set; }

        [MeldaRen.Core.Utilities.Lookup("WorkPostcode")]
        string WorkPostcode { get; set; }

        [MeldaRen.Core.Utilities.Lookup("WorkRegion")]
        string WorkRegion { get; set; }

        [MeldaRen.Core.Utilities.Lookup("WorkProperty")]
        string WorkProperty { get; set; }

        [MeldaRen.Core.Utilities.Lookup("WorkStreet")]
        string WorkStreet { get; set; }

        [MeldaRen.Core.Utilities.Lookup("WorkTelephoneTAPI")]
        string WorkTelephoneTAPI { get; set; }

        /// <summary>
        /// The property name ends in "Ext" while its lookup key is "WorkTelephoneExtension", so a
        /// search for one name will not find the other.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("WorkTelephoneExtension")]
        string WorkTelephoneExt { get; set; }

        [MeldaRen.Core.Utilities.Lookup("LoginId")]
        string LoginId { get; set; }

        /// <summary>
        /// Stored under the "Password" lookup key like any other field.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("Password")]
        string Password { get; set; }
        [MeldaRen.Core.Utilities.Lookup("AdditionalCards")]
        List<MeldaRen.Core.Transport.MemberCard> AdditionalCards { get; set; }
        [MeldaRen.Core.Utilities.Lookup("ParentalConsentForOnlineServices")]
        MeldaRen.Core.Transport.ParentalConsentForOnlineServices ParentalConsentForOnlineServices { get; set; }
        [MeldaRen.Core.Utilities.Lookup("PrivacyPolicySignedInd")]
        int PrivacyPolicySignedInd { get; set; }
        /// <summary>
        /// Nullable, so a member with no signed policy date stays distinct from DateTime.MinValue,
        /// unlike the non-nullable dates above.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("PrivacyPolicySignedDate")]
        DateTime? PrivacyPolicySignedDate { get; set; }
        [MeldaRen.Core.Utilities.Lookup("CanBookForOthers")]
        bool CanBookForOthers { get; set; }
        /// <summary>
        /// Null means no default linked member is set. Zero is a separate value.
        /// </summary>
        [MeldaRen.Core.Utilities.Lookup("DefaultLinkedIDToBookFor")]
        int? DefaultLinkedIDToBookFor { get; set; }
        [MeldaRen.Core.Utilities.Lookup("BlockLinkedBookingsInd")]
        bool BlockLinkedBookingsInd { get; set; }
        /// <summary>
        /// No Lookup attribute. UpdateMemberPreferredSite sets it through its own call.
        /// </summary>
        string PreferredSiteID { get; set; }
        /// <summary>
        /// To find teh Valiadation type for login web service
        /// </summary>
        Constants.Members.ValidationType ValidationType { get; set; }
        /// <summary>
        /// Will cointain login validation value , email or pin
        /// </summary>
        string UserValidationID { get; set; }
        /// <summary>
        /// Pairs with UserValidationID and ValidationType to form the login inputs.
        /// </summary>
        string UserIdentificationID { get; set; }
        /// <summary>
        /// Gets subscriptions for the current member
        /// </summary>
        Core.Business.Subscriptions MemberSubscriptions { get; }
        /// <summary>
        /// Gets returns linked members of this member who is a primary.
        /// </summary>
        Members LinkedMembers { get; }
        /// <summary>
        /// Read-only collections. Callers change them through the matching Save or Add methods, not
        /// through a setter.
        /// </summary>
        Transport.MemberPreferences MemberPreferences { get; }
        List<Transport.MemberUserFields> MemberUserFields { get; }
        /// <summary>
        /// Tracks whether the record needs inserting or updating when it is saved.
        /// </summary>
        Transport.DataState DataState { get; set; }
        void Reset();
        string GetPrimaryEmail();
        void UpdateSubscriptions();
        void SetPrimaryEmail(string value);
        bool SaveMemberPreferences(MeldaRen.Core.Transport.MemberPreferences memPreferences);
        bool SaveMemberUserFields(List<MeldaRen.Core.Transport.MemberUserFields> memUserFields);
        bool SaveMemberUserField(LoyaltyLink.BusinessObjects.MemberUserField memberUserField);
        bool AddMemberUserFields(List<MeldaRen.Core.Transport.MemberUserFields> memUserFields);
        bool AddMemberPreferences(MeldaRen.Core.Transport.MemberPreferences memPreferences);
        string GetFullName(bool includeTitle);
        System.Data.DataTable GetUsersCurrentBookings(DateTime startDate, DateTime endDate);
        System.Data.DataTable GetUnpaidSalesForPrimaryOrLinks(int memberId);
        int UpdatePassword(Constants.Members.ValidationType validationType, string validationValue, int memberId);
        bool UpdateMemberPreferredSite(int memberId, string preferredSiteId);
        bool DoesMemberExist(string firstName, string lastName, DateTime birthDate);
        bool DoesMemberEmailExist(string emailAddress);
        /// <summary>
        /// With the flag set, the existing-member check runs before the insert. That check matches
        /// on name and birth date, as DoesMemberExist does.
        /// </summary>
        bool CreateMember(bool checkMemberExistsBeforeAdding);
        bool UpdateMember();
        bool VerifyPasswordRequest(string linkid, string siteid, int memberId);
        int ValidateMemberLoginType(string loginTypeValue, Constants.Members.IdentificationType WebIdentificationType);
        bool InsertPasswordRequest(string randomLink, int memberId, string defaultSiteId, Constants.Members.ValidationMode requestType);
        /// <summary>
        /// Eight CheckMemberLogin overloads differ only in which of duplicates, attempts,
        /// application id and detail loading are given. Adding another risks ambiguous calls with
        /// the optional loginAttempts.
        /// </summary>
        Transport.ResultObjects.LoginInfo CheckMemberLogin(Constants.Members.IdentificationType userIdentificationType, string userIdentificationId, Constants.Members.ValidationType userValidationType, string userValidationId, string defaultSite, int? loginAttempts = null);
        Transport.ResultObjects.LoginInfo CheckMemberLogin(Constants.Members.IdentificationType userIdentificationType, string userIdentificationId, Constants.Members.ValidationType userValidationType, string userValidationId, string defaultSite, bool allowDuplicates);
        Transport.ResultObjects.LoginInfo CheckMemberLogin(Constants.Members.IdentificationType userIdentificationType, string userIdentificationId, Constants.Members.ValidationType userValidationType, string userValidationId, string defaultSite, bool allowDuplicates, int? loginAttempts);
        /// <summary>
        /// This overload spells its parameter userValidationID, so callers using named arguments
        /// must match that casing.
        /// </summary>
        Transport.ResultObjects.LoginInfo CheckMemberLogin(Constants.Members.IdentificationType userIdentificationType, string userIdentificationId, Constants.Members.ValidationType userValidationType, string userValidationID, string defaultSite, string ApplicationId);
        Transport.ResultObjects.LoginInfo CheckMemberLogin(string userIdentificationId, string userValidationId, string defaultSite, bool loadDetails);
        Transport.ResultObjects.LoginInfo CheckMemberLogin(string userIdentificationId, string userValidationId, string defaultSite, bool loadDetails, bool allowDuplicates);
        Transport.ResultObjects.LoginInfo CheckMemberLogin(string userIdentificationId, string userValidationId, string defaultSite, bool loadDetails, string applicationId);
        Transport.ResultObjects.LoginInfo CheckMemberLogin(string userIdentificationId, string userValidationId, string defaultSite);
        bool CheckMemberDDBankDetailsExist(int memberId, MeldaRen.Core.MemberReference.EFTSystemInd eftSystemInd);
        bool PopulateMemberDetails(int memberId);
        Constants.EntrypointResponse PerformEntryPointCheck(string entyPointId);
        /// <summary>
        /// Summerized version of billing accounts pass null for dueDate if needed all unpaid account summary
        /// </summary>
        List<Transport.ResultObjects.AccountSummary> GetMemberAccountSummary(int memberID, string siteID, DateTime? dueDate = null);
        bool AddSubHolderBillingAccount(Transport.QueryObjects.SubAccountHolderDetails accountDetails, HelperClasses.Enums.SubAccountHolderAction action, string siteID, int mainAccountHolderID);
        bool AddBillingAccount(Transport.QueryObjects.MemberAccountDetails accountDetails, HelperClasses.Enums.AccountAction action, string siteId);

        /// <summary>
        /// totalCount returns the full match count while the list holds at most maxPageCount rows
        /// from rowIndex. A null flag leaves that comparison to the implementation.
        /// </summary>
        List<Transport.MemberDetails> GetMemberSearch(string firstName, string lastName, DateTime birthDate, string sort, int rowIndex, int maxPageCount, out int totalCount, bool? compareFirstNameWithSalutation, bool? allowNullBirthDateAsMatched, bool? compareGender, byte? gender);
        List<Transport.CorporateMemberDetails> GetCorporateMembers(string siteId);
        List<Transport.MemberDetailsWithPicture> GetLinksWithPicture(int memberId);
        bool MakeMemberPrimary(int memberId);
        /// <summary>
        /// A null linkedTo lets the implementation choose which primary to unlink from.
        /// </summary>
        bool UnlinkMember(int memberId, int? linkedTo);
        bool CreateLinkMember(bool checkMemberExistsBeforeAdding);
        bool LinkMember();
        List<Transport.MemberCard> GetMemberCards(int memberId);
        void LoadMemberCards();
        List<Transport.CardType> GetCardTypes();
        /// <summary>
        /// CheckCardIdInt and CheckCardId take the same inputs and differ only in their return
        /// type.
        /// </summary>
        int CheckCardIdInt(int memberId, string cardId, string cardTypeId);
        string CheckCardId(int memberId, string cardId, string cardTypeId);
        /// <summary>
        /// isLostCardReassigned defaults to false, so a plain call does not treat the card as a
        /// reassigned lost card.
        /// </summary>
        bool AddMemberCard(int memberId, string cardId, string cardTypeId, bool isLostCardReassigned = false);
        bool RemoveMemberAddressDetails(int memberId, string addressType);
        bool SetMemberAddressAsMain(int memberId, byte? homeOrWork);
        /// <summary>
        /// setAsStolen decides whether the removed card is flagged as stolen rather than only
        /// detached.
        /// </summary>
        bool DeleteMemberCard(int memberId, string cardId, bool setAsStolen);
        List<Transport.MemberAction> GetMemberAction(int memberId);
        /// <summary>
        /// subRef defaults to 0 when no sub-reference is given.
        /// </summary>
        bool RemoveMemberActionsByDate(int memberId, DateTime actionDate, int subRef = 0);
        bool RemoveMemberActionsById(int memberId, int actionId);
        bool UpdateMemberAction(int memberId, int actionId, DateTime actionDate, Transport.ActionType actionType, string currentSiteId, string actionTypeSelection, string userId);
        bool AddMemberAction(int memberId, int actionId, DateTime actionDate, Transport.ActionType actionType, string currentSiteId, string actionTypeSelection, string userId);
        /// <summary>
        /// Overload of AddMemberAction whose out actionId returns the new action's id, which
        /// AddMemberActionAdditionalInfo takes.
        /// </summary>
        bool AddMemberAction(int memberId, int actionID, DateTime actionDate, Transport.ActionType actionType, string currentSiteId, string actionTypeSelection, string userId, out int actionId);
        bool AddMemberActionAdditionalInfo(int actionId, Transport.AssociationType associationType, string additionalInfoJson);
        bool RemoveChangeMembershipDetails(int memberID, int actionID, int bpmConfigID);
        List<Transport.ExtendedUserFieldDetails> GetUserFieldsDataWithGrouping(int memberId, string screenProfileId);
        Transport.MemberBalances GetMemberBalances(int memberId);
        void SetMemberUserFieldDefaultValue(List<Transport.MemberUserFields> memUserFields);
        List<Transport.MemberConsent> GetMemberConsent(int memberId);
        List<Transport.CommunicationAgencies> GetAllCommunicationAgencies();
        List<Transport.CommunicationChannels> GetAllCommunicationChannels();
        void SetMemberConsent(Transport.ConsentDetailsWrapper data);
        void CanMakeBookingsForOthers(int memberId, bool canBookForOthers);
        /// <summary>
        /// Returns an int, where CanMakeBookingsForOthers returns nothing, so callers that need an
        /// outcome use this one.
        /// </summary>
        int SetCanBookForOthersInd(int memberId, bool canBookForOthers,int linkedToMemberID);
        void SetDefaultLinkedIDToBookFor(int memberId, int? defaultBookForId);
        /// <summary>
        /// The parameter is named allowLinkedBookings but it sets BlockLinkedBookingsInd, so check
        /// which sense is passed.
        /// </summary>
        void SetBlockLinkedBookingsInd(int memberId, bool allowLinkedBookings);
        DateTime? GetDateOfLastDowngrade(int memberId);
    }
}
