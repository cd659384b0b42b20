/*
 * Names four enum values, implicitly numbered from 0 to 3.
 */
namespace MeldaRen.Core.HelperClasses
{
    public enum NonOneOffs
    {
        RegularImmediate,
        RegularDD,
        ProRataCurrent,
        ProRataNext
    }
}
