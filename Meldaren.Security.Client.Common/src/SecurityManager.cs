using System;
using Meldaren.Leisure.Security.Entities;
using Meldaren.Security.Client.Common.AuthenticationService;

namespace Meldaren.Security.Client.Common
{
	/// <summary>
	/// Signs users in and checks their tokens through the security service's authentication
	/// service. By default each call opens a fresh client (AuthenticationServiceWrapper) on the
	/// endpoint from configuration, or on the address given to SetUrlOverride.
	/// </summary>
	public class SecurityManager
	{
		#region Members
		private IAuthenticationService service;
		#endregion

		#region Constructor
		public SecurityManager()
			: this(null)
		{
		}

		/// <summary>
		/// A null service gets the default wrapper.
		/// </summary>
		public SecurityManager(IAuthenticationService service)
		{
			this.service = service ?? new AuthenticationServiceWrapper();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Points the default wrapper at another address of the authentication service; a service
		/// given to the constructor keeps its own address.
		/// </summary>
		public void SetUrlOverride(string url)
		{
			AuthenticationServiceWrapper wrapper = service as AuthenticationServiceWrapper;
			if (wrapper != null)
				wrapper.UrlOverride = url;
		}

		/// <summary>
		/// Signs in with a user name and password for the application; the response carries the
		/// new token when IsAuthenticated is true.
		/// </summary>
		public LoginWithDetailsResponse AuthenticateUserWithDetails(string userName, string password, string applicationName)
		{
			LoginRequest request = new LoginRequest(userName, password) { ApplicationName = applicationName };
			return service.AuthenticateRequestWithDetails(request);
		}

		/// <summary>
		/// Checks a token for the application; the service refuses an unknown or ended token with
		/// a fault.
		/// </summary>
		public LoginResponse AuthenticateUser(Guid? authToken, string applicationName)
		{
			return service.AuthenticateRequest(new LoginRequest(authToken, applicationName));
		}

		/// <summary>
		/// Signs in as the super admin named in the program's appSettings (SecurityServiceSuperAdminUserName
		/// and SecurityServiceSuperAdminPassword); without them the result is not authenticated.
		/// </summary>
		public LoginResponse AuthenticateBySuperAdmin(string applicationName)
		{
			string userName = System.Configuration.ConfigurationManager.AppSettings["SecurityServiceSuperAdminUserName"];
			string password = System.Configuration.ConfigurationManager.AppSettings["SecurityServiceSuperAdminPassword"];
			if (String.IsNullOrEmpty(userName))
				return new LoginResponse(false, ErrorType.UnAuthorised, "No super admin is configured.");

			LoginRequest request = new LoginRequest(userName, password) { ApplicationName = applicationName };
			return service.AuthenticateRequest(request);
		}

		/// <summary>
		/// Ends the token's session on the service.
		/// </summary>
		public bool LogoutUser(Guid authToken)
		{
			return service.ClearCache(authToken);
		}
		#endregion
	}
}
