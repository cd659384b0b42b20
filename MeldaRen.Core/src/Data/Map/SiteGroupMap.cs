using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Business;

namespace MeldaRen.Core.Data.Map
{
    /// <summary>
    /// Static class the mapping of Site Group To DTO
    /// </summary>
    public static class SiteGroupMap
    {
        public static string ID = @"ID";
        /// <summary>
        /// The column name is upper case; DataRow lookup by name ignores case unless the table is
        /// marked case sensitive.
        /// </summary>
        public static string DESCRIPTION = @"DESCRIPTION";

        /// <summary>
        /// Map each table column to a propety of SiteGroup Object.
        /// </summary>
        public static Business.SiteGroup Map(DataRow dataRow)
        {
            var siteGroup = new Business.SiteGroup
            {
                Id = dataRow[ID].ToString(),
                Description = dataRow[DESCRIPTION].ToString(),
            };

            return siteGroup;
        }

        /// <summary>
        /// Map the site group rows of a table to a site group list.
        /// </summary>
        public static List<Business.SiteGroup> Map(DataTable dataTable)
        {
            var siteGroupList = new List<Business.SiteGroup>();

            foreach (var siteGroup in dataTable.AsEnumerable())
            {
                var siteGroupObject = Map(siteGroup);
                siteGroupList.Add(siteGroupObject);
            }

            return siteGroupList;
        }
    }
}
