/*
 * Carries a refund for a course transfer: the amount, the payment method, the original paying
 * member and sales invoice, and the acting site, user and PC.
 */
namespace MeldaRen.Core.Transport.QueryObjects
{
  public class CourseTransferRefundRequest
  {
    public string PaymentMethodId { get; set; }

    public int OriginalPayingMemberId { get; set; }

    public string SiteId { get; set; }

    public string UserId { get; set; }

    public decimal RefundAmount { get; set; }

    public int PcId { get; set; }

    public int OriginalSalesInvoiceId { get; set; }
  }
}
