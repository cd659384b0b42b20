/*
 * Three discount categories; with no explicit values they map to 0, 1 and 2 in order.
 */
namespace MeldaRen.Core.Buisness
{
    public enum DiscountCategory
    {
        OneOff,
        Introductory,
        Regular,
    }
}
