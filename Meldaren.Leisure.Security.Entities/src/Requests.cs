/*
 * Defines the data contract request messages, one class per service operation, covering users,
 * roles, permissions, features, applications, configuration and third-party systems. Each class
 * derives from BaseRequest, so every message also carries the application name, user name, token
 * and client details. Each adds only its own operation's fields as DataMember properties. Many
 * save and delete requests pair the target entity or id with a nullable LastModifiedDate. Several
 * classes redeclare UserName, which hides the inherited property rather than replacing it.
 */
using System;
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{

    #region "Set"

    /// <summary>
    /// Targets a user by numeric id. LastModifiedDate is a non-nullable DateTime here, so an unset
    /// value is sent as DateTime.MinValue rather than being left out.
    /// </summary>
    [DataContract]
    public class SetUserStatusRequest : BaseRequest
    {
        [DataMember]
        public int UserId     {get;set;}

        [DataMember]
        public bool IsActive  {get;set;}

        [DataMember]
        public DateTime LastModifiedDate  {get;set;}
    }

    #endregion


    #region "Get"

    /// <summary>
    /// Carries only the search filter, the same field GetUsersGridRequest has but without its
    /// paging numbers.
    /// </summary>
    [DataContract]
    public class GetUsersGridCountRequest : BaseRequest
    {
        [DataMember]
        public SearchOptions SearchOptions  { get; set; }
    }

    #endregion

    #region "Cleanup"

    /// <summary>
    /// Names the external system by string only; no numeric id is carried.
    /// </summary>
    [DataContract]
    public class CleanupUserChangesRequest : BaseRequest
    {
        [DataMember]
        public string SystemName { get; set; }
    }

    #endregion

    #region "Commit"
    [DataContract]
    public class CommitUserChangesRequest : BaseRequest
    {
        [DataMember]
        public string SystemName { get; set; }

        /// <summary>
        /// A plain int, so a request that never sets it sends 0.
        /// </summary>
        [DataMember]
        public int RunId { get; set; }
    }
    #endregion



    #region "Delete"

    [DataContract]
    public class DeleteThirdPartySystemRequest : BaseRequest
    {
        [DataMember]
        public int SystemId     {get;set;}
    }
    #endregion

    #region "Get"

    /// <summary>
    /// Asks for a single configuration value by key; PropertyKey stays null if the caller does not
    /// set it, and nothing in this class checks it.
    /// </summary>
    [DataContract]
    public class GetConfigurationRequest : BaseRequest
    {
        [DataMember]
        public string PropertyKey     {get;set;}
    }

    #endregion

    #region "Event Type Requests/Responses"

    /// <summary>
    /// Adds no fields, so the inherited caller context is the whole message.
    /// </summary>
    [DataContract]
    public class EventTypesRequest : BaseRequest { }

    #endregion



    #region GetUserChangesRequest / GetUserChangesResponse

    [DataContract]
    public class GetUserChangesRequest : BaseRequest
    {
        [DataMember]
        public string SystemName { get; set; }
        /// <summary>
        /// A plain int that defaults to 0 when not set, unlike the nullable ids used elsewhere in
        /// this file.
        /// </summary>
        [DataMember]
        public int LastRunId { get; set; }
    }

    #endregion

    #region GetUsersGridRequest / GetUsersGridResponse

    [DataContract]
    public class GetUsersGridRequest : BaseRequest
    {
        [DataMember]
        public SearchOptions SearchOptions { get; set; }

        /// <summary>
        /// PageNo and PageSize are plain ints with no range limits in this class, and both are 0
        /// unless the caller sets them.
        /// </summary>
        [DataMember]
        public int PageNo { get; set; }

        [DataMember]
        public int PageSize { get; set; }

    }

    #endregion


    #region ResetPasswordRequest

    [DataContract]
    public class ResetPasswordRequest : BaseRequest
    {
        /// <summary>
        /// Redeclares UserName and hides BaseRequest.UserName. Code that holds this object as a
        /// BaseRequest reads and writes the base property, which is a separate value.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string NewPassword { get; set; }
    }
    #endregion


    #region SaveApplicationRequest / SaveApplicationResponse

    [DataContract]
    public class SaveApplicationRequest : BaseRequest
    {
        [DataMember]
        public Application Application { get; set; }
        
        /// <summary>
        /// Nullable, so a save request can leave the timestamp out entirely; the same pattern
        /// repeats in the other save requests below.
        /// </summary>
        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
    }
    #endregion


    #region "Save Configuration Requests/Responses"

    [DataContract]
    public class SaveConfigurationRequest : BaseRequest
    {
        [DataMember]
        public Configuration Configuration { get; set; }
    }

    #endregion

    #region "Configuration Requests/Responses"
    [DataContract]
    public class SavePasswordComplexityRequest : BaseRequest
    {
        /// <summary>
        /// An unbounded int; no range is enforced in this class.
        /// </summary>
        [DataMember]
        public int Level { get; set; }
    }
    #endregion

    #region "Save EventType Requests/Responses"

    [DataContract]
    public class SaveEventTypeRequest : BaseRequest
    {
        [DataMember]
        public EventType EventType { get; set; }

        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
    }

    #endregion

    #region SaveFeatureRequest / SaveFeatureResponse


    [DataContract]
    public class SaveFeatureRequest : BaseRequest
    {
        [DataMember]
        public Feature Feature { get; set; }
        
        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
    }
    #endregion


    #region SaveFeatureSetRequest / SaveFeatureSetResponse


    [DataContract]
    public class SaveFeatureSetRequest : BaseRequest
    {
        [DataMember]
        public FeatureSet FeatureSet { get; set; }

        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
    }

    #endregion

    #region SavePermissionRequest / SavePermissionResponse


    [DataContract]
    public class SavePermissionRequest : BaseRequest
    {
        [DataMember]
        public Permission Permission { get; set; }
        
        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
    }

    #endregion


    #region SaveRoleRequest / SaveRoleResponse

    [DataContract]
    public class SaveRoleRequest : BaseRequest
    {
        /// <summary>
        /// Nullable, so a role can be saved without naming an application id.
        /// </summary>
        [DataMember]
        public int? ApplicationId { get; set; }

        [DataMember]
        public Role Role { get; set; }

        [DataMember]
        public DateTime? LastModifiedDate { get; set; }

        [DataMember]
        public bool AddDefaultPermissions { get; set; }

        /// <summary>
        /// Sets AddDefaultPermissions to true for requests built in code, so a caller must clear it
        /// explicitly to turn it off. DataContractSerializer does not run constructors when it
        /// deserializes. On the receiving side the value therefore comes from the message, and it
        /// is false if the member is absent.
        /// </summary>
        public SaveRoleRequest()
        {
            this.AddDefaultPermissions = true;
        }
    }

    #endregion

    #region "Save ThirdPartySystem Requests/Responses"

    [DataContract]
    public class SaveThirdPartySystemRequest : BaseRequest
    {
        [DataMember]
        public ThirdPartySystem System { get; set; }
    }

    #endregion

    #region SaveUserPasswordValid




    /// <summary>
    /// Carries both the old and the new password, whereas ResetPasswordRequest carries only the new
    /// one. Its UserName also hides the inherited property.
    /// </summary>
    [DataContract]
    public class SaveUserPasswordRequest : BaseRequest
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string NewPassword { get; set; }

        [DataMember]
        public string OldPassword { get; set; }
    }

    #endregion

    #region "Save User Request / Response"

    [DataContract]
    public class SaveUserRequest : BaseRequest
    {
        [DataMember]
        public User User { get; set; }

        [DataMember]
        public DateTime? LastModifiedDate { get; set; }

        [DataMember]
        public bool IsImportFromLegacySystem { get; set; }
    }
    #endregion




    #region AllUsersRequest / AllUsersResponse

    /// <summary>
    /// FetchRoles and FetchPermissions both default to false, so each must be set explicitly.
    /// </summary>
    [DataContract]
    public class AllUsersRequest : BaseRequest
    {
        [DataMember]
        public SearchOptions SearchOptions { get; set; }

        [DataMember]
        public bool FetchRoles { get; set; }

        [DataMember]
        public bool FetchPermissions { get; set; }
    }

    #endregion

    #region ApplicationByNameRequest / ApplicationByNameResponse

    [DataContract]
    public class ApplicationsByNameRequest : BaseRequest
    {

        [DataMember]
        public bool FetchRoles { get; set; }

        [DataMember]
        public bool FetchPermissions { get; set; }
    }

    #endregion


    #region FeaturesRequest/Response

    [DataContract]
    public class FeaturesRequest : BaseRequest
    {
        /// <summary>
        /// Nullable, so the id can be left out instead of being sent as 0.
        /// </summary>
        [DataMember]
        public int? FeatureSetId { get; set; }
    }

    #endregion

    #region Features Set

    [DataContract]
    public class FeaturesSetRequest : BaseRequest { }

    #endregion


    #region PermissionsRequest

    /// <summary>
    /// Both UserName and the nullable RoleId may be left null. This UserName hides
    /// BaseRequest.UserName.
    /// </summary>
    [DataContract]
    public class PermissionsRequest : BaseRequest
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public int? RoleId { get; set; }
    }
    #endregion

    #region DeleteApplicationRequest / DeleteApplicationResponse

    [DataContract]
    public class DeleteApplicationRequest : BaseRequest
    {
        /// <summary>
        /// A bool set independently of the nullable LastModifiedDate; they default to false and
        /// null respectively.
        /// </summary>
        [DataMember]
        public bool CheckConcurrency { get; set; }

        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
    }
    #endregion


    #region "DeleteFeature Requests/Responses"

    /// <summary>
    /// Identifies the feature by both FeatureSetId and FeatureId. Both are non-nullable and are 0
    /// unless set.
    /// </summary>
    [DataContract]
    public class DeleteFeatureRequest : BaseRequest
    {
        [DataMember]
        public int FeatureSetId { get; set; }

        [DataMember]
        public int FeatureId { get; set; }

        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
    }
    #endregion

    #region DeleteFeatureSetRequest / DeleteFeatureSetResponse


    [DataContract]
    public class DeleteFeatureSetRequest : BaseRequest
    {
        [DataMember]
        public int FeatureSetId { get; set; }

        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
    }
    #endregion

    #region DeletePermissionRequest / DeletePermissionResponse
    [DataContract]
    public class DeletePermissionRequest : BaseRequest
    {
        [DataMember]
        public int PermissionId { get; set; }
        
        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
    }
    #endregion

    #region "DeleteRoleRequest / DeleteRoleResponse"

    [DataContract]
    public class DeleteRoleRequest : BaseRequest
    {
        [DataMember]
        public int RoleId { get; set; }

        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
    }
    #endregion

    #region DeleteUserRequest / DeleteUserResponse

    [DataContract]
    public class DeleteUserRequest : BaseRequest
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
    }

    #endregion

    #region DeleteUserRoleRequest / DeleteUserRoleResponse

    /// <summary>
    /// Identifies a user-role link by two plain int ids, each 0 unless set.
    /// </summary>
    [DataContract]
    public class DeleteUserRoleRequest : BaseRequest
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int RoleId { get; set; }

        [DataMember]
        public DateTime? LastModifiedDate { get; set; }
    }

    #endregion

    #region RolesRequest

    [DataContract]
    public class RolesRequest : BaseRequest
    {
        /// <summary>
        /// Hides the inherited UserName. The three Fetch flags below all default to false.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string RoleName { get; set; }


        [DataMember]
        public bool FetchUsers { get; set; }

        [DataMember]
        public bool FetchPermissions { get; set; }

        [DataMember]
        public bool FetchApplications { get; set; }
        
    }
    #endregion

    #region "ThirdPartySystemByNameRequest / ThirdPartySystemByNameResponse"

    [DataContract]
    public class ThirdPartySystemByNameRequest : BaseRequest
    {
        [DataMember]
        public string SystemName { get; set; }
    }

    #endregion

    #region UserRolesAndPermissions


    [DataContract]
    public class UserRolesAndPermissionsRequest : BaseRequest
    {
        /// <summary>
        /// A separate property from the inherited UserName, which stays unset unless assigned
        /// through a BaseRequest reference.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }
    }


    #endregion

    #region "Login"

    /// <summary>
    /// Has no parameterless constructor, so code that builds one must choose between the
    /// credentials constructor and the token constructor.
    /// </summary>
    [DataContract]
    public class LoginRequest : BaseRequest
    {
        /// <summary>
        /// Calls the base constructor with an empty application name and a null token, then fills
        /// the derived UserName and Password. BaseRequest.UserName stays null because this class's
        /// UserName hides it.
        /// </summary>
        public LoginRequest(string userName, string password)
            : base(String.Empty, null)
        {
            this.UserName = userName;
            this.Password = password;
        }

        /// <summary>
        /// The base call already sets ApplicationName and AuthToken, and the body assigns the same
        /// two values again. UserName and Password stay null on this path.
        /// </summary>
        public LoginRequest(Guid? token, string applicationName)
            : base(applicationName, token)
        {
            this.AuthToken = token;
            this.ApplicationName = applicationName;
        }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// Neither constructor sets this property, so it must be assigned afterwards if it is
        /// needed.
        /// </summary>
        [DataMember]
        public string PrimaryFeatureName { get; set; }

    }

    #endregion

}
