using System;
using System.Collections.Generic;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Pass-through business object over the data protection data layer; every call goes to one
    /// data-layer instance created with this object.
    /// </summary>
    public class DataProtection : BaseBusinessObject, IDataProtection
    {
        private readonly Data.DataProtection _dp = new Data.DataProtection();

        /// <summary>
        /// Defined Agency Category List
        /// </summary>
        public List<DefinedAgencyCategory> DefinedAgencyCategories
        {
            get
            {
                return _dp.GetDefinedAgencyCategories();
            }
            set
            {
                // The category list is read-only; setting it always throws.
                throw new NotSupportedException();
            }
        }

        public DefinedAgencyCategory GetDefinedAgencyCategory(string id)
        {
            return _dp.GetDefinedAgencyCategory(id);
        }

        public DefinedAgency GetDefinedAgency(string id)
        {
            return _dp.GetDefinedAgency(id);
        }

        /// <summary>
        /// Defined Agencies
        /// </summary>
        public List<DefinedAgency> DefinedAgencies
        {
            // Each read queries again, so repeated use in a loop repeats the database call.
            get
            {
                return _dp.GetDefinedAgencies();
            }
        }

        /// <summary>
        /// Get all the defined agencies with consent count
        /// </summary>
        public List<DefinedAgency> GetDefinedAgenciesWithConsentCount
        {
            // Named like a method but exposed as a property, so every read runs the count query.
            get { return _dp.GetDefinedAgenciesWithConsentCount(); }
        }

        /// <summary>
        /// Insert defined agency
        /// </summary>
        /// <param name="agency"></param>
        /// <returns></returns>
        public DefinedAgency InsertDefinedAgency(DefinedAgency agency)
        {
            return _dp.InsertDefinedAgency(agency);
        }

        /// <summary>
        /// Update defined agency
        /// </summary>
        /// <param name="agency"></param>
        public DefinedAgency UpdateDefinedAgency(DefinedAgency agency)
        {
            return _dp.UpdateDefinedAgency(agency);
        }

        /// <summary>
        /// De activate a defined agency
        /// </summary>
        /// <param name="id"></param>
        /// <param name="userTrace"></param>
        /// <returns></returns>
        public DefinedAgency DeactivateDefinedAgency(string id, UserTrace userTrace)
        {
            return _dp.DeactivateDefinedAgency(id, userTrace);
        }

        /// <summary>
        /// Delete a defined agency
        /// </summary>
        /// <param name="id"></param>
        public void DeleteDefinedAgency(string id)
        {
            _dp.DeleteDefinedAgency(id);
        }

        /// <summary>
        /// Get the define communication channel
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DefinedCommunicationChannel GetDefinedCommunicationChannel(string id)
        {
            return _dp.GetDefinedCommunicationChannel(id);
        }

        /// <summary>
        /// Defined Communication Channels
        /// </summary>
        public List<DefinedCommunicationChannel> DefinedCommunicationChannels
        {
            get
            {
                return _dp.GetDefinedCommunicationChannels();
            }
        }

        /// <summary>
        /// Get all the defined communicateion channels with consent count
        /// </summary>
        public List<DefinedCommunicationChannel> GetDefinedCommunicationChannelsWithConsentCount
        {
            // Runs a fresh query on every read, like the agency count property.
            get
            {
                return _dp.GetDefinedCommunicationChannelsWithConsentCount();
            }
        }

        /// <summary>
        /// Insert communication channel
        /// </summary>
        /// <param name="communicationChannel"></param>
        /// <returns></returns>
        public DefinedCommunicationChannel InsertDefinedCommunicationChannel(DefinedCommunicationChannel communicationChannel)
        {
            return _dp.InsertDefinedCommunicationChannel(communicationChannel);
        }

        /// <summary>
        /// Update communication channel
        /// </summary>
        /// <param name="communicationChannel"></param>
        /// <returns></returns>
        public DefinedCommunicationChannel UpdateDefinedCommunicationChannel(DefinedCommunicationChannel communicationChannel)
        {
            return _dp.UpdateDefinedCommunicationChannel(communicationChannel);
        }

        /// <summary>
        /// Delete a defined communication channel
        /// </summary>
        /// <param name="id"></param>
        /// <param name="userTrace"></param>
        public void DeleteDefinedCommunicationChannel(string id, UserTrace userTrace)
        {
            _dp.DeleteDefinedCommunicationChannel(id, userTrace);
        }

        /// <summary>
        /// Update Parental Consent for Online Services
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="guardianName"></param>
        /// <param name="userTrace"></param>
        /// <param name="consentDate"></param>
        public void UpdateParentalConsentOnlineServices(int memberId, string guardianName, UserTrace userTrace,
            DateTime? consentDate = null)
        {
            // A null consentDate is passed on as null; this layer does not choose a default date.
            _dp.UpdateParentalConsentOnlineServices(memberId, guardianName, userTrace, consentDate);
        }

        /// <summary>
        /// Get details of online consents
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        public ParentalConsentForOnlineServices GetConsentDetailsForOnlineServices(int memberId)
        {
            return _dp.GetConsentDetailsForOnlineServices(memberId);
        }

        /// <summary>
        /// Signs Privacy Policies
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="signatureDate"></param>
        /// <param name="userTrace"></param>
        public void SignPrivacyPolicy(int memberId, DateTime signatureDate, UserTrace userTrace)
        {
            _dp.SignPrivacyPolicy(memberId, signatureDate, userTrace);
        }

        /// <summary>
        /// Gets data protection details related to any member
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        public Data.DataProtection.PrivacyPolicy GetPrivacyPolicy(int memberId)
        {
            return _dp.GetPrivacyPolicy(memberId);
        }

        /// <summary>
        /// Does a member has consent for an agency in a channel?
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="agencies"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        public bool DoesMemberHaveConsent(int memberId, string agencies, string channel)
        {
            // agencies and channel are passed on unchanged; how lists in them are read is up to
            // the data layer.
            return _dp.DoesMemberHaveConsent(memberId, agencies, channel);
        }
    }
}
