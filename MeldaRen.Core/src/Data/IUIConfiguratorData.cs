using MeldaRen.Core.Transport;
using System.Collections.Generic;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Reads screen profiles for the UI configurator; it is internal to this assembly.
    /// </summary>
    internal interface IUIConfiguratorData
    {
        /// <summary>
        /// Gets the details of a screen profile
        /// </summary>
        /// <param name="screenProfileId">The ID of the screen profile to fetch</param>
        /// <returns>UIScreenProfile class</returns>
        UIScreenProfile GetScreenProfileDetails(int screenProfileId);

        /// <summary>
        /// Gets the list of screen profiles
        /// </summary>
        /// <param name="screenProfileId">The ID of the screen profile to fetch. Pass null to show all</param>
        /// <param name="deviceTypeName">The device name to filter the search criteria with.</param>
        List<ScreenProfile> GetScreenProfiles(int? screenProfileId = null, string deviceTypeName = null);
    }
}
