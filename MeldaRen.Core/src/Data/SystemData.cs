/*
 * Reads a list of system data items and records where an application module's file lives, each
 * through a stored procedure on the database chosen by the constructor that built the object.
 * GetSystemData runs its procedure with an output type and flattens the "Item" column of the
 * returned table into strings. SetModuleFileLocation writes the module, app id, host, location and
 * version values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;


namespace MeldaRen.Core.Data
{
    public class SystemData : BaseDataObject, ISystemData
    {
        public SystemData()
        { }

        public SystemData(BaseDataObject baseDataObject)
            : base(baseDataObject)
        { }

        public SystemData(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        { }
                

        /// <summary>
        /// Uses OutputType.None, cast to its integer value, as the default output type.
        /// </summary>
        public List<string> GetSystemData()
        {
            return GetSystemData((int)OutputType.None);
        }

        public List<string> GetSystemData(int outputType)
        {
            List<string> DataList = new List<string>();

            ResetParameters();

            SetInputParameter("@OutputType", SqlDbType.Int, outputType);

            DataTable dataTable = ExecuteDataTable("GCUSP_GetSystemData", CommandType.StoredProcedure);

            // A null table gives an empty list rather than null. Rows are added in the order the
            // procedure returned them.
            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    DataList.Add(Convert.ToString(row["Item"]));
                }
            }

            return DataList;
        }

        /// <summary>
        /// Used when update the sales client.
        /// Updates the file location and version number on the database.
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="appId"></param>
        /// <param name="hostName"></param>
        /// <param name="fileLocation"></param>
        /// <param name="versionNumber"></param>
        internal void SetModuleFileLocation(string moduleName, string appId, string hostName, string fileLocation, string versionNumber)
        {
            // Lengths are 25 for module name and app id and 255 for host, location and version.
            // Nothing is caught here, so a database failure reaches the caller.
            ResetParameters();
            SetInputParameter("@ModuleName", SqlDbType.NVarChar, 25, moduleName);
            SetInputParameter("@AppId", SqlDbType.NVarChar, 25, appId);
            SetInputParameter("@HostName", SqlDbType.NVarChar, 255, hostName);
            SetInputParameter("@Location", SqlDbType.NVarChar, 255, fileLocation);
            SetInputParameter("@VersionNumber", SqlDbType.NVarChar, 255, versionNumber);
            ExecuteNonQuery("GCUSP_SetAppModuleFileLocation");
        }

    }
}
