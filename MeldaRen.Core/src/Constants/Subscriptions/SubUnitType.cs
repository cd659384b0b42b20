/*
 * Units of subscription length, with zero left as not defined.
 */
namespace MeldaRen.Core.Constants.Subscriptions
{
    public enum SubUnitType
    {
        NotDefined = 0,

        Days,

        Weeks,

        FortNights,

        Months,

        Years
    }
}
