/*
 * Looks up sites, site groups, booking sheets and site modules through stored procedures and a few
 * inline parameterized SELECTs. Results come back as ID-keyed dictionaries, typed lists or raw
 * DataTables. Methods that take input call ResetParameters, then SetInputParameter, then an
 * Execute call that runs with the parameters held on this instance. Several methods reuse
 * GCUSP_GetSitesAndDescriptions and only differ in how they shape its rows. GetAllSitesWithModules
 * combines that list with one GetSiteModules query per site, plus a comma-joined module string
 * built by GetSiteModuleCSV.
 */
using System;
using System.Collections.Generic;
using Descriptions = MeldaRen.Core.Transport.ResultObjects.Descriptions;
using MeldaRen.Core.Data.BaseObjects;
using System.Data;
using MeldaRen.Core.HelperClasses;
using System.Data.SqlClient;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Business;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Handles database calls for the Sites lookup table
    /// </summary>
    public class Sites : BaseDataObject, ISites
    {
        public Sites()
        {
        }

        /// <summary>
        /// Constructor to create a new instance based on the passed in string
        /// </summary>
        /// <param name="dbName">Connection string for the database</param>
        /// <param name="serverName">Computer to connect to</param>
        /// <param name="userId">User's name to login with</param>
        /// <param name="password">User's password to login with</param>
        /// <param name="useTrustedSecurity">false if sql server authentication, true for windows authentication </param>
        /// <param name="applicationName">The name of the application instantiation this object.</param>
        public Sites(string dbName
                     , string serverName
                     , string userId
                     , string password
                     , bool useTrustedSecurity
                     , string applicationName)
            : base(dbName
                   , serverName
                   , userId
                   , password
                   , useTrustedSecurity
                   , applicationName)
        {
        }

        

        public Dictionary<string, string> GetSitesAndDescriptions()
        {
            // Maps each row's ID to its Description. Dictionary.Add throws ArgumentException if
            // the procedure returns the same ID twice.
            using (SqlDataReader reader = ExecuteStoredProc("GCUSP_GetSitesAndDescriptions"))
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                while (reader.Read())
                {
                    result.Add(Convert.ToString(reader["ID"]), Convert.ToString(reader["Description"]));
                }
                return result;
            }
        }

        /// <summary>
        /// Get a list of allowed sites. 
        /// </summary>
        /// <returns>Returns the list of allowed sites</returns>
        public Dictionary<string, string> GetAllowedSites()
        {
            // This method shapes its rows the same way as GetSitesAndDescriptions, but reads them
            // from a different procedure.
            using (SqlDataReader reader = ExecuteStoredProc("GCUSP_GetAllowedSites"))
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                while (reader.Read())
                {
                    result.Add(Convert.ToString(reader["ID"]), Convert.ToString(reader["Description"]));
                }
                return result;
            }
        }

        public Dictionary<string, string> GetBookingSheets(string siteId)
        {
            ResetParameters();

            // A null or empty siteId leaves @SiteId unset, so the procedure receives no site
            // filter.
            if (!string.IsNullOrEmpty(siteId))
                SetInputParameter("@SiteId", System.Data.SqlDbType.NVarChar, 15, siteId);

            using (SqlDataReader reader = ExecuteStoredProc("GCUSP_GetBookingSheetsBySite"))
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                while (reader.Read())
                {
                    result.Add(Convert.ToString(reader["ID"]), Convert.ToString(reader["Description"]));
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the list of all sites ids and descriptions
        /// 
        /// </summary>
        public Dictionary<string, Descriptions> GetSitesDetails()
        {
            // This is the same procedure as GetSitesAndDescriptions, but the second-language
            // description is also kept. Convert.ToString maps a DBNull value to "".
            using (var dr = ExecuteStoredProc("GCUSP_GetSitesAndDescriptions"))
            {
                var result = new Dictionary<string, Descriptions>();
                while (dr.Read())
                    result.Add(Convert.ToString(dr["ID"]),
                               new Descriptions
                               {
                                   Description = Convert.ToString(dr["Description"]),
                                   SecondLanguageDescription = Convert.ToString(dr["SecondLanguageDescription"])
                               });
                return result;
            }
        }

        /// <summary>
        /// Gets a list of valid sites for the passed in app id.
        /// </summary>
        public Dictionary<string, Descriptions> GetValidSiteList(string appId)
        {

            ResetParameters();

            // The app id is sent with a size of 15, and the returned sites are keyed by ID the
            // same way as in GetSitesDetails.
            SetInputParameter("@AppId", System.Data.SqlDbType.NVarChar, 15, appId);

            using (var dr = ExecuteStoredProc("GCUSP_GetValidSiteList"))
            {
                var result = new Dictionary<string, Descriptions>();
                while (dr.Read())
                    result.Add(Convert.ToString(dr["ID"]),
                               new Descriptions
                               {
                                   Description = Convert.ToString(dr["Description"]),
                                   SecondLanguageDescription = Convert.ToString(dr["SecondLanguageDescription"])
                               });
                return result;
            }
        }

        /// <summary>
        /// Gets local datetime for a site.
        /// </summary>
        public DateTime GetLocalDateTimeForSite(string siteId)
        {
            ResetParameters();
           
            SetInputParameter("@SiteID", System.Data.SqlDbType.VarChar, 15, siteId);

            // The scalar is unboxed straight to DateTime. A null or DBNull result therefore
            // throws, with NullReferenceException or InvalidCastException respectively, instead of
            // returning a default.
            DateTime result = (DateTime)(ExecuteScalar("GCUSP_GetLocalDateTimeForSite"));

            return result;
        }

        public List<HelperClasses.Sites> GetAllSitesWithModules()
        {
            // The whole site list is loaded into a DataTable before the loop. This means each
            // per-site GetSiteModules query below runs with no reader still open on the first
            // query.
            DataTable dt = ExecuteDataTable("GCUSP_GetSitesAndDescriptions", CommandType.StoredProcedure);
            List<HelperClasses.Sites> sitesList = new List<HelperClasses.Sites>();
            
            foreach (DataRow row in dt.Rows)
            {
                HelperClasses.Sites site = new HelperClasses.Sites();
                site.Id = row["ID"].ToString();
                site.Description = row["Description"].ToString();
                // This issues one extra database call per site, so N sites cost N + 1 queries.
                site.SiteModules = GetSiteModules(row["ID"].ToString());
                // Builds the CSV from the list just fetched, so SiteModulesCSV matches SiteModules
                // for that site.
                site.SiteModulesCSV = GetSiteModuleCSV(site.SiteModules);
                sitesList.Add(site);
            }
            return sitesList;
        }

        /// <summary>
        /// Joins the ModuleIDs with commas in list order, for example modules "A", "B", "C" give
        /// "A,B,C". An empty list gives "". The emptiness check means that an empty first ModuleID
        /// leaves the string empty, so the next ID is written with no leading comma.
        /// </summary>
        private string GetSiteModuleCSV(List<SitesModules> siteModules)
        {
            string moduleCSV = string.Empty;
            foreach (SitesModules module in siteModules)
            {
                if (moduleCSV == string.Empty)
                {
                    moduleCSV = module.ModuleID;
                }
                else
                {
                    moduleCSV = moduleCSV + "," + module.ModuleID;
                }
            }
            return moduleCSV;
        }

        /// <summary>
        /// Method to get all sites information 
        /// </summary>
        public List<HelperClasses.Sites> GetAllSites()
        {
            // Passing null means @SearchText is never set, so all sites are returned.
            return GetAllSites(null);
        }

        public List<HelperClasses.Sites> GetAllSites(string SearchText)
        {
            ResetParameters();

            // The search text is only sent when it is non-empty. Only ID and Description are read,
            // with no modules.
            if (!string.IsNullOrEmpty(SearchText))
                SetInputParameter("@SearchText", System.Data.SqlDbType.NVarChar, SearchText);

            using (SqlDataReader reader = ExecuteStoredProc("GCUSP_GetSitesAndDescriptions"))
            {
                List<HelperClasses.Sites> sitesList = new List<HelperClasses.Sites>();

                while (reader.Read())
                {
                    HelperClasses.Sites site = new HelperClasses.Sites();
                    site.Id = reader["ID"].ToString();
                    site.Description = reader["Description"].ToString();
                    sitesList.Add(site);
                }
                return sitesList;
            }
        }

        public List<SitesModules> GetSiteModules(string siteid)
        {
            //Reset
            ResetParameters();
            // Fills @SiteID for MC_GetSiteModuleDetails, whose rows are loaded into a DataTable
            // and mapped below.
            SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, siteid);

            //Organize the result into a datatable object.
            DataTable dt = ExecuteDataTable("MC_GetSiteModuleDetails", CommandType.StoredProcedure);
            List<SitesModules> sitesList = new List<SitesModules>();

            foreach (DataRow row in dt.Rows)
            {
                SitesModules sites = new SitesModules();
                sites.ModuleID = row["ID"].ToString();
                sites.SiteID = row["SiteID"].ToString();
                // Val is parsed through its string form. A DBNull Val becomes "", and
                // Convert.ToInt32("") throws FormatException.
                sites.ModuleValue = Convert.ToInt32(row["Val"].ToString());
                sitesList.Add(sites);
            }

            return sitesList;
        }

        public DataTable GetSiteById(string siteId)
        {
            ResetParameters();
            // The raw DataTable is returned with no mapping, so callers read the columns
            // themselves.
            SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, siteId);

            DataTable result = ExecuteDataTable("GCUSP_GetSiteByID", CommandType.StoredProcedure);

            return result;
        }

        public DataTable GetSiteGroupsBySiteId(string siteId)
        {
            ResetParameters();

            // A null or empty siteId leaves @SiteID unset, so the procedure runs without a site
            // filter.
            if (!string.IsNullOrEmpty(siteId))
                SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, siteId);

            DataTable result = ExecuteDataTable("GCUSP_GetSiteGroupsBySiteID", CommandType.StoredProcedure);

            return result;
        }
        /// <summary>
        /// Get the details of the sites which belongs to the site group.
        /// </summary>
        /// <param name="siteGroupId">Site Group Id which needs to be searhced on</param>
        /// <returns>Returns the list of sites tahat belong to the passed in site group.</returns>
        internal List<Site> GetSitesBySiteGroupId(string siteGroupId)
        {
            ResetParameters();
            SetInputParameter("@SiteGroupId", System.Data.SqlDbType.NVarChar, siteGroupId);
            List<Site> result = new List<Site>();

            // Inline SQL joining SiteGroupSites to Sites. The group id is bound as @SiteGroupId
            // rather than concatenated into the text. Only SiteID and Description are mapped, and
            // SiteGroupId is selected but not read.
            using (SqlDataReader dataReader = base.ExecuteCommand("SELECT SiteGroupId, SiteID, s.Description FROM [dbo].SiteGroupSites sg INNER JOIN [dbo].Sites s on s.ID = sg.SiteID WHERE SiteGroupID = @SiteGroupId"))
            {
                while (dataReader.Read())
                {
                    Site site = new Site()
                    {
                        Id = Convert.ToString(dataReader["SiteID"])
                        ,
                        Description = Convert.ToString(dataReader["Description"])
                    };

                    result.Add(site);
                }

                dataReader.Close();
            }
            return result;
        }

        /// <summary>
        /// Returns the list of all site groups
        /// 
        /// </summary>
        public List<Business.SiteGroup> GetAllSiteGroups()
        {
            List<Business.SiteGroup> siteGroupDetailList = new List<Business.SiteGroup>();
            // Unlike most methods in this class, this one sets no input parameters, so the Reset
            // only clears values left by an earlier call before the procedure runs.
            this.ResetParameters();

            DataTable data = ExecuteDataTable("GCUSP_GetAllSiteGroups", CommandType.StoredProcedure);
            foreach (DataRow dataRow in data.Rows)
            {
                Business.SiteGroup siteGroup = new Business.SiteGroup();
                siteGroup.Id = Convert.ToString(dataRow["ID"]);
                siteGroup.Description = Convert.ToString(dataRow["Description"]);
                siteGroupDetailList.Add(siteGroup);
            }

            return siteGroupDetailList;
        }

        /// <summary>
        /// Returns a list of SiteDetail objects based on the specifed siteIds. If none are passed in, all are brought back.
        /// </summary>
        
        internal List<SiteDetails> GetSiteDetails(IList<string> siteIds)
        {
            // The procedure is called with no parameters, and filtering by siteIds happens in
            // memory below. The DataTable is disposed when the using block ends.
            using (DataTable data = this.ExecuteDataTable("GCUSP_GetSiteDetails", CommandType.StoredProcedure))
            {
                // The capacity is the row count, which is an upper bound because rows can be
                // skipped.
                List<SiteDetails> result = new List<SiteDetails>(data.Rows.Count);
                foreach (DataRow dataRow in data.Rows)
                {
                    // Rows with a null ID are skipped entirely. An empty siteIds list keeps every
                    // other row, and a non-empty list keeps only IDs it contains.
                    if (!dataRow.IsNull("ID"))
                    {
                        string siteId=Convert.ToString(dataRow["ID"]);
                        if (siteIds.Count==0 || siteIds.Contains(siteId))
                        {
                            SiteDetails sitesCoordinates = new SiteDetails();
                            sitesCoordinates.SiteID = siteId;

                            if (!dataRow.IsNull("Description"))
                            {
                                sitesCoordinates.Description = Convert.ToString(dataRow["Description"]);
                            }
                            if (!dataRow.IsNull("Latitude"))
                            {
                                decimal  latitude;
                                // The coordinate is converted to text and re-parsed with
                                // decimal.TryParse. If parsing fails, Latitude keeps the default
                                // of SiteDetails instead of throwing.
                                if (decimal.TryParse(Convert.ToString(dataRow["Latitude"]), out latitude))
                                {
                                    sitesCoordinates.Latitude = latitude;
                                }
                            }
                            if (!dataRow.IsNull("Longitude"))
                            {
                                decimal  longitude;
                                if (decimal.TryParse(Convert.ToString(dataRow["Longitude"]), out longitude))
                                {
                                    sitesCoordinates.Longitude = longitude;
                                }
                            }
                            if (!dataRow.IsNull("IPhoneBookable"))
                            {
                                // The site is bookable only when the value is exactly 1. For
                                // example 1 gives true, while 0 or 2 give false, and a null value
                                // also gives false.
                                sitesCoordinates.IPhoneBookable = Convert.ToInt32(dataRow["IPhoneBookable"]) == 1;
                            }
                            else
                            {
                                sitesCoordinates.IPhoneBookable = false;
                            }

                            // The optional text columns (telephone, manager e-mail, address) are
                            // only assigned when they are not null, otherwise they keep the
                            // defaults of SiteDetails.
                            if (!dataRow.IsNull("SiteTelephoneNumber"))
                            {
                                sitesCoordinates.TelephoneNumber = Convert.ToString(dataRow["SiteTelephoneNumber"]);
                            }

                            if (!dataRow.IsNull("SiteManagerEMail"))
                            {
                                sitesCoordinates.ManagersEmail = Convert.ToString(dataRow["SiteManagerEMail"]);
                            }

                            if (!dataRow.IsNull("SiteAddress"))
                            {
                                sitesCoordinates.Address = Convert.ToString(dataRow["SiteAddress"]);
                            }

                            result.Add(sitesCoordinates);
                        }
                    }
                }

                return result;
            }
        }

        public bool VerifySiteIdIsValid(string siteId)
        {
            ResetParameters();
            SetInputParameter("@SiteId", System.Data.SqlDbType.NVarChar, siteId);
            
            // Returns true when at least one Sites row has this ID. The query reads no columns,
            // only HasRows.
            using (SqlDataReader dr = base.ExecuteCommand("SELECT 1 FROM [dbo].Sites WHERE ID = @SiteId"))
            {
                return dr.HasRows;
            }
        }
    }
}
