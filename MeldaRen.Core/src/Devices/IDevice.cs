using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Devices
{
    /// <summary>
    /// Common contract for attached hardware such as barriers and card readers.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Get the device type
        /// </summary>
        DeviceType DeviceType { get; }

        /// <summary>
        /// Get the device name
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// Gets the friendly device name 
        /// </summary>
        /// <remarks>This name can be different than device name e.g. </remarks>
        string FriendlyDeviceName { get; }

        /// <summary>
        /// Get the "external reference" associated with the device instance (e.g. it's license number)
        /// </summary>
        string ExternalRef { get; }

        /// <summary>
        /// The device's id.
        /// </summary>
        string DeviceId { get; set; }

        /// <summary>
        /// Gets the communication method this device uses
        /// </summary>
        CommMethod Method { get; }

        /// <summary>
        /// Enables/disables the simulation mode of the device
        /// </summary>
        bool SimulationMode { get; set; }

        /// <summary>
        /// Indicates whether the device is busy checking the instance for background requests
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// Indicates whether the device is open for commands
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Opens communications with the device
        /// </summary>
        void Open();

        /// <summary>
        /// Closes communications with the device
        /// </summary>
        void Close();

        /// <summary>
        /// Configures the device by communicating with it. Fails if no communication can be done.
        /// </summary>
        void Configure();
    }
}
