using MeldaRen.Core.Transport;
using System.Collections.Generic;
using System.Linq;
using System.Web.Caching;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Caches application details per application id in the process-wide ASP.NET cache, so every
    /// instance in the app domain shares the same entries.
    /// </summary>
    public class CachedApplicationConfigurations : IApplicationConfiguration
    {
        private const string Prefix = "meldaren.core.appconfig";
        private readonly System.Web.Caching.Cache _cache;
        private string _dbName = null;
        private string _serverName = null;
        private string _userId = null;
        private string _password = null;
        private bool _useTrustedSecurity = false;
        private string _applicationName = null;

        public string DbName => _dbName;

        public string ServerName => _serverName;

        public CachedApplicationConfigurations()
        {
            _cache = System.Web.HttpRuntime.Cache;
        }

        public CachedApplicationConfigurations(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
            _cache = System.Web.HttpRuntime.Cache;
        }

        public Core.Transport.Application GetApplicationDetails(string applicationId)
        {
            // The id is upper-cased so that ids differing only by case share one cache entry; a
            // null id throws here.
            string key = Prefix + applicationId.ToUpperInvariant();
            Core.Transport.Application application = _cache.Get(key) as Core.Transport.Application;
            if (application != null)
            {
                return application;
            }
            var appConfigurations = GetApplicationConfigurationData();
            application = appConfigurations.GetApplicationDetails(applicationId);
            // A null result is not inserted, so such ids go back to the data layer on every call.
            if (application != null)
                _cache.Insert(key, application);
            return application;
        }

        private ApplicationConfigurations GetApplicationConfigurationData()
        {
            // Without a server name the data layer is built with its default connection; otherwise
            // the stored connection details are used.
            if (_serverName == null)
                return new ApplicationConfigurations();
            return new ApplicationConfigurations(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
        }

        /// <summary>This method will get the application details</summary>
        /// <param name="applicationId">Mandatory: System Applications Unique Identifier</param>
        /// <returns>Application: Details of the specified application</returns>
        /// <remarks>
        /// <para>Date Created: 24 Sep 2006</para>
        /// </remarks>
        public Core.Transport.Application GetApplicationInfo(string applicationId)
        {
            var application = GetApplicationConfigurationData().GetApplicationDetails(applicationId);
            // A separately loaded object is cleared, so the cached entry for the same id keeps
            // its configurations.
            application.ApplicationConfigurations.Clear();

            return application;
        }

        /// <summary>This method will get the application for a given application id</summary>
        /// <param name="applicationId">Mandatory : unique application id</param>
        /// <param name="areaName">Mandatory : unique area name</param>
        /// <param name="category">Mandatory : unique category link</param>
        /// <returns>List of configuration</returns>
        /// <remarks>
        /// <para>Date Created:  Nov 2006</para>
        /// </remarks>
        public List<AppConfigurationProperty> GetApplicationProperties(string applicationId, string areaName, string category)
        {

            Core.Transport.Application application = GetApplicationDetails(applicationId);

            // First throws when no configuration matches both area name and category.
            var appConfiguration = application.ApplicationConfigurations.First(ac => ac.Name == areaName && ac.Category == category);

            return appConfiguration.AppConfigurationProperties;

        }

        public AppConfigurationProperty GetAppConfigurationProperty(string areaName, string propertyKey, int propertyGroup, string appId, string appCategory)
        {
            var appConfigurationProperties = GetApplicationProperties(appId, areaName, appCategory);
            
            // First throws when no property matches the key and group.
            return appConfigurationProperties.First(acp => acp.PropertyKey == propertyKey && acp.PropertyGroup == propertyGroup);
        }

        public void ClearCache(string appId)
        {
            var keys = new List<string>();

            // Keys are collected first and removed in a second pass so that the cache is not
            // changed while it is being enumerated.
            var enumerator = _cache.GetEnumerator();

            while (enumerator.MoveNext())
            {
                if (enumerator.Key.ToString().StartsWith(Prefix))
                {
                    keys.Add(enumerator.Key.ToString());
                }
            }

            for (int i = 0; i < keys.Count; i++)
            {
                // A null or empty appId clears every application entry; otherwise only the entry
                // for that id, compared in upper case.
                if (string.IsNullOrEmpty(appId) || keys[i] == Prefix + appId.ToUpperInvariant())
                {
                    _cache.Remove(keys[i]);
                }
            }
        }
    }
}
