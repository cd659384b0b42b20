/*
 * Builds ScreenProfile entities from ADO.NET rows, and the table overload keeps row order. No
 * column is null-checked, so every value must be present and convertible.
 */
using System;
using System.Data;
using System.Collections.Generic;
using MeldaRen.Core.Data.DataEntities;

namespace MeldaRen.Core.Data.Map
{
    public static class ScreenProfileMap
    {
        public static string ID = "Id";
        public static string SHORTDESCRIPTION = "ShortDescription";
        public static string LONGDESCRIPTION = "LongDescription";
        public static string LAYOUTTEMPLATEID = "LayoutTemplateId";
        public static string DISPLAYORDER = "DisplayOrder";
        public static string ISEDITABLE = "IsEditable";

        public static ScreenProfile Map(DataRow row)
        {
            var screenProfile = new ScreenProfile();
            screenProfile.ShortDescription = row[SHORTDESCRIPTION].ToString();
            screenProfile.LongDescription = row[LONGDESCRIPTION].ToString();
            // Integers are parsed from the value's text. A DBNull value gives "" here, and
            // Convert.ToInt32("") throws FormatException instead of returning 0.
            screenProfile.DisplayOrder = Convert.ToInt32(row[DISPLAYORDER].ToString());
            screenProfile.Id = Convert.ToInt32(row[ID].ToString());
            // Only the exact text "0" gives false. "1", "False", or an empty DBNull value all give
            // true.
            screenProfile.IsEditable = row[ISEDITABLE].ToString().Equals("0") ? false : true;
            screenProfile.LayoutTemplateId = Convert.ToInt32(row[LAYOUTTEMPLATEID].ToString());

            return screenProfile;
        }

        public static List<ScreenProfile> Map(DataTable table)
        {
            var screenProfileList = new List<ScreenProfile>();
            foreach (DataRow row in table.Rows)
            {
                screenProfileList.Add(Map(row));
            }

            return screenProfileList;
        }
    }
}
