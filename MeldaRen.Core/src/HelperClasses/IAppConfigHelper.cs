/*
 * Defines how application configuration is read: settings for an application id, its event log,
 * and the sites, price levels, subscription types and web-bookable activities they refer to. The
 * config readers work at two levels, either fetching whole setting lists or single values from the
 * store, or picking a typed value out of a property list the caller already holds. ClearCache is
 * declared next to these lookups and takes no arguments.
 */
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.LoyaltyLink.Configuration;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Buisness;

namespace MeldaRen.Core.HelperClasses
{
    public interface IAppConfigHelper
    {
        void ClearCache();

        List<Activity> GetAllPartyWebBookableActivies(string onlineSites);
        List<PriceLevelsInfo> GetAllPriceLevels();
        string GetDefaultPriceLevelId(string siteId);
        List<Sites> GetAllSites();
        List<Transport.ResultObjects.SubscriptionType> GetAllSubscriptionTypes();
        List<Activity> GetAllWebBookableActivies(string onlineSites);

        Application GetAppConfigurations(string appId);
        EventLog GetEventLog(string appId);
        /// <summary>
        /// The three overloads select settings by a caller-supplied predicate, by an array of keys,
        /// or by area and category with an optional parent area.
        /// </summary>
        List<AppConfiguration> GetListOfWebConfigValues(System.Func<AppConfiguration, bool> filterExpression, string appId);
        List<AppConfiguration> GetListOfWebConfigValues(string[] keys, string appId);
        List<AppConfiguration> GetListOfWebConfigValues(string areaName, string category, string appId, int? parentArea = null);
        AppConfigurationProperty GetProperty(string configKey, string appId);

        /// <summary>
        /// Both readers search a property list the caller already holds for a key and take a
        /// default of the result type; the enum variant also takes the enum's System.Type.
        /// </summary>
        T GetPropertyEnumValue<T>(System.Type enumType, List<AppConfigurationProperty> properties, string keytoMatch, T defaultValue);
        T GetPropertyValue<T>(List<AppConfigurationProperty> properties, string keytoMatch, T defaultValue);
        T GetWebConfigValue<T>(string configKey, string appId, T defaultValue);
        /// <summary>
        /// This generic overload takes appId before areaName, while the string overloads below take
        /// areaName before appId; all are strings, so swapped arguments still compile.
        /// </summary>
        T GetWebConfigValue<T>(string configKey, string appId, string areaName, T defaultValue);
        string GetWebConfigValue(string configKey, string appId);
        /// <summary>
        /// The overloads from here share key, area and application id and narrow further by an int
        /// property group, an application name, or a property value and key pair.
        /// </summary>
        string GetWebConfigValue(string configKey, string areaName, string appId, int propertyGroup);
        string GetWebConfigValue(string configKey, string areaName, string appId);
        string GetWebConfigValue(string configKey, string areaName, string appId, string appName);
        string GetWebConfigValueByPropertyKeyAndGroup(string configKey, string areaName, string appId, string propertyValue, string propertyKey);
    }
}
