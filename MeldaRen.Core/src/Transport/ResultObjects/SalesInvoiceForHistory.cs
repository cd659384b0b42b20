/*
 * One row of a member's invoice history: amount, status, due date and sale type, the site and
 * user, the payment method and the receipt that paid it. It also carries display names for who the
 * invoice was raised for and who paid.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class SalesInvoiceForHistory
	{
		public Int32 SalesInvoiceId { get; set; }
		public Int32 MemberId { get; set; }
		/// <summary>
		/// MemberId and ForMemberId are separate, so one member's invoice can be raised for
		/// another.
		/// </summary>
		public Int32 ForMemberId { get; set; }
		public string Description { get; set; }
		public decimal Amount { get; set; }
		/// <summary>
		/// StatusInd is an Int32 here, with StatusDescription carrying its display text.
		/// </summary>
		public Int32 StatusInd { get; set; }
		public string StatusDescription { get; set; }
		public DateTime DueDate { get; set; }
		public string SaleTypeDescription { get; set; }
		public string SiteId { get; set; }
		public string SiteDescription { get; set; }
		public string UserId { get; set; }
		public string UserName { get; set; }
		public string PaymentMethodId { get; set; }
		public string PaymentMethodDescription { get; set; }
		/// <summary>
		/// LinkId is a string here, unlike the integer link ids on the refund objects.
		/// </summary>
		public string LinkId { get; set; }
		public string SubscriptionTypeDescription { get; set; }
		/// <summary>
		/// ReceiptId is 0 when unset; ReceiptRef carries the receipt's display reference.
		/// </summary>
		public Int32 ReceiptId { get; set; }
        public string ReceiptRef { get; set; }
        /// <summary>
        /// Display names for the member the invoice was raised for and the member who paid.
        /// </summary>
        public string RaisedForMember { get; set; }
        public string PayedByMember { get; set; }
		public bool IsCashlessTopup { get; set; }
		public string SalesReference { get; set; }
		public bool TransactionHasLoyalty { get; set; }
	}
}
