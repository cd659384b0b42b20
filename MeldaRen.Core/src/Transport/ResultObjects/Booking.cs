/*
 * Describes one booked activity slot: its time window, capacity and waiting-list counts, priced
 * and booked resource products, resource groups and the members booked onto it.
 */
using System;
using System.Linq;

namespace MeldaRen.Core.Transport.ResultObjects
{
	public class Booking
	{
		/// <summary>
		/// This field is read and written only through the internal BookingId property below.
		/// </summary>
		[NonSerialized]
		private int _bookingId;
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public string ActivityId { get; set; }
		public string Description { get; set; }
		public string SecondLanguageDescription { get; set; }
		public int? MaximumBookees { get; set; }
		public int? NumberOfBookees { get; set; }
		public int? WaitingListSize { get; set; }
		public Product[] PricedProducts { get; set; }
		public Product[] ResourceProductsBooked { get; set; }
		public ResourceGroup[] ResourceGroups { get; set; }
		public BookedMember[] BookedMembers { get; set; }

        public string BookeeName { get; set; }

		/// <summary>
		/// Lists the IDs of ResourceProductsBooked joined by commas, and treats a null array as
		/// empty.
		/// </summary>
		public override String ToString()
		{
			// For example, activity SWIM with booked products P1 and P2 gives "Booking 'SWIM'
			// [start]-[end] (P1,P2)", with both times in the current culture's default format.
			return String.Format("Booking '{0}' [{1}]-[{2}] ({3})", ActivityId,
				StartTime, EndTime, String.Join(",", (ResourceProductsBooked ?? Enumerable.Empty<Product>()).Select(p => p.ID).ToArray()));
		}

		/// <summary>
		/// Internal, so code outside this assembly can neither read nor set the booking id.
		/// </summary>
		internal int BookingId
		{
			get { return _bookingId; }
			set { _bookingId = value; }
		}
	}
}
