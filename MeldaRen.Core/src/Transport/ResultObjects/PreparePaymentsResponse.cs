/*
 * Returns a payment URL and an OnlineAuthId.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class PreparePaymentsResponse
    {
        public string Url { get; set; }
        public string OnlineAuthId { get; set; }
    }
}
