/*
 * Lets a typed setting be applied through IDevice: the untyped overload casts with as, so a
 * mismatched device arrives as null.
 */
using MeldaRen.Core.Devices;

namespace MeldaRen.Core.Transport
{
    public abstract class SettingBase<TDevice> : ISetting<TDevice> where TDevice : class, IDevice
    {
        public abstract void ApplyTo(TDevice device);

        public void ApplyTo(IDevice device)
        {
            this.ApplyTo(device as TDevice);
        }

    }
}
