/*
 * Builds serial port settings for one PC from item/value rows returned by the GCUSP_COMRetrieve
 * stored procedure. Retrieve groups the rows into one SerialSetting per port, keyed on the section
 * name with "ComPort" turned into "COM", and decodes each known item name into a property. The
 * stored numbers are positions or offsets rather than final values. The private index helpers
 * translate them into baud rates and System.IO.Ports enum members, returning null for positions
 * they do not map.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO.Ports;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;

// ReSharper disable once CheckNamespace
namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Class for retrieving serial port settings
    /// </summary>
    internal class ComPortSettings : BaseDataObject
    {
        #region Field definitions

        /// <summary>
        /// The first four constants name result-set columns or the PC id; the rest are item names
        /// compared against the ItemName column in Retrieve's switch.
        /// </summary>
        public const string ItemName = "ItemName";
        public const string PCID = "PCID";
        public const string SectionName = "SectionName";
        public const string Val = "Val";
        public const string Baudrate = "BaudRate";
        public const string Databits = "Databits";
        public const string DevicePrefix = "DevicePrefix";
        public const string DeviceSwipeType = "DeviceSwipeType";
        public const string DeviceType = "DeviceType";
        public const string Handshaking = "Handshaking";
        public const string Parity = "Parity";
        public const string Stopbits = "Stopbits";

        #endregion


        public ComPortSettings(string dbName, string serverName)
            : base(dbName, serverName)
        {}




        public List<SerialSetting> Retrieve(string PCID)
        {
            SetInputParameter("@Id", SqlDbType.NVarChar, 15, PCID);
            SqlDataReader reader = ExecuteStoredProc("GCUSP_COMRetrieve");
            List<SerialSetting> settings = new List<SerialSetting>();
            while (reader.Read())
            {
                var portName = Convert.ToString(reader[SectionName]);
                // For example, section "ComPort1" becomes port "COM1". Rows for the same port are
                // merged into one SerialSetting, found by a linear search of the list built so
                // far.
                portName = portName.Replace("ComPort", "COM");
                var setting = settings.Find(i => i.PortName == portName);
                if (setting == null)
                {
                    setting = new SerialSetting();
                    settings.Add(setting);
                }
                // Assigned on every row, so an existing entry just gets the same name again.
                setting.PortName = portName;
                var itemName = Convert.ToString(reader[ItemName]);
                // Values arrive as strings; a non-numeric value makes the Convert.ToInt32 calls
                // below throw FormatException.
                var value = Convert.ToString(reader[Val]);
                // Only BaudRate, Databits, DevicePrefix, Handshaking, Parity and Stopbits are
                // matched. A row with any other item name still creates or keeps its port entry
                // but sets nothing else.
                switch (itemName)
                {
                    case Baudrate:
                        setting.BaudRate = Plus2IndexToBaudRate(Convert.ToInt32(value));
                        break;
                    case Databits:
                        // The stored data bits are 4 below the real value, e.g. 4 gives 8 and 3
                        // gives 7.
                        int algValue = Convert.ToInt32(value);
                        algValue = algValue + 4;
                        setting.DataBits = algValue;
                        break;
                    case DevicePrefix:
                        // The stored prefix is one above the value kept, e.g. 1 gives 0 and 10
                        // gives 9.
                        int prefixIndex = Convert.ToInt32(value);
                        prefixIndex = prefixIndex - 1;
                        setting.DevicePrefix = prefixIndex;
                        break;

                    case Handshaking:
                        setting.Handshake = PlusIndexToHandshake(Convert.ToInt32(value));
                        break;
                    case Parity:
                        setting.Parity = Plus2IndexToParity(Convert.ToInt32(value));
                        break;
                    case Stopbits:
                        setting.StopBits = Plus2IndexToStopBits(Convert.ToInt32(value));
                        break;
                }

            }
            // The reader is closed explicitly because it is not in a using block.
            reader.Close();

            return settings;
        }



        /// <summary>
        /// Maps positions 0–12 onto the standard rates from 110 to 921600, e.g. 5 gives 9600. Any
        /// other value yields null, so BaudRate becomes null.
        /// </summary>
        private int? Plus2IndexToBaudRate(int index)
        {
            switch (index)
            {
                case 0:
                    return 110;
                case 1:
                    return 300;
                case 2:
                    return 1200;
                case 3:
                    return 2400;
                case 4:
                    return 4800;
                case 5:
                    return 9600;
                case 6:
                    return 19200;
                case 7:
                    return 38400;
                case 8:
                    return 57600;
                case 9:
                    return 115200;
                case 10:
                    return 230400;
                case 11:
                    return 460800;
                case 12:
                    return 921600;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Positions 0–3 map in order to None, XOnXOff, RequestToSend and RequestToSendXOnXOff;
        /// other values give null.
        /// </summary>
        private Handshake? PlusIndexToHandshake(int index)
        {
            switch (index)
            {
                case 0:
                    return Handshake.None;
                case 1:
                    return Handshake.XOnXOff;
                case 2:
                    return Handshake.RequestToSend;
                case 3:
                    return Handshake.RequestToSendXOnXOff;
                default:
                    return null;
            }
            
        }

        /// <summary>
        /// An explicit switch is needed because the stored order puts Even before Odd, while the
        /// Parity enum has Odd = 1 and Even = 2, so a plain cast would swap them.
        /// </summary>
        private System.IO.Ports.Parity? Plus2IndexToParity(int index)
        {
            switch (index)
            {
                case 0:
                    return System.IO.Ports.Parity.None;
                case 1:
                    return System.IO.Ports.Parity.Even;
                case 2:
                    return System.IO.Ports.Parity.Odd;
                case 3:
                    return System.IO.Ports.Parity.Mark;
                case 4:
                    return System.IO.Ports.Parity.Space;
                default:
                    return null;
            }
            
        }

        /// <summary>
        /// Maps 0, 1 and 2 to One, OnePointFive and Two; StopBits.None is never produced, and other
        /// values give null.
        /// </summary>
        private StopBits? Plus2IndexToStopBits(int index)
        {
            switch (index)
            {
                case 0:
                    return StopBits.One;
                case 1:
                    return StopBits.OnePointFive;
                case 2:
                    return StopBits.Two;
                default:
                    return null;
            }
            
        }
    }
}
