/*
 * Gender values 0 to 4; GenderType mirrors the same numbers.
 */
namespace MeldaRen.Core.Constants
{
	public enum Gender
	{
		Male = 0,
		Female = 1,
		Unknown = 2,
		Other = 3,
		PreferNotToSay = 4
	}
}
