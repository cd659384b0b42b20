/*
 * Declares the member data contract. It covers retrieval by id, card, names, email, login,
 * criteria and navigation, and updates to details, preferences, pictures, user fields, loyalty
 * points and bank accounts. It also covers link and booking-for-others settings, consent records
 * and credential updates. Several list lookups take an optional maxRows that defaults to 0. The
 * permission-restricted variants also take qualifiers and a string of excluded status group ids.
 */
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.LoyaltyLink.BusinessObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using System;
using System.Collections.Generic;
using System.Data;

namespace MeldaRen.Core.Data
{
    public interface IMembersData :
        IBaseDataObject
    {
        #region General Member
        DataTable GetUnpaidSalesForPrimaryOrLinks(int memberId);
        /// <summary>
        /// Overload that adds staff-facing and basket-infringement flags. Like the one-argument
        /// form, it returns an untyped DataTable.
        /// </summary>
        DataTable GetUnpaidSalesForPrimaryOrLinks(int memberId, bool isStaffFacing, bool infringeOnSalesInBasket);
        MemberDetails Retrieve(int memberId);
        /// <summary>
        /// maxRows defaults to 0 here and in the email and criteria list lookups.
        /// </summary>
        List<MemberDetails> Retrieve(string firstNames, string lastName, string siteGroupId, int maxRows = 0);
        byte[] RetrieveMemberPicture(int memberId);
        /// <summary>
        /// Card lookup returning one member. RetrieveOrDieTrying and RetrieveWithCardStatus are
        /// separate card-based variants with the same signature.
        /// </summary>
        MemberDetails Retrieve(string cardId);
        MemberDetails RetrieveOrDieTrying(string cardId);
        /// <summary>
        /// navTo is a NavigationMode applied relative to memberId. Retrieve_PermissionRestricted
        /// and RetrieveByNavigation_PermissionRestricted are the qualifier-filtered counterparts.
        /// </summary>
        MemberDetails RetrieveByNavigation(int memberId, NavigationMode navTo);
        MemberBalances RetrieveMemberBalances(int memberId);
        List<MemberDetails> GetMembersByEmail(string emailAddress, int maxRows = 0);
        List<MemberDetails> GetMembersByEmailPartialMatch(string emailAddress, int maxRows = 0);
        void InsertMemberPicture(int memberId, byte[] image, string siteId, int? pcId, string userId);
        void SaveMemberUserField(int memberId, MemberUserField memberUserField);
        MemberDetails RetrieveWithCardStatus(string cardId);
        bool DoesMemberExistByID(int memberId);
        int GetMembersCountByEmailAddress(string emailAddress);
        List<DateTime> GetMemberBankAccountCollectionDates(int memberId);
        List<SubscriptionDuration> GetMemberSubscriptionDurations(int memberId);
        /// <summary>
        /// Returns a bool for a member, an entry point and a moment in time. The next method does
        /// the same for a product reference instead of a member.
        /// </summary>
        bool GetProductSalesForMember(int memberId, string entryPointId, DateTime dateTime);
        bool GetProductSalesForNonMember(long productRef, string entryPointId, DateTime dateTime);
        List<AccountDetailsMasked> GetMemberBankAccountDetails(int memberId);
        List<MemberUserFields> GetMemberUserFields(int memberId);
        MemberDetails UpdateMember(MemberDetails member);
        List<MemberDetails> RetrieveMemberByCriteria(string criteria, string siteGroupId, int maxRows = 0);
        MemberDetails RetrieveByLoginId(string loginId);
        MemberPreferences GetMemberPreferences(int memberId);
        bool AddMemberPreferences(MemberPreferences memPreferences);
        bool UpdateMemberPreferences(MemberPreferences memPreferences);
        /// <summary>
        /// Both lock flags are nullable bools.
        /// </summary>
        bool UpdateOnlineAccountsStatus(int memberId, bool? kioskAccountLocked, bool? webAccountLocked);
        /// <summary>
        /// Returns the member's tokens as a string-to-string dictionary.
        /// </summary>
        Dictionary<string, string> GetPaymentTokens(int memberId);
        int UpdateLoyaltyPoints(int memberId, int loyaltyPoints);
        /// <summary>
        /// Overload that adds overrideExistingValue and, like the two-argument form, returns an
        /// int.
        /// </summary>
        int UpdateLoyaltyPoints(int memberId, int loyaltyPoints, bool overrideExistingValue);
        /// <summary>
        /// Takes the member ids as one string rather than a list.
        /// </summary>
        List<MemberDetails> GetLinkedMembers(string memberIds);
        void BulkUpdate(List<MemberDetails> members);
        List<MemberDetails> GetLinks(int memberId);
        bool AreMembersLinked(int memberId1, int memberId2);
        #endregion General Member

        #region Bank Account
        AccountDetails GetMemberBankAccount(int memberId, int eftSystemId);
        /// <summary>
        /// action, a value of AccountDetails.Actions, is passed with the account details to select
        /// the kind of change.
        /// </summary>
        bool AddMemberAccountDetails(AccountDetails accountDetails, AccountDetails.Actions action);
        #endregion Bank Account

        #region MemberExtendedFields
        List<ExtendedUserFieldDetails> GetUserFieldsDataWithGrouping(int memberId, string screenProfileId);
        #endregion MemberExtendedFields

        #region MemberSearch
        List<MemberDetails> ComplexSearch(MemberSearchRequest request);
        #endregion MemberSearch

        /// <summary>
        /// Navigation variant that also takes qualifiers and a string of excluded status group ids.
        /// </summary>
        MemberDetails RetrieveByNavigation_PermissionRestricted(int memberId, NavigationMode navTo, IEnumerable<Qualifier> Qualifiers, string ExcludedStatusGroupIds = "");

        List<StatusGroupInfo> GetAllStatusGroups();

        List<MeldaRen.Core.Transport.CorrespondenceEmail> GetCorrespondenceEmailsByMemberId(DateTime startDate, int memberId);

        MemberDetails Retrieve_PermissionRestricted(int memberId, IEnumerable<Qualifier> Qualifiers, string ExcludedStatusGroupIds = "");

        MeldaRen.Core.Transport.CorrespondenceEmail GetMemberCorrespondenceEmailById(int correspondenceEmailId);

        List<MemberSecurityDetails> GetMembersSecurityDetails(string siteId);

        /// <summary>
        /// Takes the site, the credential type to update, and the acting user and pcId, and returns
        /// a CredentialsUpdated result.
        /// </summary>
        CredentialsUpdated UpdateMemberCredentialsForStrongPasswords(string siteId, Constants.Members.CredentialType credentialType, string userId, int pcId);

        /// <summary>
        /// Gets the agreement's of a member.
        /// </summary>
        /// <param name="memberId">The member identifier</param>
        /// <returns>Returns a listof members consent</returns>
        List<MemberConsent> GetMemberConsent(int memberId);

        /// <summary>
        /// Get the communication agencies.
        /// </summary>
        /// <returns>List of communication agencies</returns>
        List<CommunicationAgencies> GetAllCommunicationAgencies();

        /// <summary>
        /// Gets the communication channel's.
        /// </summary>
        List<CommunicationChannels> GetAllCommunicationChannels();

        /// <summary>
        /// Saves the member's communication agreements/consent.
        /// </summary>
        /// <param name="data">The data object</param>
        void SetMemberConsent(ConsentDetailsWrapper data);

        /// <summary>
        /// Void setter. SetCanBookForOthersInd takes the same flag plus a linked member id and
        /// returns an int.
        /// </summary>
        void CanMakeBookingsForOthers(int memberId, bool canBookForOthers);

        int SetCanBookForOthersInd(int memberId, bool canBookForOthers, int linkedToMemberID);

        /// <summary>
        /// defaultBookForId is nullable.
        /// </summary>
        void SetDefaultLinkedIDToBookFor(int memberID, int? defaultBookForId);

        void SetBlockLinkedBookingsInd(int memberId, bool allowLinkedToBook);
    }
}
