namespace Meldaren.Common.Installer.Security
{
	/// <summary>
	/// The field a user search matches on; sent as SearchOptions.SearchField.
	/// </summary>
	public enum UserSearchFieldEnum : short
	{
		Username = 0
	}
}
