/*
 * Device kinds a serial port can host, with NotSet as 0.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public enum ComPortDeviceTypes
    {
        NotSet = 0,
        Scanner = 1,
        Swipe = 2
    }
}
