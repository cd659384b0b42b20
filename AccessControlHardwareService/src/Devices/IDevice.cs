/*
 * Declares the start, stop and continue calls a device must provide.
 */
namespace AccessControlHardwareService.Devices
{
    interface IDevice
    {
        void Start();
        void Stop();
        void Continue();
    }
}
