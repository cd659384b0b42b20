/*
 * Loads a profile's field rows from the data layer inside the constructor and wraps each one as a
 * ScreenProfile, keeping the data layer's order.
 */
using System.Collections.Generic;

using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Business
{
	public class ScreenProfiles : List<ScreenProfile>
	{
		public ScreenProfiles(string profileId)
		{
			MeldaRen.Core.Data.ScreenProfiles _ScreenProfileData = new MeldaRen.Core.Data.ScreenProfiles();
			foreach (Transport.ScreenProfileDetails _Details in _ScreenProfileData.GetScreenProfileFieldsWithSectionsByProfile(profileId))
			{
				Add(new ScreenProfile(_Details));
			}
		}

		public ScreenProfiles(string profileId, string siteGroup)
		{
			MeldaRen.Core.Data.ScreenProfiles _ScreenProfileData = new MeldaRen.Core.Data.ScreenProfiles();
			foreach (Transport.ScreenProfileDetails _Details in _ScreenProfileData.GetScreenProfileAvailableFieldsWithUserFields(profileId, siteGroup))
			{
				// The true argument selects the constructor that also loads each row's user field,
				// one lookup per flagged row.
				Add(new ScreenProfile(_Details, true));
			}
		}
    }
}
