namespace Meldaren.Common.Installer.SecurityService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SecurityAdminServiceClient : System.ServiceModel.ClientBase<ISecurityAdminService>, ISecurityAdminService {
        
        public SecurityAdminServiceClient() {
        }
        
        public SecurityAdminServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SecurityAdminServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SecurityAdminServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SecurityAdminServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Collections.Generic.List<Meldaren.Leisure.Security.Entities.User> GetUsers(int pageNo, int pageSize, Meldaren.Leisure.Security.Entities.SearchOptions searchOptions) {
            return base.Channel.GetUsers(pageNo, pageSize, searchOptions);
        }
        
        public int GetUsersCount(Meldaren.Leisure.Security.Entities.SearchOptions searchOptions) {
            return base.Channel.GetUsersCount(searchOptions);
        }
        
        public void SetUserStatusById(int userId, bool isActive, System.DateTime lastModifiedDate) {
            base.Channel.SetUserStatusById(userId, isActive, lastModifiedDate);
        }
        
        public Meldaren.Leisure.Security.Entities.SetUserStatusResponse SetUserStatus(Meldaren.Leisure.Security.Entities.SetUserStatusRequest request) {
            return base.Channel.SetUserStatus(request);
        }
        
        public Meldaren.Leisure.Security.Entities.AllUsersResponse GetAllUsers(Meldaren.Leisure.Security.Entities.AllUsersRequest request) {
            return base.Channel.GetAllUsers(request);
        }
        
        public Meldaren.Leisure.Security.Entities.UserRolesAndPermissionsResponse GetUserRolesAndPermissions(Meldaren.Leisure.Security.Entities.UserRolesAndPermissionsRequest request) {
            return base.Channel.GetUserRolesAndPermissions(request);
        }
        
        public Meldaren.Leisure.Security.Entities.RolesResponse GetRoles(Meldaren.Leisure.Security.Entities.RolesRequest request) {
            return base.Channel.GetRoles(request);
        }
        
        public Meldaren.Leisure.Security.Entities.PermissionsResponse GetPermissions(Meldaren.Leisure.Security.Entities.PermissionsRequest request) {
            return base.Channel.GetPermissions(request);
        }
        
        public Meldaren.Leisure.Security.Entities.AllApplicationsResponse GetAllApplications(Meldaren.Leisure.Security.Entities.BaseRequest baseRequest) {
            return base.Channel.GetAllApplications(baseRequest);
        }
        
        public Meldaren.Leisure.Security.Entities.ApplicationsByNameResponse GetApplicationsByName(Meldaren.Leisure.Security.Entities.ApplicationsByNameRequest request) {
            return base.Channel.GetApplicationsByName(request);
        }
        
        public Meldaren.Leisure.Security.Entities.FeatureResponse GetFeatures(Meldaren.Leisure.Security.Entities.FeaturesRequest request) {
            return base.Channel.GetFeatures(request);
        }
        
        public Meldaren.Leisure.Security.Entities.FeaturesSetResponse GetFeatureSets(Meldaren.Leisure.Security.Entities.FeaturesSetRequest request) {
            return base.Channel.GetFeatureSets(request);
        }
        
        public Meldaren.Leisure.Security.Entities.GetConfigurationResponse GetConfiguration(Meldaren.Leisure.Security.Entities.GetConfigurationRequest request) {
            return base.Channel.GetConfiguration(request);
        }
        
        public Meldaren.Leisure.Security.Entities.EventTypesResponse GetEventTypes(Meldaren.Leisure.Security.Entities.EventTypesRequest request) {
            return base.Channel.GetEventTypes(request);
        }
        
        public Meldaren.Leisure.Security.Entities.SaveApplicationResponse SaveApplication(Meldaren.Leisure.Security.Entities.SaveApplicationRequest request) {
            return base.Channel.SaveApplication(request);
        }
        
        public Meldaren.Leisure.Security.Entities.SaveRoleResponse SaveRole(Meldaren.Leisure.Security.Entities.SaveRoleRequest request) {
            return base.Channel.SaveRole(request);
        }
        
        public Meldaren.Leisure.Security.Entities.SavePermissionResponse SavePermission(Meldaren.Leisure.Security.Entities.SavePermissionRequest request) {
            return base.Channel.SavePermission(request);
        }
        
        public Meldaren.Leisure.Security.Entities.SaveUserResponse SaveUser(Meldaren.Leisure.Security.Entities.SaveUserRequest request) {
            return base.Channel.SaveUser(request);
        }
        
        public Meldaren.Leisure.Security.Entities.SaveUserPasswordResponse SaveUserPassword(Meldaren.Leisure.Security.Entities.SaveUserPasswordRequest request) {
            return base.Channel.SaveUserPassword(request);
        }
        
        public Meldaren.Leisure.Security.Entities.ResetPasswordResponse ResetPassword(Meldaren.Leisure.Security.Entities.ResetPasswordRequest request) {
            return base.Channel.ResetPassword(request);
        }
        
        public Meldaren.Leisure.Security.Entities.SaveFeatureSetResponse SaveFeatureSet(Meldaren.Leisure.Security.Entities.SaveFeatureSetRequest request) {
            return base.Channel.SaveFeatureSet(request);
        }
        
        public Meldaren.Leisure.Security.Entities.SaveFeatureResponse SaveFeature(Meldaren.Leisure.Security.Entities.SaveFeatureRequest request) {
            return base.Channel.SaveFeature(request);
        }
        
        public Meldaren.Leisure.Security.Entities.SaveEventTypeResponse SaveEventType(Meldaren.Leisure.Security.Entities.SaveEventTypeRequest request) {
            return base.Channel.SaveEventType(request);
        }
        
        public Meldaren.Leisure.Security.Entities.SavePasswordComplexityResponse SavePasswordComplexity(Meldaren.Leisure.Security.Entities.SavePasswordComplexityRequest request) {
            return base.Channel.SavePasswordComplexity(request);
        }
        
        public Meldaren.Leisure.Security.Entities.Responses.GetPasswordComplexityResponse GetPasswordComplexity(Meldaren.Leisure.Security.Entities.Requests.GetPasswordComplexityRequest request) {
            return base.Channel.GetPasswordComplexity(request);
        }
        
        public Meldaren.Leisure.Security.Entities.SaveConfigurationResponse SaveConfiguration(Meldaren.Leisure.Security.Entities.SaveConfigurationRequest request) {
            return base.Channel.SaveConfiguration(request);
        }
        
        public Meldaren.Leisure.Security.Entities.DeleteRoleResponse DeleteRole(Meldaren.Leisure.Security.Entities.DeleteRoleRequest request) {
            return base.Channel.DeleteRole(request);
        }
        
        public Meldaren.Leisure.Security.Entities.DeletePermissionResponse DeletePermission(Meldaren.Leisure.Security.Entities.DeletePermissionRequest request) {
            return base.Channel.DeletePermission(request);
        }
        
        public Meldaren.Leisure.Security.Entities.DeleteUserResponse DeleteUserRequest(Meldaren.Leisure.Security.Entities.DeleteUserRequest request) {
            return base.Channel.DeleteUserRequest(request);
        }
        
        public Meldaren.Leisure.Security.Entities.DeleteUserRoleResponse DeleteUserRole(Meldaren.Leisure.Security.Entities.DeleteUserRoleRequest request) {
            return base.Channel.DeleteUserRole(request);
        }
        
        public Meldaren.Leisure.Security.Entities.DeleteFeatureSetResponse DeleteFeatureSet(Meldaren.Leisure.Security.Entities.DeleteFeatureSetRequest request) {
            return base.Channel.DeleteFeatureSet(request);
        }
        
        public Meldaren.Leisure.Security.Entities.DeleteFeatureResponse DeleteFeature(Meldaren.Leisure.Security.Entities.DeleteFeatureRequest request) {
            return base.Channel.DeleteFeature(request);
        }
        
        public void DeleteUser(int userId, System.DateTime lastModifiedDate) {
            base.Channel.DeleteUser(userId, lastModifiedDate);
        }
        
        public Meldaren.Leisure.Security.Entities.GetUserChangesResponse GetUserChanges(Meldaren.Leisure.Security.Entities.GetUserChangesRequest request) {
            return base.Channel.GetUserChanges(request);
        }
        
        public Meldaren.Leisure.Security.Entities.CommitUserChangesResponse CommitUserChanges(Meldaren.Leisure.Security.Entities.CommitUserChangesRequest request) {
            return base.Channel.CommitUserChanges(request);
        }
        
        public Meldaren.Leisure.Security.Entities.CleanupUserChangesResponse CleanupUserChanges(Meldaren.Leisure.Security.Entities.CleanupUserChangesRequest request) {
            return base.Channel.CleanupUserChanges(request);
        }
        
        public Meldaren.Leisure.Security.Entities.ThirdPartySystemByNameResponse GetThirdPartySystemByName(Meldaren.Leisure.Security.Entities.ThirdPartySystemByNameRequest request) {
            return base.Channel.GetThirdPartySystemByName(request);
        }
        
        public Meldaren.Leisure.Security.Entities.AllThirdPartySystemResponse GetAllThirdPartySystems(Meldaren.Leisure.Security.Entities.BaseRequest request) {
            return base.Channel.GetAllThirdPartySystems(request);
        }
        
        public Meldaren.Leisure.Security.Entities.SaveThirdPartySystemResponse SaveThirdPartySystem(Meldaren.Leisure.Security.Entities.SaveThirdPartySystemRequest request) {
            return base.Channel.SaveThirdPartySystem(request);
        }
        
        public Meldaren.Leisure.Security.Entities.DeleteThirdPartySystemResponse DeleteThirdPartySystem(Meldaren.Leisure.Security.Entities.DeleteThirdPartySystemRequest request) {
            return base.Channel.DeleteThirdPartySystem(request);
        }
        
        public Meldaren.Leisure.Security.Entities.AllSiteGroupsResponse GetAllSiteGroups(Meldaren.Leisure.Security.Entities.BaseRequest request) {
            return base.Channel.GetAllSiteGroups(request);
        }
        
        public Meldaren.Leisure.Security.Entities.GetUsersGridResponse GetUsersGrid(Meldaren.Leisure.Security.Entities.GetUsersGridRequest request) {
            return base.Channel.GetUsersGrid(request);
        }

        public Meldaren.Leisure.Security.Entities.GetUsersGridCountResponse GetUsersGridCount(Meldaren.Leisure.Security.Entities.GetUsersGridCountRequest request)
        {
            return base.Channel.GetUsersGridCount(request);
        }
    }
}
