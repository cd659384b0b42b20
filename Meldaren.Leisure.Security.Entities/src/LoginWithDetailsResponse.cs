/*
 * Extends BaseResponse with every member LoginResponse carries, plus user preferences, an error
 * code and message, and reset regex and reset message strings. The copy constructor lifts a
 * LoginResponse into this type, so a caller can fill in the extra fields afterwards.
 */
using System;
using System.Runtime.Serialization;
using Meldaren.Leisure.Security.Entities;
using System.Collections.Generic;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class LoginWithDetailsResponse : BaseResponse
    {
        [DataMember] public User LoggedInUser { get; set; }

        [DataMember] public Guid? AuthToken { get; set; }

        [DataMember] public bool IsAuthenticated { get; set; }

        [DataMember] public bool IsGlobalSuperAdmin { get; set; }

        [DataMember] public string ApplicationName { get; set; }

        [DataMember] public List<UserPreference> UserPreferences { get; set; }

        [DataMember] public List<Permission> ReconciledPermissions { get; set; }

        [DataMember] public string ErrorCode { get; set; }

        [DataMember] public string ErrorMessage { get; set; }

        [DataMember] public string ResetRegex { get; set; }

        [DataMember] public string ResetMessage { get; set; }

        public LoginWithDetailsResponse()
        { }

        public LoginWithDetailsResponse(bool isAuthenticated, string message)
        {
            IsAuthenticated = isAuthenticated;
            Message = message;
        }

        public LoginWithDetailsResponse(bool isAuthenticated, ErrorType errorType, string message)
        {
            IsAuthenticated = isAuthenticated;
            Message = message;
            ErrorType = errorType;
        }

        /// <summary>
        /// Copies the eight members the two types share, while UserPreferences, ErrorCode,
        /// ErrorMessage, ResetRegex and ResetMessage stay null, and a null response throws
        /// NullReferenceException.
        /// </summary>
        public LoginWithDetailsResponse(LoginResponse response)
        {
            ApplicationName = response.ApplicationName;
            AuthToken = response.AuthToken;
            ErrorType = response.ErrorType;
            IsAuthenticated = response.IsAuthenticated;
            IsGlobalSuperAdmin = response.IsGlobalSuperAdmin;
            LoggedInUser = response.LoggedInUser;
            Message = response.Message;
            // Shares the same List instance, so a change to either response's permissions shows in
            // both.
            ReconciledPermissions = response.ReconciledPermissions;
        }
    }
}
