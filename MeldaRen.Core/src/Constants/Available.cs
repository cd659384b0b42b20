/*
 * Four availability states pinned to values 0 through 3.
 */
namespace MeldaRen.Core.Constants
{
	public enum Available
	{
		Available = 0,
		User_Booked = 1,
		Other_User_Booked = 2,
		Not_Available = 3
	}
}
