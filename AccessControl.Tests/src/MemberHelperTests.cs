/*
 * Runs MemberHelper.ExtractBookingRef on fixed strings and asserts each returned integer through
 * VerifyMethodOutput. The expected values show barcodes yielding a nine-digit booking reference,
 * short strings yielding their own value, and rejected input yielding 0.
 */
using AccessControl.Helpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    [TestClass]
    public class MemberHelperTests
    {
        [TestMethod]
        public void MemberHelper_ExtractBookingRef_TestPositiveCases()
        {
            MemberHelper target = new MemberHelper();

            // Each 13-digit case expects its first nine digits, e.g. 000000001|0001 gives 1.
            VerifyMethodOutput(target, "0000000010001", 1);
            VerifyMethodOutput(target, "0000000200001", 20);
            VerifyMethodOutput(target, "9999999990001", 999999999);
            VerifyMethodOutput(target, "5000000010055", 500000001);
            // Each 14-digit case expects the nine digits after the first, e.g. 0|500000999|0055
            // gives 500000999.
            VerifyMethodOutput(target, "05000009990055", 500000999);
            VerifyMethodOutput(target, "00049999990055", 4999999);
            VerifyMethodOutput(target, "09949999999999", 994999999);

            // Strings of up to ten digits are expected back as their numeric value, with leading
            // zeros dropped.
            VerifyMethodOutput(target, "1", 1);
            VerifyMethodOutput(target, "25", 25);
            VerifyMethodOutput(target, "99999999", 99999999);
            VerifyMethodOutput(target, "1000000555", 1000000555);
            VerifyMethodOutput(target, "4000999", 4000999);
            VerifyMethodOutput(target, "0000005", 5);
        }

        [TestMethod]
        public void MemberHelper_ExtractBookingRef_TestNegativeCases()
        {
            MemberHelper target = new MemberHelper();

            // Inputs whose digits are zero, or whose nine-digit part is zero, expect 0, as does
            // this 14-digit code that starts with 9.
            VerifyMethodOutput(target, "000000", 0);
            VerifyMethodOutput(target, "0", 0);
            VerifyMethodOutput(target, "0000000000001", 0);
            VerifyMethodOutput(target, "0000000000", 0);
            VerifyMethodOutput(target, "99999999990001", 0);

            // With a 0000 suffix, the first nine digits still give 8.
            VerifyMethodOutput(target, "0000000080000", 8);
        }

        private void VerifyMethodOutput(MemberHelper target, string bookingRefOrBarcode, int expectedBookingRef)
        {
            // Assert.AreEqual throws on a mismatch, so the first failing case ends its test
            // method.
            int actualBookingRef = target.ExtractBookingRef(bookingRefOrBarcode);
            Assert.AreEqual(expectedBookingRef, actualBookingRef);
        }
    }
}
