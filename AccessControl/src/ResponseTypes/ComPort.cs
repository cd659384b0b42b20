/*
 * Describes the settings of one serial port: line settings, device prefix, swipe and device types,
 * and a board count. ComPortRequest groups several ports.
 */
using System;

namespace AccessControl.ResponseTypes
{
    public class ComPort
    {
        public Int32 Port { get; set; }
        public Int32 BaudRate { get; set; }
        public Int32 Databits { get; set; }
        public Int32 DevicePrefix { get; set; }
        public String SwipeType { get; set; }
        public String DeviceType { get; set; }
        public String Handshaking { get; set; }
        public String Parity { get; set; }
        public Int32 Stopbits { get; set; }
        public Int32 BoardCount { get; set; }

    }

    public class ComPortRequest
    {
        public System.Collections.Generic.List<ComPort> ComPorts { get; set; }

        /// <summary>
        /// Starts with an empty list so that ports can be added without a null check.
        /// </summary>
        public ComPortRequest()
        {
            ComPorts = new System.Collections.Generic.List<ComPort>();
        }
    }
}
