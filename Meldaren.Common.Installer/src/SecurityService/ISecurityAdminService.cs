namespace Meldaren.Common.Installer.SecurityService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SecurityService.ISecurityAdminService")]
    public interface ISecurityAdminService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetUsers", ReplyAction="http://tempuri.org/ISecurityAdminService/GetUsersResponse")]
        System.Collections.Generic.List<Meldaren.Leisure.Security.Entities.User> GetUsers(int pageNo, int pageSize, Meldaren.Leisure.Security.Entities.SearchOptions searchOptions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetUsersCount", ReplyAction="http://tempuri.org/ISecurityAdminService/GetUsersCountResponse")]
        int GetUsersCount(Meldaren.Leisure.Security.Entities.SearchOptions searchOptions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SetUserStatusById", ReplyAction="http://tempuri.org/ISecurityAdminService/SetUserStatusByIdResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.Data.DBConcurrencyException), Action="http://tempuri.org/ISecurityAdminService/SetUserStatusByIdDBConcurrencyExceptionFault", Name="DBConcurrencyException", Namespace="http://schemas.datacontract.org/2004/07/System.Data")]
        void SetUserStatusById(int userId, bool isActive, System.DateTime lastModifiedDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SetUserStatus", ReplyAction="http://tempuri.org/ISecurityAdminService/SetUserStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.Data.DBConcurrencyException), Action="http://tempuri.org/ISecurityAdminService/SetUserStatusDBConcurrencyExceptionFault", Name="DBConcurrencyException", Namespace="http://schemas.datacontract.org/2004/07/System.Data")]
        Meldaren.Leisure.Security.Entities.SetUserStatusResponse SetUserStatus(Meldaren.Leisure.Security.Entities.SetUserStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetAllUsers", ReplyAction="http://tempuri.org/ISecurityAdminService/GetAllUsersResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetAllUsersSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.AllUsersResponse GetAllUsers(Meldaren.Leisure.Security.Entities.AllUsersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetUserRolesAndPermissions", ReplyAction="http://tempuri.org/ISecurityAdminService/GetUserRolesAndPermissionsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetUserRolesAndPermissionsSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.UserRolesAndPermissionsResponse GetUserRolesAndPermissions(Meldaren.Leisure.Security.Entities.UserRolesAndPermissionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetRoles", ReplyAction="http://tempuri.org/ISecurityAdminService/GetRolesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetRolesSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.RolesResponse GetRoles(Meldaren.Leisure.Security.Entities.RolesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetPermissions", ReplyAction="http://tempuri.org/ISecurityAdminService/GetPermissionsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetPermissionsSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.PermissionsResponse GetPermissions(Meldaren.Leisure.Security.Entities.PermissionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetAllApplications", ReplyAction="http://tempuri.org/ISecurityAdminService/GetAllApplicationsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetAllApplicationsSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.AllUsersRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.UserRolesAndPermissionsRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.RolesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.PermissionsRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.ApplicationsByNameRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.FeaturesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.FeaturesSetRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.GetConfigurationRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.EventTypesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveApplicationRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveRoleRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SavePermissionRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveUserRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveUserPasswordRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.ResetPasswordRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveFeatureSetRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveFeatureRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveEventTypeRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SavePasswordComplexityRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveConfigurationRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteRoleRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeletePermissionRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteUserRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteUserRoleRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteFeatureSetRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteFeatureRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.GetUserChangesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.CommitUserChangesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.CleanupUserChangesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.ThirdPartySystemByNameRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveThirdPartySystemRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteThirdPartySystemRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.GetUsersGridRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.GetUsersGridCountRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.Requests.GetPasswordComplexityRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SetUserStatusRequest))]
        Meldaren.Leisure.Security.Entities.AllApplicationsResponse GetAllApplications(Meldaren.Leisure.Security.Entities.BaseRequest baseRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetApplicationsByName", ReplyAction="http://tempuri.org/ISecurityAdminService/GetApplicationsByNameResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetApplicationsByNameSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.ApplicationsByNameResponse GetApplicationsByName(Meldaren.Leisure.Security.Entities.ApplicationsByNameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetFeatures", ReplyAction="http://tempuri.org/ISecurityAdminService/GetFeaturesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetFeaturesSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.FeatureResponse GetFeatures(Meldaren.Leisure.Security.Entities.FeaturesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetFeatureSets", ReplyAction="http://tempuri.org/ISecurityAdminService/GetFeatureSetsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetFeatureSetsSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.FeaturesSetResponse GetFeatureSets(Meldaren.Leisure.Security.Entities.FeaturesSetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetConfiguration", ReplyAction="http://tempuri.org/ISecurityAdminService/GetConfigurationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetConfigurationSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.GetConfigurationResponse GetConfiguration(Meldaren.Leisure.Security.Entities.GetConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetEventTypes", ReplyAction="http://tempuri.org/ISecurityAdminService/GetEventTypesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetEventTypesSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.EventTypesResponse GetEventTypes(Meldaren.Leisure.Security.Entities.EventTypesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SaveApplication", ReplyAction="http://tempuri.org/ISecurityAdminService/SaveApplicationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/SaveApplicationSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.SaveApplicationResponse SaveApplication(Meldaren.Leisure.Security.Entities.SaveApplicationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SaveRole", ReplyAction="http://tempuri.org/ISecurityAdminService/SaveRoleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/SaveRoleSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.SaveRoleResponse SaveRole(Meldaren.Leisure.Security.Entities.SaveRoleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SavePermission", ReplyAction="http://tempuri.org/ISecurityAdminService/SavePermissionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/SavePermissionSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.SavePermissionResponse SavePermission(Meldaren.Leisure.Security.Entities.SavePermissionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SaveUser", ReplyAction="http://tempuri.org/ISecurityAdminService/SaveUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/SaveUserSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.SaveUserResponse SaveUser(Meldaren.Leisure.Security.Entities.SaveUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SaveUserPassword", ReplyAction="http://tempuri.org/ISecurityAdminService/SaveUserPasswordResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/SaveUserPasswordSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.SaveUserPasswordResponse SaveUserPassword(Meldaren.Leisure.Security.Entities.SaveUserPasswordRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/ResetPassword", ReplyAction="http://tempuri.org/ISecurityAdminService/ResetPasswordResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/ResetPasswordSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.ResetPasswordResponse ResetPassword(Meldaren.Leisure.Security.Entities.ResetPasswordRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SaveFeatureSet", ReplyAction="http://tempuri.org/ISecurityAdminService/SaveFeatureSetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/SaveFeatureSetSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.SaveFeatureSetResponse SaveFeatureSet(Meldaren.Leisure.Security.Entities.SaveFeatureSetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SaveFeature", ReplyAction="http://tempuri.org/ISecurityAdminService/SaveFeatureResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/SaveFeatureSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.SaveFeatureResponse SaveFeature(Meldaren.Leisure.Security.Entities.SaveFeatureRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SaveEventType", ReplyAction="http://tempuri.org/ISecurityAdminService/SaveEventTypeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/SaveEventTypeSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.SaveEventTypeResponse SaveEventType(Meldaren.Leisure.Security.Entities.SaveEventTypeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SavePasswordComplexity", ReplyAction="http://tempuri.org/ISecurityAdminService/SavePasswordComplexityResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/SavePasswordComplexitySecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.SavePasswordComplexityResponse SavePasswordComplexity(Meldaren.Leisure.Security.Entities.SavePasswordComplexityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetPasswordComplexity", ReplyAction="http://tempuri.org/ISecurityAdminService/GetPasswordComplexityResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetPasswordComplexitySecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.Responses.GetPasswordComplexityResponse GetPasswordComplexity(Meldaren.Leisure.Security.Entities.Requests.GetPasswordComplexityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SaveConfiguration", ReplyAction="http://tempuri.org/ISecurityAdminService/SaveConfigurationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/SaveConfigurationSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.SaveConfigurationResponse SaveConfiguration(Meldaren.Leisure.Security.Entities.SaveConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/DeleteRole", ReplyAction="http://tempuri.org/ISecurityAdminService/DeleteRoleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/DeleteRoleSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.DeleteRoleResponse DeleteRole(Meldaren.Leisure.Security.Entities.DeleteRoleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/DeletePermission", ReplyAction="http://tempuri.org/ISecurityAdminService/DeletePermissionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/DeletePermissionSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.DeletePermissionResponse DeletePermission(Meldaren.Leisure.Security.Entities.DeletePermissionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/DeleteUserRequest", ReplyAction="http://tempuri.org/ISecurityAdminService/DeleteUserRequestResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/DeleteUserRequestSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.DeleteUserResponse DeleteUserRequest(Meldaren.Leisure.Security.Entities.DeleteUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/DeleteUserRole", ReplyAction="http://tempuri.org/ISecurityAdminService/DeleteUserRoleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/DeleteUserRoleSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.DeleteUserRoleResponse DeleteUserRole(Meldaren.Leisure.Security.Entities.DeleteUserRoleRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/DeleteFeatureSet", ReplyAction="http://tempuri.org/ISecurityAdminService/DeleteFeatureSetResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/DeleteFeatureSetSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.DeleteFeatureSetResponse DeleteFeatureSet(Meldaren.Leisure.Security.Entities.DeleteFeatureSetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/DeleteFeature", ReplyAction="http://tempuri.org/ISecurityAdminService/DeleteFeatureResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/DeleteFeatureSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.DeleteFeatureResponse DeleteFeature(Meldaren.Leisure.Security.Entities.DeleteFeatureRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/DeleteUser", ReplyAction="http://tempuri.org/ISecurityAdminService/DeleteUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/DeleteUserSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        void DeleteUser(int userId, System.DateTime lastModifiedDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetUserChanges", ReplyAction="http://tempuri.org/ISecurityAdminService/GetUserChangesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetUserChangesSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.GetUserChangesResponse GetUserChanges(Meldaren.Leisure.Security.Entities.GetUserChangesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/CommitUserChanges", ReplyAction="http://tempuri.org/ISecurityAdminService/CommitUserChangesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/CommitUserChangesSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.CommitUserChangesResponse CommitUserChanges(Meldaren.Leisure.Security.Entities.CommitUserChangesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/CleanupUserChanges", ReplyAction="http://tempuri.org/ISecurityAdminService/CleanupUserChangesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/CleanupUserChangesSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.CleanupUserChangesResponse CleanupUserChanges(Meldaren.Leisure.Security.Entities.CleanupUserChangesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetThirdPartySystemByName", ReplyAction="http://tempuri.org/ISecurityAdminService/GetThirdPartySystemByNameResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetThirdPartySystemByNameSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.ThirdPartySystemByNameResponse GetThirdPartySystemByName(Meldaren.Leisure.Security.Entities.ThirdPartySystemByNameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetAllThirdPartySystems", ReplyAction="http://tempuri.org/ISecurityAdminService/GetAllThirdPartySystemsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetAllThirdPartySystemsSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.AllUsersRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.UserRolesAndPermissionsRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.RolesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.PermissionsRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.ApplicationsByNameRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.FeaturesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.FeaturesSetRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.GetConfigurationRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.EventTypesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveApplicationRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveRoleRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SavePermissionRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveUserRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveUserPasswordRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.ResetPasswordRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveFeatureSetRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveFeatureRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveEventTypeRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SavePasswordComplexityRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveConfigurationRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteRoleRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeletePermissionRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteUserRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteUserRoleRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteFeatureSetRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteFeatureRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.GetUserChangesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.CommitUserChangesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.CleanupUserChangesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.ThirdPartySystemByNameRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveThirdPartySystemRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteThirdPartySystemRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.GetUsersGridRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.GetUsersGridCountRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.Requests.GetPasswordComplexityRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SetUserStatusRequest))]
        Meldaren.Leisure.Security.Entities.AllThirdPartySystemResponse GetAllThirdPartySystems(Meldaren.Leisure.Security.Entities.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/SaveThirdPartySystem", ReplyAction="http://tempuri.org/ISecurityAdminService/SaveThirdPartySystemResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/SaveThirdPartySystemSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.SaveThirdPartySystemResponse SaveThirdPartySystem(Meldaren.Leisure.Security.Entities.SaveThirdPartySystemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/DeleteThirdPartySystem", ReplyAction="http://tempuri.org/ISecurityAdminService/DeleteThirdPartySystemResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/DeleteThirdPartySystemSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.DeleteThirdPartySystemResponse DeleteThirdPartySystem(Meldaren.Leisure.Security.Entities.DeleteThirdPartySystemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetAllSiteGroups", ReplyAction="http://tempuri.org/ISecurityAdminService/GetAllSiteGroupsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetAllSiteGroupsSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.AllUsersRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.UserRolesAndPermissionsRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.RolesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.PermissionsRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.ApplicationsByNameRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.FeaturesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.FeaturesSetRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.GetConfigurationRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.EventTypesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveApplicationRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveRoleRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SavePermissionRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveUserRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveUserPasswordRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.ResetPasswordRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveFeatureSetRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveFeatureRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveEventTypeRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SavePasswordComplexityRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveConfigurationRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteRoleRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeletePermissionRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteUserRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteUserRoleRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteFeatureSetRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteFeatureRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.GetUserChangesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.CommitUserChangesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.CleanupUserChangesRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.ThirdPartySystemByNameRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SaveThirdPartySystemRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.DeleteThirdPartySystemRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.GetUsersGridRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.GetUsersGridCountRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.Requests.GetPasswordComplexityRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Meldaren.Leisure.Security.Entities.SetUserStatusRequest))]
        Meldaren.Leisure.Security.Entities.AllSiteGroupsResponse GetAllSiteGroups(Meldaren.Leisure.Security.Entities.BaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetUsersGrid", ReplyAction="http://tempuri.org/ISecurityAdminService/GetUsersGridResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetUsersGridSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.GetUsersGridResponse GetUsersGrid(Meldaren.Leisure.Security.Entities.GetUsersGridRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityAdminService/GetUsersGridCount", ReplyAction="http://tempuri.org/ISecurityAdminService/GetUsersGridCountResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Meldaren.Leisure.Security.Entities.SecurityFault), Action="http://tempuri.org/ISecurityAdminService/GetUsersGridCountSecurityFaultFault", Name="SecurityFault", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Entities")]
        Meldaren.Leisure.Security.Entities.GetUsersGridCountResponse GetUsersGridCount(Meldaren.Leisure.Security.Entities.GetUsersGridCountRequest request);
    }
}
