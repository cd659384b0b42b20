/*
 * Looks up system configuration values by id for one site. Both overloads go through the batch
 * lookup, which asks MeldarenCoreFactory for a cached configuration object and reads each id from
 * it. A failed read of one id becomes an empty string. Failures outside the per-id loop are logged
 * and rethrown.
 */
using System;
using System.Collections.Generic;
using AccessControl.Core;
using AccessControl.Helpers;
using MeldaRen.Core.Data;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.LoyaltyLink.Cryptography;


namespace AccessControl.Managers
{
    public class ConfigManager
    {
        /// <summary>
        /// Passed to the factory on each lookup; if it is null there, the factory builds and
        /// validates the default context from the application settings.
        /// </summary>
        internal DatabaseContext _databaseContext;
        public ISystemConfigurations SystemConfigurationData { get; set; }  
        public string AppId { get; set; }
        public bool UseCache { get; set; }

        internal ConfigManager(DatabaseContext databaseContext, string appId)
        {
            _databaseContext = databaseContext;
            this.AppId = appId;
        }

        /// <summary>
        /// Adds only the UseCache flag to the two-argument constructor.
        /// </summary>
        internal ConfigManager(DatabaseContext databaseContext, string appId, bool useCache)
            : this(databaseContext, appId)
        {
            this.UseCache = useCache;

        }

        /// <summary>
        /// Wraps the id in a one-item list, e.g. "X" becomes ["X"]. The batch call adds an entry
        /// for every id it reads, so the value read for "X" is returned, and null comes back only
        /// when the key is absent.
        /// </summary>
        public string GetSystemConfigurationValue(string siteId, string id)
        {
            Dictionary<string, string> values = GetSystemConfigurationValue(siteId, new List<string> { id });

            if (values.ContainsKey(id))
            {
                return values[id];
            }
            return null;
        }

        /// <summary>
        /// Gets a fresh cached configuration object on each call and reads the ids in list order.
        /// An invalid database context makes the factory throw before any id is read; that error is
        /// logged and rethrown with throw;, which keeps the original stack trace.
        /// </summary>
        internal Dictionary<string, string> GetSystemConfigurationValue(string siteId, List<string> ids)
        {
            LogHelper log = new LogHelper();

            try
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                CachedSystemConfigurations cacheSystemConfiguration = MeldarenCoreFactory.GetCachedSystemConfigurations(_databaseContext, siteId);

                foreach (string id in ids)
                {
                    string value = "";

                    try
                    {
                        cacheSystemConfiguration.TryGetValue(id, out value);
                    }
                    catch (Exception ex)
                    {
                        // When the lookup throws, the id comes back as an empty string; a repeated
                        // id in ids makes Dictionary.Add raise on the duplicate key.
                        value = "";
                    }

                    values.Add(id, value);
                }

                return values;
            }
            catch (Exception ex)
            {
                log.Log(LogHelper.LogLevels.Error, ex.Message);
                throw;
            }
        }
    }
}
