/*
 * Booking states pinned from -1 (Unspecified) to 2 (Booked).
 */
namespace MeldaRen.Core.Constants
{
	public enum BookingState
	{
		Unspecified = -1,
		Empty = 0,
		Ready = 1,
		Booked = 2,
	}
}
