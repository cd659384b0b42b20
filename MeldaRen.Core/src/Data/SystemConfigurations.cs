/*
 * Reads and writes per-site system configuration values and device records through stored
 * procedures, using the connection and parameter list held by the base data object. Each public
 * method begins with ResetParameters so inputs from an earlier call on the same instance are not
 * sent again, then adds its inputs in order and runs one procedure. Configuration rows are mapped
 * to SystemConfigurationDetails by ReadDataReader, or by ReadDataRow when a DataTable is used.
 * Device rows are mapped inline, column by column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using MeldaRen.Core.Transport;
using MeldaRen.Core.Data.BaseObjects;
using System.Configuration;

namespace MeldaRen.Core.Data
{
    public class SystemConfigurations : BaseDataObject, ISystemConfigurations
    {
        /// <summary>
        /// Result column names read by ReadDataReader and ReadDataRow; the configuration value
        /// comes from the column "Val".
        /// </summary>
        public const string SystemConfigurationId = "ID";
        public const string SiteID = "SiteID";
        public const string Value = "Val";
        public const string Default_PriceLevel = "DefaultPriceLevel";
        public const string WebDefault_PriceLevel = "WebDefaultPriceLevel";
        public const string WebDefault_Status = "WebDefaultStatus";

        #region constructors

        /// <summary>
        /// Each constructor passes its arguments straight to the matching BaseDataObject
        /// constructor, which decides how the connection is built.
        /// </summary>
        public SystemConfigurations(string dbName, string serverName, string userId, string password)
            : base(dbName, serverName, userId, password) { }

        public SystemConfigurations() { }

        /// <summary>
        /// Passes another data object to the base so both use its connection.
        /// </summary>
        public SystemConfigurations(BaseDataObject shareConnectionWithObject)
            : base(shareConnectionWithObject) { }

        public SystemConfigurations(string connectionString)
            : base(connectionString) { }

        public SystemConfigurations(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName) { }

        #endregion

        /// <summary>
        /// The parameter SystemConfigurationId hides the class constant inside this method only;
        /// ReadDataReader still reads the column named by the constant. Only the first row is
        /// mapped, and with no row the caller gets a new empty details object, not null.
        /// </summary>
        public SystemConfigurationDetails Retrieve(string SystemConfigurationId, string SiteId)
        {
            base.ResetParameters();
            // Declared sizes are 25 characters for the ID and 15 for the site.
            base.SetInputParameter("@ID", System.Data.SqlDbType.NVarChar, 25, SystemConfigurationId);
            base.SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, 15, SiteId);
            SqlDataReader sqlDataReader = base.ExecuteStoredProc("GCUSP_SystemConfigurationRetrieveForID");
            SystemConfigurationDetails _systemConfigurationDetails = new SystemConfigurationDetails();
            if (sqlDataReader.Read())
            {
                _systemConfigurationDetails = ReadDataReader(sqlDataReader);
            }
            sqlDataReader.Close();
            return _systemConfigurationDetails;
        }

        public SystemConfigurationDetails Retrieve(String siteID, params String[] SystemConfigurationIds)
        {
            base.ResetParameters();
            string idList = String.Join(",", SystemConfigurationIds);
            base.SetInputParameter("@IDs", System.Data.SqlDbType.NVarChar, 4000, idList);
            base.SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, 15, siteID);
            SqlDataReader sqlDataReader = base.ExecuteStoredProc("GCUSP_SystemConfigurationRetrieve");
            SystemConfigurationDetails _systemConfigurationDetails = new SystemConfigurationDetails();
            if (sqlDataReader.Read())
            {
                _systemConfigurationDetails = ReadDataReader(sqlDataReader);
            }
            sqlDataReader.Close();
            return _systemConfigurationDetails;
        }

        public IList<SystemConfigurationDetails> Retrieve(string siteID, IList<string> systemConfigurationIds)
        {
            base.ResetParameters();
            string idList = String.Join(",", systemConfigurationIds.ToArray());
            base.SetInputParameter("@IDs", System.Data.SqlDbType.NVarChar, 4000, idList);
            base.SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, 15, siteID);
            SqlDataReader sqlDataReader = base.ExecuteStoredProc("GCUSP_SystemConfigurationRetrieve");
            
            List<SystemConfigurationDetails> _systemConfigurationDetailsList = new List<SystemConfigurationDetails>();
            
            while (sqlDataReader.Read())
            {
                _systemConfigurationDetailsList.Add(ReadDataReader(sqlDataReader));
            }
            
            sqlDataReader.Close();
            
            return _systemConfigurationDetailsList;
        }

        public SystemConfigurationDetails RetrieveNextValue(string nextItemID, string siteID, bool autoUpdate)
        {
            base.ResetParameters();
            base.SetInputParameter("@NextItemID", System.Data.SqlDbType.NVarChar, 25, nextItemID);
            base.SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, 15, siteID);
            base.SetInputParameter("@UpdateInd", System.Data.SqlDbType.Bit, autoUpdate == true ? 1 : 0);
            DataTable dataTable = base.ExecuteDataTable("GCUSP_GetNextItemValue", System.Data.CommandType.StoredProcedure);

            SystemConfigurationDetails _systemConfigurationDetails = new SystemConfigurationDetails();

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                _systemConfigurationDetails = ReadDataRow(dataTable.Rows[0]);
            }

            return _systemConfigurationDetails;
        }

        /// <summary>
        /// Returns every configuration row for the site; the using block disposes the reader even
        /// if mapping throws.
        /// </summary>
        public List<SystemConfigurationDetails> GetSiteConfigurationValues(string SiteId)
        {
            ResetParameters();
            SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, 15, SiteId);

            List<SystemConfigurationDetails> SystemConfigList = new List<SystemConfigurationDetails>();

            using (SqlDataReader sqlDataReader = base.ExecuteStoredProc("GCUSP_SystemConfigurationBySite"))
            {
                while (sqlDataReader.Read())
                {
                    SystemConfigList.Add(ReadDataReader(sqlDataReader));
                }
            }

            return SystemConfigList;
        }

        /// <summary>
        /// No sizes are given for the two inputs; the output value is declared as 255 characters.
        /// </summary>
        public string GetConfigurationValue(string configName, string siteID)
        {
            ResetParameters();
            string sConfigValue = String.Empty;

            SetInputParameter("@nvID", SqlDbType.NVarChar, configName);
            SetInputParameter("@nvSiteID", SqlDbType.NVarChar, siteID);
            SetOutputParameter("@nvVal", SqlDbType.NVarChar, 255);

            // Whatever ExecuteScalar returns is ignored; the answer is read from the output
            // parameter.
            ExecuteScalar("GCUSP_GetSystemConfig_Members");

            // Index 2 is @nvVal only because it is the third parameter added after
            // ResetParameters; adding or reordering parameters above changes which value is read.
            if (SqlParameters[2].Value != System.DBNull.Value)
            {
                sConfigValue = Convert.ToString(SqlParameters[2].Value);
            }

            // A DBNull or empty value both become "0", so a missing setting and a stored "0" look
            // the same to callers.
            sConfigValue = String.IsNullOrEmpty(sConfigValue) ? "0" : sConfigValue;

            return sConfigValue;
        }

        /// <summary>
        /// Get Configuration list for a given id and site
        /// </summary>
        public List<SystemConfigurationDetails> GetConfigurationList(string siteId, string configId)
        {
            // Uses the same procedure as the single-ID Retrieve but maps every returned row, and
            // sets no parameter sizes.
            ResetParameters();
            SetInputParameter("@ID", SqlDbType.NVarChar, configId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);

            List<SystemConfigurationDetails> SystemConfigList = new List<SystemConfigurationDetails>();

            using (SqlDataReader sqlDataReader = base.ExecuteStoredProc("GCUSP_SystemConfigurationRetrieveForID"))
            {
                while (sqlDataReader.Read())
                {
                    SystemConfigList.Add(ReadDataReader(sqlDataReader));
                }
            }
            return SystemConfigList;
        }

        /// <summary>
        /// Get Verifone Device Configuration Details
        /// </summary>
        public VerifoneDevice GetVerifoneDevice(string siteId)
        {
            // Reuses the paging procedure with page 1, page size 1, an empty description and sort
            // codes 0. The loop replaces the device on each row, so the last row read wins. With
            // no rows the result is null, unlike the configuration reads, which return an empty
            // object.
            ResetParameters();
            SetInputParameter("@SiteId", SqlDbType.NVarChar, siteId);
            SetInputParameter("@SiteDescription", SqlDbType.NVarChar, string.Empty);
            SetInputParameter("@PageNumber", SqlDbType.Int, 1);
            SetInputParameter("@PageSize", SqlDbType.Int, 1);
            SetInputParameter("@SortBy", SqlDbType.Int, 0);
            SetInputParameter("@SortOrder", SqlDbType.Int, 0);
            VerifoneDevice device = null;
            using (SqlDataReader sqlDataReader = ExecuteStoredProc("GCUSP_GetVerifoneDevices"))
            {
                while (sqlDataReader.Read())
                {
                    device = new VerifoneDevice
                    {
                        SiteId = Convert.ToString(sqlDataReader["SiteId"]),
                        SiteDescription = Convert.ToString(sqlDataReader["SiteDescription"]),
                        UserId = Convert.ToString(sqlDataReader["UserId"]),
                        Pin = Convert.ToString(sqlDataReader["Pin"]),
                        SupervisorPin = Convert.ToString(sqlDataReader["SupervisorPin"])
                    };

                }
            }
            return device;
        }

        /// <summary>
        /// Passes the search object's filter, page and sort fields unchanged; a null search object
        /// throws before the call. Convert.ToString turns DBNull columns into empty strings.
        /// </summary>
        public IList<VerifoneDevice> GetVerifoneDevicesWithPaging(VerifoneDeviceSearchWithPaging deviceSearchInfo)
        {
            ResetParameters();
            SetInputParameter("@SiteId", SqlDbType.NVarChar, deviceSearchInfo.SiteId);
            SetInputParameter("@SiteDescription", SqlDbType.NVarChar, deviceSearchInfo.SiteDescription);
            SetInputParameter("@PageNumber", SqlDbType.Int, deviceSearchInfo.PageNumber);
            SetInputParameter("@PageSize", SqlDbType.Int, deviceSearchInfo.PageSize);
            SetInputParameter("@SortBy", SqlDbType.Int, deviceSearchInfo.SortBy);
            SetInputParameter("@SortOrder", SqlDbType.Int, deviceSearchInfo.SortOrder);

            List<VerifoneDevice> deviceSearchResult = new List<VerifoneDevice>();

            using (SqlDataReader sqlDataReader = ExecuteStoredProc("GCUSP_GetVerifoneDevices"))
            {
                while (sqlDataReader.Read())
                {
                    deviceSearchResult.Add(new VerifoneDevice
                    {
                        SiteId = Convert.ToString(sqlDataReader["SiteId"]),
                        SiteDescription = Convert.ToString(sqlDataReader["SiteDescription"]),
                        UserId = Convert.ToString(sqlDataReader["UserId"]),
                        Pin = Convert.ToString(sqlDataReader["Pin"]),
                        SupervisorPin = Convert.ToString(sqlDataReader["SupervisorPin"])
                    });
                }
            }

            return deviceSearchResult;
        }
        
        /// <summary>
        /// Converts the procedure's scalar to int: a null result gives 0, and a DBNull result
        /// throws InvalidCastException.
        /// </summary>
        public int GetVerifoneDeviceCount(string siteId)
        {
            ResetParameters();
            SetInputParameter("@SiteId", SqlDbType.NVarChar, siteId);

            int count = Convert.ToInt32(ExecuteScalar("GCUSP_GetVerifoneDevicesCount"));

            return count;
        }

        /// <summary>
        /// Returns the value ExecuteScalar yields for this procedure, converted to int, whatever
        /// the procedure chooses to select.
        /// </summary>
        public int AddVerifoneDevice(VerifoneDevice device)
        {
            ResetParameters();
            SetInputParameter("@SiteId", SqlDbType.NVarChar, device.SiteId);
            SetInputParameter("@UserId", SqlDbType.NVarChar, device.UserId);
            SetInputParameter("@Pin", SqlDbType.NVarChar, device.Pin);
            SetInputParameter("@SupervisorPin", SqlDbType.NVarChar, device.SupervisorPin);
            int rowsAffected = Convert.ToInt32(ExecuteScalar("GCUSP_AddVerifoneDevice"));
            return rowsAffected;
        }

        /// <summary>
        /// Sends the same four fields as AddVerifoneDevice; any result from the procedure is
        /// discarded.
        /// </summary>
        public void EditVerifoneDevice(VerifoneDevice device)
        {
            ResetParameters();
            SetInputParameter("@SiteId", SqlDbType.NVarChar, device.SiteId);
            SetInputParameter("@UserId", SqlDbType.NVarChar, device.UserId);
            SetInputParameter("@Pin", SqlDbType.NVarChar, device.Pin);
            SetInputParameter("@SupervisorPin", SqlDbType.NVarChar, device.SupervisorPin);
            ExecuteScalar("GCUSP_EditVerifoneDevice");
        }

        /// <summary>
        /// Only the site ID is sent to identify what to delete.
        /// </summary>
        public void DeleteVerifoneDevice(string siteId)
        {
            ResetParameters();
            SetInputParameter("@SiteId", SqlDbType.NVarChar, siteId);
            ExecuteScalar("GCUSP_DeleteVerifoneDevice");
        }

        #region Data Reader Methods

        /// <summary>
        /// Reads the three columns by the name constants, so a renamed column throws here at read
        /// time. Convert.ToString maps DBNull to an empty string. The details are marked
        /// DataState.Loaded.
        /// </summary>
        private SystemConfigurationDetails ReadDataReader(SqlDataReader dr)
        {
            SystemConfigurationDetails _systemConfigurationDetails = new SystemConfigurationDetails();
            _systemConfigurationDetails.SystemConfigurationId = Convert.ToString(dr[SystemConfigurationId]);
            _systemConfigurationDetails.SiteID = Convert.ToString(dr[SiteID]);
            _systemConfigurationDetails.Value = Convert.ToString(dr[Value]);
            _systemConfigurationDetails.DataState = DataState.Loaded;
            return _systemConfigurationDetails;
        }

        /// <summary>
        /// Mirrors ReadDataReader for a DataRow; keep the two mappings in step when columns change.
        /// </summary>
        private SystemConfigurationDetails ReadDataRow(DataRow dr)
        {
            SystemConfigurationDetails _systemConfigurationDetails = new SystemConfigurationDetails();
            _systemConfigurationDetails.SystemConfigurationId = Convert.ToString(dr[SystemConfigurationId]);
            _systemConfigurationDetails.SiteID = Convert.ToString(dr[SiteID]);
            _systemConfigurationDetails.Value = Convert.ToString(dr[Value]);
            _systemConfigurationDetails.DataState = DataState.Loaded;
            return _systemConfigurationDetails;
        }
        
        #endregion

    }
}
