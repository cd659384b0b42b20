namespace Meldaren.Security.Client.Common.AuthenticationService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AuthenticationService.IAuthenticationService")]
    public interface IAuthenticationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthenticationService/Login", ReplyAction="http://tempuri.org/IAuthenticationService/LoginResponse")]
        Meldaren.Security.Client.Common.AuthenticationService.LoginResult Login(Meldaren.Security.Client.Common.AuthenticationService.UserCredentials credentials);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthenticationService/AuthenticateRequest", ReplyAction="http://tempuri.org/IAuthenticationService/AuthenticateRequestResponse")]
        Meldaren.Leisure.Security.Entities.LoginResponse AuthenticateRequest(Meldaren.Leisure.Security.Entities.LoginRequest loginRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthenticationService/AuthenticateRequestWithDetails", ReplyAction="http://tempuri.org/IAuthenticationService/AuthenticateRequestWithDetailsResponse")]
        Meldaren.Leisure.Security.Entities.LoginWithDetailsResponse AuthenticateRequestWithDetails(Meldaren.Leisure.Security.Entities.LoginRequest loginRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthenticationService/ClearCache", ReplyAction="http://tempuri.org/IAuthenticationService/ClearCacheResponse")]
        bool ClearCache(System.Guid authToken);
    }
}
