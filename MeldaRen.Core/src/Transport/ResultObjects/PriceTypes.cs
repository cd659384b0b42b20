/*
 * NotSet is 0, the default; the three price kinds take values 1 to 3.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public enum PriceTypes
    {
        NotSet      = 0,
        StandardPrice = 1,
        InfringmentPrice = 2,
        OverridePrice = 3
    }
}
