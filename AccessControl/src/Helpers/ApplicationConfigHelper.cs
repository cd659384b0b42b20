/*
 * Reads application configuration from the CRC database through BaseDataObject's parameter and
 * command methods. Each query clears the shared parameter list first, binds its values, and closes
 * its reader before returning. The application id comes from the "appid" app setting and is used
 * unless a caller passes another.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data;

namespace AccessControl.Helpers
{
    public class ApplicationConfigHelper : BaseDataObject, IApplicationConfigHelper
    {
        public string AppID { get; set; }

        public ApplicationConfigHelper() : base(DatabasePrefix.CRC)
        {
            AppID = ConfigurationManager.AppSettings["appid"];
        }

        /// <summary>
        /// Returns 0 when no configuration row matches the category.
        /// </summary>
        private int GetAreaID(string category)
        {
            var areaID = 0;

            ResetParameters();
            SetInputParameter("@AppID", System.Data.SqlDbType.NVarChar, AppID);
            SetInputParameter("@Cat", System.Data.SqlDbType.NVarChar, category);

            var reader = ExecuteCommand("SELECT AreaID FROM AppConfiguration WHERE ApplicationID = @AppID AND Category = @Cat");
            if (reader.Read())
            {
                areaID = Convert.ToInt32(reader["AreaID"]);
            }

            reader.Close();
            return areaID;
        }

        public string GetPropertyValue(string category, string propertyKey)
        {
            return GetPropertyValue(category, propertyKey, null);
        }

        public string GetPropertyValue(string category, string propertyKey, string siteId)
        {
            return GetPropertyValue(category, propertyKey, siteId, AppID);
        }

        /// <summary>
        /// Only the first row's PropertyValue is read. An empty string is returned when the
        /// procedure yields no row.
        /// </summary>
        public string GetPropertyValue(string category, string propertyKey, string siteId, string appId)
        {
            string val = "";
            ResetParameters();
            SetInputParameter("@AppID", System.Data.SqlDbType.NVarChar, appId);
            SetInputParameter("@Category", System.Data.SqlDbType.NVarChar, category);
            SetInputParameter("@PropertyKey", System.Data.SqlDbType.NVarChar, propertyKey);
            SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, siteId);

            var reader = ExecuteStoredProc("ACUSP_GetConfigProperty");
            if (reader.Read())
            {
                val = Convert.ToString(reader["PropertyValue"]);
            }

            reader.Close();
            return val;
        }

        public string GetSystemConfiguration(string siteId, string propertyKey)
        {

            Core.DatabaseContext databaseContext = null;
            var mgr = new Managers.ConfigManager(databaseContext, AppID, true);
            // A site id of "-1" is passed on as an empty string.
            if (siteId == "-1")
                siteId = string.Empty;
            return mgr.GetSystemConfigurationValue(siteId, propertyKey);
        }
    }
}
