/*
 * Holds a subscription's initial payment total and whether it is a one-off payment.
 */
namespace MeldaRen.Core.Transport
{
    public class MembersInitialSubPaymentDetails
    {
        public bool IsOneOff { get; set; }
        public decimal PaymentTotal { get; set; }
    }
}
