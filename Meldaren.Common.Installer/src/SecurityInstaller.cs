/*
 * Reads an XML security configuration and writes its applications, third-party systems, feature
 * sets, features, roles, permissions, users and event types to a security store through an
 * ISecurityInstallerHelper. Each public install entry point first authenticates through the
 * helper. Only after that succeeds is the XML deserialized into a SecurityConfiguration, and each
 * ApplicationConfiguration is then passed to SaveApplication. SaveApplication looks the
 * application up by name to choose between a fresh install and an update, runs the save steps in a
 * fixed order, and on update also runs delete steps for entries flagged IsRemovalRequired.
 * Non-fatal problems collect in a shared Errors list, which InstallApplications copies into its
 * result, while other failures surface as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Meldaren.Common.Installer.Security;
using Meldaren.Install;
using Meldaren.Leisure.Security.Entities;
using Meldaren.Leisure.Security.Entities.Base;

namespace Meldaren.Common.Installer
{
    /// <summary>
    /// Keeps one helper and one error list for its whole lifetime, so settings pushed onto the
    /// helper and errors added to Errors carry over from one call to the next on the same instance.
    /// </summary>
    public class SecurityInstaller : ISecurityInstaller
    {
        /// <summary>
        /// Builds a default SecurityInstallerHelper over the same session, so the helper and this
        /// class log to one session.
        /// </summary>
        public SecurityInstaller(IInstallerSession session)
        {
            InstallerSession = session;
            SecurityHelper = new SecurityInstallerHelper(session);
            Errors = new List<InstallationError>();
        }

        /// <summary>
        /// Allows a caller-supplied helper; passing null falls back to the same default helper the
        /// other constructor builds.
        /// </summary>
        public SecurityInstaller(IInstallerSession session, ISecurityInstallerHelper securityHelper)
        {
            InstallerSession = session;
            SecurityHelper = securityHelper ?? new SecurityInstallerHelper(session);
            Errors = new List<InstallationError>();
        }

        /// <summary>
        /// Authenticates with installMode false, and the optional token is handed on to the helper.
        /// Null or empty XML makes this return without doing anything. Exceptions thrown while
        /// saving are not caught here, and errors collected in Errors are not returned, unlike
        /// InstallApplications.
        /// </summary>
        public void Install(string applicationName, string xml, string userName, string userPassword, Guid? token = null)
        {
            if (SecurityHelper.Authenticate(applicationName, userName, userPassword, installMode: false, token: token))
            {
                var securityConfiguration = GetSecurityConfiguration(xml);
                if (securityConfiguration == null)
                    return;

                SaveApplications(securityConfiguration.ApplicationConfigurations);
            }
            else
            {
                // An authentication failure is logged to the session first and then thrown, so it
                // shows in the install log even if the caller swallows the exception.
                const string message = "ERROR: The installer has been unable to authenticate with the given user name and password.";
                InstallerSession.Log(message);
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Works like the shorter overload, but first stores the service URL and logging flag on
        /// the helper. Because the helper is shared, these settings stay in effect for later calls
        /// on this instance.
        /// </summary>
        public void Install(string applicationName, string xml, string securityServiceUrl, bool doLogging,
            string userName, string userPassword, Guid? token = null)
        {
            SecurityHelper.SecurityServiceUrl = securityServiceUrl;
            SecurityHelper.DoLogging = doLogging;

            if (SecurityHelper.Authenticate(applicationName, userName, userPassword, installMode: false, token: token))
            {
                var securityConfiguration = GetSecurityConfiguration(xml);
                if (securityConfiguration == null)
                    return;

                SaveApplications(securityConfiguration.ApplicationConfigurations);
            }
            else
            {
                const string message = "ERROR: The installer has been unable to authenticate with the given user name and password.";
                InstallerSession.Log(message);
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Sets the service URL on the helper and delegates to it. The returned Guid can be passed
        /// as the token argument of Install or SaveConfiguration.
        /// </summary>
        public Guid? AuthenticateWithDbCredentials(string appName, string securityServiceUrl, string dbprefix, string dbserver,
                                                   string dbuser, string dbpassword)
        {
            SecurityHelper.SecurityServiceUrl = securityServiceUrl;
            return SecurityHelper.AuthenticateWithDbCredentials(appName, dbprefix, dbserver, dbuser, dbpassword);
        }

        /// <summary>
        /// Authenticates with installMode true and no token. The result is Success by default,
        /// NotSet when the XML is empty or has no application list, AuthenticationFailure when
        /// login fails, and Failure when SaveApplicationsData catches an exception. All branches
        /// except empty XML end by copying Errors into the result.
        /// </summary>
        public InstallationResults InstallApplications(string applicationName, string xml, string userName, string userPassword)
        {
            var results = new InstallationResults { Result = InstallationReturnCode.Success };

            if (SecurityHelper.Authenticate(applicationName, userName, userPassword, installMode: true, token: null))
            {
                var securityConfiguration = GetSecurityConfiguration(xml);
                if (securityConfiguration == null)
                {
                    // NotSet means there was nothing to install. It returns before Errors is
                    // copied, so earlier errors are not reported on this path.
                    results.Result = InstallationReturnCode.NotSet;
                    return results;
                }

                // Replaces the default result with the one from SaveApplicationsData, which
                // carries Success, NotSet or Failure.
                results = SaveApplicationsData(securityConfiguration.ApplicationConfigurations);
            }
            else
                results.Result = InstallationReturnCode.AuthenticationFailure;

            // Copies everything collected in Errors so far, including per-user and per-event-type
            // messages that leave Result at Success. Errors is never cleared, so messages from
            // earlier calls on this instance appear again.
            results.Errors.AddRange(Errors);

            return results;
        }

        /// <summary>
        /// Returns null for null or empty XML, which callers treat as nothing to install. The
        /// string is encoded as UTF-8 bytes and deserialized with XmlSerializer, so the XML must
        /// match the SecurityConfiguration shape. XmlSerializer reports malformed input as
        /// InvalidOperationException.
        /// </summary>
        private SecurityConfiguration GetSecurityConfiguration(string xml)
        {
            if (String.IsNullOrEmpty(xml))
                return null;

            try
            {
                var serializer = new XmlSerializer(typeof(SecurityConfiguration));
                using (var stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
                {
                    return (SecurityConfiguration) serializer.Deserialize(stream);
                }
            }

            catch(InvalidOperationException iex)
            {
                InstallerSession.Log(string.Format("Security Installer class : Invalid Operation Exception in Get Security Configuration method. Details: {0}", iex.ToString()));
                // Rethrows after logging, so the caller still receives the original exception with
                // its stack trace.
                throw;
            }
            catch (Exception ex)
            {
                InstallerSession.Log(string.Format("Security Installer class : Unhandled Exception in Get Security Configuration method. Details: {0}", ex.ToString()));
                throw;
            }
        }

        /// <summary>
        /// A null list does nothing. An exception from any application stops the loop and reaches
        /// the caller, leaving later applications unsaved.
        /// </summary>
        private void SaveApplications(List<ApplicationConfiguration> applicationConfigurations)
        {
            if (applicationConfigurations == null)
                return;

            foreach (var applicationConfiguration in applicationConfigurations)
                SaveApplication(applicationConfiguration);
        }

        /// <summary>
        /// The first exception stops the loop, so applications after the failing one are not saved,
        /// and the result becomes Failure with only that message recorded.
        /// </summary>
        private InstallationResults SaveApplicationsData(List<ApplicationConfiguration> applicationConfigurations)
        {
            var results = new InstallationResults { Result = InstallationReturnCode.Success };

            // A configuration without an application list is reported as NotSet, the same code
            // InstallApplications uses for empty XML.
            if (applicationConfigurations == null)
            {
                results.Result = InstallationReturnCode.NotSet;
                return results;
            }

            try
            {
                foreach (var applicationConfiguration in applicationConfigurations)
                    SaveApplication(applicationConfiguration);
            }
            catch (Exception ex)
            {
                // Keeps only the exception message, not its type or stack trace.
                Errors.Add(new InstallationError(ex.Message));
                results.Result = InstallationReturnCode.Failure;
            }

            return results;
        }

        /// <summary>
        /// The name lookup decides the path. On install, the configured Application object becomes
        /// the working entity and receives its new ID. On update, the stored entity is used and its
        /// feature sets are reloaded with their features, so later name matches find existing IDs.
        /// Feature sets are saved before roles because SavePermissions resolves feature-set and
        /// feature IDs from application.FeatureSets. Roles are saved before users because SaveUsers
        /// can only assign roles found in application.Roles.
        /// </summary>
        private void SaveApplication(ApplicationConfiguration applicationConfiguration)
        {
            if (applicationConfiguration == null || applicationConfiguration.Application == null)
                return;

            var application = SecurityHelper.GetApplication(applicationConfiguration.Application.ApplicationName);
            // Captured before application is reassigned, so it still records whether the
            // application existed before this run.
            bool goForUpdate = application != null;

            if (application == null)
            {
                application = applicationConfiguration.Application;
                application.ID = SecurityHelper.SaveApplication(applicationConfiguration.Application);
            }
            else
            {
                application.FeatureSets = GetFeatureSets(application.ApplicationName);
            }

            //save thirdparty systems
            List<ThirdPartySystem> existingSystems = SecurityHelper.GetThirdPartySystems();
            // existingSystems is read once and also passed to DeleteThirdPartySystems, so both
            // steps compare against the systems that existed before this run.
            SaveThirdPartySystem(existingSystems, applicationConfiguration.ThirdPartySystemConfigurations);
            // Replaces Roles with only the stored roles whose names appear in this configuration,
            // not with every role of the application. SaveRoles matches against this list, and the
            // delete steps use it too.
            application.Roles = GetExistingRoles(applicationConfiguration);

            // Read before saving so that SaveEventTypes can skip event names the store already
            // has.
            var existingEventTypes = SecurityHelper.GetEventTypes(application.ApplicationName);

            SaveFeatureSets(application, applicationConfiguration.FeatureSetConfigurations);
            SaveRoles(application, applicationConfiguration.RoleConfigurations);
            SaveUsers(application, applicationConfiguration.UserConfigurations);
            SaveEventTypes(application, existingEventTypes, applicationConfiguration.EventTypeConfigurations);

            if (goForUpdate)
            {
                // Deletes run only on update and only after all saves. Permissions are removed
                // before feature sets and features, user-role links before roles, and users last.
                DeleteThirdPartySystems(existingSystems, applicationConfiguration.ThirdPartySystemConfigurations);
                DeletePermissions(applicationConfiguration.RoleConfigurations, application.Roles);
                DeleteFeatureSets(applicationConfiguration.FeatureSetConfigurations, application.FeatureSets);
                DeleteFeatures(applicationConfiguration.FeatureSetConfigurations, application.FeatureSets);
                DeleteUserRoles(applicationConfiguration.UserConfigurations, application.Roles);
                DeleteRoles(applicationConfiguration.RoleConfigurations, application.Roles);
                DeleteUsers(applicationConfiguration.UserConfigurations);
                
            }
        }

        /// <summary>
        /// Collects role names from the role configurations and from every user's role assignments,
        /// with a null assignment list treated as empty. It removes duplicates and fetches each
        /// name from the helper. For example, roles A and B plus user roles B and C give the names
        /// A, B and C, so three GetRoles calls are made. Every role returned for a name is added.
        /// </summary>
        private List<Role> GetExistingRoles(ApplicationConfiguration applicationConfiguration)
        {
            var roleNames =
                applicationConfiguration.RoleConfigurations.Select(r => r.Role.RoleName).ToList();

            var userRoles =
                applicationConfiguration.UserConfigurations.SelectMany(u => u.UserRoleConfigurations ?? Enumerable.Empty<UserRoleConfiguration>()).Select(
                    u => u.Role.RoleName).ToList();
            
            roleNames.AddRange(userRoles);

            var names = roleNames.Distinct().ToList();

            List<Role> result = new List<Role>();
            foreach (var name in names)
            {
                var roles = SecurityHelper.GetRoles(name);
                result.AddRange(roles);
            }

            return result;
        }

        /// <summary>
        /// Skips entries flagged for removal or lacking a System. Systems are matched by SystemName
        /// against those read before this run. A match is only logged and never updated. Systems
        /// saved here are not added to existingSystems.
        /// </summary>
        private void SaveThirdPartySystem(List<ThirdPartySystem> existingSystems, List<ThirdPartySystemConfiguration> thirdPartySystemConfiguration)
        {
            if (thirdPartySystemConfiguration == null || thirdPartySystemConfiguration.Count == 0) return;

            if (existingSystems == null) existingSystems = new List<ThirdPartySystem>();

            foreach (var thirdPartySystemConfig in thirdPartySystemConfiguration)
            {
                if (thirdPartySystemConfig.IsRemovalRequired || thirdPartySystemConfig.System == null) continue;

                var system = existingSystems.FirstOrDefault(s => s.SystemName == thirdPartySystemConfig.System.SystemName);

                if (system != null)
                {
                    InstallerSession.Log(string.Format("System - {0} already exists.", thirdPartySystemConfig.System.SystemName));
                }
                else
                {
                    SecurityHelper.SaveThirdPartySystem(thirdPartySystemConfig.System);
                }

            }
        }

        /// <summary>
        /// Deletes only flagged entries whose SystemName matches a system that existed before this
        /// run, and deletes them by stored ID. An empty existing list makes this a no-op.
        /// </summary>
        private void DeleteThirdPartySystems(List<ThirdPartySystem> existingSystems, List<ThirdPartySystemConfiguration> thirdPartySystemConfiguration)
        {
            if (existingSystems == null || existingSystems.Count == 0) return;

            foreach (var thirdPartySystemConfig in thirdPartySystemConfiguration)
            {
                if (thirdPartySystemConfig.IsRemovalRequired && thirdPartySystemConfig.System != null)
                {
                    var system = existingSystems.FirstOrDefault(s => s.SystemName == thirdPartySystemConfig.System.SystemName);
                    if (system != null)
                        SecurityHelper.DeleteThirdPartySystem(system.ID);
                }
            }
        }

        /// <summary>
        /// Matches each configured role by RoleName against application.Roles. A new role is marked
        /// predefined, saved to get its ID and added to the list, so a later entry with the same
        /// name updates it instead of creating another. For an existing role, only IsSystemRole and
        /// IsPreDefinedRole are changed before it is re-saved, and other configured fields are not
        /// applied. Permissions are saved for the role in both cases.
        /// </summary>
        private void SaveRoles(Application application, List<RoleConfiguration> roleConfigurations)
        {
            if (application == null || roleConfigurations == null || roleConfigurations.Count == 0)
                return;

            if (application.Roles == null) application.Roles = new List<Role>();

            foreach (var roleConfiguration in roleConfigurations)
            {
                if(roleConfiguration.IsRemovalRequired || roleConfiguration.IsRemovalRequired
                    || roleConfiguration.Role == null)
                    continue;

                var role = application.Roles.Where(r => r.RoleName == roleConfiguration.Role.RoleName)
                                .FirstOrDefault();
                if (role == null)
                {
                    role = roleConfiguration.Role;
                    role.IsPreDefinedRole = true;
                    role.ID = SecurityHelper.SaveRole(application.ID, role);
                    application.Roles.Add(role);
                }
                else
                {
                    role.IsSystemRole = roleConfiguration.Role.IsSystemRole;
                    role.IsPreDefinedRole = true;
                    SecurityHelper.SaveRole(application.ID, role);
                }

                SavePermissions(application, role, roleConfiguration.PermissionConfigurations);
            }
        }

        /// <summary>
        /// Matches permissions by FeatureSetName plus FeatureName among the role's loaded
        /// permissions. An existing permission is left as it is unless its stored type is "None"
        /// and the configuration asks for a different type. In that case the configured object
        /// replaces it but keeps the stored ID and last-modified date. For example, stored "None"
        /// with configured "None" is skipped, while stored "None" with any other configured type is
        /// rewritten under the stored ID.
        /// </summary>
        private void SavePermissions(Application application, Role role, List<PermissionConfiguration> permissionConfigurations)
        {
            if (application == null 
                || role == null
                || permissionConfigurations == null
                || permissionConfigurations.Count == 0)
                return;

            if (role.Permissions == null) role.Permissions = new List<Permission>();

            foreach (var permissionConfiguration in permissionConfigurations)
            {
                if (permissionConfiguration.IsRemovalRequired || permissionConfiguration.Permission == null)
                    continue;

                var permission = role.Permissions.Where(p => p.FeatureSetName == permissionConfiguration.Permission.FeatureSetName
                        && p.FeatureName == permissionConfiguration.Permission.FeatureName).FirstOrDefault();

                bool saveAllRest = false;
                int permId = 0;
                DateTime? dateLastModified = null;
                // Only this upgrade from "None" rewrites a permission that already exists. Any
                // other difference between the stored and configured permission is ignored.
                if (permission != null && permission.PermissionTypeName == "None" && permissionConfiguration.Permission.PermissionTypeName != "None")
                {
                    saveAllRest = true;
                    permId = permission.ID;
                    dateLastModified = GetLastModifiedDate(permission.ID, role.ID);
                }

                if (permission == null || saveAllRest)
                {

                    permission = permissionConfiguration.Permission;
                    permission.ApplicationID = application.ID;
                    permission.RoleID = role.ID;
                    if (saveAllRest)
                    {
                        permission.ID = permId;
                        permission.DateLastModified = dateLastModified.Value;
                    }

                    // If the feature-set name is not in application.FeatureSets, the permission is
                    // not saved and no error is recorded.
                    var featureSet = application.FeatureSets.Where(fs => fs.FeatureSetName == permission.FeatureSetName).FirstOrDefault();
                    if (featureSet != null)
                    {
                        permission.FeatureSetID = featureSet.ID;

                        if (featureSet.Features != null)
                        {
                            var feature = featureSet.Features.Where(f => f.FeatureName == permission.FeatureName).FirstOrDefault();
                            // A feature name missing from the set skips the whole permission. When
                            // the set has no Features list, FeatureID keeps the value from the
                            // configuration.
                            if (feature == null) continue;

                            permission.FeatureID = feature.ID;
                        }
                        
                        // PermissionTypeName must be the exact name of a PermissionType member,
                        // because Enum.Parse is case-sensitive here. Otherwise Enum.Parse throws
                        // ArgumentException. No loop above catches it, so it ends the whole
                        // application install.
                        permission.PermissionTypeID = (int)Enum.Parse(typeof(PermissionType), permission.PermissionTypeName);
                        permission.ID = SecurityHelper.SavePermission(permission);
                        role.Permissions.Add(permission);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the role by ID among the roles GetRoles(null) returns, and then finds the
        /// permission by ID within that role. If either is missing, the current local time is
        /// returned. The rewritten permission therefore carries the stored timestamp whenever one
        /// can be found.
        /// </summary>
        private DateTime GetLastModifiedDate(int permissionId, int roleId)
        {
            var dateLastModified = DateTime.Now;

            var role = SecurityHelper.GetRoles(null).Where(e => e.ID == roleId).FirstOrDefault();
            if (role != null)
            {
                var permission = role.Permissions.Where(e => e.ID == permissionId).FirstOrDefault();
                if (permission != null)
                {
                     dateLastModified = permission.DateLastModified;
                }
            }

            return dateLastModified;
        }

        /// <summary>
        /// Deletes only flagged role entries, matched by name in the role list built by
        /// GetExistingRoles. An empty list makes this a no-op.
        /// </summary>
        private void DeleteRoles(List<RoleConfiguration> roleConfigurations, List<Role> roles)
        {
            if (roles == null || roles.Count == 0)
                return;

            foreach (var roleConfiguration in roleConfigurations)
            {
                if (!roleConfiguration.IsRemovalRequired || roleConfiguration.Role == null)
                    continue;

                var role = roles.Where(r => r.RoleName == roleConfiguration.Role.RoleName)
                                .FirstOrDefault();
                if (role != null)
                {
                    SecurityHelper.DeleteRole(role.ID);
                }
            }
        }

        /// <summary>
        /// For each flagged permission, finds the role by the configuration's role name and then
        /// the permission by feature-set and feature name among that role's permissions. The
        /// permission is deleted by its stored ID.
        /// </summary>
        private void DeletePermissions(List<RoleConfiguration> roleConfigurations, List<Role> roles)
        {
            if (roles == null || roles.Count == 0)
                return;

            foreach (var roleConfiguration in roleConfigurations)
            {
                foreach (var permissionConfiguration in roleConfiguration.PermissionConfigurations)
                {
                    if (!permissionConfiguration.IsRemovalRequired || permissionConfiguration.Permission == null)
                        continue;

                    var role = roles.Where(r => r.RoleName == roleConfiguration.Role.RoleName).FirstOrDefault();
                    if (role != null)
                    {
                        var permission = role.Permissions.Where(
                    p => p.FeatureSetName == permissionConfiguration.Permission.FeatureSetName
                        && p.FeatureName == permissionConfiguration.Permission.FeatureName).FirstOrDefault();

                        if (permission != null)
                            SecurityHelper.DeletePermission(permission.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Each user runs in its own try block, so one failure is recorded in Errors and the loop
        /// moves on. A new user is always saved, taking the configured object as the entity. An
        /// existing user is saved only if at least one role from application.Roles is newly added.
        /// Otherwise an "already exist" message goes to Errors even though nothing failed. For
        /// example, a stored user holding A and configured with A and B (B being in
        /// application.Roles) gains B and is saved. Configured with only A, that user is not saved.
        /// </summary>
        private void SaveUsers(Application application, List<UserConfiguration> userConfigurations)
        {
            if (application == null || userConfigurations == null || userConfigurations.Count == 0)
                return;

            foreach (var userConfiguration in userConfigurations)
            {
                try
                {
                    if (userConfiguration.IsRemovalRequired || userConfiguration.User == null)
                        continue;

                    var user = SecurityHelper.GetUser(userConfiguration.User.UserName);

                    bool updateUserRole = false;
                    if (user == null)
                    {
                        updateUserRole = true;
                        user = userConfiguration.User;
                    }

                    if (user.Roles == null) user.Roles = new List<Role>();

                    // Roles are assigned only when application.Roles is non-empty. A configured
                    // role name not found there is ignored.
                    if (userConfiguration.UserRoleConfigurations != null && application.Roles != null && application.Roles.Count > 0)
                    {
                        foreach (var userRoleConfiguration in userConfiguration.UserRoleConfigurations)
                        {
                            if (userRoleConfiguration.Role != null)
                            {
                                var role = user.Roles.Where(r => r.RoleName == userRoleConfiguration.Role.RoleName)
                                                .FirstOrDefault();

                                if (role == null)
                                {
                                    role =
                                        application.Roles.Where(r => r.RoleName == userRoleConfiguration.Role.RoleName).FirstOrDefault();
                                    if (role != null)
                                    {
                                        updateUserRole = true;
                                        user.Roles.Add(role);
                                    }
                                }
                            }
                        }
                    }

                    // SaveUser's return value becomes the user ID, which means an existing user's
                    // ID is also overwritten with what the helper returns.
                    if (updateUserRole)
                        user.ID = SecurityHelper.SaveUser(user);
                    else
                    {
                        Errors.Add(new InstallationError(string.Format("user \"{0}\" already exist in shared database.",
                                                                       userConfiguration.User.UserName)));
                    }
                }
                catch (Exception ex)
                {
                    Errors.Add(new InstallationError(string.Format("Error to add user \"{0}\", Details:{1}", userConfiguration.User.UserName, ex.Message)));
                }
            }
        }

        /// <summary>
        /// Runs last among the deletes. Flagged users are looked up by name and deleted by stored
        /// ID, and names the store does not know are skipped.
        /// </summary>
        private void DeleteUsers(List<UserConfiguration> userConfigurations)
        {
            foreach (var userConfiguration in userConfigurations)
            {
                if (!userConfiguration.IsRemovalRequired || userConfiguration.User == null)
                    continue;

                var user = SecurityHelper.GetUser(userConfiguration.User.UserName);
                if (user != null)
                {
                    SecurityHelper.DeleteUser(user.ID);
                }
            }
        }

        /// <summary>
        /// For each flagged role assignment, the user is fetched fresh by name and the role is
        /// matched by name among that user's own Roles, not the roles argument. The link is then
        /// deleted by role ID and user ID.
        /// </summary>
        private void DeleteUserRoles(List<UserConfiguration> userConfigurations, List<Role> roles)
        {
            foreach (var userConfiguration in userConfigurations)
            {
                if (userConfiguration.User == null || userConfiguration.UserRoleConfigurations == null)
                    continue;

                foreach (UserRoleConfiguration userRoleConfiguration in userConfiguration.UserRoleConfigurations)
                {
                    if (!userRoleConfiguration.IsRemovalRequired || userRoleConfiguration.Role == null)
                        continue;

                    var user = SecurityHelper.GetUser(userConfiguration.User.UserName);
                    var role = user == null || user.Roles == null
                        ? null
                        : user.Roles.Where(r => r.RoleName == userRoleConfiguration.Role.RoleName).FirstOrDefault();
                    
                    if (user != null && role != null)
                    {
                        SecurityHelper.DeleteUserRole(role.ID, user.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Loads each feature set's features with one helper call per set. A null result from the
        /// helper is returned unchanged.
        /// </summary>
        private List<FeatureSet> GetFeatureSets(string applicationName)
        {
            var featureSets = SecurityHelper.GetFeatureSets(applicationName);
            if (featureSets != null)
            {
                foreach (var featureSet in featureSets)
                    featureSet.Features = SecurityHelper.GetFeatures(featureSet.ID);
            }

            return featureSets;
        }

        /// <summary>
        /// Creates only the feature sets missing by name, giving each the application ID and adding
        /// it to application.FeatureSets. Existing sets are not updated, but their features are
        /// still saved.
        /// </summary>
        private void SaveFeatureSets(Application application, 
            List<FeatureSetConfiguration> featureSetConfigurations)
        {
            if (application == null || featureSetConfigurations == null || featureSetConfigurations.Count == 0)
                return;

            if (application.FeatureSets == null) application.FeatureSets = new List<FeatureSet>();

            foreach (var featureSetConfiguration in featureSetConfigurations)
            {
                if (featureSetConfiguration.IsRemovalRequired || featureSetConfiguration.FeatureSet == null)
                    continue;

                var fs = application.FeatureSets.Where(
                    f => f.FeatureSetName == featureSetConfiguration.FeatureSet.FeatureSetName).FirstOrDefault();
                if(fs == null)
                {
                    fs = featureSetConfiguration.FeatureSet;
                    fs.ApplicationID = application.ID;
                    fs.ID = SecurityHelper.SaveFeatureSet(fs);
                    application.FeatureSets.Add(fs);
                }

                SaveFeatures(fs, featureSetConfiguration.FeatureConfigurations);
            }
        }

        /// <summary>
        /// Adds only features missing by name, and existing features are not updated.
        /// FeatureTypeName must match a FeatureType member name, or Enum.Parse throws and the
        /// exception reaches the caller. Each new feature is added to the set's list, so a repeated
        /// name within one configuration is saved once.
        /// </summary>
        private void SaveFeatures(FeatureSet featureSet, List<FeatureConfiguration> featureConfigurations)
        {
            if (featureSet == null || featureConfigurations == null || featureConfigurations.Count == 0)
                return;

            if (featureSet.Features == null) featureSet.Features = new List<Feature>();

            foreach (var featureConfiguration in featureConfigurations)
            {
                if (featureConfiguration.IsRemovalRequired || featureConfiguration.Feature == null)
                    continue;

                var fs = featureSet.Features.Where(
                    f => f.FeatureName == featureConfiguration.Feature.FeatureName).FirstOrDefault();

                if(fs == null)
                {
                    fs = featureConfiguration.Feature;
                    fs.FeatureSetID = featureSet.ID;
                    fs.FeatureTypeID = (int)Enum.Parse(typeof(FeatureType), fs.FeatureTypeName);
                    fs.ID = SecurityHelper.SaveFeature(fs);
                    featureSet.Features.Add(fs);
                }
            }
        }

        /// <summary>
        /// Deletes flagged feature sets by stored ID. It matches by name against the list loaded at
        /// the start of SaveApplication plus any sets added during this run.
        /// </summary>
        private void DeleteFeatureSets(List<FeatureSetConfiguration> featureSetConfigurations, 
            List<FeatureSet> featureSets)
        {
            if (featureSets == null || featureSets.Count == 0)
                return;

            foreach (var featureSetConfiguration in featureSetConfigurations)
            {
                if (!featureSetConfiguration.IsRemovalRequired || featureSetConfiguration.FeatureSet == null)
                    continue;

                var fs = featureSets.Where(
                    f => f.FeatureSetName == featureSetConfiguration.FeatureSet.FeatureSetName).FirstOrDefault();
                if (fs != null)
                {
                    SecurityHelper.DeleteFeatureSet(fs.ID);
                }
            }
        }

        /// <summary>
        /// Looks at feature-level removal flags in every feature-set entry, whether or not the set
        /// itself is flagged. Each matched feature is deleted by its set ID and feature ID.
        /// </summary>
        private void DeleteFeatures(List<FeatureSetConfiguration> featureSetConfigurations, 
            List<FeatureSet> featureSets)
        {
            if (featureSets == null || featureSets.Count == 0)
                return;

            foreach (var featureSetConfiguration in featureSetConfigurations)
            {
                if (featureSetConfiguration.FeatureSet == null || featureSetConfiguration.FeatureConfigurations == null)
                    continue;

                foreach (var featureConfiguration in featureSetConfiguration.FeatureConfigurations)
                {
                    if (!featureConfiguration.IsRemovalRequired || featureConfiguration.Feature == null)
                        continue;

                    var fs = featureSets.Where(
                        f => f.FeatureSetName == featureSetConfiguration.FeatureSet.FeatureSetName).FirstOrDefault();

                    if (fs != null && fs.Features != null && fs.Features.Count > 0)
                    {
                        var feature = fs.Features.Where(f => f.FeatureName == featureConfiguration.Feature.FeatureName).FirstOrDefault();
                        if (feature != null)
                        {
                            SecurityHelper.DeleteFeature(fs.ID, feature.ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts only event types missing by EventName and never updates or removes any. Each
        /// entry has its own try block, so a failure adds a message to Errors and the loop
        /// continues. Saved entries are appended to the local list, so a repeated name is saved
        /// once. SaveEventType's return value is not used, so et.ID is not set here.
        /// </summary>
        private void SaveEventTypes(Application application, List<EventType> eventTypes, 
            List<EventTypeConfiguration> eventTypeConfigurations)
        {
            if (application == null || eventTypeConfigurations == null || eventTypeConfigurations.Count == 0)
                return;

            if (eventTypes == null) eventTypes = new List<EventType>();

            foreach (var eventTypeConfiguration in eventTypeConfigurations)
            {
                try
                {
                    if (eventTypeConfiguration.EventType == null)
                        continue;

                    var et = eventTypes.Where(
                    f => f.EventName == eventTypeConfiguration.EventType.EventName).FirstOrDefault();
                    if (et == null)
                    {
                        et = eventTypeConfiguration.EventType;
                        et.ApplicationID = application.ID;
                        SecurityHelper.SaveEventType(et);
                        eventTypes.Add(et);
                    }
                }
                catch (Exception ex)
                {
                    Errors.Add(new InstallationError(string.Format("Error to save event type \"{0}\", Details:{1}", eventTypeConfiguration.EventType.EventName, ex.Message)));
                }
            }
        }

        /// <summary>
        /// If authentication fails, this returns without throwing and without logging, unlike
        /// Install. Otherwise it takes the first entry stored for the key, or a new one with only
        /// PropertyKey set, updates its value and saves it.
        /// </summary>
        public void SaveConfiguration(string key, string value, string applicationName, string userName, string userPassword, Guid? token = null)
        {
            if (SecurityHelper.Authenticate(applicationName, userName, userPassword, installMode: false, token: token))
            {
                var configuration = SecurityHelper.GetConfiguration(key, applicationName).FirstOrDefault();

                if (configuration == null) configuration = new Configuration() {PropertyKey = key};
                configuration.PropertyValue = value;
                SecurityHelper.SaveConfiguration(configuration);
            }
        }

        /// <summary>
        /// Returns null both when authentication fails and when no entry exists for the key. When
        /// several match, the first returned by the helper wins.
        /// </summary>
        public Configuration GetConfiguration(string key, string applicationName, string userName, string userPassword)
        {
            if (SecurityHelper.Authenticate(applicationName, userName, userPassword, installMode: false, token: null))
            {
                return SecurityHelper.GetConfiguration(key, applicationName).FirstOrDefault();
            }
            
            return null;
        }

        public IInstallerSession InstallerSession { get; set; }
        public ISecurityInstallerHelper SecurityHelper { get; set; }
        /// <summary>
        /// Shared error list written by SaveUsers, SaveEventTypes and SaveApplicationsData and read
        /// only by InstallApplications. It is created once in the constructor and never cleared.
        /// </summary>
        private List<InstallationError> Errors { get; set; }
    }
}
