/*
 * Stands in for one barrier behind a barrier controller. It holds the barrier's identity and
 * display names and reports DeviceId changes through PropertyChanged. Its command, port and state
 * members throw NotImplementedException. Unitech_CRC400 creates one per loaded barrier row, sets
 * its name, and then subscribes to its PropertyChanged.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport;
using System;
using System.ComponentModel;
using System.Net;

namespace MeldaRen.Core.Devices.Barrier
{
    public class BarrierStub : IBarrier, INotifyPropertyChanged
    {
        private string _deviceId = null;

        /// <summary>
        /// DeviceId is assigned first and raises PropertyChanged, but a new instance has no
        /// subscribers yet. For barrierId "3" the default name comes out as "BarrierController:
        /// Barrier: 3".
        /// </summary>
        public BarrierStub(string deviceId, string barrierId)
        {
            DeviceId = deviceId;
            BarrierId = barrierId;
            FriendlyDeviceName = String.Format("{0}: {1}: {2}", DeviceType.BarrierController, DeviceType, BarrierId);
        }
        /// <summary>
        /// A two way property that matches the physical hardware key in the database
        /// </summary>
        public string BarrierId { get; set; }

        #region IBarrier members

        public void SendCommand(Constants.BarrierCommand command, Guid barrierId)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IDevice Members

        public void Close()
        {
            throw new NotImplementedException();
        }

        public void Configure()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Every assignment raises PropertyChanged, even when the value does not change, so a
        /// subscriber runs on each set.
        /// </summary>
        public string DeviceId
        {
            get { return _deviceId; }
            set
            {
                _deviceId = value;
                RaisePropertyChanged("DeviceId");
            }
        }

        public string DeviceName
        {
            get { throw new NotImplementedException(); }
        }

        public DeviceType DeviceType
        {
            get { return DeviceType.Barrier; }
        }

        public string ExternalRef
        {
            // The host name prefix makes the reference specific to the machine, e.g. on host PC1
            // with BarrierId 3 it gives "PC1_BarrierController_Barrier_3".
            get { return String.Format("{0}_{1}_{2}_{3}", Dns.GetHostName(), DeviceType.BarrierController, DeviceType, BarrierId); }
        }

        public string FriendlyDeviceName
        {
            get;
            set;
        }

        public bool IsBusy
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsOpen
        {
            get { throw new NotImplementedException(); }
        }

        public CommMethod Method
        {
            get { throw new NotImplementedException(); }
        }

        public void Open()
        {
            throw new NotImplementedException();
        }

        public bool SimulationMode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Unitech_CRC400 subscribes here after it builds the stub, and it reloads its
        /// configuration on every notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
