using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
	/// <summary>
	/// Totals owed and paid for a member, overall and for a recent window. The window bounds
	/// RecentDateFrom and RecentDateTo are null when no range is set.
	/// </summary>
	public class SalesInvoiceSummary
	{
		public Int32 MemberId { get; set; }
		public decimal TotalAmountOwed { get; set; }
		public decimal TotalAmountPaid { get; set; }
		public decimal RecentAmountOwed { get; set; }
		public decimal RecentAmountPaid { get; set; }
		public DateTime? RecentDateFrom { get; set; }
		public DateTime? RecentDateTo { get; set; }
	}
}
