/*
 * Authenticates Access users against an external security service and decides whether they hold a
 * named feature, caching each successful result in the process-wide MemoryCache under "AuthToken"
 * plus the token's plain-text form. Password login and both token paths map the service response
 * through GetAuthenticationResponse, which succeeds only for an authenticated user who is a global
 * super admin or holds the requested feature, and otherwise logs that session out. Token calls
 * read the cache first and contact the service only on a miss. Logout drops the cache entry before
 * ending the service session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using AccessControl.Models;
using MeldaRen.Core.LoyaltyLink.Cryptography;
using Meldaren.Leisure.Security.Entities;
using Meldaren.Security.Client.Common;
using Feature = AccessControl.Models.Feature;

namespace AccessControl.Helpers
{
	public class SecurityHelper : ISecurityHelper
	{
		/// <summary>
		/// Feature and feature set required by the two-argument Authenticate and the token-only
		/// Authenticate; APP_NAME goes with every service login.
		/// </summary>
		internal const string APP_NAME = "Access";
		internal const string LOGIN_FEATURE_SET_NAME = "Access Module Use";
		internal const string LOGIN_FEATURE_NAME = "View Access Monitor";

		internal string _securityServiceUrl;
		private string AppId { get; set; }
		internal int DbConnectionIndex { get; set; }
		internal bool UseSupportSqlProfilerApplicationName { get; set; }

		/// <summary>
		/// Shared by every entry this instance adds: an entry stays cached while it is read at
		/// least once every 20 minutes.
		/// </summary>
		private readonly CacheItemPolicy _cacheItemPolicy = new CacheItemPolicy { SlidingExpiration = new TimeSpan(0, 20, 0) };

		private UtilityHelper utilityHelper = new UtilityHelper();

		internal SecurityHelper(string appId, int dbConnectionIndex, bool useSupportSqlProfilerApplicationName)
		{
			AppId = appId;
			DbConnectionIndex = dbConnectionIndex;
			UseSupportSqlProfilerApplicationName = useSupportSqlProfilerApplicationName;
		}

		public AuthenticateResponse Authenticate(string userName, string encryptedPassword)
		{
			return Authenticate(userName, encryptedPassword, LOGIN_FEATURE_NAME, LOGIN_FEATURE_SET_NAME);
		}

		/// <summary>
		/// Failed logins are never cached, because a token is taken only from an authenticated
		/// response and StoreResponseInCache also requires an AuthenticationToken.
		/// </summary>
		public AuthenticateResponse Authenticate(string userName, string encryptedPassword, string featureName, string featureSetName)
		{
			SecurityManager securityManager = GetSecurityManager();
			LoginWithDetailsResponse response = securityManager.AuthenticateUserWithDetails(userName, encryptedPassword, APP_NAME);

			string authToken = null;
			if (response != null)
			{
                if (response.AuthToken != null && response.IsAuthenticated)
				{
					// Cache key suffix; it equals PlaintTextToken, so token-based callers must
					// pass that same string for their cache lookups to hit.
					authToken = response.AuthToken.Value.ToString();
				}
			}
			var authenticateResponse = GetAuthenticationResponse(response, featureName, featureSetName);
			if (!String.IsNullOrEmpty(authToken))
			{
				StoreResponseInCache(authenticateResponse, authToken);
			}
			
			return authenticateResponse;
		}

		public AuthenticateResponse Authenticate(string authenticationToken, out string userName)
		{
			userName = null;

			try
			{
				SecurityManager securityManager = GetSecurityManager();
				// A cache hit returns without contacting the security service, and userName is
				// taken from the cached response on that path.
				var response = GetResponseFromCache(authenticationToken);
				if (response == null)
				{
					// On a miss the token string is converted to a Guid for the service, and the
					// result is checked against the default login feature, not a caller-chosen
					// one.
					var loginResponse = securityManager.AuthenticateUser(utilityHelper.ConvertStringToGuid(authenticationToken), APP_NAME);

					if (loginResponse != null && loginResponse.LoggedInUser != null)
					{
						userName = loginResponse.LoggedInUser.UserName;
					}
					LoginWithDetailsResponse validationResponse = new LoginWithDetailsResponse(loginResponse);
					AuthenticateResponse authenticateResponse = GetAuthenticationResponse(validationResponse, LOGIN_FEATURE_NAME, LOGIN_FEATURE_SET_NAME);
					string authToken = null;
					
					if (loginResponse != null)
					{
						if(loginResponse.AuthToken != null && loginResponse.IsAuthenticated)
						{
							authToken = loginResponse.AuthToken.Value.ToString();
						}
					}
					StoreResponseInCache(authenticateResponse, authToken);
					return authenticateResponse;
				}

				userName = response.UserName;
				return response;
			}
			catch (Exception exception)
			{
				// Two known service failures are recognised by message text and turned into
				// responses carrying only an error message; any other exception propagates.
				if (exception.Message.Contains("Authenticate - Incorrect token"))
				{
					return new AuthenticateResponse
					{
						AuthenticationErrorMessage = "Your login session seems no longer to be valid. Please logout and relogin to try again or contact your System Administrator."
					};
				}
				if (exception.Message.Contains("There was no endpoint listening"))
				{
					return new AuthenticateResponse
					{
						AuthenticationErrorMessage = "The Security Service is unavailable to authenticate your log on credentials. Please contact your System Administrator"
					};
				}
				throw;
			}
		}

		/// <summary>
		/// Best-effort: any cache error is ignored, so the next token call simply goes back to the
		/// service.
		/// </summary>
		private void StoreResponseInCache(AuthenticateResponse authenticateResponse, string authToken)
		{
			try
			{
				ObjectCache cache = MemoryCache.Default;
                CacheItemPolicy cachePolicy = GetCacheItemPolicy();

				if (authenticateResponse != null && !string.IsNullOrEmpty(authenticateResponse.AuthenticationToken))
				{
					// ObjectCache.Add does not replace an existing key, so a repeated login with
					// the same token keeps the first cached response until it expires.
					cache.Add("AuthToken" + authToken, authenticateResponse, cachePolicy);
				}
			}
			catch(Exception)
			{
			}
		}

		private CacheItemPolicy GetCacheItemPolicy()
		{
			return _cacheItemPolicy;
		}

		/// <summary>
		/// Returns null on a miss, on an entry of another type (the as cast) or on any cache error;
		/// callers treat all three as a miss.
		/// </summary>
		private AuthenticateResponse GetResponseFromCache(string authenticationToken)
		{
			try
			{
				ObjectCache cache = MemoryCache.Default;
				AuthenticateResponse response = null;
				response = cache.Get("AuthToken" + authenticationToken) as AuthenticateResponse;
				return response;
			}
			catch(Exception)
			{
				return null;
			}
		}

		private void RemoveFromCache(string authenticationToken)
		{
			try
			{
				ObjectCache cache = MemoryCache.Default;
				if (cache.Contains("AuthToken" + authenticationToken))
				{
					cache.Remove("AuthToken" + authenticationToken);
				}
			}
			catch (Exception)
			{
				
			}
		}

		/// <summary>
		/// Rijndael-encrypts the plain token for AuthenticationToken; the unencrypted form is kept
		/// separately in PlaintTextToken.
		/// </summary>
		private string Encrypt(string p)
		{
			return Crypto.Encryptor(p, CryptoAlgorithmTypeEnum.Rijndael);
		}

		/// <summary>
		/// Tests a raw service response, needing a token and a logged-in user;
		/// IsAuthenticatedCached applies the matching test to a mapped response, which holds the
		/// encrypted token and user name instead.
		/// </summary>
		internal bool IsAuthenticated(LoginWithDetailsResponse response)
		{
            if (response != null && response.IsAuthenticated)
			{
				if (response.AuthToken != null && response.LoggedInUser != null)
				{
					return true;
				}
			}
			return false;
		}

		internal bool IsAuthenticatedCached(AuthenticateResponse response)
		{
			if (response != null && response.IsAuthenticated)
			{
				if (!string.IsNullOrEmpty(response.AuthenticationToken) && response.UserName != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A new client is built per call and the URL re-read each time; with no configured URL no
		/// override is set.
		/// </summary>
		internal SecurityManager GetSecurityManager()
		{
			var securityManager = new SecurityManager();
			string securityServiceUrl = GetSecurityServiceUrl();
			if (!string.IsNullOrEmpty(securityServiceUrl))
			{
				securityManager.SetUrlOverride(securityServiceUrl);
			}
			return securityManager;
		}

		/// <summary>
		/// Unlike Authenticate, a service error here is logged and yields null instead of
		/// propagating; on a miss a user lacking the requested feature is logged out and gets an
		/// unauthenticated, uncached response.
		/// </summary>
		public AuthenticateResponse AuthorizeFeature(string authenticationToken, 
			string featureName, string featureSetName, out string userName)
		{
			LogHelper logHelper = new LogHelper();
			AuthenticateResponse authenticateResponse = null;
			userName = null;
			SecurityManager securityManager = GetSecurityManager();
			LoginWithDetailsResponse validationResponse = null;
			// A copy of a cached response is used for any feature check; authorisation is recalculated
			// below from its stored feature list.
			AuthenticateResponse cachedResponse = GetResponseFromCache(authenticationToken);
			if (cachedResponse != null)
			{
				logHelper.Info.Log("\nAuthorisation is cached");
				// Fields are copied so that setting IsAuthorised below leaves the cached instance
				// unchanged; PermittedFeatures still refers to the cached list.
				authenticateResponse = new AuthenticateResponse
				{
					IsAuthenticated = cachedResponse.IsAuthenticated,
					PermittedFeatures = cachedResponse.PermittedFeatures,
					AuthenticationErrorMessage = cachedResponse.AuthenticationErrorMessage,
					PlaintTextToken = cachedResponse.PlaintTextToken,
					AuthenticationToken = cachedResponse.AuthenticationToken,
					DisplayName = cachedResponse.DisplayName,
					FirstName = cachedResponse.FirstName,
					LastName = cachedResponse.LastName,
					IsGlobalSuperAdmin = cachedResponse.IsGlobalSuperAdmin,
					UserName = cachedResponse.UserName,
				};
				userName = authenticateResponse.UserName;
			}
			else
			{
				try
				{
					logHelper.Info.Log("\nAuthorisation is not cached, attempting to authenticate using token");
					var loginResponse = securityManager.AuthenticateUser(utilityHelper.ConvertStringToGuid(authenticationToken), APP_NAME);

					if (loginResponse != null && loginResponse.LoggedInUser != null)
					{
						userName = loginResponse.LoggedInUser.UserName;
					}
					validationResponse = new LoginWithDetailsResponse(loginResponse);
					string authToken = null;
					if (loginResponse != null)
					{
						if (loginResponse.AuthToken != null && loginResponse.IsAuthenticated)
						{
							authToken = loginResponse.AuthToken.Value.ToString();
						}
					}
					authenticateResponse = GetAuthenticationResponse(validationResponse, featureName, featureSetName);
					StoreResponseInCache(authenticateResponse, authToken);
				}
				catch(Exception ex)
				{
					logHelper.Warning.Log("\nUnable to authenticate using token: " + ex.Message);
				}
			}

			// IsAuthorised is set only for an authenticated response; a null result or a failed
			// one leaves it at its default.
			if (authenticateResponse != null && IsAuthenticatedCached(authenticateResponse))
			{
				authenticateResponse.IsAuthorised = ResponseHasFeatureCached(authenticateResponse, featureName, featureSetName);
			}
			return authenticateResponse;
		}

		public bool Logout(string authenticationToken)
		{
			SecurityManager securityManager = GetSecurityManager();
			bool result = false;
			try
			{
				RemoveFromCache(authenticationToken);
				result = securityManager.LogoutUser(utilityHelper.ConvertStringToGuid(authenticationToken));
			}
			catch (Exception)
			{
				return false;
			}
			return result;
		}

		/// <summary>
		/// Applied to fresh service responses. Only the first permission matching both names
		/// case-insensitively is examined, so a later entry for the same pair does not count.
		/// </summary>
		internal bool ResponseHasFeature(LoginWithDetailsResponse response, 
			string featureName, string featureSetName)
		{
			if (response.IsGlobalSuperAdmin)
			{
				return true;
			}

			// Feature 1: View Access Monitor 
			// Feature Set 1: Access Module Use
			// Permission Type 1: Allow
			
			List<Permission> reconciledPermissions = response.ReconciledPermissions;
			if (reconciledPermissions != null)
			{
				Permission permission = reconciledPermissions.FirstOrDefault(p => 
					p.FeatureName.Equals(featureName, StringComparison.InvariantCultureIgnoreCase) &&
					p.FeatureSetName.Equals(featureSetName, StringComparison.InvariantCultureIgnoreCase));
				if (permission != null && permission.PermissionTypeID == 1)
				{
					return true;
				}			
			}
			return false;
		}

		/// <summary>
		/// PermittedFeatures holds only entries that GetPermittedFeatures kept as "Allow", so any
		/// name match is enough here.
		/// </summary>
		internal bool ResponseHasFeatureCached(AuthenticateResponse response,
			string featureName, string featureSetName)
		{
			if (response == null)
			{
				return false;
			}

			if (response.IsGlobalSuperAdmin)
			{
				return true;
			}

			// Feature 1: View Access Monitor 
			// Feature Set 1: Access Module Use
			// Permission Type 1: Allow

			List<Feature> reconciledPermissions = response.PermittedFeatures;
			if (reconciledPermissions != null)
			{
				Feature permission = reconciledPermissions.FirstOrDefault(p =>
					p.FeatureName.Equals(featureName, StringComparison.InvariantCultureIgnoreCase) &&
					p.FeatureSetName.Equals(featureSetName, StringComparison.InvariantCultureIgnoreCase));
				if (permission != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Rewrites the configured HO SecurityServiceURL to end at the authentication endpoint:
		/// everything after the last "/Services" (case-insensitive) is replaced, so
		/// "base/Services/Other.svc" becomes "base/Services/AuthenticationService.svc". A value
		/// without "/Services", or with it only at position 0, is returned as configured.
		/// </summary>
		private string GetSecurityServiceUrl()
		{
			IApplicationConfigHelper configHelper = new ApplicationConfigHelper();
			_securityServiceUrl = configHelper.GetSystemConfiguration("HO", "SecurityServiceURL");

			string securityServicesText = "/Services";
			if (!string.IsNullOrEmpty(_securityServiceUrl))
			{
				int index = _securityServiceUrl.LastIndexOf(securityServicesText, StringComparison.InvariantCultureIgnoreCase);
				if (index > 0)
				{
					int removeIndex = index + securityServicesText.Length;
					if (removeIndex <= _securityServiceUrl.Length)
					{
						_securityServiceUrl = _securityServiceUrl.Substring(0,removeIndex) + "/AuthenticationService.svc";
					}
				}
			}
			return _securityServiceUrl;
		}
		
		internal List<Feature> GetPermittedFeatures(LoginWithDetailsResponse response)
		{
			List<Feature> features = new List<Feature>();
			if (response.ReconciledPermissions != null)
			{
				foreach (Permission permission in response.ReconciledPermissions)
				{
					// Exact, case-sensitive match on the type name, keeping just the two names of
					// each allowed permission.
					if (permission.PermissionTypeName == "Allow")
					{
						var feature = new Feature
						{
							FeatureName = permission.FeatureName,
							FeatureSetName = permission.FeatureSetName
						};
						features.Add(feature);
					}
				}
			}
			return features;
		}

		/// <summary>
		/// Three outcomes: success with the user's details and permitted features; authenticated
		/// but lacking the feature, which logs the session out; or not authenticated, carrying the
		/// service's error details.
		/// </summary>
		private AuthenticateResponse GetAuthenticationResponse(LoginWithDetailsResponse response, string featureName, string featureSetName)
		{
			if (IsAuthenticated(response))
			{
				if (ResponseHasFeature(response, featureName, featureSetName))
				{
					AuthenticateResponse authenticateResponse = new AuthenticateResponse
					{
						IsAuthenticated = true,
						PermittedFeatures = GetPermittedFeatures(response),
						AuthenticationErrorMessage = null,
                        PlaintTextToken = response.AuthToken.Value.ToString(),
                        AuthenticationToken = Encrypt(response.AuthToken.Value.ToString()),
						DisplayName = response.LoggedInUser.DisplayName,
						FirstName = response.LoggedInUser.FirstName,
						LastName = response.LoggedInUser.LastName,
						IsGlobalSuperAdmin = response.IsGlobalSuperAdmin,
						UserName = response.LoggedInUser.UserName,
					};
					return authenticateResponse;
				}
				if (response.AuthToken != null)
				{
					// Logout also removes any cache entry for this token, then ends the service
					// session, so a user without the feature is not left signed in.
					Logout(response.AuthToken.Value.ToString());
				}
				AuthenticateResponse responseFailed = GetFailedAuthenticateResponse(ErrorType.NoPermissions, null, null);
				// Replaces the wrong-credentials text that the null arguments produce with the
				// no-access message.
				responseFailed.AuthenticationErrorMessage = GetAuthenticationSucceededNoPermissionErrorMessage();
				return responseFailed;
			}
			if (response == null)
			{
				return GetFailedAuthenticateResponse(ErrorType.NoPermissions, null, null);
			}
			// The service's ErrorMessage is passed on only when it also supplied an ErrorCode;
			// otherwise the generic wrong-credentials text is used.
			return GetFailedAuthenticateResponse(response.ErrorType, response.Message, !string.IsNullOrEmpty(response.ErrorCode) ? response.ErrorMessage : null);
		}

		private AuthenticateResponse GetFailedAuthenticateResponse(ErrorType errorType, string message, string authErrorMessage)
		{
			return new AuthenticateResponse
			{
				IsAuthenticated = false,
				AuthenticationErrorMessage = GetAuthenticationFailedErrorMessage(errorType, message, authErrorMessage),
				AuthenticationToken = null,
				DisplayName = null,
				FirstName = null,
				LastName = null
			};
		}

		private string GetAuthenticationFailedErrorMessage(ErrorType errorType, string message, string authErrorMessage)
		{
			// A no-licence error takes precedence over any service message.
			if (errorType == ErrorType.NoneAvailable)
			{
				return "Your login was unsuccessful. There are no available licences. Please contact your System Administrator.";
			}
			if (!string.IsNullOrEmpty(authErrorMessage))
			{
				return authErrorMessage;
			}
			return "Your login was unsuccessful. Your user name or password is incorrect. Please contact your System Administrator.";
		}
		
		private string GetAuthenticationSucceededNoPermissionErrorMessage()
		{
			return "Your login was unsuccessful. You do not have access. Please contact your System Administrator.";
		}
	}
}
