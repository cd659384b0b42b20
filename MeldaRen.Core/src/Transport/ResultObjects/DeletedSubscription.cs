/*
 * Reports whether a subscription, given by its reference, was removed, with a message.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class DeletedSubscription
    {
        public string SubscriptionRef { get; set; }
        public bool SubscriptionRemoved { get; set; }
        public string MessageResult { get; set; }
    }
}
