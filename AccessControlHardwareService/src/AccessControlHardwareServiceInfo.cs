/*
 * Supplies the service's name, display name, description and web-service credentials from app
 * settings, with built-in defaults for the three names. ServiceMainInterval is not read here and
 * keeps its default of 0 unless a caller sets it.
 */
using System;
using System.Configuration;

namespace AccessControlHardwareService
{
	public class AccessControlHardwareServiceInfo : IAccessControlHardwareService
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string Description { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public string SiteId { get; set; }
		public int ServiceMainInterval { get; set; }


		public AccessControlHardwareServiceInfo()
		{
			Name = GetValueFromConfig("ServiceName", "AccessControlHardwareService");
			DisplayName = GetValueFromConfig("ServiceDisplayName", "Access Control Hardware Service");
			Description = GetValueFromConfig("ServiceDescription", "Opens turnstiles when required");
			UserName = GetValueFromConfig("UserName", "");
			Password = GetValueFromConfig("Password", "");
			SiteId = GetValueFromConfig("Site", "");
		}

		internal string GetValueFromConfig(string key, string defaultValue)
		{
			try
			{
				// Only a missing key gives the default; a key present with an empty value returns
				// the empty string.
				return ConfigurationManager.AppSettings[key] ?? defaultValue;
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}
	}
}
