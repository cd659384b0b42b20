/*
 * Builds the request, with no parameters or device id, that asks for all devices to be terminated;
 * each render gets a new Guid Id.
 */
using System;

namespace Meldaren.Pelnorex.Request
{
    class DC_TerminateAllDevicesRequest
    {
        public override string ToString()
        {
            return @"{
                ""Caption"": ""DC_TerminateAllDevicesRequest"",
                ""Id"": """ + Guid.NewGuid().ToString() + @"""
            }
            ";
        }
    }
}
