/*
 * Keeps a device's setting, ID and simulation flag in private fields behind virtual properties,
 * while derived classes supply identity, communication method, busy and open state, and Open and
 * Close. Configure passes the stored setting's ApplyTo this device, so the setting must be
 * assigned first.
 */
namespace MeldaRen.Core.Devices
{
    using EncryptionManager;

    using MeldaRen.Core.Transport;

    /// <summary>
    /// This is the base device connector class, from which all of the 
    /// device specific classes derive from.
    /// </summary>
    public abstract class DeviceBase<TSetting> : IDevice<TSetting> 
        where TSetting : class, ISetting
    {
        public const string DeviceSettingName = "DeviceSettingName";

        #region Fields

        private TSetting _setting;
        private string _deviceId;
        /// <summary>
        /// Simulation mode is off until a caller sets it.
        /// </summary>
        private bool _simulationMode = false;

        #endregion

        public abstract DeviceType DeviceType { get; }

        public abstract string DeviceName { get; }

        public abstract string FriendlyDeviceName { get; }

        public abstract string ExternalRef { get; }

        public abstract CommMethod Method { get; }

        public abstract bool IsBusy { get; }

        public abstract bool IsOpen { get; }

        public abstract void Open();
        public abstract void Close();

        /// <summary>
        /// The setter does no checks, so null can be stored; Configure then does nothing.
        /// </summary>
        public virtual TSetting Setting
        {
            get { return _setting; }
            set
            {
                _setting = value;
            }
        }
        
        public virtual string DeviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                _deviceId = value;
            }
        }

        public virtual bool SimulationMode
        {
            get
            {
                return _simulationMode;
            }
            set
            {
                _simulationMode = value;
            }
        }

        /// <summary>
        /// Reads the field rather than the virtual property, so an override of Setting does not
        /// change which object ApplyTo is called on.
        /// </summary>
        public virtual void Configure() 
        { 
            if(_setting != null)
                _setting.ApplyTo(this); 
        }

    }
}
