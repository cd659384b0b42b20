/*
 * Reads the caller's address from the ASP.NET context behind a Web API request, and copies an
 * AuthenticationToken request header onto a response.
 */
using System.Web;
using System.Net.Http;
using System.Net.Http.Headers;

namespace AccessControl.Helpers
{
    public class HttpHelper
    {
        /// <summary>
        /// Returns remote_addr and sets clientName to remote_host. Both stay null when the request
        /// is null, has no MS_HttpContext entry, or that entry is not an HttpContextWrapper.
        /// </summary>
        internal string GetClientIpAddress(HttpRequestMessage httpRequestMessage, out string clientName)
        {
            clientName = null;
            if (httpRequestMessage != null && httpRequestMessage.Properties.ContainsKey("MS_HttpContext"))
            {
                var ctx = httpRequestMessage.Properties["MS_HttpContext"] as HttpContextWrapper;
                if (ctx != null)
                {
                    clientName = ctx.Request.ServerVariables["remote_host"];
                    return ctx.Request.ServerVariables["remote_addr"];
                }
            }

            return null;
        }
        internal void AddAuthenticationToken(HttpResponseMessage response)
        {
            // Reads the header from HttpContext.Current, not from a passed request. It needs a
            // live ASP.NET request context, since a null Current throws NullReferenceException
            // here.
            var s = System.Web.HttpContext.Current.Request.Headers["AuthenticationToken"];
            if (!string.IsNullOrEmpty(s))
            {
                response.Headers.Add("AuthenticationToken", s);
            }
        }
    }
}
