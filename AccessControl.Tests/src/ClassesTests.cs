/*
 * Calls the class endpoints of the running web service over HTTP against the sample data and
 * checks the JSON they return. The widget test changes an attendance flag and sets it back before
 * asserting, so later tests see the sample as it was loaded.
 */
using System.Linq;
using System.Net.Http;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;

namespace AccessControl.Tests
{
    /// <summary>
    /// The class screens of 001 on the sample: the class attendance widget (Classes/*) and the class display
    /// (Cerberus), as they ask for them.
    /// </summary>
    [TestClass]
    public class ClassesTests
    {
        [TestMethod]
        public void ClassWidget_ListsTheRunningClassWithItsBookedMembers_AttendTurnsTheFlag()
        {
            JObject products = JObject.Parse(AccessControlService.Call(HttpMethod.Get, "Classes/GetResourceProducts/1"));
            JObject classes = JObject.Parse(AccessControlService.Call(HttpMethod.Get, "Classes/GetClasses/1901/0/true"));
            // Marks member 1902 as attended in class 1901. The matching false call below turns the
            // flag back before any assertion can fail.
            AccessControlService.Call(HttpMethod.Get, "Classes/Attend/1901/1902/true");
            // This answer is read after the attend call, so it should show the flag set and the
            // attending count raised.
            JObject attended = JObject.Parse(AccessControlService.Call(HttpMethod.Get, "Classes/GetClasses/1901/1901/false/1901"));
            AccessControlService.Call(HttpMethod.Get, "Classes/Attend/1901/1902/false");

            CollectionAssert.IsSubsetOf(new[] { "1901", "1903" }, products["resourceProducts"].Select(p => (string)p["id"]).ToArray());
            // Single fails the test unless exactly one class is running on the resource.
            JToken yoga = classes["classes"].Single();
            Assert.AreEqual("Yoga", (string)yoga["activityDescription"]);
            Assert.AreEqual("Main hall", (string)yoga["resourceDescription"]);
            JToken gina = yoga["members"].Single(m => (int)m["memberId"] == 1901);
            JToken hank = yoga["members"].Single(m => (int)m["memberId"] == 1902);
            // A member without a picture gets an empty string rather than a missing field, which
            // would read as null.
            Assert.AreNotEqual("", (string)gina["picture"]);
            Assert.AreEqual("", (string)hank["picture"]);
            Assert.AreEqual(false, (bool)hank["attended"]);
            JToken after = attended["classes"].Single();
            Assert.AreEqual(1, (int)after["attendingBookees"]);
            Assert.AreEqual(true, (bool)after["members"].Single(m => (int)m["memberId"] == 1902)["attended"]);
        }

        [TestMethod]
        public void ClassDisplay_GivesTheClassOfTheResource_AndAnEmptyAnswerWithoutOne()
        {
            JObject hall = JObject.Parse(AccessControlService.Call(HttpMethod.Get, "Cerberus?resourceId=1901"));
            JObject court = JObject.Parse(AccessControlService.Call(HttpMethod.Get, "Cerberus?resourceId=1903"));

            Assert.AreEqual("Yoga", (string)hall["Description"], hall.ToString());
            Assert.AreEqual("Main hall", (string)hall["ResourceDesc"]);
            Assert.AreEqual(true, (bool)hall["ClassInProgress"]);
            Assert.AreEqual(2, (int)hall["BookeesCount"]);
            Assert.AreEqual(12, (int)hall["MaxBookees"]);
            Assert.AreEqual(5m, (decimal)hall["Price"]);
            // A resource with no class still answers 200, with a null Description and a zero
            // count.
            Assert.IsNull((string)court["Description"], court.ToString());
            Assert.AreEqual(0, (int)court["BookeesCount"]);
        }
    }
}
