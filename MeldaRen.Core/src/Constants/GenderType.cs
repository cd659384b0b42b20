/*
 * Same values as Gender, adding a Description for PreferNotToSay.
 */
using System.ComponentModel;

namespace MeldaRen.Core.Constants
{
	public enum GenderType
	{
		Male = 0,
		Female = 1,
		Unknown = 2,
		Other = 3,
		[Description("Prefer Not to Say")]
		PreferNotToSay = 4
	}

}
