/*
 * Each member's value equals the rate it names, so casting to int gives the rate, e.g.
 * (int)DeclaredBitsPerSecond.BPS9600 is 9600.
 */
namespace MeldaRen.Core.Transport
{
    public enum DeclaredBitsPerSecond
    {
        BPS110 = 110,
        BPS300 = 300,
        BPS1200 = 1200,
        BPS2400 = 2400,
        BPS4800 = 4800,
        BPS9600 = 9600,
        BPS19200 = 19200,
        BPS38400 = 38400,
        BPS57600 = 57600,
        BPS115200 = 115200,
        BPS230400 = 230400,
        BPS460800 = 460800,
        BPS921600 = 921600                                              
    }
}
