/*
 * Field states start at 1, so default(FieldStatus) matches no member.
 */
namespace MeldaRen.Core.Constants
{
	public enum FieldStatus
	{
		Read_Only = 1,
		Optional = 2,
		Advisable = 3,
		Required = 4
	}
}
