/*
 * Describes one person on a booking, including waiting-list state; the sales status and invoice
 * fields are nullable, so they can be left unset.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
	public class BookedMember
	{
		public int ID { get; set; }
		public string FirstNames { get; set; }
		public string LastName { get; set; }
		public bool IsOnWaitingList { get; set; }
		public string NonMemberPriceLevelId { get; set; }
		public int? SalesStatusInd { get; set; }
		public int? SalesInvoiceId { get; set; }
		public int BookingId { get; set; }
		public int BookingRef { get; set; }
	}
}
