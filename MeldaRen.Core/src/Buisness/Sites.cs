/*
 * Gives business-level access to site data by forwarding each call to a new Data.Sites, which
 * GetSitesData creates per call. Whether that data object gets the connection settings passed to
 * the six-argument constructor depends only on whether a server name was supplied. Most methods
 * return the data layer's result unchanged. GetSiteByID maps table rows into SiteDetails.
 * GetSiteGroupsBySiteId builds Site objects carrying their site groups, and it calls GetSiteByID
 * for each site's description.
 */
namespace MeldaRen.Core.Buisness
{
	using MeldaRen.Core.Business;
	using MeldaRen.Core.Transport;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	public class Sites : ISites, Data.BaseObjects.IBaseDataObject
	{
		/// <summary>
		/// These connection fields are set only by the six-argument constructor and stay null after
		/// the parameterless one.
		/// </summary>
		private string _dbName;
		private string _serverName;
		private string _userId;
		private string _password;
		private bool _useTrustedSecurity;
		private string _applicationName;

		/// <summary>
		/// The query methods below run against the server and database given here.
		/// </summary>
		public Sites(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
		{
			_dbName = dbName;
			_serverName = serverName;
			_userId = userId;
			_password = password;
			_useTrustedSecurity = useTrustedSecurity;
			_applicationName = applicationName;
		}

		public Sites()
		{
		}

		public string DbName
		{
			get
			{
				return _dbName;
			}
		}

		public string ServerName
		{
			get
			{
				return _serverName;
			}
		}

		/// <summary>
		/// A null _serverName, as after the parameterless constructor, selects the default connection.
		/// </summary>
		private Data.Sites GetSitesData()
		{
			// A non-null server name passes all six fields along even when the others are null or
			// empty.
			return _serverName == null ? new Data.Sites()
				: new Data.Sites(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
		}

		public Dictionary<string, string> GetBookingSheets(string siteId)
		{
			// Nothing is cached; every query method creates its own data object.
			Data.Sites _siteData = GetSitesData();

			return _siteData.GetBookingSheets(siteId);
		}

		public Dictionary<string, string> GetAllSitesAndDescriptions()
		{
			Data.Sites _siteData = GetSitesData();

			return _siteData.GetSitesAndDescriptions();
		}
        
        public Dictionary<string, Core.Transport.ResultObjects.Descriptions> GetSitesDetails()
        {
            Data.Sites _siteData = GetSitesData();

            return _siteData.GetSitesDetails();
        }

        public List<Business.Site> GetSitesBySiteGroupId(string siteGroupId)
        {
            Data.Sites _siteData = GetSitesData();

            return _siteData.GetSitesBySiteGroupId(siteGroupId);
        }

        public System.DateTime GetLocalDateTimeForSite(string siteId)
        {
            Data.Sites _siteData = GetSitesData();
            return _siteData.GetLocalDateTimeForSite(siteId);
        }

        public SiteDetails GetSiteByID(string siteId)
        {
            Data.Sites _siteData = GetSitesData();
            System.Data.DataTable result = _siteData.GetSiteById(siteId);
            List<SiteDetails> obj = new List<SiteDetails>();

            // Reads the description, SecondLanguageDescription and ID columns by name with
            // ToString on each row.
            foreach (System.Data.DataRow row in result.Rows)
            {
                obj.Add(new SiteDetails
                           {
                               Description = row["description"].ToString(),
							   SecondLanguageDescription = row["SecondLanguageDescription"].ToString(),
                               SiteId = row["ID"].ToString(),
                           });
            }

            // Returns the first mapped row, or null when the table has no rows; later rows are
            // discarded.
            return obj.FirstOrDefault();
        }

        public Dictionary<string, Transport.ResultObjects.Descriptions> GetValidListOfSites(string applicationId)
        {
            Data.Sites _siteData = GetSitesData();
            return _siteData.GetValidSiteList(applicationId);
        }


        /// <summary>
        /// Works in two modes: a null or empty siteId lists every site with its groups, and a given
        /// id returns a one-element list for that site.
        /// </summary>
        public List<Site> GetSiteGroupsBySiteId(string siteId)
        {
            List<Site> sites = null;
            Data.Sites _sites = GetSitesData();

            if (string.IsNullOrEmpty(siteId))
            {
                sites = new List<Site>();

                // Passing null fetches group rows for all sites, which are then grouped by the
                // SITE_ID column into one group per distinct site, in order of first appearance.
                var data = _sites.GetSiteGroupsBySiteId(null).AsEnumerable();
                var groupedData = from row in data
                                  group row by row.Field<string>(Data.Map.SiteGroupSitesMap.SITE_ID);

                var groupsBySite = groupedData.ToList();
                for (int i = 0; i < groupsBySite.Count; i++)
                {
                    var allSiteGroupsForSite = groupsBySite[i].ToArray();

                    var siteGroups = new List<SiteGroup>();
                    // Each site costs an extra GetSiteByID query to fill in its id and
                    // description.
                    var m = this.GetSiteByID(groupsBySite[i].Key);
                    Site s = new Site()
                    {
                        Id = m.SiteId,
                        Description = m.Description
                    };

                    foreach (var item in allSiteGroupsForSite)
                    {
                        // Rows here are mapped one at a time, while the single-site branch maps
                        // the whole table in one call.
                        siteGroups.Add(Data.Map.SiteGroupMap.Map(item));
                    }
                    s.SiteGroups = siteGroups;
                    sites.Add(s);
                }
            }
            else
            {
                var m = this.GetSiteByID(siteId);
                // An unknown id throws ArgumentException before the group query is made.
                if (m == null)
                {
                    throw new System.ArgumentException("Site Id does not exists");
                }
                sites = new List<Site>();
                var s = new Site()
                {
                    Id = m.SiteId,
                    Description = m.Description
                };
                System.Data.DataTable t = _sites.GetSiteGroupsBySiteId(siteId);
                // The site-group table for this one site is mapped in a single call.
                List<SiteGroup> siteGroups = Data.Map.SiteGroupMap.Map(t);

                s.SiteGroups = siteGroups;
                sites.Add(s);
            }
            return sites;
        }

        public List<SiteGroup> GetAllSiteGroups()
        {
            Data.Sites _3ddSites = GetSitesData();
            return _3ddSites.GetAllSiteGroups();
        }


        /// <summary>
        /// Makes the same data-layer call as GetAllSitesAndDescriptions, so the two return
        /// equivalent results.
        /// </summary>
        public Dictionary<string, string> GetSitesAndDescriptions()
        {
            Data.Sites _siteData = GetSitesData();

            return _siteData.GetSitesAndDescriptions();
        }

        public Dictionary<string, string> GetAllowedSites()
        {
            // Returns the data layer's dictionary unchanged.
            Data.Sites _siteData = GetSitesData();

            return _siteData.GetAllowedSites();
        }
    }
}
