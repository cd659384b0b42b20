/*
 * Creates an HttpWebRequest after first adjusting process-wide TLS settings, replacing or
 * extending the enabled protocols depending on the flag. The one-argument overload extends them.
 */
using System.Net;

namespace Meldaren.WebProtocol
{
    public static class MeldarenHttpWebRequest
    {
        public static HttpWebRequest Create(string requestUriString, bool forceLatestProtocol)
        {
            //best effort attempt to turn on TLS
            if (forceLatestProtocol)
            {
                ProtocolHelper.ForceLatestProtocol();
            }
            else
            {
                ProtocolHelper.AllowLatestProtocol();
            }

            // The "as" cast gives null when the URI scheme creates a non-HTTP request, such as
            // ftp. A null or malformed URI string throws from WebRequest.Create instead.
            return WebRequest.Create(requestUriString) as HttpWebRequest;
        }

        public static HttpWebRequest Create(string requestUriString)
        {
            return Create(requestUriString, false);
        }
    }
}
