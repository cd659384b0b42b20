/*
 * A lower-case enum of two duration units, weekly 0 and monthly 1.
 */
namespace MeldaRen.Core.HelperClasses
{
    public enum durationType { weekly, monthly };
}
