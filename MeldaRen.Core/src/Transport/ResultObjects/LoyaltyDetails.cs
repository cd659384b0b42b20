/*
 * Holds a loyalty points value, whether loyalty was used, and its payment method.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class LoyaltyDetails
    {
        public decimal LoyaltyPointsValue { get; set; }
        public bool LoyaltyInvoked { get; set; }
        public string LoyaltyPointsPaymentMethod { get; set; }
    }
}
