/*
 * Reads application configuration through an IApplicationConfiguration, choosing a cached or
 * uncached source when the helper is constructed, and answers key lookups against it. Every
 * configuration lookup goes through GetAppConfigurations, which returns an Application whose
 * ApplicationConfigurations (named areas) each hold AppConfigurationProperties. The queries
 * flatten these into area and property pairs and match keys, area names and groups
 * case-insensitively by lower-casing both sides. The string lookups log failures and fall back to
 * an empty string or a default, while GetProperty and the list lookups rethrow. The site, price
 * level, subscription and activity methods ignore that source and delegate to a new data object on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Errors;
using SubscriptionType = MeldaRen.Core.Transport.ResultObjects.SubscriptionType;

namespace MeldaRen.Core.HelperClasses
{
    public class AppConfigHelper : IAppConfigHelper
    {
        /// <summary>
        /// This is the only shared state. Whichever constructor runs sets it once, and only
        /// GetAppConfigurations and ClearCache read it.
        /// </summary>
        private IApplicationConfiguration _applicationConfiguration;
        /// <summary>
        /// Uses cached application configurations when the configuration file asks for it
        /// </summary>
        public AppConfigHelper()
        {
            // Caching stays off unless the settings file exists and reports UseConfigCache. A
            // failure while loading that file is swallowed, so the helper falls back to the
            // uncached source.
            bool useCache = false;
            if (MeldaRen.Core.LoyaltyLink.Configuration.appConfig.ConfigExists("MWSConfig.config"))
            {
                try
                {
                    useCache = MeldaRen.Core.LoyaltyLink.Configuration.appConfig.LoadDetails("MWSConfig.config").UseConfigCache;
                }
                catch { }
            }

            Init(useCache);
        }

        /// <summary>
        /// To use cached application configurations or uncached ones
        /// </summary>
        public AppConfigHelper(bool useCache)
        {
            Init(useCache);
        }


        /// <summary>
        /// These two constructors pass the given connection details straight to an uncached source
        /// and bypass Init, so caching never applies and ClearCache does nothing. This first one
        /// uses trusted security off and no application name.
        /// </summary>
        public AppConfigHelper(string dbName, string serverName, string userId, string password)
        {
            _applicationConfiguration = new ApplicationConfigurations(dbName, serverName, userId, password, false, null);
        }
        public AppConfigHelper(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _applicationConfiguration = new ApplicationConfigurations(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
        }

        /// <summary>
        /// The implementation is picked once here. ClearCache only has an effect when the cached
        /// one is chosen.
        /// </summary>
        private void Init(bool useCache)
        {
            if (useCache)
            {
                _applicationConfiguration = new CachedApplicationConfigurations();
            }
            else
            {
                _applicationConfiguration = new ApplicationConfigurations();
            }
        }

        /// <summary>
        /// This and the lookups down to IsPartyActivityExistsInSites each create a new data object
        /// per call and do not use the configuration source.
        /// </summary>
        public List<Sites> GetAllSites()
        {
            return new Sites().GetAllSitesWithoutModules();
        }

        public List<PriceLevelsInfo> GetAllPriceLevels()
        {
            return new PriceLevels().GetAllPriceLevels(null);
        }
        public string GetDefaultPriceLevelId(string siteId)
        {
            return new PriceLevels().GetDefaultPriceLevelId(siteId);
        }

        public List<SubscriptionType> GetAllSubscriptionTypes()
        {
            return new MeldaRen.Core.Data.Subscriptions().GetAllSubscriptionTypes();
        }

        public List<Activity> GetAllPartyWebBookableActivies(string onlineSites)
        {
            return new MeldaRen.Core.Data.Activities().GetAllPartyWebBookableActivies(onlineSites);
        }

        public List<Activity> GetAllWebBookableActivies(string onlineSites)
        {
            return new MeldaRen.Core.Data.Activities().GetAllWebBookableActivies(onlineSites);
        }

        public bool IsActivityExistsInSites(string onlineSites, string activityId)
        {
            return new MeldaRen.Core.Data.Activities().IsActivityExistsInSites(onlineSites, activityId);
        }

        public bool DoesActivityExist(string activityId)
        {
            return new MeldaRen.Core.Data.Activities().DoesActivityExist(activityId);
        }

        public bool IsPartyActivityExistsInSites(string onlineSites, string activityId)
        {
            return new MeldaRen.Core.Data.Activities().IsPartyActivityExistsInSites(onlineSites, activityId);
        }

        /// <summary>
        /// Get the value from the configuration for the passed key where area name is blank
        /// </summary>
        /// <param name="configKey">The key</param>
        /// <returns>The value for the passed key</returns>
        public string GetWebConfigValue(string configKey, string appId)
        {
            return GetWebConfigValue(configKey, string.Empty, appId);
        }

        /// <summary>
        /// Looks the key up in any area and converts a non-empty value with Convert.ChangeType. For
        /// example, "30" with T as int gives 30. A missing or empty value returns defaultValue, but
        /// a value that cannot be converted makes ChangeType throw, and that is not caught here.
        /// </summary>
        public T GetWebConfigValue<T>(string configKey, string appId, T defaultValue)
        {
            string value = GetWebConfigValue(configKey, string.Empty, appId);
            if (!string.IsNullOrEmpty(value))
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            return defaultValue;
        }

        /// <summary>
        /// Works the same as the overload above, but restricts the search to one area when areaName
        /// is not empty.
        /// </summary>
        public T GetWebConfigValue<T>(string configKey, string areaName, string appId, T defaultValue)
        {
            string value = GetWebConfigValue(configKey, areaName, appId);
            if (!string.IsNullOrEmpty(value))
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            return defaultValue;
        }


        /// <summary>
        /// With an empty areaName the key is matched in every area and the first hit in enumeration
        /// order wins; otherwise both the area name and the key must match. Comparisons are
        /// case-insensitive through ToLower, so "PageSize" finds "pagesize". A missing key, an
        /// empty value, a null application or any logged exception all return the empty string, so
        /// callers cannot tell these cases apart.
        /// </summary>
        public string GetWebConfigValue(string configKey, string areaName, string appId)
        {

            string str = string.Empty;

            Application app = null;
            
            try
            {
                app = GetAppConfigurations(appId);
                if (app != null)
                {
                    if (app.ApplicationConfigurations != null && app.ApplicationConfigurations.Count > 0)
                    {
                        // The inner query pairs each property with its owning area so the filter
                        // can test the area name. FirstOrDefault yields null when nothing matches.
                        var tmpValue =
                            (from a in
                                 (from appconfigs in app.ApplicationConfigurations
                                  from d in appconfigs.AppConfigurationProperties
                                  select new { c = appconfigs, d })
                             where
                             ((string.IsNullOrEmpty(areaName) && a.d.PropertyKey.ToLower() == configKey.ToLower()) ||
                              (!string.IsNullOrEmpty(areaName) && areaName.ToLower() == a.c.Name.ToLower() && a.d.PropertyKey.ToLower() == configKey.ToLower()))
                             select a.d).FirstOrDefault();


                        if (tmpValue != null)
                        {
                            if (!string.IsNullOrEmpty(tmpValue.PropertyValue))
                            {
                                return tmpValue.PropertyValue;
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetWebConfigValue", ex);
            }
            return str;
        }

        /// <summary>
        /// Adds a property-group filter, but only in the named-area branch. With an empty areaName
        /// the group is ignored and the first matching key in any area is returned.
        /// </summary>
        public string GetWebConfigValue(string configKey, string areaName, string appId, int propertyGroup)
        {
            string str = string.Empty;

            Application app = null;
            try
            {
                app = GetAppConfigurations(appId);

                if (app != null)
                {
                    if (app.ApplicationConfigurations != null && app.ApplicationConfigurations.Count > 0)
                    {
                        var tmpValue =
                            (from a in
                                 (from appconfigs in app.ApplicationConfigurations
                                  from d in appconfigs.AppConfigurationProperties
                                  select new { c = appconfigs, d })
                             where
                             ((string.IsNullOrEmpty(areaName) && a.d.PropertyKey.ToLower() == configKey.ToLower()) ||
                              (!string.IsNullOrEmpty(areaName) && areaName.ToLower() == a.c.Name.ToLower() && a.d.PropertyKey.ToLower() == configKey.ToLower() && a.d.PropertyGroup == propertyGroup))
                             select a.d).FirstOrDefault();


                        if (tmpValue != null)
                        {
                            if (!string.IsNullOrEmpty(tmpValue.PropertyValue))
                            {
                                return tmpValue.PropertyValue;
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetWebConfigValue", ex);
            }
            return str;
        }

        /// <summary>
        /// Resolves the group whose "AppId" property equals appName, then reads configKey from that
        /// group.
        /// </summary>
        public string GetWebConfigValue(string configKey, string areaName, string appId, string appName)
        {
            return GetWebConfigValueByPropertyKeyAndGroup(configKey, areaName, appId, appName, "AppId");
        }

        public string GetWebConfigValueByPropertyKeyAndGroup(string configKey, string areaName, string appId, string propertyValue, string propertyKey)
        {
            string siteId;
            return GetWebConfigValueByPropertyKeyAndGroup(configKey, areaName, appId, propertyValue, propertyKey, out siteId);
        }

        /// <summary>
        /// Works in two passes. First it finds the PropertyGroup of the property in areaName whose
        /// key is propertyKey and whose value is propertyValue; then it looks up configKey within
        /// that same area and group. For example, if area "Payments" holds AppId=web in group 3,
        /// asking for "Timeout" with ("web", "AppId") reads Timeout from group 3. siteId gets the
        /// found property's SiteId only when a non-empty value is returned; otherwise it stays "".
        /// </summary>
        public string GetWebConfigValueByPropertyKeyAndGroup(string configKey, string areaName, string appId, string propertyValue, string propertyKey, out string siteId)
        {
            string str = string.Empty;
            siteId = "";
            Application app = null;
            try
            {
                app = GetAppConfigurations(appId);

                if (app != null)
                {
                    if (app.ApplicationConfigurations != null && app.ApplicationConfigurations.Count > 0)
                    {
                        // When no property matches, or areaName is empty, FirstOrDefault over ints
                        // gives 0, so the second query then looks in group 0 of the area. With an
                        // empty areaName the second query ignores the group altogether.
                        int groupId =
                            (from a in
                                 (from appconfigs in app.ApplicationConfigurations
                                  from d in appconfigs.AppConfigurationProperties
                                  select new { c = appconfigs, d })
                             where
                             (!string.IsNullOrEmpty(areaName) &&
                              areaName.ToLower() == a.c.Name.ToLower() && a.d.PropertyKey.ToLower() == propertyKey.ToLower() && a.d.PropertyValue.ToLower() == propertyValue.ToLower())
                             select a.d.PropertyGroup).FirstOrDefault();

                        var tmpValue =
                            (from a in
                                 (from appconfigs in app.ApplicationConfigurations
                                  from d in appconfigs.AppConfigurationProperties
                                  select new { c = appconfigs, d })
                             where
                             ((string.IsNullOrEmpty(areaName) && a.d.PropertyKey.ToLower() == configKey.ToLower()) ||
                              (!string.IsNullOrEmpty(areaName) && areaName.ToLower() == a.c.Name.ToLower() && a.d.PropertyKey.ToLower() == configKey.ToLower() && a.d.PropertyGroup == groupId))
                             select a.d).FirstOrDefault();


                        if (tmpValue != null)
                        {
                            if (!string.IsNullOrEmpty(tmpValue.PropertyValue))
                            {
                                siteId = tmpValue.SiteId;
                                return tmpValue.PropertyValue;
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetWebConfigValueByPropertyKeyAndGroup", ex);

            }
            return str;
        }






        /// <summary>
        /// Area names are lower-cased before Contains runs, but the keys are compared as given, so
        /// only lower-case entries in keys can match. For example, "eventlog" finds an area named
        /// "EventLog", but "EventLog" does not.
        /// </summary>
        public List<AppConfiguration> GetListOfWebConfigValues(string[] keys, string appId)
        {

            return GetListOfWebConfigValues(c => keys.Contains(c.Name.ToLower()), appId);

        }

        /// <summary>
        /// Each filter is skipped when it is empty or null, so passing no areaName, category or
        /// parentArea returns every area. The result is null, not an empty list, when the
        /// application is missing or nothing matches.
        /// </summary>
        public List<AppConfiguration> GetListOfWebConfigValues(string areaName, string category, string appId, int? parentArea = null)
        {

            List<AppConfiguration> list = null;

            Application app = null;
            try
            {
                app = GetAppConfigurations(appId);

                if (app != null)
                {
                    if (app.ApplicationConfigurations != null && app.ApplicationConfigurations.Count > 0)
                    {
                        var childConfigs = from c in app.ApplicationConfigurations
                                           where
                                           (string.IsNullOrEmpty(areaName) || c.Name.ToLower() == areaName.ToLower()) &&
                                           (string.IsNullOrEmpty(category) || c.Category.ToLower() == category.ToLower()) &&
                                           (parentArea != null && c.ParentArea == parentArea || parentArea == null)
                                           select c;

                        if (childConfigs.Count() > 0)
                        {
                            list = childConfigs.ToList();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// Takes the first property whose key matches case-insensitively and converts its value to
        /// T. When no key matches, reading PropertyValue from the null result throws; that
        /// exception, like a failed conversion, is logged and answered with defaultValue.
        /// </summary>
        public T GetPropertyValue<T>(List<AppConfigurationProperty> properties, string keytoMatch, T defaultValue)
        {

            try
            {


                return (T)Convert.ChangeType(properties.FirstOrDefault(c => c.PropertyKey.ToLower() == keytoMatch.ToLower()).PropertyValue, typeof(T));
            }
            catch (Exception ex)
            {
                AppException.LogError(string.Format("Error in GetPropertyValue for key '{0}'", keytoMatch), ex);
                return defaultValue;
            }
        }

        /// <summary>
        /// Works like GetPropertyValue, but parses the value as a member name of enumType with
        /// Enum.Parse, which is case-sensitive, and then casts the result to T. If T does not fit
        /// enumType, the cast fails, and that failure is logged and answered with defaultValue.
        /// </summary>
        public T GetPropertyEnumValue<T>(Type enumType, List<AppConfigurationProperty> properties, string keytoMatch, T defaultValue)
        {

            try
            {


                return (T)Enum.Parse(enumType, properties.FirstOrDefault(c => c.PropertyKey.ToLower() == keytoMatch.ToLower()).PropertyValue);
            }
            catch (Exception ex)
            {
                AppException.LogError(string.Format("Error in GetPropertyEnumValue for key '{0}'", keytoMatch), ex);
                return defaultValue;
            }
        }

        /// <summary>
        /// Searches every area for the key case-insensitively and returns the first match only if
        /// its value is non-empty. Otherwise the caller gets a new, empty AppConfigurationProperty
        /// rather than null.
        /// </summary>
        public AppConfigurationProperty GetProperty(string configKey, string appId)
        {
            AppConfigurationProperty appConfigProperty = new AppConfigurationProperty();
            Application app = null;
            try
            {
                app = GetAppConfigurations(appId);
                if (app != null)
                {
                    if (app.ApplicationConfigurations != null && app.ApplicationConfigurations.Count > 0)
                    {
                        var configData =
                            (from a in
                                 (from appconfigs in app.ApplicationConfigurations
                                  from d in appconfigs.AppConfigurationProperties
                                  select new { c = appconfigs, d })
                             where a.d.PropertyKey.ToLower() == configKey.ToLower()
                             select a.d).FirstOrDefault();
                        if (configData != null)
                        {
                            if (!string.IsNullOrEmpty(configData.PropertyValue))
                            {
                                appConfigProperty = configData;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return appConfigProperty;
        }

        /// <summary>
        /// Applies filterExpression to each area of the application. It returns null rather than an
        /// empty list when nothing passes, so callers must check for null.
        /// </summary>
        public List<AppConfiguration> GetListOfWebConfigValues(Func<AppConfiguration, bool> filterExpression, string appId)
        {
            List<AppConfiguration> list = null;

            Application app = null;
            try
            {
                app = GetAppConfigurations(appId);

                if (app != null)
                {
                    if (app.ApplicationConfigurations != null && app.ApplicationConfigurations.Count > 0)
                    {
                        var childConfigs = from c in app.ApplicationConfigurations
                                           where
                                           filterExpression(c)
                                           select c;
                        if (childConfigs.Count() > 0)
                        {
                            list = childConfigs.ToList();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// Every configuration lookup in this class goes through here, so whether results come from
        /// the cache depends on the source chosen at construction.
        /// </summary>
        public Application GetAppConfigurations(string appId)
        {
            return _applicationConfiguration.GetApplicationDetails(appId);
        }


        /// <summary>
        /// Builds an EventLog from the first area named "EventLog" in any letter case, reading the
        /// siteID, eventID and userID properties by case-insensitive key. It returns null when no
        /// such area exists.
        /// </summary>
        public MeldaRen.Core.LoyaltyLink.Configuration.EventLog GetEventLog(string appId)
        {
            var eventLogConfigs = GetListOfWebConfigValues(c => c.Name.ToLower() == "EventLog".ToLower(), appId);
            if (eventLogConfigs != null && eventLogConfigs.Count > 0)
            {
                MeldaRen.Core.LoyaltyLink.Configuration.EventLog eventLog = new MeldaRen.Core.LoyaltyLink.Configuration.EventLog();
                foreach (var item in eventLogConfigs.FirstOrDefault().AppConfigurationProperties)
                {
                    if (item.PropertyKey.ToLower() == "siteID".ToLower())
                    {
                        eventLog.siteID = item.PropertyValue;
                    }
                    if (item.PropertyKey.ToLower() == "eventID".ToLower())
                    {
                        // An empty value becomes 0; any other value must parse as a 16-bit
                        // integer, so "42" gives 42, while a non-numeric value throws from
                        // Int16.Parse and is not caught here. Keys that are absent leave the
                        // EventLog's own defaults in place.
                        eventLog.eventID = item.PropertyValue == string.Empty ? (short)0 : Int16.Parse(item.PropertyValue);
                    }
                    if (item.PropertyKey.ToLower() == "userID".ToLower())
                    {
                        eventLog.userID = item.PropertyValue == string.Empty ? 0 : Int16.Parse(item.PropertyValue);
                    }
                }

                return eventLog;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only the cached source has anything to clear. With the uncached source this call does
        /// nothing.
        /// </summary>
        public void ClearCache()
        {
            CachedApplicationConfigurations cachedApp = _applicationConfiguration as CachedApplicationConfigurations;
            if (cachedApp != null)
            {
                cachedApp.ClearCache(null);
            }
        }
    }

}
