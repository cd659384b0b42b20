/*
 * Wraps a list of heartbeat models in one response object.
 */
using System.Collections.Generic;
using AccessControl.Models;

namespace AccessControl.ResponseTypes
{
    public class HeartbeatsResponse
    {
        public List<HeartbeatModel> Heartbeats { get; set; }
    }
}
