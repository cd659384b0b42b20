using System.Xml.Serialization;

using MeldaRen.Core.Transport;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Data;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Business
{
	/// <summary>
	/// Sales Invoice Credit Note.
	/// This business object  is used to hold link between a credit note and a sales invoice .
	/// </summary>
	public sealed class SalesInvoiceCreditNote
	{
		/// <summary>
		/// Credit Note reference number
		/// </summary>
		public int CreditNoteID { get; set; }

		/// <summary>
		/// Credit Note External reference number
		/// </summary>
		public string CreditNoteRef { get; set; }

		/// <summary>
		/// Total price of the credit note
		/// </summary>
		public decimal AmountRefunded { get; set; }
	}
}
