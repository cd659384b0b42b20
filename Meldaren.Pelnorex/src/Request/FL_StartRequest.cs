/*
 * Builds the start request for one device. It sends the id escaped as UniqueDeviceId, with empty
 * Parameters and a new Guid Id per render; the id is private and set only by the constructor.
 */
using System;
using Newtonsoft.Json;

namespace Meldaren.Pelnorex.Request
{
    class FL_StartRequest
    {
        string DeviceId { get; set; }

        public FL_StartRequest(string deviceId)
        {
            DeviceId = deviceId;
        }
        public override string ToString()
        {
            return @"{
                ""Parameters"": { },
                ""UniqueDeviceId"": " + JsonConvert.ToString(DeviceId) + @",
                ""Caption"": ""FL_StartRequest"",
                ""Id"": """ + Guid.NewGuid().ToString() + @"""
            }
            ";
        }
    }
}
