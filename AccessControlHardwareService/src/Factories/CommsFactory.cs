/*
 * Builds the set of serial ports and fans their received data into one event. The constructor
 * first asks the web service for this computer's port settings as JSON, and reads COM1 to COM32
 * from the config file only when that yields no ports. Each CommPort's DataReceived is re-raised
 * through the factory, so subscribers only need to watch this one object. Listen then opens every
 * port, Send writes to one by name, and Close or Dispose release them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using AccessControlHardwareService.Handlers;
using Meldaren.Common.Logging;
using Newtonsoft.Json.Linq;
using AccessControlHardwareService.Helpers;
using static AccessControlHardwareService.Constants.Chipsets;

namespace AccessControlHardwareService.Factories
{
    internal class CommsFactory : IDisposable
    {
        #region Members
        /// <summary>
        /// The config-file fallback checks the keys COM1 through COM32 and no others.
        /// </summary>
        private const int MAX_COM_PORTS = 32;
        /// <summary>
        /// Only config-file settings are capped by this value, so a board count of 20 becomes 15.
        /// </summary>
        private const int MAX_DEVICES_PER_PORT = 15;
        #endregion //Members

        #region Events
        public event EventHandler<ReceivedDataEventArgs> DataReceived;
        #endregion //Events

        #region Variables
        /// <summary>
        /// Filled once by the constructor. Every lookup searches it by PortName and takes the first
        /// match, so a duplicated name reaches only its first entry.
        /// </summary>
        private List<CommPort> _commPorts = new List<CommPort>();
        #endregion //Variables

        #region Constructor
        public CommsFactory(WebServiceHelper webHelper)
        {
            // An exception from the web call is not caught here, so it leaves the constructor
            // before the config-file fallback is tried.
            string json = webHelper.GetCommPorts();

            //Were there any settings stored by the web service
            if (!string.IsNullOrEmpty(json))
            {
                //There are com port settings so use them
                GetConfigFromJson(json);
            }

            //No ports were loaded from the web service
            if (_commPorts.Count == 0)
            {
                //There aren't any settings from the web service so use config file
                GetConfigFromFile();
            }
         }
        #endregion //Constructor

        #region Methods
        /// <summary>
        /// Expects an object with a ComPorts array. Port is a number that gets "COM" prepended, so
        /// Port 3 gives "COM3". A missing property or a non-numeric value throws, and no ports from
        /// that call are kept.
        /// </summary>
        private void GetConfigFromJson(string json)
        {
            JObject jsonResult = JObject.Parse(json);

            foreach (JToken item in jsonResult["ComPorts"])
            {
                CommPort c = new CommPort()
                {
                    PortName = "COM" + item["Port"],
                    BaudRate = int.Parse(item["BaudRate"].ToString()),
                    DataBits = int.Parse(item["Databits"].ToString()),
                    StopBits = int.Parse(item["Stopbits"].ToString()),
                    Handshake = item["Handshaking"].ToString(),
                    Parity = item["Parity"].ToString(),
                    BoardCount = int.Parse(item["BoardCount"].ToString()),
                    SwipeReaderPrefix = item["DevicePrefix"].ToString()
                };

                //Hook into event of commport
                c.DataReceived += commPort_DataReceived;

                //Add port to AC list
                _commPorts.Add(c);
            }
        }

        /// <summary>
        /// Each key's value is "baud,databits,stopbits,handshake,parity,boardcount,prefix". For
        /// example, COM2 = "9600, 8, 1, None, None, 20, 1" gives COM2 at 9600 baud, 8 data bits, 1
        /// stop bit, 15 boards and prefix "1". CommPort parses Handshake and Parity
        /// case-insensitively into enums.
        /// </summary>
        private void GetConfigFromFile()
        {
            for (int i = 1; i <= MAX_COM_PORTS; i++)
            {
                // A missing key returns null, so that port number is skipped.
                string value = ConfigurationManager.AppSettings.Get("COM" + i);

                //Only use ports that have settings in the config file
                if (!string.IsNullOrEmpty(value))
                {
                    // Fields past the seventh are ignored, and values with fewer than seven fields
                    // are skipped without any log entry.
                    string[] settings = value.Split(',');

                    //All seven settings are required
                    if (settings.Length >= 7)
                    {
                        //Create commport object
                        CommPort c = new CommPort()
                        {
                            PortName = "COM" + i,
                            BaudRate = int.Parse(settings[0].Trim()),
                            DataBits = int.Parse(settings[1].Trim()),
                            StopBits = int.Parse(settings[2].Trim()),
                            Handshake = settings[3].Trim(),
                            Parity = settings[4].Trim(),
                            BoardCount = Math.Min(int.Parse(settings[5].Trim()), MAX_DEVICES_PER_PORT),
                            SwipeReaderPrefix = settings[6].Trim(),
                        };

                        //Hook into event of commport
                        c.DataReceived += commPort_DataReceived;

                        //Add port to AC list
                        _commPorts.Add(c);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on whichever thread the CommPort raised its event on. The same args are forwarded
        /// unchanged, so PortName in them tells subscribers which port the line came from.
        /// </summary>
        private void commPort_DataReceived(object sender, ReceivedDataEventArgs e)
        {
            //Propagate event received from Commport
            if (DataReceived != null)
            {
                DataReceived(this, e);
            }            
        }

        /// <summary>
        /// Names come back in the order the ports were loaded.
        /// </summary>
        public List<string> AvailablePorts()
        {
            return _commPorts.Select(p => p.PortName).ToList();
        }

        /// <summary>
        /// Each entry is CommPort.ToString, which lists all the port's serial settings.
        /// </summary>
        public List<string> PortConfiguration()
        {
            return _commPorts.Select(p => p.ToString()).ToList();
        }

        /// <summary>
        /// An unknown port name is ignored. CommPort.Send writes only while the port is open, and
        /// it blocks the caller for 100 ms after starting the write thread.
        /// </summary>
        public void Send(string comPort, string data)
        {
            //Get commport object
            CommPort c = _commPorts.Where(p => p.PortName == comPort).FirstOrDefault();

            if (c != null)
            {
                //Send data to comm port
                c.Send(data);
            }
        }

        /// <summary>
        /// Returns Unknown for an unknown port name. The factory never assigns Chipset, so a port
        /// keeps CommPort's default unless other code sets it.
        /// </summary>
        public Chipset Chipset(string comPort)
        {
            //Get commport object
            CommPort c = _commPorts.Where(p => p.PortName == comPort).FirstOrDefault();

            if (c != null)
            {
                return c.Chipset;
            }

            return global::AccessControlHardwareService.Constants.Chipsets.Chipset.Unknown;
        }

        /// <summary>
        /// Returns 0 for an unknown port name.
        /// </summary>
        public int BoardCount(string comPort)
        {
            //Get commport object
            CommPort c = _commPorts.Where(p => p.PortName == comPort).FirstOrDefault();

            if (c != null)
            {
                return c.BoardCount;
            }

            return 0;
        }

        /// <summary>
        /// Returns "0" for an unknown port name, which matches CommPort's own default prefix.
        /// </summary>
        public string SwipeReaderPrefix(string comPort)
        {
            //Get commport object
            CommPort c = _commPorts.Where(p => p.PortName == comPort).FirstOrDefault();

            if (c != null)
            {
                return c.SwipeReaderPrefix;
            }

            return "0";
        }

        /// <summary>
        /// Returns true if at least one port opened, so with three ports and one success the result
        /// is true. With no ports configured it returns false. CommPort.Listen closes any existing
        /// connection first, so calling this again reopens every port.
        /// </summary>
        public bool Listen()
        {
            //Start listening on all the comm ports
            int countPortsOpen = 0;

            ILogInvoker li = new LogInvoker("Meldaren360 Access");

            foreach (CommPort c in _commPorts)
            {
                // Logs the full settings string before each attempt, so a failed open can be
                // matched to its configuration.
                li.LogInfo("Opening port\n\n" + c);

                if (c.Listen())
                {
                    countPortsOpen++;
                }
                else
                {
                    //Failed to open com port
                    li.LogWarning("Unable to open port " + c.PortName);
                }
            }

            if (countPortsOpen > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Ports stay in the list after closing, so Listen can reopen them later.
        /// </summary>
        public void Close()
        {
            //Close all comm ports
            foreach (CommPort c in _commPorts)
            {
                c.Close();
            }
        }
        #endregion //Methods

        #region IDisposable
        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            // Prevent GC Finalize call since cleanup is done.
            GC.SuppressFinalize(this);
        }

        // See: http://msdn.microsoft.com/en-us/library/b1yfkh5e.aspx
        protected virtual void Dispose(bool disposing)
        {
            // Guards against a second Dispose. Only the first call disposes the ports.
            if (!this.disposed)
            {
                //Clean up
                if (disposing)
                {
                    // Each CommPort disposes its SerialPort. The event handlers stay attached.
                    foreach (CommPort c in _commPorts)
                    {
                        c.Dispose();
                    }
                }
                
            }
            disposed = true;
        }
        #endregion IDisposable
    }
}
