/*
 * Declares data protection operations over agency categories, agencies and communication channels,
 * plus parental consent for online services, privacy policy signing and a member consent check.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
    public interface IDataProtection
    {
        //Defined Agency Categories
        List<DefinedAgencyCategory> DefinedAgencyCategories { get; }
        DefinedAgencyCategory GetDefinedAgencyCategory(string id);

        //Defined Agencies
        DefinedAgency GetDefinedAgency(string id);
        List<DefinedAgency> DefinedAgencies { get; } 
        /// <summary>
        /// Named like a method but declared as a get-only property, so it is read without
        /// parentheses.
        /// </summary>
        List<DefinedAgency> GetDefinedAgenciesWithConsentCount { get; }
        DefinedAgency InsertDefinedAgency(DefinedAgency agency);
        DefinedAgency UpdateDefinedAgency(DefinedAgency agency);
        /// <summary>
        /// Deactivating an agency and deleting a channel take a UserTrace, while deleting an agency
        /// and the insert and update calls do not.
        /// </summary>
        DefinedAgency DeactivateDefinedAgency(string id, UserTrace userTrace);
        void DeleteDefinedAgency(string id);

        //Defined Communication Channels
        DefinedCommunicationChannel GetDefinedCommunicationChannel(string id);
        List<DefinedCommunicationChannel> DefinedCommunicationChannels { get; } 
        List<DefinedCommunicationChannel> GetDefinedCommunicationChannelsWithConsentCount   {    get; }
        DefinedCommunicationChannel InsertDefinedCommunicationChannel(DefinedCommunicationChannel communicationChannel);
        DefinedCommunicationChannel UpdateDefinedCommunicationChannel(DefinedCommunicationChannel communicationChannel);
        void DeleteDefinedCommunicationChannel(string id, UserTrace userTrace);

        //Online Services
        void UpdateParentalConsentOnlineServices(int memberId, string guardianName, UserTrace userTrace, DateTime? consentDate = null);
        ParentalConsentForOnlineServices GetConsentDetailsForOnlineServices(int memberId);

        void SignPrivacyPolicy(int memberId, DateTime signatureDate, UserTrace userTrace);
        MeldaRen.Core.Data.DataProtection.PrivacyPolicy GetPrivacyPolicy(int memberId);
        /// <summary>
        /// agencies and channel are passed as strings and the answer is a single bool.
        /// </summary>
        bool DoesMemberHaveConsent(int memberId, string agencies, string channel);
    }
}
