/*
 * Chipset values: Unknown is -1, so Nortech is 0 and ASP is 1.
 */
namespace AccessControlHardwareService.Constants
{
	public class Chipsets
	{
		public enum Chipset
		{
			Unknown = -1,
			Nortech,
			ASP
		}
	}
}
