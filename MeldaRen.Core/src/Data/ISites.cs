using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Business;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Site and site group lookups.
    /// </summary>
    public interface ISites : IBaseDataObject
    {
        DataTable GetSiteById(string siteId);

        List<Business.SiteGroup> GetAllSiteGroups();

        /// <summary>
        /// Booking sheets of a site, keyed by id.
        /// </summary>
        Dictionary<string, string> GetBookingSheets(string siteId);

        /// <summary>
        /// Retrieve sites and descriptions
        /// </summary>
        Dictionary<string, string> GetSitesAndDescriptions();

        /// <summary>
        /// Returns every site; the overload below narrows them by search text.
        /// </summary>
        List<HelperClasses.Sites> GetAllSites();

        List<HelperClasses.Sites> GetAllSites(string SearchText);

        /// <summary>
        /// Retrieve sites allowed for webpurcase
        /// </summary>
        Dictionary<string, string> GetAllowedSites();

        /// <summary>
        /// Retrieves site groups associated with the siteId.
        /// </summary>
        /// <param name="siteId">SiteId</param>
        DataTable GetSiteGroupsBySiteId(string siteId);
    }
}
