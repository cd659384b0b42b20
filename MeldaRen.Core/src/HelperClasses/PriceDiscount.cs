/*
 * Holds a price, the discount taken from it and a numeric discount type code.
 */
namespace MeldaRen.Core.HelperClasses
{
    public class PriceDiscount
    {
        public decimal PriceBeforeDiscount;
        public decimal DiscountValue;
        public int DiscountType;
    }
}
