/*
 * Holds a one-off discount for a product under a subscription type: ids, description, and the
 * discount type and value.
 */
namespace MeldaRen.Core.Transport
{
    public class ProductSubscriptionTypesDiscount
    {
        public int SubTypeDiscountID { get; set; }
        public string ProductId { get; set; }
        public string Description { get; set; }
        public string DiscountTypeOneOff { get; set; }
        public decimal DiscountTypeOneOffValue { get; set; }
    }
}
