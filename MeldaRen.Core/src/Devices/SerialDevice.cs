/*
 * Base for devices reached over RS-232. It owns one SerialPort, which is created on the first port
 * name the machine reports, or left null when there is none. Open, Close and IsOpen do nothing, or
 * return false, while the port is null. ReadBuffer waits half the read timeout, reads the whole
 * buffer and trims the end characters. Disposal closes the port and drops it, after which every
 * member behaves as if no port existed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Errors;
using System.IO.Ports;
using System.Threading;

namespace MeldaRen.Core.Devices
{
    public abstract class SerialDevice : DeviceBase<SerialSetting>, IDisposable
    {
        private const int SleepLength = 10;
        private SerialPort _serialPort = null;
        /// <summary>
        /// The static field is initialised once per process, so ports plugged in after the type is
        /// first used are not seen by new devices.
        /// </summary>
        private static SerialHelper _portProvider = new SerialHelper();
        private List<char> _trimChars = new List<char>();
        private bool _alreadyDisposed = false;

        #region constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public SerialDevice()
        {
            if (_portProvider.PortNames.Count > 0)
            {
                // Subclasses such as Unitech_CRC400 apply their own settings to this port; until
                // then it has the framework defaults.
                _serialPort = new SerialPort(_portProvider.PortNames[0]);
            }
            // These are trimmed from both ends of read data in ReadBuffer. The null character also
            // removes the unfilled zero bytes of the read buffer.
            _trimChars.Add('\r'); // carrage return
            _trimChars.Add('\0'); // null character
        }
        #endregion

        public SerialPort SerialPort
        {
            get
            {
                return _serialPort;
            }
        }

        #region overridden common peroperties and methods

        /// <summary>
        /// The device type.
        /// </summary>
        public override DeviceType DeviceType
        {
            get { return DeviceType.GenericSerialDevice; }
        }

        public override string DeviceName
        {
            get { return "SerialDevice"; }
        }

        public override CommMethod Method
        {
            get { return CommMethod.RS232; }
        }

        public override bool IsBusy
        {
            get { return false; }
        }

        public override bool IsOpen
        {
            get 
            {
                if (SerialPort != null)
                    return SerialPort.IsOpen;
                else
                    return false;
            }
        }
        

        public override void Open()
        {
            if (SerialPort != null)
            {
                if (!SerialPort.IsOpen)
                {
                    try
                    {
                        SerialPort.Open();
                    }
                    catch (Exception ex)
                    {
                        // Open failures are logged and swallowed, so callers must check IsOpen
                        // afterwards.
                        AppException.LogError("Error in SerialDevice.Open", ex);
                    }
                }
            }
        }

        public override void Close()
        {
            if (SerialPort != null)
            {
                if (SerialPort.IsOpen)
                {
                    try
                    {
                        SerialPort.Close();
                    }
                    catch (Exception ex)
                    {
                        AppException.LogError("Error in SerialDevice.Close", ex);
                    }
                }
            }
        }
        #endregion

        #region public methods

        public string ReadBuffer()
        {
            if (SerialPort != null)
            {
                // With ReadTimeout 500 the wait is about 250 ms. The framework default timeout of
                // -1 gives -1/2 = 0 in integer division, so there is no wait.
                int endTime = Environment.TickCount + Convert.ToInt32(SerialPort.ReadTimeout / 2);
                while (endTime > Environment.TickCount)
                    Thread.Sleep(SleepLength);

                byte[] buffer = new byte[SerialPort.ReadBufferSize];
                try
                {
                    // The byte count returned is not used. The whole buffer is decoded, and the
                    // Trim below removes the zero padding at its end.
                    SerialPort.Read(buffer, 0, SerialPort.ReadBufferSize);
                }
                catch (System.TimeoutException)
                {
                    // A timeout gives an empty string, which callers treat as "no data".
                    return String.Empty;
                }
                string data = SerialPort.Encoding.GetString(buffer);
                data = data.Trim(_trimChars.ToArray());
                return data;
            }
            else
                return String.Empty;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the first call has any effect. With isDisposing false it just marks the object
        /// disposed without touching the port.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            // Check to see if Dispose has already been called.
            if (_alreadyDisposed)
                return;
            if (isDisposing)
            {
                if (SerialPort != null)
                {
                    if (SerialPort.IsOpen)
                    {
                        SerialPort.Close();
                    }
                    // After this, SerialPort is null, so later Open, IsOpen and ReadBuffer calls
                    // do nothing, return false or return empty.
                    _serialPort = null;
                }
            }
            _alreadyDisposed = true;
        }
        #endregion
    }

    public class SerialHelper
    {
        private List<String> _portNames = new List<String>();

        public SerialHelper()
        {
            SeekPorts();
        }

        public List<String> PortNames
        {
            get { return _portNames; }
        }

        /// <summary>
        /// Appends without clearing, so calling this again lists each port a second time. A failure
        /// is logged and leaves the list as it was.
        /// </summary>
        public void SeekPorts()
        {
            try 
            {
                _portNames.AddRange(SerialPort.GetPortNames());
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in SerialHelper.SeekPorts", ex);
            }
        }
    }
}
