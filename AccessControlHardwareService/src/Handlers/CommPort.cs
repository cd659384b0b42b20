using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using static AccessControlHardwareService.Constants.Chipsets;
using Meldaren.Common.Logging;

namespace AccessControlHardwareService.Handlers
{
    /// <summary>
    /// Carries one complete line from a reader, without its carriage return, and the name of the
    /// port it came from.
    /// </summary>
    public class ReceivedDataEventArgs : EventArgs
    {
        public string PortName;
        public string DataReceived;
    }

    /// <summary>
    /// Wraps one SerialPort and splits the incoming stream into lines ended by a carriage return.
    /// </summary>
    public class CommPort : IDisposable
    {
        #region Events
        public event EventHandler<ReceivedDataEventArgs> DataReceived;
        #endregion //Events

        #region Properties
        public string PortName { get; set; }

        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        public int DataBits
        {
            get { return _dataBits; }
            set { _dataBits = value; }
        }
        
        public int StopBits
        {
            get { return (int)_stopBits; }
            // The number is cast straight to the StopBits enum, where 1 maps to One and 2 to Two.
            // No range check is done.
            set { _stopBits = (StopBits)value; }
        }

        public string Parity
        {
            get { return _parity.ToString(); }
            // Accepts enum names in any case, such as "none" or "Even". An unknown name throws
            // ArgumentException.
            set { _parity = (Parity)Enum.Parse(typeof(Parity), value, true); }
        }

        public string Handshake
        {
            get { return _handShake.ToString(); }
            set { _handShake = (Handshake)Enum.Parse(typeof(Handshake), value, true); }
        }

        public Chipset Chipset
        {
            get { return _chipset; }
            set { _chipset = value; }
        }

        public int BoardCount
        {
            get { return _numBoards; }
            set { _numBoards = value; }
        }
        
        public string SwipeReaderPrefix
        {
            get { return _readerPrefix; }
            set { _readerPrefix = value; }
        }
        #endregion Properties

        #region Variables
        private bool _isOpen = false;
       
        //Serial Port Variables
        private SerialPort _port;
        private int _baudRate;
        private int _dataBits;
        private StopBits _stopBits;
        private Parity _parity;
        private Handshake _handShake;
        private int _numBoards;

        private string _data = "";

        private bool disposed = false;
        #endregion //Variables

        #region Attributes
        private Chipset _chipset = global::AccessControlHardwareService.Constants.Chipsets.Chipset.Unknown;
        private string _readerPrefix = "0";
        #endregion Attributes

        #region Methods
        /// <summary>
        /// Does nothing while the port is closed. Each send starts its own thread and then blocks
        /// the caller for 100 ms, which spaces out back-to-back replies.
        /// </summary>
        public void Send(string data)
        {
            if (_isOpen)
            {
                //Reply back on another thread so will not lock listening loop
                Thread thread = new Thread(() => SendOnThread(data));
                thread.Start();

                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Write errors are logged and swallowed, so the sender never learns that a reply failed.
        /// </summary>
        private void SendOnThread(string data)
        {
            try
            {
                _port.WriteLine(data);
            }
            catch (Exception ex)
            {
                ILogInvoker li = new LogInvoker("Meldaren360 Access");
                li.LogError(ex, "Writing to " + PortName);
            }
        }
            
        /// <summary>
        /// Reopening first closes any existing port. DTR and RTS are both raised on open.
        /// </summary>
        public bool Listen()
        {
            //Close any existing connection
            Close();

            _port = new SerialPort()
            {
                BaudRate = _baudRate,
                DataBits = _dataBits,
                Handshake = _handShake,
                Parity = _parity,
                PortName = PortName,
                StopBits = _stopBits,
                DtrEnable = true,
                RtsEnable = true,
            };

            try
            {
                _port.DataReceived += commPort_DataReceived;
                // The handler is attached before Open so that no bytes arriving at open are
                // missed. An open failure returns false, and _isOpen stays false.
                _port.Open();
                _isOpen = true;
                // Mono never raises DataReceived, so there a thread of the port's own raises it
                // whenever bytes are waiting.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    new Thread(RaiseDataReceivedOnMono) { IsBackground = true, Name = "Read " + PortName }.Start(_port);
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public void Close()
        {
            // A port that was created but never opened is not disposed here; Dispose handles that
            // case.
            if (_port != null && _isOpen)
            {
                _port.Close();
                _port.Dispose();
                _port = null;

                _isOpen = false;
            }
        }

        /// <summary>
        /// Ends when the port is closed or replaced.
        /// </summary>
        private void RaiseDataReceivedOnMono(object port)
        {
            try
            {
                while (_isOpen && ReferenceEquals(_port, port))
                {
                    if (_port.BytesToRead > 0)
                    {
                        commPort_DataReceived(port, null);
                    }
                    else
                    {
                        Thread.Sleep(20);
                    }
                }
            }
            catch (Exception)
            {
                // closed while reading
            }
        }

        /// <summary>
        /// Runs on a SerialPort worker thread. _data holds any partial line between calls.
        /// </summary>
        private void commPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            string data = _port.ReadExisting();

            if (data != string.Empty)
            {
                //Append data
                _data += data;

                char chTestEvent = (char)13;

                if (_data.Contains(chTestEvent))
                {
                    //split the message data to make sure it is properly parsed
                    string[] parts = Regex.Split(_data, "(?<=[" + chTestEvent + "])");
                    
                    //Clear
                    _data = "";

                    //Call DataReceived for each one
                    foreach (string s in parts)
                    {
                        if (s.Length > 0) //if it is a lone \r character, the string will be empty
                        {
                            if (s.EndsWith(chTestEvent.ToString()))
                            {
                                if (DataReceived != null)
                                {
                                    //Trim and trigger DataReceived event
                                    ReceivedDataEventArgs args = new ReceivedDataEventArgs()
                                    {
                                        DataReceived = s.Remove(s.Length - 1),
                                        PortName = PortName
                                    };

                                    DataReceived(this, args);
                                }
                            }
                            else
                            {
                                //This part of the split message does not have this character as the last character (was not the end of the string) and is just data without a \r on the end.
                                //this could be the entire message or the start of a new one in which case it needs to be added to _data and waiting for more characters to complete the string
                                //to pass to the method
                                _data = s;
                            }
                        }
                    }
                }
            }
        }

        #endregion //Methods

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            // Prevent GC Finalize call since cleanup is done.
            GC.SuppressFinalize(this);
        }

        // See: http://msdn.microsoft.com/en-us/library/b1yfkh5e.aspx
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                //Clean up
                if (disposing && _port != null)
                {
                    _port.Dispose();
                    _port = null;
                }                
            }
            disposed = true;
        }
        #endregion IDisposable

        #region ToString
        public override string ToString()
        {
            string settings = string.Format("Port {0}: BaudRate {1}, DataBits {2}, Handshake {3}, Parity {4}, StopBits {5}, BoardCount {6}, SwipeReaderPrefix: {7}",
                PortName,
                BaudRate,
                DataBits,
                Handshake,
                Parity,
                StopBits,
                BoardCount,
                SwipeReaderPrefix
                );

            return settings;
        }
        #endregion ToString
    }
}
