/*
 * Builds the request that adds a device reached by IP address and TCP port. The Id is fixed when
 * the object is built, so repeated ToString calls repeat it. The caller can read RequestId to pair
 * a reply with this request.
 */
using System;
using Newtonsoft.Json;

namespace Meldaren.Pelnorex.Request
{
    class DC_AddFunlineDeviceRequest
    {
        /// <summary>
        /// These values are private, so only the constructor can set them.
        /// </summary>
        string DeviceId { get; set; }
        string DeviceType { get; set; }
        string IpAddress { get; set; }
        int Port { get; set; }

        public Guid RequestId { get; set; }

        /// <summary>
        /// RequestId is set here and sent as the Id in ToString.
        /// </summary>
        public DC_AddFunlineDeviceRequest(string deviceId, string deviceType, string ipAddress, int port)
        {
            DeviceId = deviceId;
            DeviceType = deviceType;
            IpAddress = ipAddress;
            Port = port;
            RequestId = Guid.NewGuid();
        }

        public override string ToString()
        {
            return @"{
                ""Parameters"": { 
                    ""deviceType"": " + JsonConvert.ToString(DeviceType) + @",
                    ""remoteLocation"": " + JsonConvert.ToString(IpAddress) + @",
                    ""tcpPort"": " + Port.ToString() + @",
                },
                ""UniqueDeviceId"": " + JsonConvert.ToString(DeviceId) + @",
                ""Caption"": ""DC_AddFunlineDeviceRequest"",
                ""Id"": """ + RequestId.ToString() + @"""
            }
            ";
        }
    }
}
