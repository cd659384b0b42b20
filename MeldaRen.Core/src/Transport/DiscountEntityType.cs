/*
 * Product is 0, so an unassigned value of this type reads as Product.
 */
namespace MeldaRen.Core.Transport
{
    public enum DiscountEntityType
    {
        Product = 0,
        Activity = 1,
        Class = 2,
        Course = 3        
    }
}
