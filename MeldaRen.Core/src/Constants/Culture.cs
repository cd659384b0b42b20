/*
 * Culture name strings for English and Welsh, both written in lowercase.
 */
namespace MeldaRen.Core.Constants
{
	public static class Culture
	{
		public const string English = "en-gb";
		public const string Welsh = "cy-gb";
	}
}
