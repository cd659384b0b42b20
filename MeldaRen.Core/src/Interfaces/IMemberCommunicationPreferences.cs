/*
 * Declares updates to a member's marketing, booking and course communication preferences, each
 * reporting success as a bool. It also declares one insert-or-update and a batch read.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport;
using System.Collections.Generic;

namespace MeldaRen.Core.Interfaces
{
    public interface IMemberCommunicationPreferences
    {
        bool UpdateMarketingPreferences(MemberCommunicationPreferenceDetails instance);
        bool UpdateBookingCommunicationPreferences(MemberCommunicationPreferenceDetails instance);
        bool UpdateCourseCommunicationPreferences(MemberCommunicationPreferenceDetails instance);
        bool InsertUpdateMemberCommunicationPreferences(MemberCommunicationPreferenceDetails parameters);
        /// <summary>
        /// Reads the preferences for several member ids in one call.
        /// </summary>
        List<MemberCommunicationPreferenceDetails> GetMemberCommunicationPreferences(List<int> memberIds);
    }
}
