namespace Meldaren.Common.Installer.AuthService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AuthenticationServiceClient : System.ServiceModel.ClientBase<IAuthenticationService>, IAuthenticationService {
        
        public AuthenticationServiceClient() {
        }
        
        public AuthenticationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AuthenticationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AuthenticationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AuthenticationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public LoginResult Login(UserCredentials credentials) {
            return base.Channel.Login(credentials);
        }
        
        public Meldaren.Leisure.Security.Entities.LoginResponse AuthenticateRequest(Meldaren.Leisure.Security.Entities.LoginRequest loginRequest, bool isMigration = false) {
            return base.Channel.AuthenticateRequest(loginRequest, isMigration);
        }
        
        public bool ClearCache(System.Guid authToken) {
            return base.Channel.ClearCache(authToken);
        }
        
        public System.Nullable<System.Guid> AuthenticateDbCredentials(string appName, string dbprefix, string dbserver, string dbuser, string dbpass) {
            return base.Channel.AuthenticateDbCredentials(appName, dbprefix, dbserver, dbuser, dbpass);
        }
    }
}
