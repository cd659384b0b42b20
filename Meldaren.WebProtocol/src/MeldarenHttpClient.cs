/*
 * An HttpClient whose constructor also changes process-wide ServicePointManager settings through
 * ProtocolHelper. The parameterless form takes the additive path, which keeps protocols that are
 * already enabled.
 */
using System.Net.Http;

namespace Meldaren.WebProtocol
{
    public class MeldarenHttpClient : HttpClient
    {
        public MeldarenHttpClient(bool forceLatestProtocol)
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

        public MeldarenHttpClient()
            : this(false)
        {


        }
    }
}
