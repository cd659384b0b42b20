using System;
using Meldaren.Leisure.Security.Entities;
using Meldaren.Common.Installer.AuthService;
using Meldaren.Install;

namespace Meldaren.Common.Installer
{
    /// <summary>
    /// Interface to be implemented by any class that expects
    /// to work with the DORDALIO Security framework.
    /// </summary>
    public interface ISecurityInstaller
    {
        /// <summary>
        /// Install applications in the Security database
        /// </summary>
        /// <param name="userName">Username of the user adding the application</param>
        void Install(
            String applicationName,
            String xml,
            String userName,
            String userPassword,
            Guid? token = null
        );


        /// <summary>
        /// This overload adds the security service URL and a logging switch. The token is optional
        /// and defaults to null.
        /// </summary>
        void Install(
            String applicationName,
            String xml,
            String securityServiceUrl,
            Boolean doLogging,
            String userName,
            String userPassword,
            Guid? token = null
        );

        /// <summary>
        /// Method called by the ProductManagement website for sync
        /// </summary>
        InstallationResults InstallApplications(
            String applicationName,
            String xml,
            String userName,
            String userPassword
        );

        /// <summary>
        /// Stores the value under the key for the named application. It is the write side of
        /// GetConfiguration.
        /// </summary>
        void SaveConfiguration(
            string key,
            string value,
            string applicationName,
            string userName,
            string userPassword,
            Guid? token = null
        );

        /// <summary>
        /// Retrieves configuration data based on the given key and
        /// application information.
        /// </summary>
        /// <returns>If data is found a Configuration value; otherwise null.</returns>
        Configuration GetConfiguration(string key, string applicationName, string userName, string userPassword);

        /// <summary>
        /// The result is nullable, so callers must handle getting no token back. The arguments
        /// match IAuthenticationService.AuthenticateDbCredentials, with prefix passed as dbprefix.
        /// </summary>
        Guid? AuthenticateWithDbCredentials(string appName, string securityServiceUrl, string prefix, string server, string user, string password);
    }
}
