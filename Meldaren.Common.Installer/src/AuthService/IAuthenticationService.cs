using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using Meldaren.Leisure.Security.Entities;

namespace Meldaren.Common.Installer.AuthService
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "AuthService.IAuthenticationService")]
    public interface IAuthenticationService
    {
        [OperationContract(Action = "http://tempuri.org/IAuthenticationService/Login", ReplyAction = "http://tempuri.org/IAuthenticationService/LoginResponse")]
        LoginResult Login(UserCredentials credentials);

        [OperationContract(Action = "http://tempuri.org/IAuthenticationService/AuthenticateRequest", ReplyAction = "http://tempuri.org/IAuthenticationService/AuthenticateRequestResponse")]
        Meldaren.Leisure.Security.Entities.LoginResponse AuthenticateRequest(Meldaren.Leisure.Security.Entities.LoginRequest loginRequest, Boolean isMigration = false);

        [OperationContract(Action = "http://tempuri.org/IAuthenticationService/ClearCache", ReplyAction = "http://tempuri.org/IAuthenticationService/ClearCacheResponse")]
        Boolean ClearCache(System.Guid authToken);

        [OperationContract(Action = "http://tempuri.org/IAuthenticationService/AuthenticateDbCredentials", ReplyAction = "http://tempuri.org/IAuthenticationService/AuthenticateDbCredentials")]
        Nullable<System.Guid> AuthenticateDbCredentials(string appName, string dbprefix, string dbserver, string dbuser, string dbpass);
    }
}
