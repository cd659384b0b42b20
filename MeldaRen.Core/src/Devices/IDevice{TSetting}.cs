/*
 * Extends IDevice with a settable, typed Setting restricted to ISetting classes.
 */
namespace MeldaRen.Core.Devices
{
    public interface IDevice<TSetting> : IDevice
        where TSetting : class, ISetting
    {
        TSetting Setting { get; set; }
    }
}
