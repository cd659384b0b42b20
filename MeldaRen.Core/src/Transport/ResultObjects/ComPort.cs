/*
 * Holds settings for a serial port device and turns small integer indexes into serial values. Each
 * of the five table-backed To* methods looks the index up in a private array and throws a plain
 * Exception when the index falls outside it; the two enum methods cast instead. The constructor's
 * defaults equal index 0 of each table, and ToString prints the settings one per line.
 */
using System;
using System.IO.Ports;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class ComPort
    {
        public int Port { get; set; }
        public int BaudRate { get; set; }
        public int Databits { get; set; }
        public int DevicePrefix { get; set; }
        public ComPortSwipeTypes SwipeType { get; set; }
        public ComPortDeviceTypes DeviceType { get; set; }
        public Handshake Handshaking { get; set; }
        public Parity Parity { get; set; }
        public StopBits Stopbits { get; set; }
        public int BoardCount { get; set; }

        /// <summary>
        /// Index-to-rate table that is not in ascending order: 4800 sits last at index 13, so index
        /// 5 gives 9600 and index 13 gives 4800.
        /// </summary>
        private int[] _baudRate = 
        {  
            110, 300, 600, 1200, 2400, 9600, 14400, 19200,
            28800, 38400, 56000, 128000, 256000, 4800,
        };

        private int[] _dataBits = 
        {
            4,5,6,7,8
        };

        private Handshake[] _handShake = 
        {
            Handshake.None,
            Handshake.XOnXOff,
            Handshake.RequestToSend,
            Handshake.RequestToSendXOnXOff
        };

        private Parity[] _parity =
        {
            Parity.None,
            Parity.Even,
            Parity.Odd,
            Parity.Mark,
            Parity.Space
        };

        private StopBits[] _stopBits =
        {
            StopBits.One,
            StopBits.OnePointFive,
            StopBits.Two
        };

        
        
        /// <summary>
        /// Port, DevicePrefix and DeviceType are not set here and stay 0, which for DeviceType is
        /// NotSet.
        /// </summary>
        public ComPort()
        {
            this.BaudRate = 110;
            this.Databits = 4;
            this.Handshaking = Handshake.None;
            this.Parity = Parity.None;
            this.Stopbits = StopBits.One;
            this.SwipeType = ComPortSwipeTypes.MemberProduct;
            // BoardCount starts at 4 and is not printed by ToString.
            this.BoardCount = 4;
        }

        /// <summary>
        /// Accepts 0 to 13; for example, index 7 gives 19200, while -1 or 14 throws.
        /// </summary>
        public int ToBaudRate(int index)
        {
            if (index >= 0 && index < this._baudRate.Length)
                return this._baudRate[index];
            throw new Exception("Invalid Baudrate index");
        }

        public int ToDataBits(int index)
        {
            if (index >= 0 && index < this._dataBits.Length)
                return this._dataBits[index];
            throw new Exception("Invalid Databits index");
        }

        public Handshake ToHandshake(int index)
        {
            if (index >= 0 && index < this._handShake.Length)
                return this._handShake[index];
            throw new Exception("Invalid Handshake index");
        }

        /// <summary>
        /// Accepts 0 to 4; index 1 gives Even and index 2 gives Odd.
        /// </summary>
        public Parity ToParity(int index)
        {
            if (index >= 0 && index < this._parity.Length)
                return this._parity[index];
            throw new Exception("Invalid Parity index");
        }

        public StopBits ToStopBits(int index)
        {
            if (index >= 0 && index < this._stopBits.Length)
                return this._stopBits[index];
            throw new Exception("Invalid StopBits index");
        }

        /// <summary>
        /// Casting an int to an enum does not check the value: index 2 gives Swipe, and index 9
        /// comes back as an enum holding 9 with no matching name.
        /// </summary>
        public ComPortDeviceTypes ToDeviceType(int index)
        {
            try 
            { 
                return (ComPortDeviceTypes)index;
            }
            catch
            {
                throw new Exception("Invalid DeviceType index");
            }
        }

        /// <summary>
        /// Same cast as ToDeviceType: index 3 gives MemberProduct, and unnamed values pass through.
        /// </summary>
        public ComPortSwipeTypes ToSwipeType(int index)
        {
            try 
            { 
                return (ComPortSwipeTypes)index;
            }
            catch
            {
                throw new Exception("Invalid SwipeType index");
            }
        }

        /// <summary>
        /// Prints nine lines, each ending in a newline; port 3 shows as "Port: COM3", and enums
        /// show by name, or as a number when unnamed.
        /// </summary>
        public override string ToString()
        {
            var txt = "";

            txt += "Port: COM" + this.Port + "\n";
            txt += "BaudRate: " + this.BaudRate + "\n";
            txt += "Databits: " + this.Databits + "\n";
            txt += "DevicePrefix: " + this.DevicePrefix + "\n";
            txt += "SwipeType: " + this.SwipeType + "\n";
            txt += "DeviceType: " + this.DeviceType + "\n";
            txt += "Handshaking: " + Handshaking + "\n";
            txt += "Parity: " + Parity + "\n";
            txt += "Stopbits: " + Stopbits + "\n";

            return txt;
        }
    }
}
