/*
 * Declares data-protection storage. It covers create, read, update and delete for agency
 * categories, agencies and communication channels. It also covers member consent checks and lists,
 * parental consent for online services, and privacy-policy signatures. Insert, update and upsert
 * calls return a definition object of the same type. Deactivating an agency, deleting a channel
 * and the member consent and policy writes take a UserTrace.
 */
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
    public interface IDataProtectionData : IBaseDataObject
    {
        DefinedAgencyCategory GetDefinedAgencyCategory(string id);
        List<DefinedAgencyCategory> GetDefinedAgencyCategories();
        /// <summary>
        /// Unlike agencies and channels, which have separate insert and update calls, categories
        /// use a single upsert that returns the resulting category.
        /// </summary>
        DefinedAgencyCategory UpsertDefinedAgencyCategory(DefinedAgencyCategory agencyCategory);
        void DeleteDefinedAgencyCategory(string id);
        DefinedAgency GetDefinedAgency(string id);
        List<DefinedAgency> GetDefinedAgencies();
        List<DefinedAgency> GetDefinedAgenciesWithConsentCount();
        DefinedAgency InsertDefinedAgency(DefinedAgency agency);
        DefinedAgency UpdateDefinedAgency(DefinedAgency agency);
        /// <summary>
        /// Deactivation is a separate call from DeleteDefinedAgency and, unlike that delete, takes
        /// a UserTrace and returns the agency.
        /// </summary>
        DefinedAgency DeactivateDefinedAgency(string id, UserTrace userTrace);
        void DeleteDefinedAgency(string id);
        DefinedCommunicationChannel GetDefinedCommunicationChannel(string id);
        List<DefinedCommunicationChannel> GetDefinedCommunicationChannels();
        List<DefinedCommunicationChannel> GetDefinedCommunicationChannelsWithConsentCount();
        DefinedCommunicationChannel InsertDefinedCommunicationChannel(DefinedCommunicationChannel communicationChannel);
        DefinedCommunicationChannel UpdateDefinedCommunicationChannel(DefinedCommunicationChannel communicationChannel);
        void DeleteDefinedCommunicationChannel(string id, UserTrace userTrace);
        /// <summary>
        /// consentDate is optional and nullable, defaulting to null when omitted.
        /// </summary>
        void UpdateParentalConsentOnlineServices(int memberId, string guardianName, UserTrace userTrace, DateTime? consentDate = null);
        ParentalConsentForOnlineServices GetConsentDetailsForOnlineServices(int memberId);
        void SignPrivacyPolicy(int memberId, DateTime signatureDate, UserTrace userTrace);
        DataProtection.PrivacyPolicy GetPrivacyPolicy(int memberId);
        /// <summary>
        /// Takes the agencies as one string and the channel as one string, and answers with a
        /// single bool.
        /// </summary>
        bool DoesMemberHaveConsent(int memberId, string agencies, string channel);
        List<int> GetMembersWithConsent();
        List<MemberConsentChannel> GetMemberChannels(int memberId);
        List<MemberConsentAgency> GetMemberAgencies(int memberId);
    }
}
