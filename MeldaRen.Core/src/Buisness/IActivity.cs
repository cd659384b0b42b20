/*
 * Declares activity lookups by site, extending the shared base data object contract.
 */
namespace MeldaRen.Core.Buisness
{
    using System;
    using System.Collections.Generic;
    using Data.DataEntities;
    using Data.BaseObjects;
    using Data;
    using Constants;

    public interface IActivity : IBaseDataObject
    {
        List<ActivityBySiteID> GetActivitiesBySite(string siteId);

        /// <summary>
        /// The date is nullable and the price level and site group default to null, so callers may
        /// omit those filters.
        /// </summary>
        List<ActivityBySiteID> GetActivities(string siteId, string activityTypeGroup, string bookingSheetId, string activityDescription, DateTime? dateTime, string priceLevelId = null, string siteGroupId = null);
    }
}
