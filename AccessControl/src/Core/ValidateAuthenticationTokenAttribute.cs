/*
 * Web API action filter that checks credentials in the request headers before a controller action
 * runs. OnActionExecuting gets the AuthenticationToken, UserName and Password headers from
 * GetValidAuthenticationDetails and CheckAuthenticationDetails, which also decrypt the token to
 * plain text. When a feature and feature set are given, it tries the token first, falls back to
 * user and password, and requires authorisation. Without them it only requires authentication. On
 * success the issued token replaces the AuthenticationToken header of the current request before
 * the action proceeds; failures become HTTP error responses that are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Web;
using AccessControl.Helpers;
using AccessControl.Models;
using Meldaren.Cryptography;

namespace AccessControl.Core
{
	public class ValidateAuthenticationTokenAttribute : ActionFilterAttribute
	{
		/// <summary>
		/// When set, this instance is used as is; otherwise a SecurityHelper is built for each
		/// request from the appid setting and the connection settings read from the request.
		/// </summary>
		internal ISecurityHelper SecurityHelper;

		private string _featureName;
		private string _featureSetName;
		private bool _checkAuthorization;

		/// <summary>
		/// A filter built with a feature and feature set requires the caller to be authorised for
		/// that feature, and a failure answers 401.
		/// </summary>
		public ValidateAuthenticationTokenAttribute (string featureName, string featureSetName)
		{
			_featureName = featureName;
			_featureSetName = featureSetName;
			_checkAuthorization = true;
		}

		/// <summary>
		/// Without a feature only authentication is required, and a failure answers 403 instead of
		/// 401.
		/// </summary>
		public ValidateAuthenticationTokenAttribute ()
		{
			_featureName = null;
			_featureSetName = null;
			_checkAuthorization = false;
		}

		public override void OnActionExecuting (HttpActionContext actionContext)
		{
			// Declared outside the try so the HttpResponseException handler can put the user found
			// so far into its log line; it stays null when no authorisation call ran.
			string username = null;
			var logHelper = new LogHelper();

			logHelper.Info.Log(string.Format("\nPerforming validation for {0}:{1}\n",_featureSetName,_featureName));
						
			try
			{
				var authenticationDetails = GetValidAuthenticationDetails(actionContext);
				logHelper.Info.Log(string.Format("\nAuthentication details:\n\tUsername: {0}\n\tPassword: {1}\n\tToken: {2}\n", authenticationDetails.username, MaskSecret(authenticationDetails.password), MaskSecret(authenticationDetails.token)));

				var httpHelper = new HttpRequestHelper();              
                int dbConnectionIndex = httpHelper.GetDbConnectionIndex(actionContext.Request);
                bool useSupportSqlProfilerApplicationName = httpHelper.GetUseSupportSqlProfilerApplicationName(actionContext.Request);

                ISecurityHelper securityHelper = this.SecurityHelper ?? new SecurityHelper(appId: System.Configuration.ConfigurationManager.AppSettings["appid"], dbConnectionIndex: dbConnectionIndex, useSupportSqlProfilerApplicationName: useSupportSqlProfilerApplicationName);

                AuthenticateResponse authenticate = null;

				if (_checkAuthorization)
				{
					//do we have a token to authorise with?
					if (!string.IsNullOrEmpty(authenticationDetails.token))
					{
						logHelper.Info.Log(string.Format("\nAttempting to authorise using token\nToken: {0}\nFeatureset: {1}\nFeature: {2}",  MaskSecret(authenticationDetails.plainTextToken),_featureSetName, _featureName));
						// Uses the decrypted token; if decryption failed, plainTextToken is still
						// null even though the raw token header was present.
						authenticate = securityHelper.AuthorizeFeature(authenticationDetails.plainTextToken, _featureName, _featureSetName, out username);
						logHelper.Info.Log("\nAuthorisation returned user: " + username);
					}

					//auth more direct
					if (authenticate == null || !authenticate.IsAuthenticated)
					{
						//if we dont have a token, is the user/password present
						if (!string.IsNullOrEmpty(authenticationDetails.username) && !string.IsNullOrEmpty(authenticationDetails.password))
						{
                            //use these to auth their right to the feature
							logHelper.Info.Log("\nAttempting to authenticate using user/password...");
                            // Reached when no token was sent or the token did not authenticate. A
                            // successful login yields a plain-text token that is then authorised
                            // for the feature, so both routes end with AuthorizeFeature deciding
                            // the result.
                            authenticate = securityHelper.Authenticate(authenticationDetails.username, authenticationDetails.password, _featureName, _featureSetName);

                            if (authenticate != null && authenticate.IsAuthenticated)
                            {
                                logHelper.Info.Log("\nAttempting to authorise...");
                                authenticate = securityHelper.AuthorizeFeature(authenticate.PlaintTextToken, _featureName,
                                    _featureSetName, out username);
                                logHelper.Info.Log("\nAuthentication returned user: " + username);
                            }
                            else
                            {
                                logHelper.Warning.Log(string.Format("\nAuthentication failed:\n\tUsername: {0}\n\tPassword: {1}\n", authenticationDetails.username, MaskSecret(authenticationDetails.password)));
                            }
						}
					}

					//do we have an authorised user?
					if (authenticate == null || !authenticate.IsAuthorised)
					{
						// Unauthenticated callers and authenticated but unauthorised callers both
						// land here, since only IsAuthorised is checked.
						logHelper.Error.Log("\nUnable to authorise: " + authenticationDetails.username);
						throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Unauthorized)
						{
							Content = new StringContent("You are not permitted to use this function.")
						});
					}
				}
				else
				{
					// Authentication-only path: the same order of token first, then user and
					// password, but no feature is checked and the token overload also reports the
					// username.
					if (!string.IsNullOrEmpty(authenticationDetails.token))
					{
						authenticate = securityHelper.Authenticate(authenticationDetails.plainTextToken, out username);
					}

					if (authenticate == null || !authenticate.IsAuthenticated)
					{
						if (!string.IsNullOrEmpty(authenticationDetails.username) && !string.IsNullOrEmpty(authenticationDetails.password))
						{
							authenticate = securityHelper.Authenticate(authenticationDetails.username, authenticationDetails.password);
						}
					}

					if (authenticate == null || !authenticate.IsAuthenticated)
					{
                        throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
                        {
							Content = new StringContent("Unable to authenticate")
						});
					}
				}

		        // authenticate is non-null here, since each branch above throws when it is null.
		        logHelper.Info.Log("\nIssuing token " + MaskSecret(authenticate.AuthenticationToken));

                // Replaces any incoming token header with the issued one so the action reads the
                // token just granted rather than a duplicate value.
                // Outside IIS's integrated pipeline (Mono's System.Web) the request headers are read-only once loaded
                // (Count loads them); they are opened for the change as IIS leaves them.
                var requestHeaders = HttpContext.Current.Request.Headers;
                if (requestHeaders.Count >= 0)
                    typeof(System.Collections.Specialized.NameObjectCollectionBase).GetProperty("IsReadOnly", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(requestHeaders, false);
                requestHeaders.Remove("AuthenticationToken");
                requestHeaders.Add("AuthenticationToken", authenticate.AuthenticationToken);

                base.OnActionExecuting(actionContext);
			}

			catch (HttpResponseException hre)
			{
                string content;
				// The reason phrase is extended with the response's string value when the content
				// holds one.
				string reason = hre.Response.ReasonPhrase;

                if (hre.Response.TryGetContentValue<string>(out content))
                {
                    reason = string.Format("{0} {1}", reason, content);
                }

                LogError(hre, string.Format("HttpResponseException in ValidateAuthenticationToken. Response status code: {0}, response {1} feature name {2} feature set {3} user {4}", hre.Response.StatusCode, reason, _featureName, _featureSetName, username));
				throw hre;
			}

			catch (Exception ex)
			{
				LogError(ex, "Error in ValidateAuthenticationToken.");
				// Other exceptions are rethrown with their original stack trace after logging.
				throw;
			}
		}

		/// <summary>
		/// Null and empty are returned unchanged, so a log shows whether a secret was sent; any
		/// other value, e.g. "abc" or a long token, becomes the same eight asterisks, hiding both
		/// length and content.
		/// </summary>
		private static string MaskSecret(string secret)
		{
			return string.IsNullOrEmpty(secret) ? secret : "********";
		}
		
		private void LogError(Exception ex, string p)
		{
		}

		/// <summary>
		/// Parsing lives in CheckAuthenticationDetails, which needs only the headers and not the
		/// whole action context.
		/// </summary>
		internal AuthenticationDetails GetValidAuthenticationDetails(HttpActionContext actionContext)
		{
			var headers = actionContext.Request.Headers;

			return CheckAuthenticationDetails(headers);
		}

		internal AuthenticationDetails CheckAuthenticationDetails(System.Net.Http.Headers.HttpHeaders headers)
		{
			// Header names are matched case-insensitively by lowercasing both sides, and only the
			// first value of the first matching header is kept; an absent header leaves its field
			// null.
			AuthenticationDetails authenticationDetails = new AuthenticationDetails()
			{
				token = headers.Any(h => h.Key.ToLower() == "AuthenticationToken".ToLower()) ? headers.FirstOrDefault(h => h.Key.ToLower() == "AuthenticationToken".ToLower()).Value.ToArray()[0].ToString() : null,
				username = headers.Any(h => h.Key.ToLower() == "UserName".ToLower()) ? headers.FirstOrDefault(h => h.Key.ToLower() == "UserName".ToLower()).Value.ToArray()[0].ToString() : null,
				password = headers.Any(h => h.Key.ToLower() == "Password".ToLower()) ? headers.FirstOrDefault(h => h.Key.ToLower() == "Password".ToLower()).Value.ToArray()[0].ToString() : null
			};

			// A token that fails to decrypt is swallowed, leaving plainTextToken null while token
			// is set, so the caller still sees a non-empty token and tries it first.
			if (!string.IsNullOrEmpty(authenticationDetails.token))
			{
				try
				{
					authenticationDetails.plainTextToken = Decrypt(authenticationDetails.token);
				}
				catch (Exception)
				{
				}
			}

			return authenticationDetails;
		}

		private string Decrypt(string authenticationTokenString)
		{
            // Any exception from the decryptor propagates to the catch in
            // CheckAuthenticationDetails.
            string authenticationTokenStringDecoded = MeldaRen.Core.LoyaltyLink.Cryptography.Crypto.Decryptor(authenticationTokenString);

            return authenticationTokenStringDecoded;
		}
	}
}
