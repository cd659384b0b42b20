namespace MeldaRen.Core.Business
{
	/// <summary>
	/// Both lookups take the profile ID as a string, whereas IUIConfigurator takes an int.
	/// </summary>
	public interface IScreenProfile
	{
		#region Get Screen Profile

		/// <summary>
		/// Gets the screen profile fields by profile id
		/// </summary>
		/// <param name="profileId">Screen Profile Id</param>
		/// <returns>ScreenProfiles Object</returns>
		ScreenProfiles GetScreenProfileFieldsWithSectionsByProfile(string profileId);


		/// <summary>
		/// Gets the screen profile field along with user fields by profile id.
		/// </summary>
		/// <param name="profileId">Screen Profile Id.</param>
		/// <param name="siteGroupId">
		/// <para>If user fields has to be included, site group id has to be passed, <br/>
		/// otherwise blank string has to be passed.</para>
		/// </param>
		/// <returns>ScreenProfiles Object</returns>
		ScreenProfiles GetScreenProfileAvailableFieldsWithUserFields(string profileId, string siteGroupId);

		#endregion
	}
}
