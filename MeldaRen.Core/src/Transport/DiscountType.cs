/*
 * None is 0, the default; the other six kinds take values 1 to 6.
 */
namespace MeldaRen.Core.Transport
{
    public enum DiscountType
    {
        None = 0,
        Percentage = 1,
        Amount = 2,
        Fix = 3,
        FixMemberPrice = 4,
        FixMemberAmountOff = 5,
        FixMemberPercentOff = 6
    }
}
