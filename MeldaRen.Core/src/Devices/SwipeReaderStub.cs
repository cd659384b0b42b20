/*
 * Stands in for one card reader behind a barrier controller. It holds the reader's identity and
 * names and reports DeviceId changes through PropertyChanged. Its data, port and state members
 * throw NotImplementedException. Unitech_CRC400 creates one per loaded barrier row, sets its name,
 * and then subscribes to its PropertyChanged; swipes are raised on the controller, not on the
 * stub.
 */
using MeldaRen.Core.Transport;
using System;
using System.ComponentModel;
using System.Net;

namespace MeldaRen.Core.Devices
{
    public class SwipeReaderStub : ISwipeReader, INotifyPropertyChanged
    {
        private string _deviceId = null;

        /// <summary>
        /// For readerId "12" the default name comes out as "BarrierController: SwipeReader: 12".
        /// The DeviceId assignment raises PropertyChanged before anyone can subscribe.
        /// </summary>
        public SwipeReaderStub(string deviceId, string readerId)
        {
             DeviceId = deviceId;
             ReaderId = readerId;
             FriendlyDeviceName = String.Format("{0}: {1}: {2}", DeviceType.BarrierController, DeviceType, ReaderId);
        }

        /// <summary>
        /// A two way property that matches the physical hardware key in the database
        /// </summary>
        public string ReaderId { get; set; }

        /// <summary>
        /// Nothing in this class raises this event.
        /// </summary>
        public event EventHandler<SwipeReaderEventArgs> CardSwiped;

        public SwipeData CurrentData
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Returns the current delegate, or null when nobody is subscribed, so outside code can
        /// invoke or inspect the handlers directly.
        /// </summary>
        public EventHandler<SwipeReaderEventArgs> GetCardSwipedEvent()
        {
            return this.CardSwiped;
        }

        #region IDevice Members

        public void Close()
        {
            throw new NotImplementedException();
        }

        public void Configure()
        {
            throw new NotImplementedException();
        }

        public string DeviceId
        {
            get { return _deviceId; }
            set
            {
                // Every set raises PropertyChanged, even with the same value. The controller
                // reloads its whole configuration each time.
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
            get { return DeviceType.SwipeReader; }
        }

        public string ExternalRef
        {
            // For host PC1 and reader 12 this gives "PC1_BarrierController_SwipeReader_12".
            get { return String.Format("{0}_{1}_{2}_{3}", Dns.GetHostName(), DeviceType.BarrierController, DeviceType, ReaderId); }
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

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
