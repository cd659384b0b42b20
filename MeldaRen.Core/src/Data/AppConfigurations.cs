/*
 * Manages configuration areas, which hold an application id, name, parent area and category, plus
 * the lookups that relate to them, through stored procedures on the inherited BaseDataObject. Each
 * method resets the object's parameters, sets its inputs, then runs a procedure in one of three
 * ways: a status call reported as a bool, a data reader mapped row by row, or ExecuteDataTable,
 * whose rows are mapped after the table has loaded. List methods return an empty list when nothing
 * matches. GetAreas also records a file location for the application through
 * CurrentFileLocationForModule after building its list.
 */
using System;
using System.Collections.Generic;
using System.Data;

using MeldaRen.Core.Buisness;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// The constructors only forward connection details to the base class; the parameterless one
    /// uses DatabasePrefix.System.
    /// </summary>
    internal class AppConfigurations : BaseDataObject
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public AppConfigurations()
            : base(DatabasePrefix.System)
        { }

        /// <summary>
        /// Constructor used to build DataHelper with specific database parameters
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="useTrustedSecurity"></param>
        /// <param name="applicationName"></param>
        public AppConfigurations(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        { }

        /// <summary>
        /// Constructor used to build DataHelper with specific database parameters
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        public AppConfigurations(string dbName, string serverName, string userId, string password)
            : base(dbName, serverName, userId, password)
        { }

        /// <summary>
        /// Constructor used to build DataHelper with specific database parameters
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        public AppConfigurations(string dbName, string serverName)
            : base(dbName, serverName)
        { }

        /// <summary>
        /// Inserts an area and reports success only. The integer filled by the call is discarded,
        /// while InsertNewAppConfiguration runs the same procedure and returns the id read from its
        /// result set.
        /// </summary>
        public bool InsertAppConfiguration(AppConfiguration appConfiguration)
        {
            ResetParameters();

            SetInputParameter("@ApplicationID", SqlDbType.NVarChar, appConfiguration.ApplicationId);
            SetInputParameter("@Name", SqlDbType.NVarChar, appConfiguration.Name);
            SetInputParameter("@ParentArea", SqlDbType.Int, appConfiguration.ParentArea);
            SetInputParameter("@Category", SqlDbType.NVarChar, appConfiguration.Category);

            int areaId = -1;
            ReturnValue result = ExecuteStoredProc("GCUSP_InsertAppConfiguration", ref areaId);

            return result == ReturnValue.Success;
        }

        /// <summary>
        /// Runs the same insert procedure through the reader overload and returns the AreaId column
        /// of the result. It returns 0 when no row comes back, and the last row's value if several
        /// rows do.
        /// </summary>
        public int InsertNewAppConfiguration(AppConfiguration appConfiguration)
        {
            ResetParameters();

            SetInputParameter("@ApplicationID", SqlDbType.NVarChar, appConfiguration.ApplicationId);
            SetInputParameter("@Name", SqlDbType.NVarChar, appConfiguration.Name);
            SetInputParameter("@ParentArea", SqlDbType.Int, appConfiguration.ParentArea);
            SetInputParameter("@Category", SqlDbType.NVarChar, appConfiguration.Category);

            int areaId = 0;
            // The using block disposes the reader; int.Parse throws if AreaId is null or not numeric.
            using (var dataReader = ExecuteStoredProc("GCUSP_InsertAppConfiguration"))
            {
                while (dataReader.Read())
                    areaId = int.Parse(dataReader["AreaId"].ToString());
            }

            return areaId;
        }

        /// <summary>
        /// Lists the areas in a category, one new AppConfiguration per row.
        /// </summary>
        public List<AppConfiguration> GetAppConfigurationsByCategory(string category)
        {
            ResetParameters();
            SetInputParameter("@Category", SqlDbType.NVarChar, category);

            var dataReader = ExecuteStoredProc("GCUSP_SelectAppConfigurationsByCategory");

            List<AppConfiguration> returnList = new List<AppConfiguration>();

            while(dataReader.Read())
            {
                AppConfiguration newItem = new AppConfiguration();

                newItem.ApplicationId = dataReader["ApplicationID"].ToString();
                // Convert.ToInt32 throws if AreaID or ParentArea is DBNull, while the text columns
                // turn DBNull into an empty string.
                newItem.AreaId = Convert.ToInt32(dataReader["AreaID"]);
                newItem.Name = dataReader["Name"].ToString();
                newItem.ParentArea = Convert.ToInt32(dataReader["ParentArea"]);
                newItem.Category = dataReader["Category"].ToString();

                returnList.Add(newItem);
            }

            dataReader.Close();

            return returnList;
        }

        /// <summary>
        /// Same mapping as GetAppConfigurationsByCategory, narrowed by application id as well.
        /// </summary>
        public List<AppConfiguration> GetAppConfigurationsByCategoryAndApplicationId(string category, string applicationId)
        {
            ResetParameters();
            SetInputParameter("@Category", SqlDbType.NVarChar, category);
            SetInputParameter("@ApplicationID", SqlDbType.NVarChar, applicationId);

            var dataReader = ExecuteStoredProc("GCUSP_GetAppConfigByCategoryAndAppId");

            List<AppConfiguration> returnList = new List<AppConfiguration>();

            while(dataReader.Read())
            {
                AppConfiguration newItem = new AppConfiguration();

                newItem.ApplicationId = dataReader["ApplicationID"].ToString();
                newItem.AreaId = Convert.ToInt32(dataReader["AreaID"]);
                newItem.Name = dataReader["Name"].ToString();
                newItem.ParentArea = Convert.ToInt32(dataReader["ParentArea"]);
                newItem.Category = dataReader["Category"].ToString();

                returnList.Add(newItem);
            }

            dataReader.Close();

            return returnList;
        }
        /// <summary>
        /// Returns a new, unfilled AppConfiguration rather than null when no area has this id; with
        /// several rows, the last row's values remain.
        /// </summary>
        public AppConfiguration GetAppConfigurationByAreaId(int areaId)
        {
            ResetParameters();
            SetInputParameter("@AreaID", SqlDbType.Int, areaId);

            var dataReader = ExecuteStoredProc("GCUSP_GetAppConfigurationByAreaId");

            AppConfiguration newItem = new AppConfiguration();
            while(dataReader.Read())
            {
                newItem.ApplicationId = dataReader["ApplicationID"].ToString();
                newItem.AreaId = Convert.ToInt32(dataReader["AreaID"]);
                newItem.Name = dataReader["Name"].ToString();
                newItem.ParentArea = Convert.ToInt32(dataReader["ParentArea"]);
                newItem.Category = dataReader["Category"].ToString();

            }

            dataReader.Close();

            return newItem;
        }
        /// <summary>
        /// Lists every area of an application id. One variable is reused, but it gets a new object
        /// on each row, so the list entries are distinct.
        /// </summary>
        public List<AppConfiguration> GetAppConfigurationByApplicationId(string applicationId)
        {
            ResetParameters();
            SetInputParameter("@ApplicationID", SqlDbType.NVarChar, applicationId);

            var dataReader = ExecuteStoredProc("GCUSP_GetAppConfigurationsByApplicationId");

            AppConfiguration newItem;

            List<AppConfiguration> returnList = new List<AppConfiguration>();

            while(dataReader.Read())
            {
                newItem = new AppConfiguration();

                newItem.ApplicationId = dataReader["ApplicationID"].ToString();
                newItem.AreaId = Convert.ToInt32(dataReader["AreaID"]);
                newItem.Name = dataReader["Name"].ToString();
                newItem.ParentArea = Convert.ToInt32(dataReader["ParentArea"]);
                newItem.Category = dataReader["Category"].ToString();

                returnList.Add(newItem);
            }

            dataReader.Close();

            return returnList;
        }
        /// <summary>
        /// Rewrites all four fields of the area identified by areaId and returns whether the call
        /// reported Success.
        /// </summary>
        public bool UpdateAppConfiguration(
            int areaId,
            string applicationId,
            string name,
            int parentArea,
            string category)
        {
            ResetParameters();
            SetInputParameter("@AreaID", SqlDbType.Int, areaId);
            SetInputParameter("@ApplicationID", SqlDbType.NVarChar, applicationId);
            SetInputParameter("@Name", SqlDbType.NVarChar, name);
            SetInputParameter("@ParentArea", SqlDbType.Int, parentArea);
            SetInputParameter("@Category", SqlDbType.NVarChar, category);

            int returnValue = -1;
            ReturnValue result = ExecuteStoredProc("GCUSP_UpdateAppConfiguration", ref returnValue);

            return result == ReturnValue.Success;
        }

        /// <summary>
        /// Deletes an area by its id and reports success from the returned status only.
        /// </summary>
        public bool DeleteAppConfiguration(int areaId)
        {

            ResetParameters();
            SetInputParameter("@AreaID", SqlDbType.Int, areaId);

            int returnValue = -1;
            ReturnValue result = ExecuteStoredProc("GCUSP_DeleteAppConfiguration", ref returnValue);

            return result == ReturnValue.Success;
        }

        /// <summary>
        /// Builds a lookup entry for each installed product from a DataTable: Value comes from the
        /// Name column, and the displayed Name comes from Description.
        /// </summary>
        public List<LookupType> GetInstalledProductsName()
        {
            this.ResetParameters();
            System.Data.DataTable dt = this.ExecuteDataTable("GCUSP_GetInstalledProductNames", CommandType.StoredProcedure);
            List<LookupType> AppList = new List<LookupType>();
            foreach (DataRow dr in dt.Rows) {
                var app = new LookupType();
                app.Value = dr["Name"].ToString();
                app.Name = (dr["Description"] != DBNull.Value) ? dr["Description"].ToString() : string.Empty;

                // Falls back to the product name when Description is null or empty. Example: Name
                // "X" with a NULL Description gives an entry whose Name and Value are both "X".
                app.Name = (string.IsNullOrEmpty(app.Name)) ? app.Value : app.Name;
                AppList.Add(app);
            }
            return AppList;
        }

       
        public List<string> GetProductAppIds(string productName)
        {
            this.ResetParameters();
            this.SetInputParameter("@ApplicationType", SqlDbType.VarChar, productName);
            System.Data.DataTable dt = this.ExecuteDataTable("GCUSP_GetProductAppIds", CommandType.StoredProcedure);
            List<string> AppIdsList = new List<string>();
            foreach (DataRow dr in dt.Rows) {
                AppIdsList.Add(dr["AppId"].ToString());
            }
            return AppIdsList;
        }

        /// <summary>
        /// Maps each configuration area of an application to an AppConfigArea.
        /// </summary>
        public List<AppConfigArea> GetAreas(string appId)
        {
            ResetParameters();
            SetInputParameter("@ApplicationID", SqlDbType.VarChar, appId);
            System.Data.DataTable dt = ExecuteDataTable("GCUSP_SelectApplicationConfigurationAreas", CommandType.StoredProcedure);

            List<AppConfigArea> appAreas = new List<AppConfigArea>();
            foreach (DataRow dr in dt.Rows)
            {
                int Id = Convert.ToInt32(dr["AreaId"]);
                string Name = Convert.ToString(dr["Name"]);
                // A missing Description becomes an empty string, but a missing HelpText stays
                // null, so only HelpText can come back null.
                string Description = string.Empty;
                string HelpText = null;

                if (dr["Description"] != DBNull.Value)
                    Description = dr["Description"].ToString();

                if (dr["HelpText"] != DBNull.Value)
                    HelpText = dr["HelpText"].ToString();

                // CanBeCopied is read without a DBNull check, and Convert.ToBoolean throws if the
                // column is null.
                bool CanBeCopied = Convert.ToBoolean(dr["CanBeCopied"]);

                appAreas.Add(new AppConfigArea() { Id = Id, Name = Name, Description=Description,HelpText=HelpText, CanBeCopied = CanBeCopied });
            }
            // Called only after every row has been mapped, passing this data object and the
            // application id. If this call throws, the list that was built is not returned.
            CurrentFileLocationForModule.Instance.WriteCurrentFileLocationToDatabase(this, appId);
            return appAreas;
        }

        /// <summary>
        /// Returns the LookupSqlCommandText of the first row for a lookup type, or null when no row
        /// exists. Returning from inside the using block still disposes the reader.
        /// Convert.ToString turns a DBNull text into an empty string, so null means no row, and an
        /// empty string means a row with no text.
        /// </summary>
        public string GetLookupProcedureName(int lookupTypeId)
        {
            ResetParameters();
            SetInputParameter("@LookupTypeID", SqlDbType.Int, lookupTypeId);

            using (var dataReader = ExecuteStoredProc("GCUSP_GetLookupTypeSql"))
            {
                if (dataReader.Read())
                {
                    return Convert.ToString(dataReader["LookupSqlCommandText"]);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a lookup type's rows as LookupType entries, with Description as Name and ID
        /// converted to a string as Value. Each entry is flagged IsReadFromLookupTypeDataTable, and
        /// the list is empty when there are no rows.
        /// </summary>
        public List<LookupType> GetLookupValues(int lookupTypeId)
        {
            ResetParameters();
            SetInputParameter("@LookupTypeID", SqlDbType.Int, lookupTypeId);
            var results = new List<LookupType>();

            using (var dataReader = ExecuteStoredProc("GCUSP_GetLookupTypeData"))
            {
                while (dataReader.Read())
                {
                    results.Add(
                        new LookupType()
                        {
                            Name = Convert.ToString(dataReader["Description"]),
                            Value = Convert.ToString(dataReader["ID"]),
                            IsReadFromLookupTypeDataTable = true
                        });
                }
            }

            return results;
        }

        /// <summary>
        /// Takes no inputs and returns the ID column of every row as a string, in the order the
        /// table holds them.
        /// </summary>
        public List<string> GetAllAppIds()
        {
            ResetParameters();

            List<string> appIds = new List<string>();
            DataTable dt = ExecuteDataTable("GCUSP_SelectApplicationIDs", CommandType.StoredProcedure);
            foreach (DataRow dr in dt.Rows)
            {
                appIds.Add(dr["ID"].ToString());
            }
            return appIds;
        }
    }
}
