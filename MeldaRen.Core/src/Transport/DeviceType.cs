/*
 * Device kinds are numbered 1 to 9 and no member is 0, so a default-initialized value matches no
 * named kind.
 */
namespace MeldaRen.Core.Transport
{
    public enum DeviceType
    {
        SwipeReader = 1,
        Scanner = 2,
        SmartReader = 3,
        CoinAcceptanceUnit = 4,
        ChipAndPin = 5,
        GenericSerialDevice = 6,
        Printer = 7,
        Barrier = 8,                
        BarrierController = 9
    }
}
