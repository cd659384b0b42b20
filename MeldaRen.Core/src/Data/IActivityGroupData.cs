/*
 * Declares lookups of activity groups keyed by string id with their descriptions, unfiltered or
 * filtered.
 */
using MeldaRen.Core.Data.BaseObjects;
using System.Collections.Generic;


namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Dataset: Pt_Activity_Group
    /// </summary>
    public interface IActivityGroupData : IBaseDataObject
    {
        Dictionary<string, MeldaRen.Core.Transport.ResultObjects.Descriptions> GetActivityGroupsAndDescriptions();

        /// <summary>
        /// Defaults are isInfringed true, bookAllSlotsInd 0 (a single slot), and type
        /// ActivityType.Classes, 1, the same value as ActivityType.Booking.
        /// </summary>
        Dictionary<string, MeldaRen.Core.Transport.ResultObjects.Descriptions> GetActivityGroupsAndDescriptions(string siteID, string activityDescription, string location,
                                                                          int advBookingPeriod, string priceLevelId, bool isInfringed = true, int bookAllSlotsInd = 0, int type = (int)Constants.Activity.ActivityType.Classes);
    }
}
