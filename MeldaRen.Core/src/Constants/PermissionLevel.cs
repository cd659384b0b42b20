/*
 * Two levels; Forbidden is 0, so the default value forbids.
 */
namespace MeldaRen.Core.Constants
{
	public enum PermissionLevel
	{
		Forbidden = 0,
		Allowed = 1
	}
}
