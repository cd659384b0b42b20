namespace MeldaRen.Core.Constants
{
	public enum ApplicationFacingType
	{
		MemberFacing = 0,
		StaffFacing = 1,
		/// <summary>
		/// A device with no keyboard, such as a turnstile reader.
		/// </summary>
		Keyboardless = 2
	}
}
