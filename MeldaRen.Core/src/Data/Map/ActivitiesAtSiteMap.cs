/*
 * Converts rows holding a site and activity pair into ActivitiesAtSite objects, one per row, with
 * Map(DataTable) calling Map(DataRow) for each row in table order.
 */
using System.Data;
using MeldaRen.Core.Data.DataEntities;
using System.Collections.Generic;

namespace MeldaRen.Core.Data.Map
{
    public static class ActivitiesAtSiteMap
    {
        public static string SiteID = "SiteID";
        public static string ActivityID = "ActivityID";

        /// <summary>
        /// Both columns are read as text, so a null cell becomes an empty string, while a missing
        /// column makes the indexer throw ArgumentException.
        /// </summary>
        public static ActivitiesAtSite Map(DataRow row)
        {

            var activitiesatsite = new ActivitiesAtSite
            {
                SiteID = row[SiteID].ToString(),
                ActivityID = row[ActivityID].ToString()
            };

            return activitiesatsite;
        }

        public static List<ActivitiesAtSite> Map(DataTable table)
        {
            var activitiesAtSite = new List<ActivitiesAtSite>();

            foreach (DataRow row in table.Rows)
            {
                activitiesAtSite.Add(Map(row));
            }

            return activitiesAtSite;
        }
    }
}
