/*
 * Staff search fields, numbered explicitly from 0 to 5.
 */
namespace MeldaRen.Core.Constants
{
	public enum StaffSearchCriteria
	{
		StaffId = 0,
		StaffFirst = 1,
		StaffLast = 2,
		StaffLast_StaffFirst = 3,
		Staff = 4,
		CardId = 5


	}
}
