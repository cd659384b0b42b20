/*
 * No explicit values, so SB1, SB1p5 and SB2 are 0, 1 and 2, not bit counts.
 */
namespace MeldaRen.Core.Transport
{
    public enum DeclaredStopBit
    {
        SB1,
        SB1p5,
        SB2
    }
}
