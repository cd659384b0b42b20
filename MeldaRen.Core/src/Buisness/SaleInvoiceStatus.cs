/*
 * Invoice states with fixed values; NotSet is -1, others run 0 to 8.
 */
using System;

namespace MeldaRen.Core.Buisness
{
	public enum SaleInvoiceStatus
	{
		NotSet = -1,
		Unpaid = 0,
		PartPaid = 1,
		Paid = 2,
		Void = 3,
		PartCredited = 4,
		Paid_PartCredited = 5,
		Credited = 6,
		CreditNote = 7,
		Pending = 8
	}
}
