/*
 * Declares lookups that return activity group keys mapped to their descriptions, either unfiltered
 * or filtered by site, description, location, advance booking period and price level.
 */
namespace MeldaRen.Core.Buisness
{
    using System.Collections.Generic;
    using MeldaRen.Core.Data;
    using MeldaRen.Core.Data.DataEntities;
    using MeldaRen.Core.Transport.ResultObjects;
    using Data.BaseObjects;

    public interface IActivityGroup : IBaseDataObject
    {
        Dictionary<string, Descriptions> GetActivityGroupsAndDescriptions();

        /// <summary>
        /// Defaults are isInfringed true, bookAllSlotsInd 0 and type 1 when callers pass only the
        /// required filters.
        /// </summary>
        Dictionary<string, Descriptions> GetActivityGroupsAndDescriptions(string siteId, string activityDescription, string location, int advBookingPeriod, string priceLevelId, bool isInfringed = true,  int bookAllSlotsInd = 0, int type = 1);
    }
}
