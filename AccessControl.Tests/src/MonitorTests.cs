/*
 * Drives the access monitor's web calls through AccessControlService.Call and checks the JSON
 * answers against the seeded site, entry points and member. Each test reads back through a GET
 * what a POST just recorded.
 */
using System.Linq;
using System.Net.Http;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;

namespace AccessControl.Tests
{
    /// <summary>
    /// The access monitor (Monitor/*) as its page asks 001, on the sample (Seed_Monitor.sql: site 2, entry points 18
    /// and 19, member 1800).
    /// </summary>
    [TestClass]
    public class MonitorTests
    {
        [TestMethod]
        public void RequestOverride_ItsEventFollowsTheLatest_AndNoSecondOverrideToday()
        {
            // The latest event id is taken before the override. GetEvents/2/<id> then returns only
            // later events at site 2, and Single fails if member 1800 has none or more than one
            // there.
            int latest = (int)JObject.Parse(AccessControlService.Call(HttpMethod.Get, "Monitor/GetLatest"))["id"];
            AccessControlService.Call(HttpMethod.Post, "Monitor/RequestOverride",
                "{\"memberId\":1800,\"userId\":\"hardware\",\"entryPoint\":\"18\",\"reason\":\"Card left at home\"}");

            JToken overrideEvent = JObject.Parse(AccessControlService.Call(HttpMethod.Get, "Monitor/GetEvents/2/" + latest))["events"]
                .Single(e => (int)e["memberId"] == 1800);
            JObject canOverride = JObject.Parse(AccessControlService.Call(HttpMethod.Post, "Monitor/CanOverride",
                "{\"memberId\":1800,\"entryPoint\":\"18\"}"));

            Assert.AreEqual("hardware: Card left at home", (string)overrideEvent["response"]);
            Assert.AreEqual(1, (int)overrideEvent["typeInd"]);
            Assert.AreEqual("Cara Monitor", (string)overrideEvent["memberName"]);
            Assert.AreEqual("Pool turnstile", (string)overrideEvent["entryPointDescription"]);
            // CanOverride is asked after the override was recorded, so false means the override
            // just made blocks another one that day.
            Assert.AreEqual(false, (bool)canOverride["result"]);
        }

        [TestMethod]
        public void Heartbeat_MakesItsEntryPointLive_OneNeverHeardFromIsNot()
        {
            AccessControlService.Call(HttpMethod.Post, "Monitor/Heartbeat", "{\"EntryPoints\":[\"$18:18:2\"]}");

            JToken heartbeats = JObject.Parse(AccessControlService.Call(HttpMethod.Get, "Monitor/GetHeartbeats/2"))["heartbeats"];

            // Entry point 18 gets a heartbeat here and 19 never does. The joined string expects
            // both, in the order the service returns them.
            Assert.AreEqual("18:True 19:False", string.Join(" ", heartbeats.Select(h => h["entryPointID"] + ":" + h["status"])));
        }
    }
}
