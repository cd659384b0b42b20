using System.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Buisness;

namespace MeldaRen.Core.Data
{
    class MarketingPreferences : BaseDataObject, IMarketingPreferences
    {
        public MarketingPreferences()
        {
        }

        /// <param name="dbName">Name of the db.</param>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="password">The password.</param>
        /// <param name="useTrustedSecurity">if set to <c>true</c> [use trusted security].</param>
        /// <param name="applicationName">Name of the application.</param>
        internal MarketingPreferences(string dbName, string serverName, string userId, string password,
            bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
        } 

        /// <summary>
        /// Parameters are not reset first, so any left from an earlier call on this instance stay
        /// in the list.
        /// </summary>
        public bool UpdateMarkettingPreferences(MarketingPreferencesParameters parameters)
        {
            SetInputParameter("MemberId", SqlDbType.Int, parameters.MemberId);
            // Unsubscribing sends 1; staying subscribed sends 0.
            SetInputParameter("EmailInd", SqlDbType.TinyInt, parameters.UnsubscribeEmail?1:0);

            var updated = ExecuteNonQuery("GCUSP_UpdateMarketingPrefernces");
            return updated > 0;
        }

    }
}
