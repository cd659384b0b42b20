/*
 * Declares screen profile lookups: one profile's details by id, and a list of ScreenProfile
 * entities whose two filters are optional and default to null.
 */
#region Using Namespaces

using System.Collections.Generic;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

#endregion Using Namespaces

namespace MeldaRen.Core.Buisness
{
    public interface IUIConfigurator
    {
        #region DataObject methods

        UIScreenProfile GetScreenProfileDetails(int screenProfileId);

        List<Data.DataEntities.ScreenProfile> GetScreenProfiles(
            int? screenProfileId = null,
            string deviceTypeName = null);

        #endregion DataObject methods
    }
}
