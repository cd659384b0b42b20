/*
 * Holds a one-off product offered with a subscription: id, description, price.
 */
namespace MeldaRen.Core.Transport
{

    public class SubscriptionOneOffProducts
    {
        public string ProductId { get; set; }

        public string Description { get; set; }

        public decimal Price { get; set; }
    }
}
