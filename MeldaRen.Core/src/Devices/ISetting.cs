/*
 * Settings apply themselves to a device, generically or through a typed overload.
 */
namespace MeldaRen.Core.Devices
{
    public interface ISetting
    {
        void ApplyTo(IDevice device);
    }

    public interface ISetting<TDevice> : ISetting
        where TDevice : IDevice
    {
        void ApplyTo(TDevice device);
    }
}
