/*
 * Heads a refund: the member, or a non-member's first and last name, the receipt, the total
 * refunded, the date, status, cancellation number, account type and whether payment was split.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class SaleRefundSummary
	{
		public Int32 MemberId { get; set; }
		public string MemberName { get; set; }
		public Int32 SalesReceiptId { get; set; }
		public decimal TotalRefund { get; set; } 
		public DateTime TransactionDate { get; set; }
		public byte StatusInd { get; set; }
		/// <summary>
		/// CancellationRefNo defaults to 0 when unset.
		/// </summary>
		public Int32 CancellationRefNo { get; set; }
		/// <summary>
		/// IsPaymentSplit is true when the refund covers more than one payment.
		/// </summary>
		public bool IsPaymentSplit { get; set; }
		public Int32 AccountTypeInd { get; set; }
		public string NonMemberFirstName { get; set; }
		public string NonMemberLastName { get; set; }
	}
}
