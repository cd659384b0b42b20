using System;
using System.Collections.Generic;
using Meldaren.Leisure.Security.Entities;

namespace Meldaren.Security.Client.Common
{
    /// <summary>
    /// Configuration values kept by the security service, read and saved either with a token or by
    /// signing in as super admin for an application.
    /// </summary>
    public interface IConfigurationManager
    {
        void SaveConfiguration(Guid? authenticateToken, Configuration configuration);
        List<Configuration> GetConfiguration(Guid? authenticateToken, string key);
        List<Configuration> GetConfiguration(string key, string appName);
        void SaveConfiguration(Configuration configuration, string appName);
        string GetConfigurationValue(string key, string appName, string defaultValue);
        Boolean GetBooleanConfigurationValue(string key, string appName, Boolean defaultValue);
        long GetNumericConfigurationValue(string key, string appName, long defaultValue);
        SaveUserPasswordResponse SaveUserPassword(SaveUserPasswordRequest request);
    }
}
