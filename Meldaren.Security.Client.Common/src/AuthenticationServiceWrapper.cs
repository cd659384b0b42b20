/*
 * Implements the authentication service contract by forwarding each call to a newly created
 * generated client, which is disposed when the call returns. That client uses Binding and
 * EndpointAddress when both are set and the configured default otherwise. A non-empty UrlOverride
 * then replaces its address for that one call.
 */
using System;
using Meldaren.Leisure.Security.Entities;
using System.ServiceModel;

namespace Meldaren.Security.Client.Common
{
    internal class AuthenticationServiceWrapper : AuthenticationService.IAuthenticationService
    {
        /// <summary>
        /// When non-empty, this replaces the endpoint address on every client created, even when
        /// EndpointAddress is also set.
        /// </summary>
        public string UrlOverride { get; set; }
        public EndpointAddress EndpointAddress { get; set; }
		public System.ServiceModel.Channels.Binding Binding { get; set; }
		
        public AuthenticationService.LoginResult Login(AuthenticationService.UserCredentials credentials)
        {
            // A new client per call means no channel is shared between calls or threads.
            using (AuthenticationService.AuthenticationServiceClient svcClient = GetAuthenticationServiceClient())
            {
                if (!string.IsNullOrEmpty(UrlOverride))
                    svcClient.Endpoint.Address = new EndpointAddress(UrlOverride);

                return svcClient.Login(credentials);
            }
        }

        public LoginResponse AuthenticateRequest(LoginRequest loginRequest)
        {
            using (AuthenticationService.AuthenticationServiceClient svcClient = GetAuthenticationServiceClient())
            {
                if (!string.IsNullOrEmpty(UrlOverride))
                    svcClient.Endpoint.Address = new EndpointAddress(UrlOverride);

                return svcClient.AuthenticateRequest(loginRequest);
            }
        }

        public LoginWithDetailsResponse AuthenticateRequestWithDetails(LoginRequest loginRequest)
        {
            using (AuthenticationService.AuthenticationServiceClient svcClient = GetAuthenticationServiceClient())
            {
                if (!string.IsNullOrEmpty(UrlOverride))
                    svcClient.Endpoint.Address = new EndpointAddress(UrlOverride);

                return svcClient.AuthenticateRequestWithDetails(loginRequest);
            }
        }

        public bool ClearCache(Guid authToken)
        {
            using (AuthenticationService.AuthenticationServiceClient svcClient = GetAuthenticationServiceClient())
            {
                if (!string.IsNullOrEmpty(UrlOverride))
                    svcClient.Endpoint.Address = new EndpointAddress(UrlOverride);

                return svcClient.ClearCache(authToken);
            }
        }

        /// <summary>
        /// Binding and EndpointAddress are used only together; with just one set, for example a
        /// Binding but no address, the parameterless constructor reads the endpoint from
        /// configuration.
        /// </summary>
        private AuthenticationService.AuthenticationServiceClient GetAuthenticationServiceClient()
        {
            if (this.EndpointAddress == null || this.Binding == null)
                return new AuthenticationService.AuthenticationServiceClient();
            else
                return new AuthenticationService.AuthenticationServiceClient(this.Binding, this.EndpointAddress);
        }
    }

}
