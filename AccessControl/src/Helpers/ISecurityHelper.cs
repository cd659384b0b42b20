/*
 * Declares sign-in and sign-out calls, all returning an AuthenticateResponse: by user name and
 * password, or by token, optionally checking a named feature within a feature set.
 */
using System.Net.Http;
using System.Net.Http.Headers;

using AccessControl.Models;


namespace AccessControl.Helpers
{
    public interface ISecurityHelper
    {
        AuthenticateResponse Authenticate(string userName, string password);

        /// <summary>
        /// Token-based calls report the resolved user name through the out parameter.
        /// </summary>
        AuthenticateResponse Authenticate(string authenticationToken, out string userName);

        AuthenticateResponse Authenticate(string userName, string password, string featureName, string featureSetName);

        AuthenticateResponse AuthorizeFeature(string authenticationToken, string featureName, string featureSetName, out string userName);

        bool Logout(string authenticationToken);
    }
}
