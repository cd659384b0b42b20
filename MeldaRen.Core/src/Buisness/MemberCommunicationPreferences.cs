/*
 * Passes member communication-preference reads and updates through to the data-layer class of the
 * same name. Every call builds a fresh data object through
 * GetMemberCommunicationPreferenceDataInstance, which uses the stored connection string when one
 * was given and the data class's parameterless constructor otherwise. No data object is kept
 * between calls.
 */
using System.Collections.Generic;
using MeldaRen.Core.Data;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
    public class MemberCommunicationPreferences : IMemberCommunicationPreferences
    {
        private string _connectionString;

        public MemberCommunicationPreferences()
        {

        }

        public MemberCommunicationPreferences(string connectionString)
        {
            this._connectionString = connectionString;
        }

        public bool UpdateMarketingPreferences(MemberCommunicationPreferenceDetails instance)
        {
            return GetMemberCommunicationPreferenceDataInstance().UpdateMarketingPreferences(instance);
        }
        public bool UpdateBookingCommunicationPreferences(MemberCommunicationPreferenceDetails instance)
        {
            var memberCommunicationPreferenceDataInstance = GetMemberCommunicationPreferenceDataInstance();
            return memberCommunicationPreferenceDataInstance.UpdateBookingCommunicationPreferences(instance);
        }

        public bool UpdateCourseCommunicationPreferences(MemberCommunicationPreferenceDetails instance)
        {
            var memberCommunicationPreferenceDataInstance = GetMemberCommunicationPreferenceDataInstance();
            return memberCommunicationPreferenceDataInstance.UpdateCourseCommunicationPreferences(instance);
        }

        public List<MemberCommunicationPreferenceDetails> GetMemberCommunicationPreferences(List<int> memberIds)
        {
            return GetMemberCommunicationPreferenceDataInstance().GetMemberCommunicationPreferences(memberIds);
        }

        /// <summary>
        /// Both calls always run, marketing first through its own fresh data object, then the
        /// combined insert or update; the result is true only when both succeed.
        /// </summary>
        public bool InsertUpdateMemberCommunicationPreferences(MemberCommunicationPreferenceDetails instance)
        {
            var memberCommunicationPreferenceDataInstance = GetMemberCommunicationPreferenceDataInstance();
            bool success = UpdateMarketingPreferences(instance);
            bool communicationPrefSuccess = memberCommunicationPreferenceDataInstance.InsertUpdateMemberCommunicationPreferences(instance);
            return communicationPrefSuccess & success;
        }

        private MeldaRen.Core.Data.MemberCommunicationPreferences GetMemberCommunicationPreferenceDataInstance()
        {
            // An empty string counts as null here, so the parameterless data constructor is used.
            if (string.IsNullOrEmpty(_connectionString))
            {
                return new MeldaRen.Core.Data.MemberCommunicationPreferences();
            }
            else
            {
                return new MeldaRen.Core.Data.MemberCommunicationPreferences(this._connectionString);
            }
        }
    }
}
