/*
 * Holds serial-port settings and copies them onto a SerialDevice's System.IO.Ports.SerialPort
 * through ApplyTo, which SettingBase also exposes to callers that hold only an IDevice. Most
 * settings are nullable, and null means the port keeps its current value. PortName and Encoding
 * are always written, and both timeouts default to 500 ms. If the device reports open, its port is
 * closed before the name changes, and nothing here reopens it.
 */
using System.Text;

using System.IO.Ports;

using MeldaRen.Core.Devices;

namespace MeldaRen.Core.Transport
{
    public class SerialSetting : SettingBase<SerialDevice>
    {
        /// <summary>
        /// Each nullable field below stays null until set, and ApplyTo then leaves that port
        /// property untouched.
        /// </summary>
        private string _portName;
        private int? _devicePrefix;
        private int? _baudRate;
        private int? _dataBits;
        private Parity? _parity;
        private StopBits? _stopBits;
        private Handshake? _handshake;
        /// <summary>
        /// ASCII unless replaced; ApplyTo always writes it, so it must not be set to null, which
        /// SerialPort rejects.
        /// </summary>
        private Encoding _encoding = Encoding.ASCII;
        private int? _readTimeout = 500; //Default (500 milliseconds)
        private int? _writeTimeout = 500; //Default (500 milliseconds)
        private int? _readBufferSize;
        private int? _writeBufferSize;
        private bool? _rtsEnable;
        private bool? dtrEnable;
        public string PortName
        {
            get { return _portName; }
            set { _portName = value; }
        }
        public int? DevicePrefix
        {
            get { return _devicePrefix; }
            set { _devicePrefix = value; }
        }
        public int? BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }
        public int? DataBits
        {
            get { return _dataBits; }
            set { _dataBits = value; }
        }
        public Parity? Parity
        {
            get { return _parity; }
            set { _parity = value; }
        }
        public StopBits? StopBits
        {
            get { return _stopBits; }
            set { _stopBits = value; }
        }
        public Handshake? Handshake
        {
            get { return _handshake; }
            set { _handshake = value; }
        }
        public Encoding Encoding
        {
            get { return _encoding; }
            set { _encoding = value; }
        }
        public int? ReadTimeout
        {
            get { return _readTimeout; }
            set { _readTimeout = value; }
        }

        public int? WriteTimeout
        {
            get { return _writeTimeout; }
            set { _writeTimeout = value; }
        }

        public int? ReadBufferSize
        {
            get
            {
                return _readBufferSize;
            }
            set
            {
                _readBufferSize = value;
            }
        }

        public int? WriteBufferSize
        {
            get
            {
                return _writeBufferSize;
            }
            set
            {
                _writeBufferSize = value;
            }
        }

        public bool? RtsEnable
        {
            get
            {
                return _rtsEnable;
            }
            set
            {
                _rtsEnable = value;
            }
        }

        public bool? DtrEnable
        {
            get
            {
                return dtrEnable;
            }
            set
            {
                dtrEnable = value;
            }
        }
        /// <summary>
        /// Does nothing when the device has no SerialPort; otherwise it sets the name first, then
        /// copies each non-null setting. Example: with only BaudRate 9600 set, the port gets the
        /// name, 9600 baud, ASCII encoding and 500 ms timeouts, and keeps its own parity, data
        /// bits, stop bits, handshake, buffer sizes, RTS and DTR.
        /// </summary>
        public override void ApplyTo(SerialDevice device)
        {
            if (device.SerialPort != null)
            {
                // SerialPort refuses a PortName change on an open port, so the open case closes it
                // first and leaves it closed. A null or empty PortName makes the assignment throw.
                if (!device.IsOpen)
                {
                    device.SerialPort.PortName = this.PortName;
                }
                else
                {
                    device.SerialPort.Close();
                    device.SerialPort.PortName = this.PortName;
                }

                if (this.BaudRate != null)
                    device.SerialPort.BaudRate = this.BaudRate.Value;

                if (this.Parity != null)
                    device.SerialPort.Parity = this.Parity.Value;

                if (this.DataBits != null)
                    device.SerialPort.DataBits = this.DataBits.Value;

                if (this.StopBits != null)
                    device.SerialPort.StopBits = this.StopBits.Value;

                if (this.Handshake != null)
                    device.SerialPort.Handshake = this.Handshake.Value;

                device.SerialPort.Encoding = this.Encoding;

                if (this.ReadTimeout != null)
                    device.SerialPort.ReadTimeout = this.ReadTimeout.Value;

                if (this.WriteTimeout != null)
                    device.SerialPort.WriteTimeout = this.WriteTimeout.Value;

                // SerialPort also refuses buffer-size changes while open; the close above covers
                // this when the device reported open.
                if (this.ReadBufferSize != null)
                    device.SerialPort.ReadBufferSize = this.ReadBufferSize.Value;

                if (this.WriteBufferSize != null)
                    device.SerialPort.WriteBufferSize = this.WriteBufferSize.Value;

                if (this.RtsEnable != null)
                    device.SerialPort.RtsEnable = this.RtsEnable.Value;

                if (this.dtrEnable != null)
                    device.SerialPort.DtrEnable = this.dtrEnable.Value;
            }
        }
    }
}
