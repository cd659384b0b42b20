/*
 * Serves HTTP endpoints under the security prefix that hand out a public key, authenticate a user
 * by encrypted password or by token, and log a user out. Each action uses the SecurityHelper
 * property if it was set. Otherwise it builds a new helper from AppId plus the database index and
 * profiler flag, both read from the current request's headers on every access. Password
 * authentication decrypts the submitted password with one algorithm and re-encrypts it with
 * another before the helper sees it. Logout reads its token from a header, or from the
 * AuthenticationToken property when there is no request.
 */
using AccessControl.Core;
using System;
using AccessControl.Models;
using AccessControl.Requests;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using AccessControl.Helpers;
using Newtonsoft.Json.Linq;
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using Meldaren.Cryptography;
using Meldaren.Common.Logging;


namespace AccessControl.Controllers
{
    [RoutePrefix("security")]
    [CamelCaseControllerConfig]
    public class SecurityController : ApiController
    {
        public SecurityController()
        {
            try
            {
                // A missing appId setting makes ToString throw on null; the empty catch swallows
                // that, so construction still succeeds and AppId stays null.
                AppId = ConfigurationManager.AppSettings["appId"].ToString();
            }
            catch
            {
            }
        }

        public string AppId { get; set; }

        /// <summary>
        /// Evaluated afresh on each read. It returns 0 when there is no request, no header, or an
        /// empty first value. A header value of "2" yields 2, while non-numeric text makes
        /// int.Parse throw.
        /// </summary>
        public int DbConnectionIndex
        {
            get
            {
                const string DBCONNECTIONINDEX = "DbConnectionIndex";

                if (Request != null)
                {
                    IEnumerable<string> headerValues;
                    Request.Headers.TryGetValues(DBCONNECTIONINDEX, out headerValues);
                    if (headerValues != null && headerValues.Count() > 0)
                    {
                        var headerValue = headerValues.FirstOrDefault();
                        if (!string.IsNullOrEmpty(headerValue))
                        {
                            return int.Parse(headerValue);
                        }
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Same lookup pattern as DbConnectionIndex, parsed with bool.Parse. "true" or "False" work
        /// in any case, other text throws, and the default is false.
        /// </summary>
        public bool UseSupportSqlProfilerApplicationName
        {
            get
            {
                const string MELDARENPROFILER = "MeldarenProfiler";

                if (Request != null)
                {
                    IEnumerable<string> headerValues;
                    Request.Headers.TryGetValues(MELDARENPROFILER, out headerValues);
                    if (headerValues != null && headerValues.Count() > 0)
                    {
                        var headerValue = headerValues.FirstOrDefault();
                        if (!string.IsNullOrEmpty(headerValue))
                        {
                            return bool.Parse(headerValue);
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// When set, every action in this controller uses this helper instead of constructing a new
        /// one.
        /// </summary>
        internal ISecurityHelper SecurityHelper { get; set; }
        /// <summary>
        /// Read only by GetAuthTokenHeader, and only when Request is null.
        /// </summary>
        internal string AuthenticationToken { get; set; }

        #region Publickey
        /// <summary>
        /// Request a Public key for encrypting request password
        /// </summary>
        /// <returns></returns>
        [Route("publicKey")]
        [DoLogging]
        [HttpGet]
        public string GetPublicKey()
        {
            // A new key object is created per call, and its public key is returned as
            // OpenSSL-format text.
            RSA_PPK key = new RSA_PPK();
            return key.GetPublicKey_OpenSSL();
        }
        #endregion Publickey

        #region Authentication
        /// <summary>
        /// Request proxy for authenticating a users password via the public key provided via the AvaliblePublicKeys
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [DoLogging]
        [HttpPost]
        [Route("authenticate/user")] //Keep this no echo for security
        public AuthenticateResponse Authenticate(UserRequest request)
        {
            ISecurityHelper securityHelper = SecurityHelper ?? new SecurityHelper(AppId, DbConnectionIndex, UseSupportSqlProfilerApplicationName);
            // The password arrives RijndaelSHA-encrypted. It is decrypted, then re-encrypted with
            // TripleDES, which is the form handed to the helper's Authenticate.
            var decryptedPassword = Crypto.Decryptor(request.EncryptedPassword, CryptoAlgorithmTypeEnum.RijndaelSHA);
            var encryptPass = Crypto.Encryptor(decryptedPassword, CryptoAlgorithmTypeEnum.TripleDES);
            var response = securityHelper.Authenticate(request.UserName, encryptPass);

            return response;
        }

        /// <summary>
        /// Gets a member record based upon a token
        /// </summary>
        /// <param name="authenticationToken"></param>
        /// <returns></returns>
        [HttpGet]
        [DoLogging]
        [Route("authenticate")] //Keep this no echo for security
        public AuthenticateResponse Authenticate(string authenticationToken)
        {
            ISecurityHelper securityHelper = SecurityHelper ?? new SecurityHelper(AppId, DbConnectionIndex, UseSupportSqlProfilerApplicationName);

            string userName = string.Empty;
            // The out userName is filled by the helper but not used; only the response object is
            // returned.
            var member = securityHelper.Authenticate(authenticationToken, out userName);

            return member;
        }

        #endregion Authentication




        #region LOGOUT
        /// <summary>
        /// Logs a member out of TCC
        /// </summary>
        /// <returns></returns>
        [Route("logout")]
        [HttpGet]
        [DoLogging]
        public bool Delete()
        {
            ISecurityHelper securityHelper = SecurityHelper ?? new SecurityHelper(AppId, DbConnectionIndex, UseSupportSqlProfilerApplicationName);

            //Read the DTA:Logout message from the headers
            var encryptedMessage = GetAuthTokenHeader();
            // A missing or empty token header ends logout with false without calling the helper.
            if(string.IsNullOrEmpty(encryptedMessage)) return false;
            // The header carries TripleDES-encrypted text, and the decrypted message is what
            // Logout receives.
            var message = Crypto.Decryptor(encryptedMessage, CryptoAlgorithmTypeEnum.TripleDES);

            return securityHelper.Logout(message);
        }

        #endregion LOGOUT

        /// <summary>
        /// Matches the AuthenticationToken header name case-insensitively and returns an empty
        /// string when it is absent. With no request at all, it returns the AuthenticationToken
        /// property instead.
        /// </summary>
        private string GetAuthTokenHeader()
        {
            if (Request == null)
            {
                return AuthenticationToken;
            }
            else
            {
                const string AUTHENTICATIONTOKEN = "AuthenticationToken";
                string headerValue = string.Empty;

                var headers = Request.Headers;

                if (!headers.Any(e => e.Key.ToLower() == AUTHENTICATIONTOKEN.ToLower()))
                {
                    return string.Empty;
                }

                // Takes the first value of the first matching header; the Any check above ensures
                // a match exists, so FirstOrDefault does not yield an empty entry here.
                headerValue = headers.FirstOrDefault(e => (e.Key.ToLower() == AUTHENTICATIONTOKEN.ToLower())).Value.ToArray()[0].ToString();

                return headerValue;
            }
        }
    }
}
