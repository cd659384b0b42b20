using System;
using MeldaRen.Core.Buisness;

namespace MeldaRen.Core.Utilities
{
	#region "Site related Date - Time"
	public class SiteDateTime
    {
        /// <summary>
        /// Constructor for the site datetime
        /// </summary>
        /// <param name="siteID">Site Id of the current site where the Site time is to be calculated</param>
        public SiteDateTime(string siteID, ISystemConfiguration systemConfigurationData)
        {
            // The offset in minutes east of the database time is read once here, so later changes
            // are not picked up.
            offset = systemConfigurationData.GetTimeDiffMinutesEastOfDB(siteID);
        }

        public SiteDateTime(int offset)
        {
            this.offset = offset;
        }

        private int offset;
        private DateTime GetSiteTime(DateTime dt, int offset)
        {
            // A negative offset moves earlier, e.g. 10:00 with -60 gives 09:00.
            return dt.AddMinutes(offset);
        }

        public DateTime GetCurrentSiteTime()
        {
            // The base is this machine's local clock, not UTC.
            return GetSiteTime(DateTime.Now, offset);
        }

        public DateTime ConvertToSiteDateTime(DateTime systemDateTime)
        {
            return GetSiteTime(systemDateTime, offset);
        }

	}

	#endregion
}
