/*
 * Drives a serial barrier controller whose barriers and card readers are addressed by slave number
 * on one line. Setup applies port settings, opens the port, loads barrier rows for the settings'
 * device prefix, and rebuilds one BarrierStub and one SwipeReaderStub per row. The rows in
 * _barrierDetails are the shared state that both command building and swipe parsing look up.
 * Incoming text is stripped to "slave:card" form and raised as CardSwiped with the row's GUID.
 * SendCommand goes the other way, turning a barrier GUID into a slave-addressed text command.
 */
using MeldaRen.Core.Devices.Barrier;
using MeldaRen.Core.Transport;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;

namespace MeldaRen.Core.Devices.BarrierController
{
    public class Unitech_CRC400 : SerialDevice, IBarrierController
    {
        public IEnumerable<IBarrier> Barriers
        {
            get { return _barriers; }
        }
        public IEnumerable<ISwipeReader> Readers
        {
            get { return _readers; }
        } 

        /// <summary>
        /// Both stub lists are cleared and refilled on every enumeration, so references taken from
        /// Barriers or Readers go stale after any configuration reload.
        /// </summary>
        private List<IBarrier> _barriers = new List<IBarrier>();
        private List<ISwipeReader> _readers = new List<ISwipeReader>();

        /// <summary>
        /// Rows loaded for the current device prefix. They stay the same until a load succeeds, and
        /// every lookup by slave number or DeviceId searches them.
        /// </summary>
        private List<BarrierDetails> _barrierDetails = new List<BarrierDetails>();
        /// <summary>
        /// Port setting rows loaded for _PCID. While this is null, SetComPort(string) changes only
        /// the port name and enumerates nothing.
        /// </summary>
        private List<SerialSetting> _comports;
        private string _currentComPort;
        private string _PCID;
        private SerialSetting currentsettings;
        private string _dbPrefix;
        private string _dbServer;

        /// <summary>
        /// Replacing the list does not re-apply settings; the new rows are only used at the next
        /// CurrentComPort set or reload.
        /// </summary>
        public List<SerialSetting> ComPorts
        {
            get { return _comports; }
            set { _comports = value; }
        }
        public string CurrentComPort
        {
            get 
            { 
                return _currentComPort; 
            }
            set 
            {
                _currentComPort = value;
                // Setting the property applies that port's settings row, reopens the port and
                // rebuilds the stubs.
                SetComPort(value);
            }
        }

        /// <summary>
        /// Reads the "&lt;prefix&gt;_System" database and then re-applies the current port name, so
        /// a reload also reopens the port and replaces all stubs.
        /// </summary>
        private void RefreshConfig()
        {
            var settings = new Data.ComPortSettings(_dbPrefix + "_System", _dbServer);
            _comports = settings.Retrieve(_PCID);
            SetComPort(_currentComPort);
        }

        private void SetComPort(string comPort)
        {
            _currentComPort = comPort;
            if (_comports != null)
            {
                // Find returns null when no row has this port name. The settings and barrier load
                // are then skipped, but the stubs are still rebuilt from the previous rows.
                currentsettings = _comports.Find(i => i.PortName == _currentComPort);
                SetComPort(_dbPrefix, _dbServer);
            }
        }

        /// <summary>
        /// Settings are applied before the port is opened. The enumerations use the last loaded
        /// rows, which are empty until a load succeeds.
        /// </summary>
        private void SetComPort(string dbPrefix, string dbServer)
        {
            if (currentsettings != null)
            {
                // ApplyTo runs before Open, so the settings are applied before the port opens.
                currentsettings.ApplyTo(this);
                if (SerialPort != null)
                {
                    try
                    {
                        // SerialPort.Open throws when the port is already open, which is the case
                        // on a reload. The exception is logged, and the barrier load below still
                        // runs.
                        SerialPort.Open();
                    }
                    catch (Exception ex)
                    {
                        Errors.AppException.LogError("Error in SetComPort", ex);
                    }
                }

                // Barrier rows come from the "<prefix>_Members" database and are filtered by the
                // device prefix of the chosen port's settings.
                var barriers = new Data.Barriers(dbPrefix + "_Members", dbServer);
                _barrierDetails = barriers.Retrieve(this.currentsettings.DevicePrefix.Value);              
            }
            // This runs whether or not settings were found, so an unmatched port still gets stubs
            // built from the previous rows.
            EnumerateReaders();
            EnumerateBarriers();
        }

        #region constructors

        /// <summary>
        /// Uses the given settings row directly without a lookup in the system database. _PCID
        /// stays unset in this path.
        /// </summary>
        public Unitech_CRC400(SerialSetting serial, string dbPrefix, string dbServer)
        {
            _dbPrefix = dbPrefix;
            _dbServer = dbServer;
            _currentComPort = serial.PortName;
            currentsettings = serial;
            SetComPort(dbPrefix, dbServer);
            if (SerialPort != null)
            {
                try
                {
                    // DataReceived is hooked only after setup, so data that arrives during the
                    // initial open is not parsed. SerialPort is null when the machine reports no
                    // serial ports, and then no handler is attached.
                    SerialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
                }
                catch (Exception ex)
                {
                    Errors.AppException.LogError("Error in Unitech_CRC400 constructor (1)", ex);
                }
            }
        }

        /// <summary>
        /// Builds the port name from the number, e.g. 2 becomes "COM2", then loads the settings
        /// rows for PCID and applies the one for that port.
        /// </summary>
        public Unitech_CRC400(int comPort, string PCID, string dbPrefix, string dbServer)
        {
            _dbPrefix = dbPrefix;
            _dbServer = dbServer;
            _currentComPort = "COM" + comPort;
            _PCID = PCID;
            this.RefreshConfig();
            if (SerialPort != null)
            {
                try
                {
                    SerialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
                }
                catch (Exception ex)
                {
                    Errors.AppException.LogError("Error in Unitech_CRC400 constructor (2)", ex);
                }
            }
        }
        #endregion

        #region private methods

        private bool EnumerateReaders()
        {
            bool success = false;
            // Each row yields one reader stub. The row's slave number becomes the stub's ReaderId.
            _readers.Clear();
            foreach (var reader in _barrierDetails)
            {
                if (String.IsNullOrEmpty(reader.DeviceId))
                {
                    // A row without a DeviceId gets a new GUID string written back into the shared
                    // row. The matching barrier stub, built next from the same row, therefore gets
                    // the same id.
                    reader.DeviceId = Guid.NewGuid().ToString();
                }
                SwipeReaderStub stub = new SwipeReaderStub(reader.DeviceId, reader.CrcSlaveNo.ToString());
                if (!String.IsNullOrEmpty(reader.Name))
                {
                    stub.FriendlyDeviceName = reader.Name;
                }
                // Attached after construction and naming, so the stub's own initial DeviceId and
                // name assignments do not trigger a reload.
                stub.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Stub_PropertyChanged);
                _readers.Add(stub);
            }
            return success;
        }

        private bool EnumerateBarriers()
        {
            bool success = false;
            // The barrier stubs are built from the same rows as the readers, so a reader and a
            // barrier with the same slave number share one DeviceId.
            _barriers.Clear();
            foreach (var barrier in _barrierDetails)
            {
                if (String.IsNullOrEmpty(barrier.DeviceId))
                {
                    barrier.DeviceId = Guid.NewGuid().ToString();
                }
                BarrierStub stub = new BarrierStub(barrier.DeviceId, barrier.CrcSlaveNo.ToString());
                if (!String.IsNullOrEmpty(barrier.Name))
                    stub.FriendlyDeviceName = barrier.Name;
                stub.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Stub_PropertyChanged);
                _barriers.Add(stub);
            }
            return success;
        }

        /// <summary>
        /// Runs for any property change on any stub.
        /// </summary>
        void Stub_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The reload runs first and rebuilds both stub lists, so the sender is no longer among
            // the stubs held in _barriers when the lookups below run.
            this.RefreshConfig();
            if (e.PropertyName == "DeviceId")
            {
                BarrierStub barrier = sender as BarrierStub;
                if (barrier != null)
                {
                    // The match must have the same DeviceId as the sender, so the condition below
                    // compares two equal values.
                    IBarrier match = _barriers.Find(b => b.DeviceId == barrier.DeviceId);
                    if (!String.IsNullOrEmpty(barrier.DeviceId) && match != null && match.DeviceId != barrier.DeviceId)
                    {
                        match.DeviceId = barrier.DeviceId;
                    }
                }
                else
                {
                    SwipeReaderStub swipeReader = sender as SwipeReaderStub;
                    if (swipeReader != null)
                    {
                        IBarrier match = _barriers.Find(b => b.DeviceId == swipeReader.DeviceId);
                        if (!String.IsNullOrEmpty(swipeReader.DeviceId) && match != null && match.DeviceId != swipeReader.DeviceId)
                        {
                            match.DeviceId = swipeReader.DeviceId;
                        }
                    }
                }                
            }
            
        }
        #endregion

        #region public methods

        public event EventHandler<System.EventArgs> Recieved;

        /// <summary>
        /// Null, empty and unchanged values are ignored, so the base setter only runs on a real
        /// change.
        /// </summary>
        public override string DeviceId
        {
            get { return base.DeviceId; }
            set
            {
                if (!String.IsNullOrEmpty(value) && this.DeviceId != value)
                {
                    base.DeviceId = value;
                }
            }
        }

        public override DeviceType DeviceType
        {
            get { return DeviceType.BarrierController; }
        }

        public override string ExternalRef
        {
            // SerialPort must be non-null here; for port COM2 on host PC1 this gives
            // "PC1_BarrierController_COM2".
            get { return String.Format("{0}_{1}_{2}", Dns.GetHostName(), DeviceType, SerialPort.PortName); }
        }

        public override string FriendlyDeviceName
        {
            get { return String.Format("{0}: {1}", DeviceType, SerialPort.PortName); }
        }

        public event EventHandler<SwipeReaderEventArgs> CardSwiped;

        /// <summary>
        /// Raised on a thread of the serial port, not the thread that built the device.
        /// </summary>
        void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // The buffer is read and parsed only while something listens to CardSwiped. Recieved
            // is raised either way, with the raw serial event args.
            if (this.CardSwiped != null)
            {
                string readData = String.Empty;
                try
                {
                    readData = ReadBuffer();
                }
                catch (System.IO.IOException)
                { }
                if (!String.IsNullOrEmpty(readData))
                {
                    // Example: "R12:4455?" loses '?' and the leading 'R' to give "12:4455". The
                    // parts are then "12" as the slave number and "4455" as the card data.
                    // TrimStart removes every leading 'R', and any parts after the second ':' are
                    // dropped.
                    readData = readData.Replace(";", "");
                    readData = readData.Replace("?", "");
                    readData = readData.TrimStart(new char[] { 'R' });

                    SwipeReaderEventArgs args = null;
                    String[] info = readData.Split(':');
                    if (info.Length > 1)
                    {                        
                        string readerId = info[0];
                        // find the stub with a matching ReaderId
                        BarrierDetails stub = _barrierDetails.Find(r => r.CrcSlaveNo.ToString() == readerId);
                        if (stub != null)
                        {
                            // new Guid throws FormatException if the row's DeviceId is not a GUID
                            // string. Ids filled in by enumeration always are GUID strings, but
                            // loaded ones may not be.
                            Guid match = new Guid(stub.DeviceId);
                            args = new SwipeReaderEventArgs(info[1], match);
                        }
                    }
                    if (args != null)
                        CardSwiped(this, args);
                }
            }

            if (Recieved != null)
            {
                Recieved(this, e);
            }
        }

        public void SendCommand(Constants.BarrierCommand command, Guid barrierId)
        {
            // Nothing is sent, and no error is raised, when there is no port or it is closed.
            if (SerialPort != null)
            {
                if (SerialPort.IsOpen)
                {
                    string write = GenerateCommand(command, barrierId);
                    SerialPort.Write(write);
                }
            }
        }

        private string GenerateCommand(Constants.BarrierCommand command, Guid barrierId)
        {
            string write = null;
            // Guid.ToString gives the lowercase hyphenated form, which matches ids made by
            // Guid.NewGuid().ToString(). The id must match a loaded row, or doorInfo is null and
            // the next line throws.
            BarrierDetails doorInfo = _barrierDetails.Find(r => r.DeviceId == barrierId.ToString());
            // Example: slave 3 with door time index 2 gives "3:015"; Open makes it "G3:015" and
            // Reject makes it "E3:015". An index above 9 maps to null, which concatenates as empty
            // and leaves "3:".
            write = doorInfo.CrcSlaveNo + ":" + Plus2IndexToDoorOpenTime(doorInfo.CrcDoorOpenTime);
            if (command == Constants.BarrierCommand.Open)
            {
                write = "G" + write;
            }
            else if (Constants.BarrierCommand.Reject == command)
            {
                write = "E" + write;
            }
            else 
            {
                // Any other command drops the time and sends "W0" plus the slave number, e.g.
                // "W03:" for slave 3.
                write = "W0" +doorInfo.CrcSlaveNo + ":";
            }

            return write + "\r\n"; //<CR>
        }

        private string Plus2IndexToDoorOpenTime(byte index)
        {
            // Indexes 0 to 9 map to 5 × (index + 1), padded to three digits, so 0 gives "005" and
            // 9 gives "050".
            switch (index)
            {
                case 0:
                    return "005";
                case 1:
                    return "010";
                case 2:
                    return "015";
                case 3:
                    return "020";
                case 4:
                    return "025";
                case 5:
                    return "030";
                case 6:
                    return "035";
                case 7:
                    return "040";
                case 8:
                    return "045";
                case 9:
                    return "050"; 
                default:
                    return null;
            }
        }
        #endregion

        #region IDevice Members


        public SwipeData CurrentData
        {
            get { throw new NotImplementedException(); }
        }
        #endregion
    }
}
