/*
 * Declares site lookups: valid sites for an application, one site's details, its groups, all
 * groups, booking sheets and site-to-description maps. It extends IBaseDataObject.
 */
#region Namespaces
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using SiteDetails = MeldaRen.Core.Transport.SiteDetails;

#endregion
namespace MeldaRen.Core.Buisness
{
	public interface ISites : IBaseDataObject
	{
		/// <summary>
		/// Keyed by string and mapping to Descriptions objects rather than plain text.
		/// </summary>
		Dictionary<string, Descriptions> GetValidListOfSites(string applicationId);

		SiteDetails GetSiteByID(string siteId);

		List<Site> GetSiteGroupsBySiteId(string siteId);

		List<SiteGroup> GetAllSiteGroups();

		Dictionary<string, string> GetBookingSheets(string siteId);

		Dictionary<string, string> GetSitesAndDescriptions();

		// Returns a list of site IDs and descriptions, filtered by the UserProfile
		Dictionary<string, string> GetAllowedSites();
	}
}
