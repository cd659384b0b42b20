/*
 * Reads and writes configuration entries through the security admin service. Calls either take an
 * auth token directly or take an application name. In the second case they first log in as super
 * admin through SecurityManager and use the returned token. The typed getters take the first
 * returned entry and fall back to a default when none is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meldaren.Leisure.Security.Entities;
using Meldaren.Common.Installer.SecurityService;
using System.ServiceModel;


namespace Meldaren.Security.Client.Common
{
	public class ConfigurationManager : IConfigurationManager
	{
		#region Members
		private ISecurityAdminService service;
		#endregion

		#region Constructor/Destructor
		public ConfigurationManager()
		{
            this.service = new SecurityAdminServiceClient();
		}

		public ConfigurationManager(ISecurityAdminService service)
		{
            // A null service falls back to a client built from configuration, so every constructor
            // leaves this field set.
            this.service = service ?? new SecurityAdminServiceClient();
        }

        public ConfigurationManager(string securityServiceUrl)
        {
            SecurityAdminServiceClient client = new SecurityAdminServiceClient();
            if (!String.IsNullOrEmpty(securityServiceUrl))
                client.Endpoint.Address = new EndpointAddress(securityServiceUrl);

            service = client;

        }

		#endregion		

		#region Methods
		public void SaveConfiguration(Guid? authenticateToken, Configuration configuration)
		{
			SaveConfigurationRequest request = new SaveConfigurationRequest()
			{ 
				AuthToken = authenticateToken, 
				Configuration = configuration
			};

			SaveConfigurationResponse response = service.SaveConfiguration(request);
			// Only ErrorType.Error raises; any other error type returns without signalling
			// anything.
			if (response.ErrorType == ErrorType.Error)
				throw new Exception(response.Message);
		}

		public List<Configuration> GetConfiguration(Guid? authenticateToken, string key)
		{
			GetConfigurationRequest request = new GetConfigurationRequest()
			{
				AuthToken = authenticateToken,
				PropertyKey = key
			};

			GetConfigurationResponse r = service.GetConfiguration(request);
			return r.Items;

		}

		public List<Configuration> GetConfiguration(string key, string appName)
		{
			LoginResponse u = null;
			// authenticate using super admin
			SecurityManager securityManager = new SecurityManager();
			u = securityManager.AuthenticateBySuperAdmin(appName);
			List<Configuration> properties = new List<Configuration>();

			// If the super admin login fails, the result is an empty list rather than an
			// exception.
			if (u != null && u.IsAuthenticated)
			{				
                properties = this.GetConfiguration(u.AuthToken, key);
				
			}
			return properties;
		}

		public void SaveConfiguration(Configuration configuration, string appName)
		{
			LoginResponse u = null;
			SecurityManager securityManager = new SecurityManager();
			u = securityManager.AuthenticateBySuperAdmin(appName);

			// Nothing is saved and nothing is thrown when the super admin login fails.
			if (u != null && u.IsAuthenticated)
			{
				SaveConfiguration(u.AuthToken, configuration);
			}
		}

		public string GetConfigurationValue(string key, string appName, string defaultValue)
		{
            // The lookup authenticates with appName. Only the first match is used.
            Configuration p = this.GetConfiguration(key, appName).FirstOrDefault();

			if (p != null)
			{
				return p.PropertyValue;
			}
			return defaultValue;
		}

		public Boolean GetBooleanConfigurationValue(string key, string appName, Boolean defaultValue)
		{
            Configuration p = this.GetConfiguration(key, appName).FirstOrDefault();

			Boolean returnValue = defaultValue;
			if (p != null)
			{
				// TryParse writes false on failure, so the default survives only when no entry
				// exists; with default true and a stored "yes", the result is false.
				Boolean.TryParse(p.PropertyValue, out returnValue);
			}
			return returnValue;
		}

		public long GetNumericConfigurationValue(string key, string appName, long defaultValue)
		{
            Configuration p = this.GetConfiguration(key, appName).FirstOrDefault();

			long returnValue = defaultValue;
			if (p != null)
			{
				// A stored value that does not parse yields 0, not defaultValue; for example "12a"
				// returns 0.
				long.TryParse(p.PropertyValue, out returnValue);
			}
			return returnValue;
		}

		/// <summary>
		/// Passes the request straight to the service with no token handling.
		/// </summary>
		public SaveUserPasswordResponse SaveUserPassword(SaveUserPasswordRequest request)
		{
			return service.SaveUserPassword(request);
		}
		#endregion

	}



}
