/*
 * Holds three request builders for a card reader named by its unique device id: one asks for
 * locker info, one sets the MasterKey property and one writes locker info. Each renders its JSON
 * by string concatenation, with the device name escaped and quoted by JsonConvert.ToString.
 */
using System;
using Newtonsoft.Json;

namespace Meldaren.Pelnorex.Request
{
    public class CR_GetLockerInfoRequest
    {
        public string DeviceName { get; set; }

        public CR_GetLockerInfoRequest(string deviceName)
        {
            DeviceName = deviceName;
        }

        public override string ToString()
        {
            // Id is a new Guid per call, so two renders of the same object carry different Ids.
            return @"{
  ""Caption"": ""CR_GetLockerInfoRequest"",
  ""Id"": """ + Guid.NewGuid().ToString() + @""",
  ""UniqueDeviceId"": " + JsonConvert.ToString(DeviceName) + @",
        }";
        }
    }

    public class CR_SetCardReaderPropertyRequest
    {
        public string DeviceName { get; set; }

        public CR_SetCardReaderPropertyRequest(string deviceName)
        {
            DeviceName = deviceName;
        }

        public override string ToString()
        {
            // The property name and value are fixed text; only the device id and Id vary between
            // renders.
            return @"{
  ""Caption"": ""CR_SetCardReaderPropertyRequest"",
  ""Id"": """ + Guid.NewGuid().ToString() + @""",
  ""UniqueDeviceId"": " + JsonConvert.ToString(DeviceName) + @",
 ""Parameters"": {
    ""propertyName"": ""MasterKey"",
    ""value"": ""YOUR_MASTER_KEY""
  }
    }";
        }
    }

    public class CR_WriteLockerInfoLegicRequest
    {
        public string DeviceName { get; set; }

        /// <summary>
        /// Sent as the message Id, so the caller chooses it and can match a reply against it.
        /// </summary>
        public Guid RequestId { get; set; }

        public int LockerOneNumber { get; set; }

        public CR_WriteLockerInfoLegicRequest(string deviceName, Guid requestId, int lockerOneNumber)
        {
            DeviceName = deviceName;
            RequestId = requestId;
            LockerOneNumber = lockerOneNumber;
        }

        public override string ToString()
        {
            // Dates come from DateTime.Today in local time: FirstUseDate is midnight today, and
            // ExpiryDate and LastUseDate are 23:59:59 today. LockerOneInUse is true only for a
            // positive number, so 12 gives true while 0 or -3 gives false. Locker two is always
            // sent as 0 and not in use.
            return @"{
  ""UniqueDeviceId"": " + JsonConvert.ToString(DeviceName) + @",
  ""Caption"": ""CR_WriteLockerInfoLegicRequest"",
  ""Id"": """ + RequestId.ToString() + @""",
  ""Parameters"": {
    ""lockerInfo"": {
                ""LockerOneNumber"": " + LockerOneNumber.ToString() + @",
                ""LockerTwoNumber"": 0,
                ""BatteryStatus"": 0,
                ""ExpiryDate"": """ + DateTime.Today.ToString("yyyy-MM-dd") + @"T23:59:59"",
                ""FirstUseDate"": """ + DateTime.Today.ToString("yyyy-MM-dd") + @"T00:00:00"",
                ""LastUseDate"": """ + DateTime.Today.ToString("yyyy-MM-dd") + @"T23:59:59"",
                ""LockerOneInUse"": " + (LockerOneNumber > 0 ? "true" : "false") + @",
                ""LockerTwoInUse"": false,
                ""RawData"": ""0x0A1B9C"",
                ""SegmentCertificateEnabled"": false,
                ""SegmentCertificateIsValid"": false,
                ""CRCInvalid"": false
    }
  }
        }";
        }
    }
}
