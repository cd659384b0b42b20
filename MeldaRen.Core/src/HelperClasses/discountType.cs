/*
 * Lists the discount kinds; None is 0, so a default-initialized value means None.
 */
namespace MeldaRen.Core.HelperClasses
{
    public enum discountType { None, Percentage, Amount, Fix };
}
