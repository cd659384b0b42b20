/*
 * Drives the ButtonPressed endpoint over HTTP after a swipe and reads the effects straight from
 * the database with the mariadb command line. Each check pairs the JSON answer with lists or
 * counts from EntryPointAttendance and the sales tables.
 */
using System.Net.Http;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;

namespace AccessControl.Tests
{
    /// <summary>
    /// A turnstile member's answer to the question of a swipe, POST /ButtonPressed, on the sample (Seed_Questions.sql:
    /// members 2201 and 2202 are asked at entry point 1; "Yes", button 2201, sells product 2201 and records entry point 2).
    /// </summary>
    [TestClass]
    public class ButtonPressedTests
    {
        [TestMethod]
        public void SwipeAsksTheQuestion_ThePressOfItsActionButtonRecordsTheAttendanceAndTheSale()
        {
            JObject swipe = AccessControlService.Validate("2201", "$1:1:1", "ASP");
            Assert.AreEqual("Are you going to the gym?", (string)swipe["Question"], swipe.ToString());
            // GROUP_CONCAT over no rows is NULL, which Db turns into an empty string: the swipe
            // that asks the question records no attendance yet.
            Assert.AreEqual("", Db("SELECT GROUP_CONCAT(EntryPointID) FROM EntryPointAttendance WHERE MemberID = 2201"));

            // The answer carries its success flag under the Version key, so a handled press reads
            // {"Version":true}.
            Assert.AreEqual("{\"Version\":true}", Press("2201", "$1:1:1", 2201));
            Assert.AreEqual("1,2", Db("SELECT GROUP_CONCAT(EntryPointID ORDER BY EntryPointID) FROM EntryPointAttendance WHERE MemberID = 2201"));
            Assert.AreEqual("2201 3.50", Db("SELECT CONCAT(p.ProductID, ' ', p.Amount) FROM SalesInvoices i JOIN SalesInvoiceProducts p ON p.SalesInvoiceID = i.ID WHERE i.MemberId = 2201"));
        }

        [TestMethod]
        public void ButtonWithoutAction_RecordsTheAttendanceOnly()
        {
            Assert.AreEqual("{\"Version\":true}", Press("2202", "$1:1:1", 2202));
            Assert.AreEqual("1", Db("SELECT GROUP_CONCAT(EntryPointID) FROM EntryPointAttendance WHERE MemberID = 2202"));
            Assert.AreEqual("0", Db("SELECT COUNT(*) FROM SalesInvoices WHERE MemberId = 2202"));
        }

        [TestMethod]
        public void UnknownEntryPoint_AnswersFalse()
        {
            Assert.AreEqual("{\"Version\":false}", Press("2201", "$9:9:1", 2201));
        }

        private static string Press(string card, string entryPoint, int button)
        {
            return AccessControlService.Call(HttpMethod.Post, "ButtonPressed",
                "{\"CardId\":\"" + card + "\",\"EntryPoint\":\"" + entryPoint + "\",\"ButtonId\":" + button + "}");
        }

        private static string Db(string sql)
        {
            // -N drops the column header so only the value comes back. Single quotes become double
            // ones because the whole query sits inside a single-quoted shell argument. NULL is
            // blanked so that empty results compare as "".
            return AccessControlService.Bash("mariadb -N AccessControl -e '" + sql.Replace("'", "\"") + "'").Trim().Replace("NULL", "");
        }
    }
}
