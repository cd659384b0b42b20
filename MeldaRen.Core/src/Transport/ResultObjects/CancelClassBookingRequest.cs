/*
 * Parameters for cancelling one class booking, all set through a single constructor whose last
 * three arguments are optional.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
	public class CancelClassBookingRequest
	{
		/// <summary>
		/// refundId, paymentMethodId and isHostedAndRefunded default to null, null and false, so
		/// callers without refund details can leave them out. Every argument is copied to the
		/// property of the same name, and all properties stay settable after construction.
		/// </summary>
		public CancelClassBookingRequest(int bookingRef, int pcID, int bookingID, int saleID, bool returnUsage, string userId, bool useFinancials, string siteIdForLogging, int? refundId = null, string paymentMethodId = null, bool isHostedAndRefunded = false)
		{
			BookingRef = bookingRef;
			PcID = pcID;
			BookingID = bookingID;
			SaleID = saleID;
			ReturnUsage = returnUsage;
			UserId = userId;
			UseFinancials = useFinancials;
			SiteIdForLogging = siteIdForLogging;
			RefundId = refundId;
			PaymentMethodId = paymentMethodId;
			IsHostedAndRefunded = isHostedAndRefunded;
		}

		public int BookingRef { get; set; }
		public int PcID { get; set; }
		public int BookingID { get; set; }
		public int SaleID { get; set; }
		public bool ReturnUsage { get; set; }
		public string UserId { get; set; }
		public bool UseFinancials { get; set; }
		public string SiteIdForLogging { get; set; }
		public int? RefundId { get; set; }
		public string PaymentMethodId { get; set; }
		public bool IsHostedAndRefunded { get; set; }
	}
}
