/*
 * One payment line on a receipt: method id and description, amount, and whether it was a cashless
 * top-up.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class SaleReceiptPaymentDetails
    {
        public string PaymentMethodId { get; set; }

        public string PaymentMethodDescription { get; set; }

        public decimal Amount { get; set; }

        public bool IsCashlessTopUp { get; set; }
    }
}
