/*
 * Builds the request that adds a card reader device. The device id goes out as UniqueDeviceId, and
 * the type and serial number go out as escaped parameters. autoScan is always the string "true",
 * and each render gets a new Guid Id.
 */
using System;
using Newtonsoft.Json;

namespace Meldaren.Pelnorex.Request
{
    class DC_AddCardReaderDeviceRequest
    {
        public string DeviceType { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceId { get; set; }

        /// <summary>
        /// Parameters run type, serial number, id, so the id comes last here even though it leads
        /// the JSON.
        /// </summary>
        public DC_AddCardReaderDeviceRequest(string deviceType, string serialNumber, string deviceId)
        {
            DeviceType = deviceType;
            DeviceId = deviceId;
            SerialNumber = serialNumber;
        }
        public override string ToString()
        {
            return @"{
  ""UniqueDeviceId"": " + JsonConvert.ToString(DeviceId) + @",
  ""Caption"": ""DC_AddCardReaderDeviceRequest"",
  ""Id"": """ + Guid.NewGuid().ToString() + @""",
  ""Parameters"": {
                ""deviceType"": " + JsonConvert.ToString(DeviceType) + @",
    ""serialNumber"": " + JsonConvert.ToString(SerialNumber) + @",
    ""autoScan"": ""true""
  }
        }";
        }
    }
}
