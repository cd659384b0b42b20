/*
 * Extends SaleInvoiceDetails with three flags: who pays, and whether links and corporate links
 * apply.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
	public class LinkUnpaidInvoiceDetails : SaleInvoiceDetails
	{
		public bool PrimaryPays { get; set; }
		public bool ApplyToLinks { get; set; }
		public bool ApplyToCorporateLinks { get; set; }
	}
}
