/*
 * Runs a till layout through add, list, detail and delete in one test, since the id needed by the
 * later calls comes only from the listing. A second test checks that the name lookup ignores case
 * against the seeded MonitorBase.
 */
using System;
using System.Linq;
using System.Net.Http;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;

namespace AccessControl.Tests
{
    /// <summary>
    /// Till layouts through 001's Till routes, on the sample (Seed_Till.sql: the configuration till MonitorBase).
    /// </summary>
    [TestClass]
    public class TillTests
    {
        [TestMethod]
        public void TillLayout_AddedWithItems_IsListedWithThem_AndDeleteRemovesIt()
        {
            // A random 12 character suffix keeps the name unique, so the filter below matches only
            // this layout.
            string name = "Till" + Guid.NewGuid().ToString("N").Substring(0, 12);
            JObject added = JObject.Parse(AccessControlService.Call(HttpMethod.Post, "Till/add",
                "{\"Till\":{\"Name\":\"" + name + "\",\"Description\":\"" + name + "\",\"DeviceTypeName\":\"Desktop\"," +
                "\"SiteGroupDescription\":\"All Sites\"},\"Site\":\"1\",\"TillItemDetails\":[{\"TillItemTypeName\":\"Label\"," +
                "\"Col\":1,\"Row\":2,\"ColSize\":3,\"RowSize\":1,\"ValueId\":\"Welcome\"}]}"));
            string filter = "Till/siteGroupId/ALL/deviceName/Desktop/description/" + name;
            // Single throws unless exactly one layout matches, failing the test before the delete
            // runs.
            int id = (int)JArray.Parse(AccessControlService.Call(HttpMethod.Get, filter)).Single()["id"];
            JToken item = JObject.Parse(AccessControlService.Call(HttpMethod.Get,
                "Till/TillDetail/tillId/" + id + "/IsConfig/true/DeviceType/desktop"))["tillItemDetail"].Single();
            string deleted = AccessControlService.Call(HttpMethod.Post, "Till/delete/tillId/" + id + "/userId/hardware");

            Assert.AreEqual(true, (bool)added["isSuccess"], added.ToString());
            // Joining the fields gives one comparison for type, value, column, row and both sizes,
            // in the order the add request set them.
            Assert.AreEqual("Label Welcome 1 2 3 1", string.Join(" ", item["tillItemTypeName"], item["valueId"], item["col"],
                item["row"], item["colSize"], item["rowSize"]));
            Assert.AreEqual("true", deleted);
            // After the delete, the same filter returns the exact text [].
            Assert.AreEqual("[]", AccessControlService.Call(HttpMethod.Get, filter));
        }

        [TestMethod]
        public void NameCheck_FindsAnExistingTillWhateverItsCase()
        {
            Assert.AreEqual("true", AccessControlService.Call(HttpMethod.Post, "Till/isTillAlreadyExist/tillName/mONITORbASE"));
            Assert.AreEqual("false", AccessControlService.Call(HttpMethod.Post, "Till/isTillAlreadyExist/tillName/NoSuchTill"));
        }
    }
}
