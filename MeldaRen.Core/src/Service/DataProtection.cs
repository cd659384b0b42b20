/*
 * Exposes data-protection records through IDataProtection: agencies, communication channels,
 * parental consent for online services, and privacy-policy signatures. Every member forwards
 * unchanged to one business-layer DataProtection object owned by this instance, passing its return
 * value straight back. The service adds no checks, conversions or caching, so behaviour on missing
 * ids, nulls or failures is whatever the business layer does.
 */
using MeldaRen.Core.Buisness;
using static MeldaRen.Core.Data.DataProtection;
using MeldaRen.Core.Transport;
using System;
using System.Collections.Generic;


namespace MeldaRen.Core.Service
{
    public class DataProtection : IDataProtection
    {
        /// <summary>
        /// Created with the service, one per service instance; all calls share it.
        /// </summary>
        private Buisness.DataProtection _dp = new Buisness.DataProtection();

     
        /// <summary>
        /// Read through on every access; the service keeps no copy of the list.
        /// </summary>
        public List<DefinedAgencyCategory> DefinedAgencyCategories
        {
            get { return _dp.DefinedAgencyCategories; }
        }
        public DefinedAgencyCategory GetDefinedAgencyCategory(string id)
        {
            return _dp.GetDefinedAgencyCategory(id);
        }

        public DefinedAgency GetDefinedAgency(string id)
        {
            return _dp.GetDefinedAgency(id);
        }
        public List<DefinedAgency> DefinedAgencies
        {
            get { return _dp.DefinedAgencies; }
        }
        /// <summary>
        /// A property rather than a method despite its name, so each read asks the business layer
        /// again.
        /// </summary>
        public List<DefinedAgency> GetDefinedAgenciesWithConsentCount
        {
            get { return _dp.GetDefinedAgenciesWithConsentCount; }
        }
        public DefinedAgency InsertDefinedAgency(DefinedAgency agency)
        {
            return _dp.InsertDefinedAgency(agency);
        }
        public DefinedAgency UpdateDefinedAgency(DefinedAgency agency)
        {
            return _dp.UpdateDefinedAgency(agency);
        }
        /// <summary>
        /// Unlike DeleteDefinedAgency, this takes a UserTrace and returns the agency as the
        /// business layer reports it after the change.
        /// </summary>
        public DefinedAgency DeactivateDefinedAgency(string id, UserTrace userTrace)
        {
            return _dp.DeactivateDefinedAgency(id, userTrace);
        }
        /// <summary>
        /// No UserTrace is passed here, while the channel delete below requires one.
        /// </summary>
        public void DeleteDefinedAgency(string id)
        {
            _dp.DeleteDefinedAgency(id);
        }

        public DefinedCommunicationChannel GetDefinedCommunicationChannel(string id)
        {
            return _dp.GetDefinedCommunicationChannel(id);
        }
        public List<DefinedCommunicationChannel> DefinedCommunicationChannels
        {
            get { return _dp.DefinedCommunicationChannels; }
        }
        public List<DefinedCommunicationChannel> GetDefinedCommunicationChannelsWithConsentCount
        {
            get { return _dp.GetDefinedCommunicationChannelsWithConsentCount; }
        }

        public DefinedCommunicationChannel InsertDefinedCommunicationChannel(DefinedCommunicationChannel communicationChannel)
        {
            return _dp.InsertDefinedCommunicationChannel(communicationChannel);
        }
        public DefinedCommunicationChannel UpdateDefinedCommunicationChannel(DefinedCommunicationChannel communicationChannel)
        {
            return _dp.UpdateDefinedCommunicationChannel(communicationChannel);
        }
        public void DeleteDefinedCommunicationChannel(string id, UserTrace userTrace)
        {
            _dp.DeleteDefinedCommunicationChannel(id, userTrace);
        }

        /// <summary>
        /// A null consentDate is passed on as null; the business layer decides what that means.
        /// </summary>
        public void UpdateParentalConsentOnlineServices(int memberId, string guardianName, UserTrace userTrace, DateTime? consentDate)
        {
            _dp.UpdateParentalConsentOnlineServices(memberId, guardianName, userTrace, consentDate);
        }
        public ParentalConsentForOnlineServices GetConsentDetailsForOnlineServices(int memberId)
        {
            return _dp.GetConsentDetailsForOnlineServices(memberId);
        }

        /// <summary>
        /// The signature date comes from the caller and is not checked here.
        /// </summary>
        public void SignPrivacyPolicy(int memberId, DateTime signatureDate, UserTrace userTrace)
        {
            _dp.SignPrivacyPolicy(memberId, signatureDate, userTrace);
        }
        public PrivacyPolicy GetPrivacyPolicy(int memberId)
        {
            return _dp.GetPrivacyPolicy(memberId);
        }
        /// <summary>
        /// The agencies and channel strings are passed unchanged; their format is set by the
        /// business layer.
        /// </summary>
        public bool DoesMemberHaveConsent(int memberId, string agencies, string channel)
        {
            return _dp.DoesMemberHaveConsent(memberId, agencies, channel);
        }
    }
}
