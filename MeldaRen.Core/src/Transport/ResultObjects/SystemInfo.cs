/*
 * Reports database and library version strings for several components.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
	public class SystemInfo
	{
		public const string STR_NOTAPPLICABLE = "NOT APPLICABLE";

		public string CoreDBVersion { get; set; }
		public string CoreDllVersion { get; set; }
		public string MWSDBVersion { get; set; }
		public string MWSDllVersion { get; set; }
		public string IMDBVersion { get; set; }
		public string IMDllVersion { get; set; }

		/// <summary>
		/// Only IMDllVersion gets a default, STR_NOTAPPLICABLE; the other versions stay null until
		/// set.
		/// </summary>
		public SystemInfo()
		{
			IMDllVersion = STR_NOTAPPLICABLE;
		}
	}
}
