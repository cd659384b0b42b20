/*
 * None is 0, the value of an unassigned field of this type.
 */
namespace MeldaRen.Core.Transport
{
    public enum ConfigDataType
    {
        None = 0,
        NotationSeparatedValues = 1,
        StoredProcReturnedValues = 2,
        CustomLookup = 3,
    }
}
