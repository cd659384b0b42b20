/*
 * A WebClient whose constructor also applies ProtocolHelper's global settings: forced TLS 1.2 when
 * asked, otherwise additive protocol flags.
 */
using System.Net;

namespace Meldaren.WebProtocol
{
    public class MeldarenWebClient : WebClient
    {
        public MeldarenWebClient(bool forceLatestProtocol)
        {
            if (forceLatestProtocol)
            {
                ProtocolHelper.ForceLatestProtocol();
            }
            else
            {
                ProtocolHelper.AllowLatestProtocol();
            }

        }

        public MeldarenWebClient()
            : this(false)
        {


        }
    }
}
