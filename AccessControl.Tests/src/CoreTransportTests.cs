/*
 * Checks three transport and business objects. A booking request copy keeps its member, activity
 * and book-only flag. A subscription product detail keeps its product id and both prices through
 * an XML round trip. A fixed regular discount gives the same price on repeated calls. Each test
 * joins its values into one string, so a single assertion shows every field when it fails.
 */
using System.IO;
using System.Xml.Serialization;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Transport.ResultObjects;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    /// <summary>
    /// 006's request and result objects that bookings and subscriptions hand on, and the discount
    /// that subscription prices are worked out with.
    /// </summary>
    [TestClass]
    public class CoreTransportTests
    {
        [TestMethod]
        public void BookingRequestCopy_KeepsBookOnly()
        {
            var request = new MakeBookingRequest { MemberId = 7, ActivityId = "SQ1", IsBookOnly = true };

            MakeBookingRequest copy = request.CreateCopy();

            // A bool is written as "True" in the joined string.
            Assert.AreEqual("7 SQ1 True", copy.MemberId + " " + copy.ActivityId + " " + copy.IsBookOnly);
        }

        [TestMethod]
        public void SubscriptionProductDetail_XmlRoundTrip_KeepsProductAndPrices()
        {
            var serializer = new XmlSerializer(typeof(SubscriptionProductDetail));
            var writer = new StringWriter();
            serializer.Serialize(writer, new SubscriptionProductDetail("GYM") { OriginalProductPrice = 30m, AdjustedPrice = 25m });

            var back = (SubscriptionProductDetail)serializer.Deserialize(new StringReader(writer.ToString()));

            // Decimals with no fraction digits print as "30" and "25" both before and after the
            // XML text parse.
            Assert.AreEqual("GYM 30 25", back.ProductId + " " + back.OriginalProductPrice + " " + back.AdjustedPrice);
        }

        [TestMethod]
        public void FixDiscount_GivesTheFixedPrice_EachTimeTheSameCalculatorIsAsked()
        {
            var discount = new MeldaRen.Core.Transport.SubscriptionTypesDiscount { DiscountTypeRegular = "Fix", DiscountTypeRegularValue = 20m };
            // The regular discount is a "Fix" type with value 20.
            var calculator = new DiscountCalculator(DiscountCategory.Regular, discount);

            // A price of 30 comes back as 20. The fixed value is the result itself, not an amount
            // taken off. Asking twice shows the first call leaves nothing behind that changes the
            // second.
            Assert.AreEqual("20 20", calculator.GetDiscountedPrice(30m) + " " + calculator.GetDiscountedPrice(30m));
        }
    }
}
