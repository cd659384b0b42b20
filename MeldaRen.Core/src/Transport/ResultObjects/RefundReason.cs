/*
 * Links a refund receipt to its original receipt, the invoice refunded, the reason code chosen and
 * any discount involved.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class RefundReason
    {
        public int Id { get; set; }
        public int OriginalReceiptId { get; set; }
        public int RefundReceiptId { get; set; }
        public int SalesInvoiceId { get; set; }
        public int ReasonCodeId { get; set; }
        public int DiscountId { get; set; }
    }
}
