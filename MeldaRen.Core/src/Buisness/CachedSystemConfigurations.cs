using MeldaRen.Core.Transport;
using System.Collections.Generic;
using System.Linq;
using System.Web.Caching;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// The dictionary maps system configuration ids to values for one site, filled from the shared
    /// ASP.NET cache in the constructors.
    /// </summary>
    public class CachedSystemConfigurations : Dictionary<string,string>
    {
        string _dbName;
        string _serverName;
        string _userId;
        string _password;
        bool _useTrustedSecurity;
        string _applicationName;

        private Data.SystemConfigurations _systemConfigurations;

        private System.Web.Caching.Cache _cache
        {
            get
            {
                return System.Web.HttpRuntime.Cache;
            }
        }

        public CachedSystemConfigurations()
        {
        }

        /// <summary>
        /// Removes every cached site configuration list, for all sites, not only the site this
        /// instance was built for.
        /// </summary>
        public void ClearCache()
        {
            var keys = new List<string>();

            var enumerator = _cache.GetEnumerator();

            while(enumerator.MoveNext())
            {
                if (enumerator.Key.ToString().StartsWith(Prefix))
                {
                    keys.Add(enumerator.Key.ToString());
                }
            }

            for (int i = 0; i < keys.Count; i++)
            {
                _cache.Remove(keys[i]);
            }
        }

        /// <summary>
        /// This prefix also starts with the text of the application configuration prefix's root, so
        /// the two caches are told apart only by what follows it.
        /// </summary>
        private const string Prefix = "meldaren.core.systemconfig.site";
        private List<SystemConfigurationDetails> GetSiteConfigurationValues(string siteId)
        {
            // The site id is upper-cased so that ids differing only by case share one cache entry;
            // a null id throws here.
            string key = Prefix + siteId.ToUpperInvariant();
            List<SystemConfigurationDetails> systemConfigList = _cache.Get(key) as List<SystemConfigurationDetails>;
            if (systemConfigList != null)
            {
                return systemConfigList;
            }
            var systemConfigurations = GetSystemConfigurationsData();
            systemConfigList = systemConfigurations.GetSiteConfigurationValues(siteId);
            // The list is cached as is, so each instance reads the same shared list object.
            _cache.Insert(key, systemConfigList);
            return systemConfigList;
        }

        public CachedSystemConfigurations(string siteId)
        {
            var configList = GetSiteConfigurationValues(siteId);
            foreach (var details in configList)
            {
                // A duplicate id in the list replaces the earlier value, so the last entry wins
                // instead of Add throwing.
                if (ContainsKey(details.SystemConfigurationId))
                {
                    Remove(details.SystemConfigurationId);
                }
                Add(details.SystemConfigurationId, details.Value);
            }
        }

        /// <summary>
        /// The requested ids are not used; all values for the site are loaded, the same as the
        /// single-argument constructor.
        /// </summary>
        public CachedSystemConfigurations(string siteId, params string[] systemConfigurationIds)
        {
            var configList = GetSiteConfigurationValues(siteId);
            foreach (var details in configList)
            {
                if (ContainsKey(details.SystemConfigurationId))
                {
                    Remove(details.SystemConfigurationId);
                }
                Add(details.SystemConfigurationId, details.Value);
            }
        }


        public CachedSystemConfigurations(
            string siteId, string dbName, string serverName, string userId,
            string password, bool useTrustedSecurity, string applicationName,
            params string[] SystemConfigurationIds
            )
        {
            // The connection details must be set before the cache lookup, because a cache miss
            // builds the data layer from them.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;

            var configList = GetSiteConfigurationValues(siteId);

            foreach (var details in configList)
            {
                if (ContainsKey(details.SystemConfigurationId))
                {
                    Remove(details.SystemConfigurationId);
                }
                Add(details.SystemConfigurationId, details.Value);

            }
        }

        /// <summary>
        /// Nothing in this class assigns the field, so each call builds a new data-layer object.
        /// </summary>
        internal Data.SystemConfigurations GetSystemConfigurationsData()
        {
            if (_systemConfigurations == null)
            {
                if (_serverName == null)
                {
                    return new Data.SystemConfigurations();
                }

                return new Data.SystemConfigurations(
                    _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }

            return _systemConfigurations;
        }

        /// <summary>
        /// Gets the system configuration value from the specified System configuration id.
        /// </summary>
        /// <param name="systemConfigurationId">The System Configuration</param>
        /// <returns>System.String.</returns>
        /// <remarks>
        /// <para>Date Created: July 16, 2012.</para>
        /// </remarks>
        public string GetValueFromID(string systemConfigurationId)
        {
            // Returns an empty string for an unknown id, never null.
            string val;
            string value = string.Empty;
            if (TryGetValue(systemConfigurationId, out val))
                value = val;
            return value;
        }

        /// <summary>
        /// This method will get the System Configuration Value for a particular key and configuration id  
        /// </summary>
        /// <param name="configName">Mandatory: System Configuration Key</param>
        /// <param name="siteId">Mandatory: Id of the Configuration like Site Id</param>
        /// <returns>String: System Configuration Value</returns>
        /// <remarks>
        /// <para>Date Created: March 11, 2005</para>
        /// </remarks>
        public string GetConfigurationValue(string configName, string siteId)
        {
            // Reads straight through the data layer on each call and neither uses nor fills the
            // cache.
            Data.SystemConfigurations systemConfigurations = new Data.SystemConfigurations();

            return systemConfigurations.GetConfigurationValue(configName, siteId);
        }

        /// <summary>This method will get the System Configuration Value for a particular key and configuration id  </summary>
        /// <param name="siteId">Mandatory: Id of the Configuration like Site Id</param>
        /// <returns>String: System Configuration Value</returns>
        /// <remarks>
        /// <para>Date Created: March 11, 2005</para>
        /// </remarks>
        public string GetConfigurationValue(string dbName, string serverName, string userId, string password,   string configName, string siteId)
        {
            using (var systemConfigurations = new Data.SystemConfigurations(dbName, serverName, userId, password))
            {
                return systemConfigurations.GetConfigurationValue(configName, siteId);
            }
        }

        /// <summary>
        /// This method will get the System Configuration List for a particular key 
        /// </summary>
        /// <param name="configName">Mandatory: System Configuration Key</param>
        /// <returns>List of SystemConfigurationDetails: List of SystemConfigurationDetails</returns>
        /// <remarks>
        /// <para>Date Created: 17 Jan 2008</para>
        /// </remarks>
        public List<SystemConfigurationDetails> GetConfigurationsForAllSites(string configName)
        {
            Data.SystemConfigurations systemConfigurations = new Data.SystemConfigurations();
            return systemConfigurations.GetConfigurationList(null, configName);
        }
    }
}
