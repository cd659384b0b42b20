/*
 * Loads site groups with their nested detail. GetAllSiteGroups reads every group, then calls
 * GetSiteGroupSites for each one, which in turn calls GetSiteModules for each site, so one call
 * runs the first query plus one per group and one per site. Each nested query calls
 * ResetParameters before setting its own @SiteGroupID or @SiteID on the shared instance.
 * IsModuleInvoked is a separate lookup by module id and site group id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.Data
{
    class SiteGroup:BaseDataObject
    {
        //This will return all the Site Groups
        public SiteGroup()
        {
        }
        public List<HelperClasses.SiteGroup> GetAllSiteGroups()
        {
            DataTable dataTable = ExecuteDataTable("MC_GetSiteGroups", CommandType.StoredProcedure);
            List<HelperClasses.SiteGroup> SiteGruoplist = new List<HelperClasses.SiteGroup>();

            foreach (DataRow row in dataTable.Rows)
            {
                HelperClasses.SiteGroup siteGroup = new HelperClasses.SiteGroup();
                siteGroup.Id = row["ID"].ToString();
                siteGroup.Description = row["Description"].ToString();
                // Sites must be loaded before SitesCSV is built, because the CSV is derived from
                // that list.
                siteGroup.Sites = GetSiteGroupSites(siteGroup.Id);
                siteGroup.SitesCSV = GetSitesCSV(siteGroup.Sites);
                SiteGruoplist.Add(siteGroup);
            }
            return SiteGruoplist;
        }

        /// <summary>
        /// Joins site ids with commas in list order, so sites A, B, C give "A,B,C", and an empty
        /// list gives string.Empty. If the first Id is empty the string stays empty, so the next id
        /// is written without a leading comma.
        /// </summary>
        private string GetSitesCSV(List<HelperClasses.Sites> Sites)
        {
            string sSitesCSV = string.Empty;

            foreach (HelperClasses.Sites site in Sites)
            {
                if (sSitesCSV == string.Empty)
                {
                    sSitesCSV = site.Id;
                }
                else
                {
                    sSitesCSV = sSitesCSV + "," + site.Id;
                }
            }

            return sSitesCSV;
        }

        //This will return all the Site associated to a Site Group
        public List<HelperClasses.Sites> GetSiteGroupSites(string siteGroupID)
        {
            ResetParameters();
            SetInputParameter("@SiteGroupID", SqlDbType.NVarChar, siteGroupID);
            
            DataTable dataTable = ExecuteDataTable("MC_GetSiteGroupSites", CommandType.StoredProcedure);
            List<HelperClasses.Sites> Siteslist = new List<HelperClasses.Sites>();

            foreach (DataRow row in dataTable.Rows)
            {
                HelperClasses.Sites sites = new HelperClasses.Sites();
                sites.Id = row["SiteID"].ToString();
                // Each site's modules are loaded here, adding one query per site returned.
                sites.SiteModules = GetSiteModules(sites.Id);
                Siteslist.Add(sites);
            }
            return Siteslist;
        }

        //This will return all the Site Modules Information
        public List<SitesModules> GetSiteModules(string siteid)
        {
            ResetParameters();
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteid);

            DataTable dataTable = ExecuteDataTable("MC_GetSiteModuleDetails", CommandType.StoredProcedure);
            List<SitesModules> Sitesmodulelist = new List<SitesModules>();

            foreach (DataRow row in dataTable.Rows)
            {
                HelperClasses.SitesModules sitesmodule = new HelperClasses.SitesModules();
                sitesmodule.ModuleID = row["ID"].ToString();
                sitesmodule.SiteID = row["SiteID"].ToString();
                // Val is converted through its string form. A DBNull Val becomes "", and
                // Convert.ToInt32 then throws FormatException, while "12" gives 12.
                sitesmodule.ModuleValue = Convert.ToInt32(row["Val"].ToString());
                Sitesmodulelist.Add(sitesmodule);
            }
            return Sitesmodulelist;
        }





        /// <summary>
        /// Method to check whether the module has been invoked
        /// </summary>
        /// <param name="moduleId"></param>
        /// <param name="siteGroupId"></param>
        /// <returns></returns>
        public bool IsModuleInvoked(string moduleId, string siteGroupId)
        {
            ResetParameters();
            SetInputParameter("@Id", SqlDbType.NVarChar, 50, moduleId);
            SetInputParameter("@SiteGroupId", SqlDbType.NVarChar, 50, siteGroupId);

            DataTable dataTable = ExecuteDataTable("MC_IsModuleInvoked", CommandType.StoredProcedure);
            // True only when exactly one row comes back; a null table, no rows, or two or more
            // rows all give false.
            if (dataTable != null && dataTable.Rows.Count == 1)
                return true;
            return false;
        }
    }
}
