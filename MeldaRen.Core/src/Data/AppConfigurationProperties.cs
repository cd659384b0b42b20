/*
 * Reads and writes application configuration properties through named stored procedures, mapping
 * each one to an AppConfigurationProperty. Every method follows the same order: ResetParameters,
 * then SetInputParameter for each input, then ExecuteStoredProc. Inputs are set on the inherited
 * base object rather than passed to the call, so the reset has to come first, and two calls must
 * not be interleaved on one instance. Write methods use the ExecuteStoredProc overload that fills
 * a ref int, and report only whether the returned ReturnValue equals Success. Read methods walk a
 * data reader, copy columns by name into objects, and close the reader before returning.
 */
using System;
using System.Collections.Generic;
using System.Data;

using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;
using System.Data.SqlClient;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Data access object for configuration properties. The constructors only forward connection
    /// details to BaseDataObject, and the parameterless one selects DatabasePrefix.System.
    /// </summary>
    internal class AppConfigurationProperties : BaseDataObject
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public AppConfigurationProperties()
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
        public AppConfigurationProperties(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        { }

        /// <summary>
        /// Constructor used to build DataHelper with specific database parameters
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        public AppConfigurationProperties(string dbName, string serverName, string userId, string password)
            : base(dbName, serverName, userId, password)
        { }

        /// <summary>
        /// Constructor used to build DataHelper with specific database parameters
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        public AppConfigurationProperties(string dbName, string serverName)
            : base(dbName, serverName)
        { }

        /// <summary>
        /// Inserts one property using the fields of the given object. Unlike the update methods,
        /// SiteId is passed as it stands, so a null SiteId is not turned into an empty string here.
        /// </summary>
        public bool InsertAppConfigurationProperties(AppConfigurationProperty appConfigurationProperty)
        {
            ResetParameters();

            SetInputParameter("@AreaID", SqlDbType.Int, appConfigurationProperty.AreaId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, appConfigurationProperty.SiteId);
            SetInputParameter("@PropertyKey", SqlDbType.NVarChar, appConfigurationProperty.PropertyKey);
            SetInputParameter("@PropertyValue", SqlDbType.NVarChar, appConfigurationProperty.PropertyValue);
            SetInputParameter("@PropertyGroup", SqlDbType.Int, appConfigurationProperty.PropertyGroup);
            // The boolean is sent as bit 1 for true and 0 for false.
            SetInputParameter("@IsPrivate", SqlDbType.Bit, appConfigurationProperty.IsPrivate ? 1 : 0);

            // The ExecuteStoredProc overload needs this integer, but its value is never read
            // afterwards; only the ReturnValue decides the bool result.
            int returnValue = -1;
            ReturnValue result = ExecuteStoredProc("GCUSP_InsertAppConfigurationProperty", ref returnValue);

            return result == ReturnValue.Success;
        }

        public bool UpdateAppConfigurationProperties(
            int areaId,
	        string siteId,
            string propertyKey,
            string propertyValue,
            int propertyGroup)
        {
            return UpdateAppConfigurationProperties(areaId, siteId, propertyKey, propertyValue, propertyGroup, false);
        }

        public bool UpdateAppConfigurationProperties(
            int areaId,
	        string siteId,
            string propertyKey,
            string propertyValue,
            int propertyGroup,
            bool privateOnly)
        {

            ResetParameters();
            SetInputParameter("@AreaID", SqlDbType.Int, areaId);
            // A null or empty siteId is sent as an empty string, so null and "" reach the
            // procedure as the same value.
            SetInputParameter("@SiteID", SqlDbType.NVarChar, string.IsNullOrEmpty(siteId) ? "" : siteId);
            SetInputParameter("@PropertyKey", SqlDbType.NVarChar, propertyKey);
            SetInputParameter("@PropertyValue", SqlDbType.NVarChar, propertyValue);
            SetInputParameter("@PropertyGroup", SqlDbType.Int, propertyGroup);
            SetInputParameter("@IsPrivate", SqlDbType.Bit, privateOnly ? 1 : 0);

            int returnValue = -1;
            ReturnValue result = ExecuteStoredProc("GCUSP_UpdateAppConfigurationProperties", ref returnValue);

            return result == ReturnValue.Success;
        }

        public bool UpdateAppConfigurationProperties(
            int areaId,
	        string siteId,
            string propertyKey,
            string propertyValue,
            int propertyGroup,
            string description,
	        string helpText,
	        string propertyKeyTypeName)
        {

            ResetParameters();
            SetInputParameter("@AreaID", SqlDbType.Int, areaId);
            SetInputParameter("@SiteId", SqlDbType.NVarChar, string.IsNullOrEmpty(siteId) ? "" : siteId);
            SetInputParameter("@PropertyKey", SqlDbType.NVarChar, propertyKey);
            SetInputParameter("@PropertyValue", SqlDbType.NVarChar, propertyValue);
            SetInputParameter("@PropertyGroup", SqlDbType.Int, propertyGroup);
            // @ForceUpdate is always 1, and no parameter of this method can change it.
            SetInputParameter("@ForceUpdate", SqlDbType.Int, 1);
	        SetInputParameter("@Description",SqlDbType.NVarChar, description);
	        SetInputParameter("@HelpText",SqlDbType.NVarChar, helpText);
            SetInputParameter("@PropertyKeyTypeName", SqlDbType.NVarChar, propertyKeyTypeName);

            int returnValue = -1;
            ReturnValue result = ExecuteStoredProc("GCUSP_InsertUpdateAppConfigProperties", ref returnValue);

            return result == ReturnValue.Success;
        }

        /// <summary>
        /// Deletes the property that matches the area, key and group; no site id is passed.
        /// </summary>
        public bool DeleteAppConfigurationProperty(int areaId, string propertyKey, int propertyGroup)
        {

            ResetParameters();
            SetInputParameter("@AreaID", SqlDbType.Int, areaId);
            SetInputParameter("@PropertyKey", SqlDbType.NVarChar, propertyKey);
            SetInputParameter("@PropertyGroup", SqlDbType.Int, propertyGroup);

            int returnValue = -1;
            ReturnValue result = ExecuteStoredProc("GCUSP_DeleteAppConfigurationProperty", ref returnValue);

            return result == ReturnValue.Success;
        }

        /// <summary>
        /// Deletes every property of one area, given only its id, and returns whether the call
        /// reported Success.
        /// </summary>
        public bool DeleteAppConfigurationPropertiesForArea(int areaId)
        {

            ResetParameters();
            SetInputParameter("@AreaID", SqlDbType.Int, areaId);

            int returnValue = -1;
            ReturnValue result = ExecuteStoredProc("GCUSP_DeleteAppConfigurationPropertiesForArea", ref returnValue);

            return result == ReturnValue.Success;
        }

        /// <summary>
        /// Returns the property for an area, key and group. The object is created before reading,
        /// so when no row matches, the caller gets a new, unfilled AppConfigurationProperty rather
        /// than null.
        /// </summary>
        public AppConfigurationProperty GetAppConfigurationProperty(int areaId, string propertyKey, int propertyGroup)
        {
            ResetParameters();
            SetInputParameter("@AreaID", SqlDbType.Int, areaId);
            SetInputParameter("@PropertyKey", SqlDbType.NVarChar, propertyKey);
            SetInputParameter("@PropertyGroup", SqlDbType.Int, propertyGroup);

            var dataReader = ExecuteStoredProc("GCUSP_SelectAppConfigurationProperty");

            AppConfigurationProperty appConfigurationProperty = new AppConfigurationProperty();

            // When several rows come back, each one overwrites the fields, so the last row's
            // values are returned. Only the five core columns are read; metadata such as HelpText
            // is left unset.
            while(dataReader.Read())
            {
                // Convert.ToInt32 throws if AreaID or PropertyGroup is DBNull, while ToString on a
                // DBNull text column yields an empty string.
                appConfigurationProperty.AreaId = Convert.ToInt32(dataReader["AreaID"]);
                appConfigurationProperty.SiteId = dataReader["SiteID"].ToString();
                appConfigurationProperty.PropertyKey = dataReader["PropertyKey"].ToString();
                appConfigurationProperty.PropertyValue = dataReader["PropertyValue"].ToString();
                appConfigurationProperty.PropertyGroup = Convert.ToInt32(dataReader["PropertyGroup"]);

            }

            dataReader.Close();

            return appConfigurationProperty;
        }

        /// <summary>
        /// Same mapping as GetAppConfigurationProperty, but keyed by site id instead of property
        /// group. siteID is passed unchanged, without the null-to-empty conversion that the update
        /// methods apply.
        /// </summary>
        public AppConfigurationProperty GetAppConfigurationPropertyForSiteOrDefault(int areaId, string propertyKey, string siteID)
        {
            ResetParameters();
            SetInputParameter("@AreaID", SqlDbType.Int, areaId);
            SetInputParameter("@PropertyKey", SqlDbType.NVarChar, propertyKey);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteID);

            SqlDataReader dataReader = ExecuteStoredProc("GCUSP_SelectAppConfigurationPropertyForSiteOrDefault");

            AppConfigurationProperty appConfigurationProperty = new AppConfigurationProperty();

            // With no rows, a new, unfilled object is returned. With several rows, the last row
            // wins.
            while (dataReader.Read())
            {
                appConfigurationProperty.AreaId = Convert.ToInt32(dataReader["AreaID"]);
                appConfigurationProperty.SiteId = dataReader["SiteID"].ToString();
                appConfigurationProperty.PropertyKey = dataReader["PropertyKey"].ToString();
                appConfigurationProperty.PropertyValue = dataReader["PropertyValue"].ToString();
                appConfigurationProperty.PropertyGroup = Convert.ToInt32(dataReader["PropertyGroup"]);

            }

            dataReader.Close();

            return appConfigurationProperty;
        }

        public AppConfigurationProperty GetAppConfigurationProperty(string areaName, string propertyKey, int propertyGroup, string appId, string appCategory)
        {
            ResetParameters();
            SetInputParameter("@AppId", SqlDbType.NVarChar, appId);
            SetInputParameter("@PropertyKey", SqlDbType.NVarChar, propertyKey);
            SetInputParameter("@AppCategory", SqlDbType.NVarChar, appCategory);
            SetInputParameter("@AreaName", SqlDbType.NVarChar, areaName);
            SetInputParameter("@PropertyGroupId", SqlDbType.Int, propertyGroup);

            var dataReader = ExecuteStoredProc("GCUSP_GetAppConfigurationProperty");

            AppConfigurationProperty appConfigurationProperty = new AppConfigurationProperty();

            // It behaves the same as the other single-property reads on zero or many rows: an
            // unfilled object in the first case, the last row in the second.
            while (dataReader.Read())
            {
                appConfigurationProperty.AreaId = Convert.ToInt32(dataReader["AreaID"]);
                appConfigurationProperty.SiteId = dataReader["SiteID"].ToString();
                appConfigurationProperty.PropertyKey = dataReader["PropertyKey"].ToString();
                appConfigurationProperty.PropertyValue = dataReader["PropertyValue"].ToString();
                appConfigurationProperty.PropertyGroup = Convert.ToInt32(dataReader["PropertyGroup"]);

            }

            dataReader.Close();

            return appConfigurationProperty;
        }

        /// <summary>
        /// Returns every property for the named area, application id and category, with one object
        /// per row. It returns an empty list when nothing matches, and only the five core columns
        /// are filled.
        /// </summary>
        public List<AppConfigurationProperty> GetAppConfigurationProperties(string areaName, string appId, string appCategory)
        {
            ResetParameters();
            SetInputParameter("@AppId", SqlDbType.NVarChar, appId);
            SetInputParameter("@AppCategory", SqlDbType.NVarChar, appCategory);
            SetInputParameter("@AreaName", SqlDbType.NVarChar, areaName);

            var dataReader = ExecuteStoredProc("GCUSP_GetAppConfigurationProperties");

            List<AppConfigurationProperty> returnValue = new List<AppConfigurationProperty>();

            while (dataReader.Read())
            {
                // A new instance is made for each row. Reusing a single instance would fill the
                // list with the same reference, so every entry would hold the last row's values.
                AppConfigurationProperty appConfigurationProperty = new AppConfigurationProperty();

                appConfigurationProperty.AreaId = Convert.ToInt32(dataReader["AreaID"]);
                appConfigurationProperty.SiteId = dataReader["SiteID"].ToString();
                appConfigurationProperty.PropertyKey = dataReader["PropertyKey"].ToString();
                appConfigurationProperty.PropertyValue = dataReader["PropertyValue"].ToString();
                appConfigurationProperty.PropertyGroup = Convert.ToInt32(dataReader["PropertyGroup"]);

                returnValue.Add(appConfigurationProperty);
            }

            dataReader.Close();

            return returnValue;
        }

        /// <summary>
        /// Shorthand that returns only the area's properties whose IsPrivate is false.
        /// </summary>
        public List<AppConfigurationProperty> GetAppConfigurationPropertyByArea(int areaId)
        {
            return GetAppConfigurationPropertyByArea(areaId, false);
        }

        public List<AppConfigurationProperty> GetAppConfigurationPropertyByArea(int areaId, bool privateOnly)
        {
            ResetParameters();
            SetInputParameter("@AreaID", SqlDbType.Int, areaId);

            var dataReader = ExecuteStoredProc("GCUSP_SelectAppConfigurationPropertyByArea");

            List<AppConfigurationProperty> returnValue = new List<AppConfigurationProperty>();

            while(dataReader.Read())
            {
                // The five core columns are required. The optional columns below are read only
                // when they are not DBNull, so a null column leaves that member at the value a new
                // AppConfigurationProperty has.
                AppConfigurationProperty appConfigurationProperty = new AppConfigurationProperty()
                {
                    AreaId = Convert.ToInt32(dataReader["AreaID"]),
                    PropertyGroup = Convert.ToInt32(dataReader["PropertyGroup"]),
                    PropertyKey = dataReader["PropertyKey"].ToString(),
                    PropertyValue = dataReader["PropertyValue"].ToString(),
                    SiteId = dataReader["SiteID"].ToString()
                };

                if (dataReader["DisplayTypeName"] != DBNull.Value)
                {
                    appConfigurationProperty.DisplayTypeName = dataReader["DisplayTypeName"].ToString();
                }

                if (dataReader["HelpText"] != DBNull.Value)
                {
                    appConfigurationProperty.HelpText = dataReader["HelpText"].ToString();
                }

                if (dataReader["LookupTypeID"] != DBNull.Value)
                {
                    appConfigurationProperty.LookupTypeId = Convert.ToInt32(dataReader["LookupTypeID"]);
                }

                if (dataReader["Description"] != DBNull.Value)
                {
                    appConfigurationProperty.Description = dataReader["Description"].ToString();
                }

                if (dataReader["Regex"] != DBNull.Value)
                {
                    appConfigurationProperty.Regex = dataReader["Regex"].ToString();
                }

                // The KeyTypeName column fills PropertyKeyTypeName, whose name differs from the
                // column's.
                if (dataReader["KeyTypeName"] != DBNull.Value)
                {
                    appConfigurationProperty.PropertyKeyTypeName = dataReader["KeyTypeName"].ToString();
                }

                if (dataReader["KeyTypeName"] != DBNull.Value)
                {
                    appConfigurationProperty.PropertyKeyTypeName = dataReader["KeyTypeName"].ToString();
                }

                if (dataReader["KeyTypeDescription"] != DBNull.Value)
                {
                    appConfigurationProperty.PropertyKeyTypeDescription = dataReader["KeyTypeDescription"].ToString();
                }

                if (dataReader["CanVaryBySite"] != DBNull.Value)
                {
                    appConfigurationProperty.CanVaryBySite = Convert.ToBoolean(dataReader["CanVaryBySite"]);
                }

                // The AllowsDuplicates column is mapped to AllowDuplicate.
                if (dataReader["AllowsDuplicates"] != DBNull.Value)
                {
                    appConfigurationProperty.AllowDuplicate = Convert.ToBoolean(dataReader["AllowsDuplicates"]);
                }

                if (dataReader["PropertyKeyTypeId"] != DBNull.Value)
                {
                    appConfigurationProperty.PropertyKeyTypeId = Convert.ToInt32(dataReader["PropertyKeyTypeId"]);
                }

                // This is the only optional column whose null case assigns a value.
                if (dataReader["IsBlankPermitted"] != DBNull.Value)
                {
                    appConfigurationProperty.IsBlankPermitted = Convert.ToBoolean(dataReader["IsBlankPermitted"]);
                }
                else
                {
                    //Assume if no global rule is set up that a blank value is permitted
                    appConfigurationProperty.IsBlankPermitted = true;
                }

                // AdminOnly is true only when the role name equals the fixed string exactly, as an
                // ordinal, case-sensitive match; any other name gives false, and a null leaves it
                // unset.
                if (dataReader["PermissionRequiredSSRoleName"] != DBNull.Value)
                {
                    appConfigurationProperty.AdminOnly = Convert.ToString(dataReader["PermissionRequiredSSRoleName"]) == "GMCAdmin";
                }

                // The column is read as an integer, and only the value 1 counts as private; 0, or
                // any other number, gives false.
                if (dataReader["IsPrivate"] != DBNull.Value)
                {
                    appConfigurationProperty.IsPrivate = Convert.ToInt32(dataReader["IsPrivate"]) == 1;
                }

                // The row is added only when its final IsPrivate equals privateOnly. A row that is
                // skipped has still been fully mapped.
                if (appConfigurationProperty.IsPrivate == privateOnly)

                    returnValue.Add(appConfigurationProperty);
            }

            dataReader.Close();

            return returnValue;
        }
    }
}
