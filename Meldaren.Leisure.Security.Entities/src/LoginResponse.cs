/*
 * Extends BaseResponse with sign-in state: the user, an optional auth token, flags for
 * authentication and global super-admin, the application name and a permission list. Three
 * constructors let a caller fill in only the outcome, the inherited Message and, optionally, the
 * ErrorType.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class LoginResponse : BaseResponse
    {
        [DataMember] public User LoggedInUser { get; set; }

        /// <summary>
        /// Nullable, so the reply can carry no token at all.
        /// </summary>
        [DataMember] public Guid? AuthToken { get; set; }

        [DataMember] public bool IsAuthenticated { get; set; }

        [DataMember] public bool IsGlobalSuperAdmin { get; set; }

        [DataMember] public string ApplicationName { get; set; }

        [DataMember] public List<Permission> ReconciledPermissions { get; set; }

        public LoginResponse()
        { }

        public LoginResponse(bool isAuthenticated, string message)
        {
            IsAuthenticated = isAuthenticated;
            Message = message;
        }

        public LoginResponse(bool isAuthenticated, ErrorType errorType, string message)
        {
            IsAuthenticated = isAuthenticated;
            Message = message;
            ErrorType = errorType;
        }
    }
}
