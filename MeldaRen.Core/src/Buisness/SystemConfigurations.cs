/*
 * Loads a site's configuration values from the data layer into a string-to-string dictionary keyed
 * by configuration ID, so callers can read them with GetValueFromID. Each loading constructor asks
 * a MeldaRen.Core.Data.SystemConfigurations object for the site's values and copies them in. The
 * longest constructor first records database connection settings, and GetSystemConfigurationsData
 * uses those settings to choose how the data object is built. The GetConfigurationValue overloads
 * and GetConfigurationsForAllSites ignore the loaded dictionary and query a fresh data object on
 * every call.
 */
using System;
using System.Collections.Generic;


using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// The base constructor is called without a comparer, so keys use the default string comparison
    /// and are case-sensitive: "Theme" and "theme" are separate entries.
    /// </summary>
    public class SystemConfigurations : Dictionary<String, String>
    {
        private string _dbName;
        /// <summary>
        /// The connection settings are set only by the longest constructor; while _serverName stays
        /// null, GetSystemConfigurationsData builds a data object with its default constructor.
        /// </summary>
        private string _serverName;
        private string _userId;
        private string _password;
        private Boolean _useTrustedSecurity;
        private string _applicationName;
        /// <summary>
        /// When this field is non-null, GetSystemConfigurationsData returns it instead of building
        /// a new data object.
        /// </summary>
        private MeldaRen.Core.Data.SystemConfigurations _systemConfigurations;
    
        /// <summary>
        /// Creates an empty dictionary without touching the database.
        /// </summary>
        public SystemConfigurations()
            : base()
        { }
        /// <summary>
        /// Loads every configuration value stored for siteID through a data object made with the
        /// default constructor.
        /// </summary>
        public SystemConfigurations(String siteID)
            : base()
        {
            MeldaRen.Core.Data.SystemConfigurations _systemConfigurations = new MeldaRen.Core.Data.SystemConfigurations();
            List<SystemConfigurationDetails> _details = _systemConfigurations.GetSiteConfigurationValues(siteID);
            foreach (SystemConfigurationDetails _tempDetail in _details)
            {
                // Removing before adding keeps Add from throwing on a repeated ID, so the last
                // value wins: details ("A","1") then ("A","2") leave A mapped to "2".
                if (ContainsKey(_tempDetail.SystemConfigurationId))
                {
                    Remove(_tempDetail.SystemConfigurationId);
                }
                Add(_tempDetail.SystemConfigurationId, _tempDetail.Value);
            } //for
        }
        
        public SystemConfigurations(String siteID, params String[] SystemConfigurationIds)
            : base()
        {
            MeldaRen.Core.Data.SystemConfigurations _systemConfigurations = new MeldaRen.Core.Data.SystemConfigurations();
            List<SystemConfigurationDetails> _details = _systemConfigurations.GetSiteConfigurationValues(siteID);
            foreach (SystemConfigurationDetails _tempDetail in _details)
            {
                if (ContainsKey(_tempDetail.SystemConfigurationId))
                {
                    Remove(_tempDetail.SystemConfigurationId);
                }
                Add(_tempDetail.SystemConfigurationId, _tempDetail.Value);
            } //for
        }

        /// <summary>
        /// The connection fields must be assigned before GetSystemConfigurationsData is called,
        /// because that method reads _serverName to decide which data constructor to use.
        /// </summary>
        public SystemConfigurations(string siteID, string dbName, string serverName, string userId, string password, Boolean useTrustedSecurity, string applicationName, params string[] SystemConfigurationIds)
            : base()
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
            MeldaRen.Core.Data.SystemConfigurations _systemConfigurations = GetSystemConfigurationsData();
            List<SystemConfigurationDetails> _details = _systemConfigurations.GetSiteConfigurationValues(siteID);
            foreach (SystemConfigurationDetails _tempDetail in _details)
            {
                if (ContainsKey(_tempDetail.SystemConfigurationId))
                {
                    Remove(_tempDetail.SystemConfigurationId);
                }
                Add(_tempDetail.SystemConfigurationId, _tempDetail.Value);
            } //for
        }

        /// <summary>
        /// Returns the cached data object if one is set; otherwise it builds a new one on each
        /// call, using the stored connection details only when _serverName is non-null.
        /// </summary>
        internal MeldaRen.Core.Data.SystemConfigurations GetSystemConfigurationsData()
        {
            if (this._systemConfigurations == null)
            {
                if (this._serverName == null)
                    return new MeldaRen.Core.Data.SystemConfigurations();
                else
                    return new MeldaRen.Core.Data.SystemConfigurations(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            else
                return this._systemConfigurations;
        }

        /// <summary>
        /// Returns String.Empty for an unknown ID instead of throwing as the indexer would. A null
        /// ID still throws ArgumentNullException from TryGetValue.
        /// </summary>
        public String GetValueFromID(String SystemConfigurationId)
        {
            string _result;
            String _returnValue = String.Empty;
            if (TryGetValue(SystemConfigurationId, out _result))
            {
                _returnValue = _result;
            } //if

            return _returnValue; 
        }


        /// <summary>
        /// Gets a configured value for the given site
        /// </summary>
        /// <param name="configName"></param>
        /// <param name="siteID"></param>
        /// <returns></returns>
        public String GetConfigurationValue(String configName, String siteID)
        {
            // Reads straight from the data layer, so a value changed after this object was loaded
            // is still seen.
            MeldaRen.Core.Data.SystemConfigurations _systemConfigurations = new MeldaRen.Core.Data.SystemConfigurations();
            return _systemConfigurations.GetConfigurationValue(configName, siteID);
        }

        /// <summary>
        /// Gets a configured value for the given site from a stratified database
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        /// <param name="configName"></param>
        /// <param name="siteID"></param>
        /// <returns></returns>
        public String GetConfigurationValue(String dbName, String serverName, String userId, String password, String configName, String siteID)
        {
            // The using block disposes the data object once the value has been read.
            using (MeldaRen.Core.Data.SystemConfigurations _systemConfigurations = new MeldaRen.Core.Data.SystemConfigurations(dbName, serverName, userId, password))
            {
                return _systemConfigurations.GetConfigurationValue(configName, siteID);
            }
        }

        /// <summary>
        /// Stratify Cross-Site variant of GetConfigurationValue
        /// </summary>
        /// <param name="configName"></param>
        /// <returns></returns>
        public List<SystemConfigurationDetails> GetConfigurationsForAllSites(String configName)
        {
            // Passes null where a site ID would go.
            MeldaRen.Core.Data.SystemConfigurations _systemConfigurations = new MeldaRen.Core.Data.SystemConfigurations();
            return _systemConfigurations.GetConfigurationList(null, configName);
        }
    }
}
