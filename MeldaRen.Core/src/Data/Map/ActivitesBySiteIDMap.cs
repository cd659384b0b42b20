/*
 * Turns rows listing activities for a site into ActivityBySiteID objects. Map(DataTable) calls
 * Map(DataRow) on each row in table order, and both read the columns through the name constants.
 */
using System.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Data.Map;
using System;
using System.Collections.Generic;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.Data.Map
{
    public class ActivitesBySiteIDMap
    {
        public static string ID = "ID";
        public static string DESCRIPTION = "DESCRIPTION";
        public static string ACTIVITYGROUPID = "ACTIVITYGROUPID";
        public static string ISACTIVITY = "ISACTIVITY";
        public static string ACTIVITYGROUPDESCRIPTION = "ACTIVITYGROUPDESCRIPTION";
        public static string FORWARDBOOKINGPERIOD = "ForwardBookingPeriod";
        public static string BACKCOLOR = "BackColor";

        /// <summary>
        /// IsActivity is true only when the cell's text is exactly "1". ForwardBookingPeriod and
        /// BackColor are optional: the Contains checks guard the indexer, so a missing column gives
        /// 0 or an empty string instead of an exception. For example, a present value of 14 gives
        /// 14 and a DBNull gives 0. A present color integer is passed to
        /// ColorHelper.ColorHexConverter.
        /// </summary>
        public static ActivityBySiteID Map(DataRow row)
        {

            var memberships = new ActivityBySiteID
            {
                ID = row[ID].ToString(),
                Description = row[DESCRIPTION].ToString(),
                ActivityGroupID = row[ACTIVITYGROUPID].ToString(),
                ActivityGroupDescription = row[ACTIVITYGROUPDESCRIPTION].ToString(),
                IsActivity = row[ISACTIVITY].ToString() == "1",
                ForwardBookingPeriod = row.Table.Columns.Contains(FORWARDBOOKINGPERIOD) ? (row[FORWARDBOOKINGPERIOD] != DBNull.Value ? Convert.ToInt32(row[FORWARDBOOKINGPERIOD]) : 0) : 0,
                BackColor = row.Table.Columns.Contains(BACKCOLOR) && !row.IsNull(BACKCOLOR) && row[BACKCOLOR] != DBNull.Value ? ColorHelper.ColorHexConverter(Convert.ToInt32(row[BACKCOLOR])) : string.Empty
            };

            return memberships;
        }

        /// <summary>
        /// An empty table gives an empty list.
        /// </summary>
        public static List<ActivityBySiteID> Map(DataTable table)
        {
            var memberships = new List<ActivityBySiteID>();

            foreach (DataRow row in table.Rows)
            {
                memberships.Add(Map(row));
            }

            return memberships;
        }
    }
}
