/*
 * Describes one invoice line within a refund: the product, quantity, unit price and total, and the
 * payment method. It also carries the booking, session and linked-sale data needed to judge what
 * is refunded, and the reason given.
 */
using System;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class SaleRefundDetail
	{
		public Int32 SalesInvoiceId { get; set; }
		public string ProductDescription { get; set; }
		public Int32 Quantity { get; set; }
		public decimal Total { get; set; }
		public decimal UnitPrice { get; set; }
		public string PaymentMethodId { get; set; }
		public string PaymentMethodDesc { get; set; }
		public Int32? BookingId { get; set; }
		public string BookingRef { get; set; }
		public string ActivityId { get; set; }
		/// <summary>
		/// These byte? indicators are null when the line has no activity or booking behind it.
		/// </summary>
		public byte? BookAllSlotInd { get; set; }
		public byte? TypeInd { get; set; }
		public byte? ActivityType { get; set; }
		public byte? ProduceOneInvoiceInd { get; set; }
		public byte? ResourceInd { get; set; }
		public byte? ChargeProductsOnceInd { get; set; }
		/// <summary>
		/// StatusInd is a non-nullable byte, so it always has a value, 0 by default.
		/// </summary>
		public byte StatusInd { get; set; }
		/// <summary>
		/// SessionNo and SessionCount are null for lines that are not session bookings.
		/// </summary>
		public Int32? SessionNo { get; set; }
		public Int32? SessionCount { get; set; }
		public DateTime? SessionDateTime { get; set; }
		public DateTime? SessionStartDateTime { get; set; }
		/// <summary>
		/// SaleLinkId and LinkId are plain Int32 values, so an unlinked line shows 0 rather than
		/// null.
		/// </summary>
		public Int32 SaleLinkId { get; set; }
		public Int32 LinkId { get; set; }
		public string Reference { get; set; }
		public string RefundReason { get; set; }
        public int? HostId { get; set; }
        public int SubReference { get; set; }
		/// <summary>
		/// Marks lines whose transaction involved loyalty points.
		/// </summary>
		public bool TransactionHasLoyalty { get; set; }
	}
}
