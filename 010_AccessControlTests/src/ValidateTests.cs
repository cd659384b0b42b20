using System.Net.Http;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;

namespace AccessControl.Tests
{
    /// <summary>
    /// The turnstile's question to 001, POST /validate, as the hardware service asks it, on the sample.
    /// </summary>
    [TestClass]
    public class ValidateTests
    {
        [TestMethod]
        public void MemberCard_WithACurrentSubscriptionOpens_WithoutOneIsRefused()
        {
            JObject open = JObject.Parse(AccessControlService.Call(HttpMethod.Post, "validate",
                "{\"CardId\":\"1001\",\"EntryPoint\":\"$1:1:1\",\"ControllerType\":\"ASP\"}"));
            JObject refused = JObject.Parse(AccessControlService.Call(HttpMethod.Post, "validate",
                "{\"CardId\":\"1002\",\"EntryPoint\":\"$1:1:1\",\"ControllerType\":\"ASP\"}"));

            Assert.AreEqual(true, (bool)open["OpenDoor"], open.ToString());
            Assert.AreEqual(false, (bool)refused["OpenDoor"], refused.ToString());
        }
    }
}
