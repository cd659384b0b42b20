/*
 * Bundles a sheet's opening times, bookings and booking exceptions as three separate arrays.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
	public class BookingSheet
	{
		public OpeningTime[] OpeningTimes { get; set; }
		public Booking[] Bookings { get; set; }
		public BookingException[] Exceptions { get; set; }
	}
}
