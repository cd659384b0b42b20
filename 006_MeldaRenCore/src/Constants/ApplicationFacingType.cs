namespace MeldaRen.Core.Constants
{
	public enum ApplicationFacingType
	{
		MemberFacing = 0,
		StaffFacing = 1
	}
}
