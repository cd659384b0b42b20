using System;
using System.Collections.Generic;
using MeldaRen.Core.LoyaltyLink.BusinessObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Interfaces
{
    /// <summary>
    /// Member creation, lookup, duplicate checks and bank details.
    /// </summary>
    public interface IMemberService
    {
        /// <summary>
        /// The site, PC and user are optional; null means not recorded.
        /// </summary>
        void AddMemberPicture(int memberId, byte[] image, string siteId = null, int? pcId = null, string userId = null);

        /// <summary>
        /// Duplicate check on name and date of birth, done before CreateMember.
        /// </summary>
        bool CheckMemberExists(string firstNames, string lastName, DateTime DOB);

        /// <summary>
        /// Limits the duplicate check to the given member statuses.
        /// </summary>
        bool CheckMemberExists(string firstNames, string lastName, DateTime DOB, List<string> memberStatuses);

        int CreateMember(Member newMember, string appId);

        bool AddMemberBankAccountDetails(int memberId, string accountName, string accountNumber, string sortCode, string memberReference);

        bool AddUpdateMemberBankAccountDetails(AccountDetails accountDetails);

        bool DoesMemberEmailExist(string emailAddress);

        /// <summary>
        /// Loads a template member from a file for the application, which PopulateTemplateMember
        /// then fills in.
        /// </summary>
        Member GetTemplateMember(string fileName, string appId);

        string GetWebDefaultStatus(string siteId);

        Member PopulateTemplateMember(Member member, string appId);

        Member GetMemberByFirstNameLastNameEmail(string firstName, string lastName, string emailAddress);

        int UpdateMember(Member newMember, string appId);

        List<Member> GetMembersByFirstNameLastNameEmail(string firstName, string lastName, string email);

        Member GetMemberByCardIdAndDOB(string cardId, DateTime dateOfBirth);

        bool isPrimaryMember(int memberId);

        Member GetMemberById(int memberId);

        Member GetFullMemberByLoginId(string loginId);

        Member GetMemberByEmailAddress(string addy);

        /// <summary>
        /// The MustMatch flags decide whether email and date of birth narrow the search.
        /// </summary>
        List<Member> GetMembers(string firstName, string lastName, string emailAddress, bool emailAddressMustMatch, DateTime dateOfBirth, bool dateOfBirthMustMatch);

        /// <summary>
        /// Retrieves MemberID and firstnames, lastnames and loginIDs of all matching emailaddress. firstnames, lastnames and loginIDs are used externally as account holders.
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        List<MemberDetails> GetMembersByEmail(string emailAddress, int maxRows = 0);

        /// <summary>
        /// Gets Count of all matching emailaddress which is used externally as count of account holders.
        /// </summary>
        /// <param name="emailAddress">customer email address for which we want all account holders i.e total members</param>
        /// <returns></returns>
        int GetCountOfMembersAgainstEmailAddress(string emailAddress);

        /// <summary>
        /// Dates on which the member's bank account is collected from.
        /// </summary>
        List<DateTime> GetMemberBankAccountCollectionDates(int memberId);

        List<SubscriptionDuration> GetMemberSubscriptionDurations(int memberId);
    }

}
