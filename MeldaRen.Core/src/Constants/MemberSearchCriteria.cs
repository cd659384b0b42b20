/*
 * Byte-backed search fields; All is 4 and LastnameFirstname is 3.
 */
namespace MeldaRen.Core.Constants
{
	public enum MemberSearchCriteria : byte
	{
		MemberId = 0,
		FirstName = 1,
		LastName = 2,
		All = 4,
		LastnameFirstname = 3,
		CardId = 5
	}
}
