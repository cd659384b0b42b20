/*
 * Wraps calls to a remote authentication service and a security administration service for use
 * during an installer session. Authenticate stores the returned token and user name on the
 * instance. Every admin call then copies AuthToken into its request, and SaveConfiguration also
 * sends Username, so authentication, or setting AuthToken directly, has to come before them. Each
 * call builds a fresh client from one of two factory methods, which take the base URL from
 * SecurityServiceUrl or else the SECURITYURL installer property, and disposes it through a using
 * block. On any exception the call logs through the session when DoLogging is set, then rethrows.
 * Most save methods stamp DateCreated on the caller's object before sending it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using Meldaren.Common.Installer.AuthService;
using Meldaren.Common.Installer.SecurityService;
using Meldaren.Leisure.Security.Entities;
using CoreSecurityService = Meldaren.Common.Installer.SecurityService;

namespace Meldaren.Common.Installer.Security
{
	public class SecurityInstallerHelper: ISecurityInstallerHelper
	{
		/// <summary>
		/// Property to set if logging is put or not.
		/// </summary>
		public bool DoLogging { get; set; }

		/// <summary>
		/// SecurityServiceUrl stays null here, so every client factory falls back to the
		/// SECURITYURL installer property; logging is switched on.
		/// </summary>
		public SecurityInstallerHelper(IInstallerSession session)
		{
			InstallerSession = session;
			DoLogging = true;
		}

		/// <summary>
		/// A non-empty securityServiceUrl takes precedence over the SECURITYURL installer property.
		/// Null or empty still falls back, because the factories test it with string.IsNullOrEmpty.
		/// </summary>
		public SecurityInstallerHelper(IInstallerSession session, string securityServiceUrl, bool doLogging)
		{
			InstallerSession = session;
			SecurityServiceUrl = securityServiceUrl;
			DoLogging = doLogging;
		}

		#region Properties
		/// <summary>
		/// Windows installer session
		/// </summary>
		public IInstallerSession InstallerSession { get; set; }

		/// <summary>
		/// URL of security service to use
		/// </summary>
		public string SecurityServiceUrl { get; set; }

		/// <summary>
		/// Token of currently logged in user
		/// </summary>
		public Guid AuthToken { get; set; }

		/// <summary>
		/// Set only by a successful Authenticate and read only by SaveConfiguration, so it stays
		/// null until a login through Authenticate succeeds.
		/// </summary>
		internal string Username { get; set; }
		#endregion

		#region Authentication Service

		/// <summary>
		/// Authenticate the user name and password for the given application
		/// </summary>
		/// <param name="applicationName">Name of the application</param>
		/// <param name="userName">User name</param>
		/// <param name="userPassword">Password</param>
		/// <returns>Return true if the user authentication succeeded else return false</returns>
		public bool Authenticate(string applicationName, string userName, string userPassword, bool isMigration = false, Guid? token = null)
		{
			// Stays false unless the service reports success. A rejected login returns false
			// rather than throwing.
			var authenticationStatus = false;

			try
			{
				using (var client = GetAuthenticationServiceClient())
				{
					// An optional existing token is forwarded to the login request; null sends no
					// token.
					Guid? authToken = null;
					if (token != null)
					{
						authToken = token;
					}

					// The token and application name go through the constructor, and the
					// credentials are set as properties on the same request.
					var request = new LoginRequest(authToken, applicationName)
						              {
							              UserName = userName,
							              Password = userPassword
						              };

					// isMigration is passed straight to the service call and has no other effect
					// in this method.
					LoginResponse response = client.AuthenticateRequest(request, isMigration);
					authenticationStatus = response.IsAuthenticated;
					// On success the token and user name are kept on the instance, and every later
					// admin call and SaveConfiguration depend on them.
					if (authenticationStatus)
					{
						// Reading .Value requires the response to carry a token when
						// IsAuthenticated is true; a null token throws InvalidOperationException,
						// which the general catch logs and rethrows.
						AuthToken = response.AuthToken.Value;
						Username = response.LoggedInUser.UserName;
					}
					else
					{
						//message
						InstallerSessionLog(response.Message);
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2202
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Authenticate method" + exception);
				// The typed fault catch sits before the general one because C# rejects a catch
				// clause that an earlier clause already covers. A bare throw keeps the original
				// stack trace.
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2203
				InstallerSessionLog("Security Installer Helper class : Unhandled Exception in Authenticate method" + e);
				throw;
			}

			return authenticationStatus;
		}

		/// <summary>
		/// Authenticates with database connection details rather than a user login. Unlike
		/// Authenticate, the Guid? from the service is only returned and is not stored in
		/// AuthToken.
		/// </summary>
		public Guid? AuthenticateWithDbCredentials(
			string appName, 
			string dbprefix, 
			string dbserver, 
			string dbuser, 
			string dbpassword)
		{
			Guid? authenticated;
			try
			{
				using (var client = GetAuthenticationServiceClient())
				{
					// The result is the service's value as is, including null.
					authenticated = client.AuthenticateDbCredentials(
						appName, 
						dbprefix, 
						dbserver, 
						dbuser, 
						dbpassword);
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2193
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Authenticate With Db Credentials method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2194
				InstallerSessionLog("Security Installer Helper class : Unhandled Exception in Authenticate With Db Credentials method" + e);
				throw;
			}

			return authenticated;
		}

		#endregion

		#region Application Services

		/// <summary>
		/// Get the application details for given application
		/// </summary>
		/// <param name="applicationName">Name of the application</param>
		/// <returns>Return Application details</returns>
		public Application GetApplication(string applicationName)
		{
			// Returned as null when the service gives back a null response.
			Application application = null;
			try
			{
				using (var client = GetSecurityAdminServiceClient())
				{
					// FetchRoles and FetchPermissions are false, so only the application record
					// itself is requested.
					var applicationsByNameRequest = new ApplicationsByNameRequest()
						                                {
							                                ApplicationName = applicationName,
							                                FetchRoles = false,
							                                FetchPermissions = false,
							                                AuthToken = AuthToken
						                                };

					ApplicationsByNameResponse applications = client.GetApplicationsByName(applicationsByNameRequest);
					// A null response leaves application null instead of throwing.
					if (applications != null)
					{
						application = applications.Application;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2195
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Get Application method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2196
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Get Application method" + e);
				throw;
			}

			return application;
		}

		/// <summary>
		/// Save the application to the Security database
		/// </summary>
		/// <param name="application">Details of the application to be saved</param>
		/// <returns>Application Id of the saved application</returns>
		public int SaveApplication(Application application)
		{
			// Runs before the try block, so a null application throws NullReferenceException here
			// without being logged. DateCreated is overwritten on every call, including re-saves.
			application.DateCreated = DateTime.Now;
			var saveApplicationRequest = new SaveApplicationRequest() {Application = application, AuthToken = AuthToken};
			// Stays 0 when the service returns a null response, so 0 means no id came back.
			int applicationId = 0;

			try
			{
				using (var client = GetSecurityAdminServiceClient())
				{
					SaveApplicationResponse saveApplicationResponse = client.SaveApplication(saveApplicationRequest);
					if (saveApplicationResponse != null)
					{
						applicationId = saveApplicationResponse.ApplicationID;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2197
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Save Application method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2198
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Save Application method" + e);
				throw;
			}

			return applicationId;
		}

		#endregion

		#region 3rd Party System Services

		/// <summary>
		/// Has only the general catch. The response is read without a null check, so a null
		/// response surfaces as a logged and rethrown NullReferenceException.
		/// </summary>
		public List<ThirdPartySystem> GetThirdPartySystems()
		{
			try
			{
				using (var client = GetSecurityAdminServiceClient())
				{
					var request = new BaseRequest { AuthToken = AuthToken };
					var response = client.GetAllThirdPartySystems(request);
					// Returning inside the using block still disposes the client after the list
					// has been read from the response.
					return response.AllSystems;
				}
			}
			catch (Exception e)
			{
				InstallerSessionLog("Security Installer Helper class : Exception in Get Third Party Systems method" + e);
				throw;
			}
		}

		/// <summary>
		/// Sends the caller's ThirdPartySystem as is, without stamping a creation date the way the
		/// other save methods do; nothing from the response is used.
		/// </summary>
		public void SaveThirdPartySystem(ThirdPartySystem system)
		{
			try
			{
				using (var client = GetSecurityAdminServiceClient())
				{
					var request = new SaveThirdPartySystemRequest
					{
						AuthToken = AuthToken,
						System = system
					};
					client.SaveThirdPartySystem(request);
				}
			}
			catch (Exception e)
			{
				InstallerSessionLog("Security Installer Helper class : Exception in Save Third Party System method" + e);
				throw;
			}
		}

		/// <summary>
		/// Removes the third-party system with the given id through the admin service; no result is
		/// returned.
		/// </summary>
		public void DeleteThirdPartySystem(int systemId)
		{
			try
			{
				using (var client = GetSecurityAdminServiceClient())
				{
					var request = new DeleteThirdPartySystemRequest
					{
						AuthToken = AuthToken,
						SystemId = systemId
					};
					client.DeleteThirdPartySystem(request);
				}
			}
			catch (Exception e)
			{
				InstallerSessionLog("Security Installer Helper class : Exception in Delete Third Party System method" + e);
				throw;
			}
		}

		#endregion

		#region Role Services

		/// <summary>
		/// Get the list of roles for the given role
		/// </summary>
		/// <param name="roleName">Name of the role</param>
		/// <returns>List of roles</returns>
		public List<Role> GetRoles(string roleName = null)
		{
			// Remains null when the service returns a null response.
			List<Role> roles = null;
			try
			{
				using (var client = GetSecurityAdminServiceClient())
				{
					// FetchPermissions and FetchUsers are both true, so each role comes back with
					// its permissions and users. A null roleName, the default, is sent as is.
					var rolesRequest = new RolesRequest()
						                   {
							                   AuthToken = AuthToken,
							                   FetchPermissions = true,
							                   FetchUsers = true,
											   RoleName = roleName
						                   };
					RolesResponse rolesResponse = client.GetRoles(rolesRequest);
					if (rolesResponse != null)
					{
						roles = rolesResponse.Roles;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2199
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Get Roles method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2200
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Get Roles method" + e);
				throw;
			}

			return roles;
		}

		/// <summary>
		/// Save the role to the Security database
		/// </summary>
		/// <param name="applicationId">Id of the application</param>
		/// <param name="role">Upsert data of the role</param>
		/// <returns>Role Id of the saved role</returns>
		public int SaveRole(int applicationId, Role role)
		{
			// Stamps the caller's Role before the request is built; a null role throws here,
			// outside the try, and is not logged.
			role.DateCreated = DateTime.Now;
			// AddDefaultPermissions is false, so the service is asked to save only the role as
			// given.
			var saveRoleRequest = new SaveRoleRequest()
				                      {
					                      ApplicationId = applicationId,
					                      Role = role,
					                      AuthToken = AuthToken,
					                      AddDefaultPermissions = false
				                      };

			// Returned as 0 when the service gives back a null response.
			int roleId = 0;

			try
			{
				using (var client = GetSecurityAdminServiceClient())
				{
					SaveRoleResponse saveRoleResponse = client.SaveRole(saveRoleRequest);
					if (saveRoleResponse != null)
					{
						roleId = saveRoleResponse.RoleID;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2201
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Save Role method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2202
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Save Role method" + e);
				throw;
			}

			return roleId;
		}

		/// <summary>
		/// Soft Deletion of the role
		/// </summary>
		/// <param name="roleId">Id of the role</param>
		public void DeleteRole(int roleId)
		{
			// The request is built before the try; only the remote call itself is inside the
			// logged region.
			var deleteRoleRequest = new DeleteRoleRequest()
				                        {
					                        RoleId = roleId,
					                        AuthToken = AuthToken
				                        };
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					client.DeleteRole(deleteRoleRequest);
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2203
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Delete Role method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2204
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Delete Role method" + e);
				throw;
			}
		}

		/// <summary>
		/// Soft Deletion of User Role
		/// </summary>
		/// <param name="roleId">Id of the role</param>
		/// <param name="userId">Id of the user</param>
		public void DeleteUserRole(int roleId, int userId)
		{
			// Both ids are needed to identify the role assignment to remove.
			var deleteUserRoleRequest = new DeleteUserRoleRequest()
				                            {
					                            RoleId = roleId,
					                            UserId = userId,
					                            AuthToken = AuthToken
				                            };
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					client.DeleteUserRole(deleteUserRoleRequest);
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2205
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Delete User Role method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2206
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Delete User Role method" + e);
				throw;
			}
		}

		#endregion

		#region Permission Services

		/// <summary>
		/// Save the permission to the Security database
		/// </summary>
		/// <param name="permission">Details of the permission</param>
		/// <returns>Permission Id of the permission</returns>
		public int SavePermission(Permission permission)
		{
			// Same pattern as SaveRole: the caller's object gets the current local time, and a
			// null argument throws outside the try.
			permission.DateCreated = DateTime.Now;
			var savePermissionRequest = new SavePermissionRequest()
				                            {
					                            Permission = permission,
					                            AuthToken = AuthToken
				                            };
			// Returned as 0 when the service gives back a null response.
			int permissionId = 0;

			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					SavePermissionResponse savePermissionResponse = client.SavePermission(savePermissionRequest);
					if (savePermissionResponse != null)
					{
						permissionId = savePermissionResponse.PermissionID;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2207
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Save Permission method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2208
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Save Permission method" + e);
				throw;
			}

			return permissionId;
		}

		/// <summary>
		/// Soft Deletion of the permission
		/// </summary>
		/// <param name="permissionId">Id of the permission</param>
		public void DeletePermission(int permissionId)
		{
			// Only the id and the token go to the service, and nothing is read back.
			var deletePermissionRequest = new DeletePermissionRequest()
				                              {
					                              PermissionId = permissionId,
					                              AuthToken = AuthToken
				                              };
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					client.DeletePermission(deletePermissionRequest);
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2209
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Delete Permission method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2210
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Delete Permission method" + e);
				throw;
			}
		}

		#endregion

		#region User Services

		/// <summary>
		/// Filters users on the server by role name through SearchOptions.SearchRole and asks for
		/// each user's roles.
		/// </summary>
		public List<User> GetUsersByRoleName(string roleName)
		{
			List<User> users = null;
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					// FetchPermissions is not set, so it keeps its default value in the request
					// type.
					var usersRequest = new AllUsersRequest()
						                   {
							                   FetchRoles = true,
							                   SearchOptions = new SearchOptions { SearchRole = roleName },
							                   AuthToken = AuthToken
						                   };
					AllUsersResponse usersResponse = client.GetAllUsers(usersRequest);
					if (usersResponse != null)
					{
						users = usersResponse.Users;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2211
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Get Users method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2212
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Get Users method" + e);
				throw;
			}

			return users;
		}
		/// <summary>
		/// Get the list of users for the given application
		/// </summary>
		/// <returns>List of users</returns>
		public List<User> GetUsers(bool fetchRoles, bool fetchPermissions)
		{
			// Stays null when the service returns a null response.
			List<User> users = null;
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					// No SearchOptions are given, so every user the token can see is requested,
					// with roles and permissions fetched as the caller chooses.
					var usersRequest = new AllUsersRequest()
						                   {
										   FetchRoles = fetchRoles,
										   FetchPermissions = fetchPermissions,
										   AuthToken = AuthToken
						                   };
					AllUsersResponse usersResponse = client.GetAllUsers(usersRequest);
					if (usersResponse != null)
					{
						users = usersResponse.Users;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2211
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Get Users method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2212
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Get Users method" + e);
				throw;
			}

			return users;
		}

		/// <summary>
		/// Get the list of users for the given application
		/// </summary>
		/// <returns>List of users</returns>
		public List<User> GetUsers()
		{
		    // Shorthand for the common case: roles fetched, permissions not.
		    return GetUsers(true, false);
		}

		/// <summary>
		/// Get the user with the given user name
		/// </summary>
		/// <param name="userName">Name of the user</param>
		/// <returns>User details</returns>
		public User GetUser(string userName)
		{
			// Null means that no user matched or that the response was null.
			User user = null;
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					// The name is sent both as UserName and as a search on the user name field,
					// cast to short for SearchField.
					var usersRequest = new AllUsersRequest()
						                   {
							                   FetchRoles = true,
							                   AuthToken = AuthToken,
											   UserName = userName,
											   SearchOptions = new SearchOptions
											   {
												   SearchText = userName,
												   SearchField = (short)UserSearchFieldEnum.Username
											   },
						                   };
					AllUsersResponse usersResponse = client.GetAllUsers(usersRequest);
					if (usersResponse != null)
					{
						// Zero matches give null, one gives that user, and two or more throw. For
						// example, a response holding users "adm" and "adm2" for the search "adm"
						// throws ArgumentException. A null Users list would throw
						// NullReferenceException here.
						if (usersResponse.Users.Count > 1)
						{
							// Thrown inside the try, so the general catch below logs it and
							// rethrows it to the caller.
							throw new ArgumentException("Multiple Match for user " + userName, "userName");
						}

						// FirstOrDefault returns null when the list is empty.
						user = usersResponse.Users.FirstOrDefault<User>();
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2211
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Get Users method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2212
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Get Users method" + e);
				throw;
			}

			return user;
		}

		/// <summary>
		/// Save the user to the Security database
		/// </summary>
		/// <param name="user">User's details</param>
		/// <returns>User Id of the saved user</returns>
		public int SaveUser(User user)
		{
			// Unlike the other save methods, an existing creation date is kept, and only the
			// default DateTime.MinValue is replaced with the current local time.
			if (user.DateCreated == DateTime.MinValue)
			{
				user.DateCreated = DateTime.Now;
			}

			// IsImportFromLegacySystem is always true for users saved through this helper.
			var saveUserRequest = new SaveUserRequest()
				                      {
					                      User = user,
					                      AuthToken = AuthToken,
						                  IsImportFromLegacySystem = true
				                      };

			int userId = 0;

			try
			{
				// encrypt password if new user.
				if (saveUserRequest.User != null && saveUserRequest.User.ID <= 0 && ! string.IsNullOrEmpty(saveUserRequest.User.Password))
				{
					// This writes the encrypted value back into the caller's User object.
					// Encryption runs inside the try, so any failure is logged.
					saveUserRequest.User.Password = this.EncryptMessage(saveUserRequest.User.Password);
				}

				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					SaveUserResponse saveUserResponse = client.SaveUser(saveUserRequest);
					if (saveUserResponse != null)
					{
						// Returned as 0 when the service gives back a null response.
						userId = saveUserResponse.UserId;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2213
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Save User method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2214
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Save User method" + e);
				throw;
			}

			return userId;
		}

		/// <summary>
		/// Soft Deletion of the user
		/// </summary>
		/// <param name="userId">Id of the user</param>
		public void DeleteUser(int userId)
		{
			// Builds the request outside the try; the service operation called is
			// DeleteUserRequest.
			var deleteUserRequest = new DeleteUserRequest()
				                        {
					                        UserId = userId,
					                        AuthToken = AuthToken
				                        };
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					client.DeleteUserRequest(deleteUserRequest);
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2215
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Delete User method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2216
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Delete User method" + e);
				throw;
			}
		}
		#endregion

		#region Feature Set Services

		/// <summary>
		/// Get the list of feature sets for the given application
		/// </summary>
		/// <param name="applicationName">Name of the application</param>
		/// <returns>List of feature sets</returns>
		public List<FeatureSet> GetFeatureSets(string applicationName)
		{
			// Stays null when the service returns a null response.
			List<FeatureSet> featureSets = null;
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					// Feature sets are looked up by application name rather than by id.
					var featureSetRequest = new FeaturesSetRequest()
						                        {
							                        ApplicationName = applicationName,
							                        AuthToken = AuthToken
						                        };
					FeaturesSetResponse featureSetResponse = client.GetFeatureSets(featureSetRequest);
					if (featureSetResponse != null)
					{
						featureSets = featureSetResponse.FeatureSets;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2217
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Get Feature Sets method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2218
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Get Feature Sets method" + e);
				throw;
			}

			return featureSets;
		}

		/// <summary>
		/// Save the feature set to the Security database
		/// </summary>
		/// <param name="featureSet">Details of the feature set</param>
		/// <returns>FeatureSet Id of the saved FeatureSet</returns>
		public int SaveFeatureSet(FeatureSet featureSet)
		{
			// Overwrites the caller's DateCreated on every save, so a re-saved feature set gets a
			// new creation time.
			featureSet.DateCreated = DateTime.Now;
			var saveFeatureSetRequest = new SaveFeatureSetRequest()
				                            {
					                            FeatureSet = featureSet,
					                            AuthToken = AuthToken
				                            };
			// Returned as 0 when the service gives back a null response.
			int featureSetId = 0;

			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					SaveFeatureSetResponse featureSetResponse = client.SaveFeatureSet(saveFeatureSetRequest);
					if (featureSetResponse != null)
					{
						featureSetId = featureSetResponse.FeatureSetID;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2219
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Save Feature Set method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-22120
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Save Feature Set method" + e);
				throw;
			}

			return featureSetId;
		}

		/// <summary>
		/// Soft Delete the feature set
		/// </summary>
		/// <param name="featureSetId">Id of the Feature Set</param>
		public void DeleteFeatureSet(int featureSetId)
		{
			// Only the feature set id and the token are sent.
			var deleteFeatureSetRequest = new DeleteFeatureSetRequest()
				                              {
					                              FeatureSetId = featureSetId,
					                              AuthToken = AuthToken
				                              };
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					client.DeleteFeatureSet(deleteFeatureSetRequest);
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2221
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Delete Feature Set method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2222
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Delete Feature Set method" + e);
				throw;
			}
		}

		#endregion

		#region Feature Services

		/// <summary>
		/// Get the list of features for the given feature set id
		/// </summary>
		/// <param name="featureSetId">Id of the feature set</param>
		/// <returns>List of Features</returns>
		public List<Feature> GetFeatures(int featureSetId)
		{
			// Stays null when the service returns a null response.
			List<Feature> features = null;
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					// Features are requested for one feature set id.
					var featuresRequest = new FeaturesRequest()
						                      {
							                      FeatureSetId = featureSetId,
							                      AuthToken = AuthToken
						                      };
					FeatureResponse featureResponse = client.GetFeatures(featuresRequest);
					if (featureResponse != null)
					{
						features = featureResponse.Features;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2223
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Get Features method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-22124
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Get Features method" + e);
				throw;
			}

			return features;
		}

		/// <summary>
		/// Save the feature to the Security database
		/// </summary>
		/// <param name="feature">Details of the feature</param>
		/// <returns>Feature Id of the saved feature</returns>
		public int SaveFeature(Feature feature)
		{
			// Same stamping rule as the other saves: the current local time, written onto the
			// caller's object.
			feature.DateCreated = DateTime.Now;
			var saveFeatureRequest = new SaveFeatureRequest()
				                         {
					                         Feature = feature,
					                         AuthToken = AuthToken
				                         };

			// Returned as 0 when the service gives back a null response.
			int featureId = 0;
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					SaveFeatureResponse saveFeatureResponse = client.SaveFeature(saveFeatureRequest);
					if (saveFeatureResponse != null)
					{
						featureId = saveFeatureResponse.FeatureID;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2225
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Save Feature method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2226
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Save Feature method" + e);
				throw;
			}

			return featureId;
		}

		/// <summary>
		/// Soft Delete the feature
		/// </summary>
		/// <param name="featureSetId">Id of the Feature Set</param>
		/// <param name="featureId">Id of the Feature</param>
		public void DeleteFeature(int featureSetId, int featureId)
		{
			// Both the feature set id and the feature id go into the request, so a feature is
			// identified within its set.
			var deleteFeatureRequest = new DeleteFeatureRequest()
				                           {
					                           FeatureSetId = featureSetId,
					                           FeatureId = featureId,
					                           AuthToken = AuthToken
				                           };
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					client.DeleteFeature(deleteFeatureRequest);
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2227
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Delete Feature method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2228
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Delete Feature method" + e);
				throw;
			}
		}

		#endregion

		#region Event Type Services

		/// <summary>
		/// Save the event type to the Security database
		/// </summary>
		/// <param name="eventType">Details of the event type</param>
		public void SaveEventType(EventType eventType)
		{
			// Stamped outside the try, so a null eventType throws without being logged.
			eventType.DateCreated = DateTime.Now;

			var saveEventTypeRequest = new SaveEventTypeRequest()
				                           {
					                           EventType = eventType,
					                           AuthToken = AuthToken
				                           };
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					// The response is not read, so no id is returned for the saved event type.
					client.SaveEventType(saveEventTypeRequest);
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2229
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Save Event Type method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2230
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Save Event Type method" + e);
				throw;
			}
		}

		/// <summary>
		/// Get the list of event types for the given application Name
		/// </summary>
		/// <param name="applicationName">Name of the application</param>
		/// <returns>List of Event Types</returns>
		public List<EventType> GetEventTypes(string applicationName)
		{
			// Stays null when the service returns a null response.
			List<EventType> eventTypes = null;
			try
			{
				using (CoreSecurityService.SecurityAdminServiceClient client = GetSecurityAdminServiceClient())
				{
					// Event types are looked up by application name.
					var eventTypeRequest = new EventTypesRequest()
						                       {
							                       ApplicationName = applicationName,
							                       AuthToken = AuthToken
						                       };
					EventTypesResponse eventTypeResponse = client.GetEventTypes(eventTypeRequest);
					if (eventTypeResponse != null)
					{
						eventTypes = eventTypeResponse.EventTypes;
					}
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2231
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Get Event Types method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2232
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Get Event Types method" + e);
				throw;
			}

			return eventTypes;
		}

		#endregion

		#region Configuration Services

		/// <summary>
		/// Sends the configuration along with the token and the user name captured by Authenticate.
		/// </summary>
		public void SaveConfiguration(Configuration configuration)
		{
			try
			{
				using (var client = GetSecurityAdminServiceClient())
				{
					// Username is null unless Authenticate has succeeded on this instance, for
					// example when only AuthToken was set or AuthenticateWithDbCredentials was
					// used.
					var saveConfigurationRequest = new SaveConfigurationRequest
						                               {
							                               AuthToken = AuthToken,
							                               Configuration = configuration,
							                               UserName = Username
						                               };

					client.SaveConfiguration(saveConfigurationRequest);
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2231
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Save Configuration method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2232
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Save Configuration method" + e);
				throw;
			}
		}

		/// <summary>
		/// Looks up configuration items by property key and application name.
		/// </summary>
		public List<Configuration> GetConfiguration(string key, string applicationName)
		{
			// This empty list is always replaced by Items on success, because every failure
			// rethrows. A null Items value is returned as null.
			var items = new List<Configuration>();

			try
			{
				using (var client = GetSecurityAdminServiceClient())
				{
					var request = new GetConfigurationRequest
						              {
							              AuthToken = AuthToken,
							              PropertyKey = key,
							              ApplicationName = applicationName
						              };
					// The response is used without a null check, so a null response throws
					// NullReferenceException, which is logged and rethrown.
					items = client.GetConfiguration(request).Items;
				}
			}
			catch (FaultException<SecurityAccessDeniedException> exception)
			{
				//Security Exception: CE-2231
				InstallerSessionLog("Security Installer Helper class : Security Access Denied Exception in Save Configuration method" + exception);
				throw;
			}
			catch (Exception e)
			{
				//General Exception: CE-2232
				InstallerSessionLog("Security Installer Helper class : Unhandled exception in Save Configuration method" + e);
				throw;
			}

			return items;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Builds a new client for every call, and the caller must dispose it; each public method
		/// does this with a using block.
		/// </summary>
		private AuthenticationServiceClient GetAuthenticationServiceClient()
		{
			string addr = SecurityServiceUrl;
			// Treats an empty configured URL the same as null and falls back to the installer
			// property.
			if (string.IsNullOrEmpty(addr))
			{
				addr = InstallerSession.GetInstallerPropertyValue("SECURITYURL");
			}
			
			if (!string.IsNullOrEmpty(addr))
			{
				addr = addr.TrimEnd(new[] { '/' });
				addr = addr + "/AuthenticationService.svc";
			}

			var endPointAddress = new EndpointAddress(addr);

			// Transport security means the address must use https. MaxReceivedMessageSize is
			// int.MaxValue, so responses are not limited to the binding's small default size.
			var httpBinding = new BasicHttpBinding {Security = {Mode = BasicHttpSecurityMode.Transport}, MaxReceivedMessageSize = 2147483647};

			var client = new AuthenticationServiceClient(httpBinding, endPointAddress);

			return client;
		}

		/// <summary>
		/// The warning is suppressed because ownership of the client passes to the caller, who
		/// disposes it.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		private CoreSecurityService.SecurityAdminServiceClient GetSecurityAdminServiceClient()
		{
			// Resolves the address exactly like GetAuthenticationServiceClient, but appends
			// SecurityAdminService.svc.
			string addr = SecurityServiceUrl;
			if (string.IsNullOrEmpty(addr))
			{
				addr = InstallerSession.GetInstallerPropertyValue("SECURITYURL");
			}

			if (!string.IsNullOrEmpty(addr))
			{
				addr = addr.TrimEnd(new[] { '/' });
				addr = addr + "/SecurityAdminService.svc";
			}

			var endPointAddress = new EndpointAddress(addr);

			// The send, close and receive timeouts are each 20 minutes. In buffered transfer mode
			// BasicHttpBinding requires MaxBufferSize to equal MaxReceivedMessageSize, so both are
			// int.MaxValue.
			var httpBinding = new BasicHttpBinding
								  {
									  MaxReceivedMessageSize = 2147483647,
									  SendTimeout = new TimeSpan(0, 20, 0),
									  CloseTimeout = new TimeSpan(0, 20, 0),
									  ReceiveTimeout = new TimeSpan(0, 20, 0),
									  MaxBufferSize = Int32.MaxValue,
									  MaxBufferPoolSize = 524288
								  };
			// Set after the initializer and equivalent to the nested initializer in the
			// authentication client: https is required.
			httpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
			var client = new CoreSecurityService.SecurityAdminServiceClient(httpBinding, endPointAddress);

			// Raises MaxItemsInObjectGraph on every contract operation. Large results, such as all
			// users with their roles and permissions, can then be deserialized instead of failing
			// on the serializer's item limit.
			foreach (var operation in client.Endpoint.Contract.Operations)
			{
				var dataContractBehavior = operation.Behaviors.Find<System.ServiceModel.Description.DataContractSerializerOperationBehavior>();
				if (dataContractBehavior != null)
				{
					dataContractBehavior.MaxItemsInObjectGraph = int.MaxValue;
				}
			}
			
			return client;
		}

		/// <summary>
		/// All error logging in the class goes through this method. With DoLogging false nothing is
		/// written, but exceptions are still rethrown by the callers.
		/// </summary>
		private void InstallerSessionLog(string message)
		{
			if (DoLogging)
			{
				// Needs a non-null InstallerSession whenever DoLogging is true.
				InstallerSession.Log(message);
			}
		}

		private void ChannelFactory_Faulted(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Decrypts the encrypted message passed in
		/// </summary>
		/// <param name="message">encrypted message</param>
		/// <returns>Decrypted text</returns>
		private string DecryptMessage(string message)
		{
			return Crypto.Decryptor(message, CryptoAlgorithmTypeEnum.Rijndael);
		}

		/// <summary>
		/// Encrypt the plain text  message passed in
		/// </summary>
		/// <param name="message">Message to encrypt</param>
		/// <returns>Encrypted Message</returns>
		private string EncryptMessage(string message)
		{
			// Uses the shared Crypto helper with the Rijndael algorithm. SaveUser calls it to
			// encrypt new users' passwords before they are sent.
			return Crypto.Encryptor(message, CryptoAlgorithmTypeEnum.Rijndael);
		}

		#endregion
	}
}
