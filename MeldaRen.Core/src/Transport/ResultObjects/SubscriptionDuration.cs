/*
 * A duration amount with its type held as a plain int.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class SubscriptionDuration
    {
        public int Duration { get; set; }
        public int DurationType { get; set; }
    }
}
