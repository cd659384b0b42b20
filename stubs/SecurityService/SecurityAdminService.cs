// Security service stand-in (see Program.cs): SecurityAdminService.svc, the admin calls the installers (013) and
// 019's ConfigurationManager make. Every call needs the token of an open session. Operations nobody calls answer
// with a fault that says so.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Meldaren.Leisure.Security.Entities;
using Meldaren.Leisure.Security.Entities.Base;
using Meldaren.Security.Client.Common.SecurityAdminService;

namespace SecurityServiceStandIn
{
    /// <summary>
    /// Each served operation runs inside Read or Change, which take the store's lock, so one lock
    /// orders the concurrent calls this single instance gets. Both refuse a token without a
    /// session, and Change writes the data file after the change and before answering. Gets filter
    /// the lists held in SecurityData, comparing names without regard to case, and pass each item
    /// through the store before returning it. Saves go through the store's Keep, given the item's
    /// ID getter and setter. Most deletes also remove the features, permissions and user-role or
    /// role-application pairs that point at the removed item. The unserved operations throw before
    /// any session check.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SecurityAdminService : ISecurityAdminService
    {
        readonly SecurityStore _store;

        public SecurityAdminService(SecurityStore store)
        {
            _store = store;
        }

        SecurityData Data => _store.Data;

        static bool SameName(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        /// <summary>Answers a get for a caller with an open session.</summary>
        T Read<T>(BaseRequest request, Func<T> get)
        {
            lock (_store)
            {
                RequireSession(request);
                return get();
            }
        }

        /// <summary>Makes a change for a caller with an open session, then writes the data file.</summary>
        T Change<T>(BaseRequest request, Func<T> change)
        {
            lock (_store)
            {
                RequireSession(request);
                T result = change();
                _store.Save();
                return result;
            }
        }

        void RequireSession(BaseRequest request)
        {
            if (_store.SessionUser(request.AuthToken) == null)
                throw SecurityStore.Refusal(SecurityStore.IncorrectToken);
        }

        static FaultException NotServed(string operation) =>
            SecurityStore.Fault(operation + " is not served by the security service stand-in (nothing calls it).");

        #region Applications

        public ApplicationsByNameResponse GetApplicationsByName(ApplicationsByNameRequest request) => Read(request, () =>
        {
            Application application = Data.Applications.FirstOrDefault(a => SameName(a.ApplicationName, request.ApplicationName));
            return new ApplicationsByNameResponse(application == null ? null : _store.ApplicationOut(application, request.FetchRoles, request.FetchPermissions));
        });

        public SaveApplicationResponse SaveApplication(SaveApplicationRequest request) => Change(request, () =>
            new SaveApplicationResponse { ApplicationID = _store.Keep(Data.Applications, request.Application, a => a.ID, (a, id) => a.ID = id) });

        #endregion

        #region Feature sets and features

        public FeaturesSetResponse GetFeatureSets(FeaturesSetRequest request) => Read(request, () =>
        {
            Application application = Data.Applications.FirstOrDefault(a => SameName(a.ApplicationName, request.ApplicationName));
            return new FeaturesSetResponse(Data.FeatureSets
                .Where(f => string.IsNullOrEmpty(request.ApplicationName) || (application != null && f.ApplicationID == application.ID))
                .Select(_store.FeatureSetOut).ToList());
        });

        public SaveFeatureSetResponse SaveFeatureSet(SaveFeatureSetRequest request) => Change(request, () =>
            new SaveFeatureSetResponse { FeatureSetID = _store.Keep(Data.FeatureSets, request.FeatureSet, f => f.ID, (f, id) => f.ID = id) });

        public DeleteFeatureSetResponse DeleteFeatureSet(DeleteFeatureSetRequest request) => Change(request, () =>
        {
            Data.FeatureSets.RemoveAll(f => f.ID == request.FeatureSetId);
            Data.Features.RemoveAll(f => f.FeatureSetID == request.FeatureSetId);
            Data.Permissions.RemoveAll(p => p.FeatureSetID == request.FeatureSetId);
            return new DeleteFeatureSetResponse();
        });

        public FeatureResponse GetFeatures(FeaturesRequest request) => Read(request, () =>
            new FeatureResponse(Data.Features.Where(f => !request.FeatureSetId.HasValue || f.FeatureSetID == request.FeatureSetId.Value)
                .Select(_store.FeatureOut).ToList()));

        public SaveFeatureResponse SaveFeature(SaveFeatureRequest request) => Change(request, () =>
        {
            FeatureType type;
            if (request.Feature.FeatureTypeID == 0 && Enum.TryParse(request.Feature.FeatureTypeName, out type))
                request.Feature.FeatureTypeID = (int)type;
            return new SaveFeatureResponse { FeatureID = _store.Keep(Data.Features, request.Feature, f => f.ID, (f, id) => f.ID = id) };
        });

        public DeleteFeatureResponse DeleteFeature(DeleteFeatureRequest request) => Change(request, () =>
        {
            Data.Features.RemoveAll(f => f.ID == request.FeatureId);
            Data.Permissions.RemoveAll(p => p.FeatureID == request.FeatureId);
            return new DeleteFeatureResponse();
        });

        #endregion

        #region Roles and permissions

        public RolesResponse GetRoles(RolesRequest request) => Read(request, () =>
        {
            User user = string.IsNullOrEmpty(request.UserName) ? null : _store.FindUser(request.UserName);
            return new RolesResponse(Data.Roles
                .Where(r => string.IsNullOrEmpty(request.RoleName) || SameName(r.RoleName, request.RoleName))
                .Where(r => string.IsNullOrEmpty(request.UserName) || (user != null && _store.RolesOfUser(user.ID).Contains(r)))
                .Select(r => _store.RoleOut(r, request.FetchPermissions, request.FetchUsers, request.FetchApplications)).ToList());
        });

        /// <summary>The role is kept and, when an application is named, tied to it.</summary>
        public SaveRoleResponse SaveRole(SaveRoleRequest request) => Change(request, () =>
        {
            int roleId = _store.Keep(Data.Roles, request.Role, r => r.ID, (r, id) => r.ID = id);
            var link = new KeyValuePair<int, int>(roleId, request.ApplicationId ?? 0);
            if (request.ApplicationId.HasValue && !Data.RoleApplications.Contains(link))
                Data.RoleApplications.Add(link);
            return new SaveRoleResponse { RoleID = roleId };
        });

        public DeleteRoleResponse DeleteRole(DeleteRoleRequest request) => Change(request, () =>
        {
            Data.Roles.RemoveAll(r => r.ID == request.RoleId);
            Data.Permissions.RemoveAll(p => p.RoleID == request.RoleId);
            Data.UserRoles.RemoveAll(l => l.Value == request.RoleId);
            Data.RoleApplications.RemoveAll(l => l.Key == request.RoleId);
            return new DeleteRoleResponse();
        });

        public SavePermissionResponse SavePermission(SavePermissionRequest request) => Change(request, () =>
        {
            PermissionType type;
            if (request.Permission.PermissionTypeID == 0 && Enum.TryParse(request.Permission.PermissionTypeName, out type))
                request.Permission.PermissionTypeID = (int)type;
            return new SavePermissionResponse { PermissionID = _store.Keep(Data.Permissions, request.Permission, p => p.ID, (p, id) => p.ID = id) };
        });

        public DeletePermissionResponse DeletePermission(DeletePermissionRequest request) => Change(request, () =>
        {
            Data.Permissions.RemoveAll(p => p.ID == request.PermissionId);
            return new DeletePermissionResponse();
        });

        #endregion

        #region Users

        /// <summary>Search options: SearchRole gives the users holding that role, SearchText the user of that name.</summary>
        public AllUsersResponse GetAllUsers(AllUsersRequest request) => Read(request, () =>
        {
            SearchOptions search = request.SearchOptions ?? new SearchOptions();
            return new AllUsersResponse(Data.Users
                .Where(u => string.IsNullOrEmpty(search.SearchText) || SameName(u.UserName, search.SearchText))
                .Where(u => string.IsNullOrEmpty(search.SearchRole) || _store.RolesOfUser(u.ID).Any(r => SameName(r.RoleName, search.SearchRole)))
                .Select(u => _store.UserOut(u, request.FetchRoles, request.FetchPermissions)).ToList());
        });

        /// <summary>
        /// The user is kept (a saved user without a password keeps the one held) and, when it carries roles, holds
        /// exactly those roles (found by ID, else by name).
        /// </summary>
        public SaveUserResponse SaveUser(SaveUserRequest request) => Change(request, () =>
        {
            User user = request.User;
            User held = Data.Users.FirstOrDefault(u => user.ID > 0 && u.ID == user.ID);
            if (held != null && string.IsNullOrEmpty(user.Password))
                user.Password = held.Password;
            List<Role> roles = user.Roles;
            int userId = _store.Keep(Data.Users, user, u => u.ID, (u, id) => u.ID = id);
            if (roles != null)
            {
                Data.UserRoles.RemoveAll(l => l.Key == userId);
                foreach (Role role in roles)
                {
                    Role heldRole = Data.Roles.FirstOrDefault(r => role.ID > 0 ? r.ID == role.ID : SameName(r.RoleName, role.RoleName));
                    var link = new KeyValuePair<int, int>(userId, heldRole?.ID ?? 0);
                    if (heldRole != null && !Data.UserRoles.Contains(link))
                        Data.UserRoles.Add(link);
                }
            }
            return new SaveUserResponse { UserId = userId };
        });

        /// <summary>The new password replaces the held one when the old one matches; otherwise a fault.</summary>
        public SaveUserPasswordResponse SaveUserPassword(SaveUserPasswordRequest request) => Change(request, () =>
        {
            User user = _store.FindUser(request.UserName);
            if (user == null || !SecurityStore.PasswordsMatch(user.Password, request.OldPassword))
                throw SecurityStore.Refusal("Incorrect user name or password.");
            user.Password = request.NewPassword;
            user.DateLastModified = DateTime.Now;
            return new SaveUserPasswordResponse();
        });

        public DeleteUserResponse DeleteUserRequest(DeleteUserRequest request) => Change(request, () =>
        {
            Data.Users.RemoveAll(u => u.ID == request.UserId);
            Data.UserRoles.RemoveAll(l => l.Key == request.UserId);
            _store.EndSessionsOf(request.UserId);
            return new DeleteUserResponse();
        });

        public DeleteUserRoleResponse DeleteUserRole(DeleteUserRoleRequest request) => Change(request, () =>
        {
            Data.UserRoles.Remove(new KeyValuePair<int, int>(request.UserId, request.RoleId));
            return new DeleteUserRoleResponse();
        });

        #endregion

        #region Configuration, event types, third-party systems

        public GetConfigurationResponse GetConfiguration(GetConfigurationRequest request) => Read(request, () =>
            new GetConfigurationResponse(Data.Configurations.Where(c => string.IsNullOrEmpty(request.PropertyKey) || SameName(c.PropertyKey, request.PropertyKey))
                .Select(SecurityStore.Copy).ToList()));

        /// <summary>A value saved under a key already held replaces the held value.</summary>
        public SaveConfigurationResponse SaveConfiguration(SaveConfigurationRequest request) => Change(request, () =>
        {
            Configuration held = Data.Configurations.FirstOrDefault(c => SameName(c.PropertyKey, request.Configuration.PropertyKey));
            if (held != null)
                request.Configuration.ID = held.ID;
            _store.Keep(Data.Configurations, request.Configuration, c => c.ID, (c, id) => c.ID = id);
            return new SaveConfigurationResponse();
        });

        public EventTypesResponse GetEventTypes(EventTypesRequest request) => Read(request, () =>
        {
            Application application = Data.Applications.FirstOrDefault(a => SameName(a.ApplicationName, request.ApplicationName));
            return new EventTypesResponse(Data.EventTypes
                .Where(e => string.IsNullOrEmpty(request.ApplicationName) || (application != null && e.ApplicationID == application.ID))
                .Select(_store.EventTypeOut).ToList());
        });

        public SaveEventTypeResponse SaveEventType(SaveEventTypeRequest request) => Change(request, () =>
        {
            _store.Keep(Data.EventTypes, request.EventType, e => e.ID, (e, id) => e.ID = id);
            return new SaveEventTypeResponse();
        });

        public AllThirdPartySystemResponse GetAllThirdPartySystems(BaseRequest request) => Read(request, () =>
            new AllThirdPartySystemResponse(Data.ThirdPartySystems.Select(SecurityStore.Copy).ToList()));

        public SaveThirdPartySystemResponse SaveThirdPartySystem(SaveThirdPartySystemRequest request) => Change(request, () =>
            new SaveThirdPartySystemResponse { SystemID = _store.Keep(Data.ThirdPartySystems, request.System, s => s.ID, (s, id) => s.ID = id) });

        public DeleteThirdPartySystemResponse DeleteThirdPartySystem(DeleteThirdPartySystemRequest request) => Change(request, () =>
        {
            Data.ThirdPartySystems.RemoveAll(s => s.ID == request.SystemId);
            return new DeleteThirdPartySystemResponse();
        });

        #endregion

        #region Operations nobody calls

        public User[] GetUsers(int pageNo, int pageSize, SearchOptions searchOptions) => throw NotServed("GetUsers");
        public int GetUsersCount(SearchOptions searchOptions) => throw NotServed("GetUsersCount");
        public void SetUserStatusById(int userId, bool isActive, DateTime lastModifiedDate) => throw NotServed("SetUserStatusById");
        public UserRolesAndPermissionsResponse GetUserRolesAndPermissions(UserRolesAndPermissionsRequest request) => throw NotServed("GetUserRolesAndPermissions");
        public PermissionsResponse GetPermissions(PermissionsRequest request) => throw NotServed("GetPermissions");
        public AllApplicationsResponse GetAllApplications(BaseRequest baseRequest) => throw NotServed("GetAllApplications");
        public ResetPasswordResponse ResetPassword(ResetPasswordRequest request) => throw NotServed("ResetPassword");
        public SavePasswordComplexityResponse SavePasswordComplexity(SavePasswordComplexityRequest request) => throw NotServed("SavePasswordComplexity");
        public void DeleteUser(int userId, DateTime lastModifiedDate) => throw NotServed("DeleteUser");
        public GetUserChangesResponse GetUserChanges(GetUserChangesRequest request) => throw NotServed("GetUserChanges");
        public CommitUserChangesResponse CommitUserChanges(CommitUserChangesRequest request) => throw NotServed("CommitUserChanges");
        public CleanupUserChangesResponse CleanupUserChanges(CleanupUserChangesRequest request) => throw NotServed("CleanupUserChanges");
        public ThirdPartySystemByNameResponse GetThirdPartySystemByName(ThirdPartySystemByNameRequest request) => throw NotServed("GetThirdPartySystemByName");
        public AllSiteGroupsResponse GetAllSiteGroups(BaseRequest request) => throw NotServed("GetAllSiteGroups");

        #endregion
    }
}
