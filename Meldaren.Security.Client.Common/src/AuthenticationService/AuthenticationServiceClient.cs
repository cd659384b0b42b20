namespace Meldaren.Security.Client.Common.AuthenticationService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AuthenticationServiceClient : System.ServiceModel.ClientBase<Meldaren.Security.Client.Common.AuthenticationService.IAuthenticationService>, Meldaren.Security.Client.Common.AuthenticationService.IAuthenticationService {
        
        public AuthenticationServiceClient() {
        }
        
        public AuthenticationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public Meldaren.Security.Client.Common.AuthenticationService.LoginResult Login(Meldaren.Security.Client.Common.AuthenticationService.UserCredentials credentials) {
            return base.Channel.Login(credentials);
        }
        
        public Meldaren.Leisure.Security.Entities.LoginResponse AuthenticateRequest(Meldaren.Leisure.Security.Entities.LoginRequest loginRequest) {
            return base.Channel.AuthenticateRequest(loginRequest);
        }
        
        public Meldaren.Leisure.Security.Entities.LoginWithDetailsResponse AuthenticateRequestWithDetails(Meldaren.Leisure.Security.Entities.LoginRequest loginRequest) {
            return base.Channel.AuthenticateRequestWithDetails(loginRequest);
        }
        
        public bool ClearCache(System.Guid authToken) {
            return base.Channel.ClearCache(authToken);
        }
    }
}
