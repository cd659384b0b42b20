/*
 * Business-layer wrapper that stores database connection settings and forwards
 * marketing-preference updates to the data-layer MarketingPreferences.
 * MarketingPreferencesParameters carries the member id and UnsubscribeEmail value that the update
 * takes.
 */
using MeldaRen.Core.Data;
using MeldaRen.Core.Buisness.BaseObjects;

namespace MeldaRen.Core.Buisness
{
    #region MarketingPreferences : IMarketingPreferences
    public class MarketingPreferences : IMarketingPreferences
    {
        #region Fields (6)

        /// <summary>
        /// Settings are fixed at construction; only DbName and ServerName are exposed.
        /// </summary>
        private string dbName;
        private string serverName;
        private string userId;
        private string password;
        private bool useTrustedSecurity;
        private string applicationName;

        #endregion Fields

        #region Properties (2)

        public string DbName
        {
            get { return dbName; }
        }

        public string ServerName
        {
            get { return serverName; }
        }

        #endregion Properties

        #region Constructors (1)

        public MarketingPreferences(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            this.dbName = dbName;
            this.serverName = serverName;
            this.userId = userId;
            this.password = password;
            this.useTrustedSecurity = useTrustedSecurity;
            this.applicationName = applicationName;
        }

        #endregion Constructors

        #region Methods (1)

        /// <summary>
        /// Builds a new data object from the stored settings on every call and returns its result
        /// unchanged; no connection is kept between calls.
        /// </summary>
        public bool UpdateMarkettingPreferences(MarketingPreferencesParameters parameters)
        {
            MeldaRen.Core.Data.IMarketingPreferences marketingPrefenceDataObj = new MeldaRen.Core.Data.MarketingPreferences(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
            return marketingPrefenceDataObj.UpdateMarkettingPreferences(parameters);
        }

        #endregion Methods
    }
    #endregion
}

namespace MeldaRen.Core.Buisness
{
    #region MarketingPreferencesParameters
    /// <summary>
    /// Plain settable carrier with a parameterless constructor, so callers can fill it with an
    /// object initializer.
    /// </summary>
    public class MarketingPreferencesParameters
    {
        #region Properties (2)

        public int MemberId { get; set; }

        public bool UnsubscribeEmail { get; set; }
        #endregion Properties

        #region Constructors (1)

        public MarketingPreferencesParameters()
        {
        }

        #endregion Constructors
    }
    #endregion
}
