using System;
using System.Collections.Generic;
using Meldaren.Leisure.Security.Entities;

namespace Meldaren.Common.Installer.Security
{
	/// <summary>
	/// The calls SecurityInstaller makes on the security service: sign in first (Authenticate or
	/// AuthenticateWithDbCredentials), then read and save the application's security set-up.
	/// </summary>
	public interface ISecurityInstallerHelper
	{
		bool DoLogging { get; set; }

		string SecurityServiceUrl { get; set; }

		/// <summary>
		/// installMode is handed to the service as its migration flag.
		/// </summary>
		bool Authenticate(string applicationName, string userName, string userPassword, bool installMode = false, Guid? token = null);

		Guid? AuthenticateWithDbCredentials(string appName, string dbprefix, string dbserver, string dbuser, string dbpassword);

		Application GetApplication(string applicationName);

		int SaveApplication(Application application);

		List<ThirdPartySystem> GetThirdPartySystems();

		void SaveThirdPartySystem(ThirdPartySystem system);

		void DeleteThirdPartySystem(int systemId);

		List<Role> GetRoles(string roleName = null);

		int SaveRole(int applicationId, Role role);

		void DeleteRole(int roleId);

		void DeleteUserRole(int roleId, int userId);

		int SavePermission(Permission permission);

		void DeletePermission(int permissionId);

		User GetUser(string userName);

		int SaveUser(User user);

		void DeleteUser(int userId);

		List<FeatureSet> GetFeatureSets(string applicationName);

		int SaveFeatureSet(FeatureSet featureSet);

		void DeleteFeatureSet(int featureSetId);

		List<Feature> GetFeatures(int featureSetId);

		int SaveFeature(Feature feature);

		void DeleteFeature(int featureSetId, int featureId);

		void SaveEventType(EventType eventType);

		List<EventType> GetEventTypes(string applicationName);

		void SaveConfiguration(Configuration configuration);

		List<Configuration> GetConfiguration(string key, string applicationName);
	}
}
