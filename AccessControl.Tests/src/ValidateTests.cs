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
            JObject open = AccessControlService.Validate("1001", "$1:1:1", "ASP");
            JObject refused = AccessControlService.Validate("1002", "$1:1:1", "ASP");

            Assert.AreEqual(true, (bool)open["OpenDoor"], open.ToString());
            Assert.AreEqual(false, (bool)refused["OpenDoor"], refused.ToString());
        }
    }
}
