/*
 * Validates swipes of several kinds against the sample rows and checks whether the door opens and,
 * if not, the reason. The prefix picks the kind: $T for a booking reference, $P for a product
 * purchase, $X for an encoded barcode, and a bare number for a member. Refusals are compared as
 * exact reason text, so a changed message on the service side fails these tests. The barcode is
 * made inside the test itself and is valid for an hour either side of now.
 */
using System;
using System.Runtime.Serialization;
using MeldaRen.Core.Transport.ResultObjects;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;

namespace AccessControl.Tests
{
    /// <summary>
    /// Swipes other than a member card at POST /validate, on the sample (Seed_Swipes.sql: booking ref 2101 today,
    /// product purchases 2101 today and 2102 yesterday, member 2103 whose primary 2104 has an unpaid invoice,
    /// entry point 2101 at "$21:1:1" refusing unpaid sales).
    /// </summary>
    [TestClass]
    public class SwipeTests
    {
        [TestMethod]
        public void BookingRefOfToday_OpensForTheBookingsMember()
        {
            JObject booking = AccessControlService.Validate("$T2101", "$1:1:1", "ASP");

            Assert.AreEqual(true, (bool)booking["OpenDoor"], booking.ToString());
            Assert.AreEqual("Cara Booker", (string)booking["FullName"]);
        }

        [TestMethod]
        public void ProductPurchase_RaisedTodayOpens_RaisedYesterdayIsRefusedAsExpired()
        {
            // Product swipes go to entry point 2 through the other controller type, not to an
            // address like $1:1:1.
            JObject today = AccessControlService.Validate("$P2101", "2", "Pelnorex");
            JObject yesterday = AccessControlService.Validate("$P2102", "2", "Pelnorex");

            Assert.AreEqual(true, (bool)today["OpenDoor"], today.ToString());
            Assert.AreEqual(false, (bool)yesterday["OpenDoor"], yesterday.ToString());
            Assert.AreEqual("Purchase expired", (string)yesterday["Reason"]);
        }

        [TestMethod]
        public void BookingRefOfYesterday_IsRefused()
        {
            JObject booking = AccessControlService.Validate("$T2103", "$1:1:1", "ASP");

            Assert.AreEqual(false, (bool)booking["OpenDoor"], booking.ToString());
            Assert.AreEqual("No valid bookings found", (string)booking["Reason"]);
        }

        [TestMethod]
        public void Barcode_ForTheEntryPointsId_OpensAtItsBoardsAddress()
        {
            // Site 1 and entry point 1 must match the entry point validated below, and the window
            // around now keeps the barcode current whenever the test runs.
            var parameters = new AccessControlBarcodeParameters { SiteId = "1", DateFrom = DateTime.Now.AddHours(-1), DateTo = DateTime.Now.AddHours(1) };
            parameters.EntryPointIds.Add("1");
            // CreateBarcode reads no database: the encoder is taken without the data object's connection set-up
            var encoder = (MeldaRen.Core.Data.AccessControl)FormatterServices.GetUninitializedObject(typeof(MeldaRen.Core.Data.AccessControl));
            JObject barcode = AccessControlService.Validate("$X" + encoder.CreateBarcode(parameters), "$1:1:1", "ASP");

            Assert.AreEqual(true, (bool)barcode["OpenDoor"], barcode.ToString());
        }

        [TestMethod]
        public void LinkedMember_IsRefusedForTheUnpaidInvoiceOfItsPrimary()
        {
            // Entry point $21:1:1 is used rather than $1:1:1 because it is the one set to refuse
            // unpaid sales.
            JObject linked = AccessControlService.Validate("2103", "$21:1:1", "ASP");

            Assert.AreEqual(false, (bool)linked["OpenDoor"], linked.ToString());
            Assert.AreEqual("Unpaid Sales", (string)linked["Reason"]);
        }
    }
}
