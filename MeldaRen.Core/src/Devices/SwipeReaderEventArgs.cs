using System;

namespace MeldaRen.Core.Devices
{
    /// <summary>
    /// Represents the data for a swipe card being read event. It includes the swipe data information
    /// </summary>
    public class SwipeReaderEventArgs : System.EventArgs
    {
        private string _swipeInput = "";

        /// <summary>
        /// deviceId identifies the reader that produced the swipe; swipeInput is the card text.
        /// </summary>
        public SwipeReaderEventArgs(string swipeInput, Guid deviceId)
        {
            _swipeInput = swipeInput;
            DeviceId = deviceId;
        }

        public string SwipeInput 
        { 
            get { return _swipeInput; } 
        }

        public Guid DeviceId { get; private set; }
    }
}
