/*
 * Describes a member link with a status text, an acceptance flag and a multiplier.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
	public class MemberLinkResult
	{
		public string LinkID { get; set; }
		public string LinkName { get; set; }
		public string StatusString { get; set; }
		public bool IsAccept { get; set; }
		public int Multiplier { get; set; }

		public MemberLinkResult()
		{
			// Both strings start empty rather than null and Multiplier starts at one, while LinkID
			// stays null.
			LinkName = string.Empty;
			StatusString = string.Empty;
			Multiplier = 1;
		}
	}
}
