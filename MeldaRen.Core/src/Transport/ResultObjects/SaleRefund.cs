/*
 * Pairs a refund's summary with its detail lines; both start null until assigned.
 */
using System.Collections.Generic;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class SaleRefund
	{
		public SaleRefundSummary RefundSummary { get; set; }
		public List<SaleRefundDetail> RefundDetails { get; set; }
	}
}
