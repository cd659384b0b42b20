/*
 * A plain data holder pairing an integer ID with a decimal total.
 */
namespace MeldaRen.Core.Data
{
    public class PaymentInvoiceTotals
    {
        public int ID { get; set; }

        public decimal Total { get; set; }
    }
}
