/*
 * Declares authentication of an HTTP request, either with an AuthHeader and a localhost-only flag
 * or from the context alone. It also checks for localhost from server variables and holds the
 * appConfig.
 */
using System.Collections.Specialized;
using System.Web;

using MeldaRen.Core.LoyaltyLink.Cryptography;
using MeldaRen.Core.LoyaltyLink.Configuration;

namespace MeldaRen.Core.LoyaltyLink.Security
{
    public interface IAuth
    {
        void Authenticate(HttpContext details, AuthHeader authentication, bool localhostOnly);

        void Authenticate(HttpContext details);

        bool IsLocalHost(NameValueCollection serverVariables);

        /// <summary>
        /// Callers that omit the argument pass false.
        /// </summary>
        void DecryptSQLuser(bool isUsernameEncrypted= false);

        appConfig Config { get; set; }
    }
}
