/*
 * Inserts and reads Application records, each with an id, description, type and version, through
 * stored procedures on the inherited BaseDataObject. It keeps the same order of resetting
 * parameters, setting inputs and then executing. Reads map reader rows by column name and close
 * the reader before returning. GetApplicationById also records a file location through
 * CurrentFileLocationForModule.
 */
using System;
using System.Collections.Generic;
using System.Data;

using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// The constructors only forward connection details to the base class; the parameterless one
    /// uses DatabasePrefix.System.
    /// </summary>
    internal class Applications : BaseDataObject
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public Applications()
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
        public Applications(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        { }

        /// <summary>
        /// Constructor used to build DataHelper with specific database parameters
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        public Applications(string dbName, string serverName, string userId, string password)
            : base(dbName, serverName, userId, password)
        { }

        /// <summary>
        /// Constructor used to build DataHelper with specific database parameters
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        public Applications(string dbName, string serverName)
            : base(dbName, serverName)
        { }

        /// <summary>
        /// Inserts an application from the given object's four fields. It returns true only when
        /// the call's status is Success, and the integer the call fills is not used.
        /// </summary>
        public bool InsertApplication(Application application)
        {
            ResetParameters();

            SetInputParameter("@ID", SqlDbType.NVarChar, application.Id);
            SetInputParameter("@Description", SqlDbType.NVarChar, application.Description);
            SetInputParameter("@ApplicationType", SqlDbType.NVarChar, application.ApplicationType);
            SetInputParameter("@Version", SqlDbType.NVarChar, application.Version);

            int returnValue = -1;
            ReturnValue result = ExecuteStoredProc("GCUSP_InsertApplication", ref returnValue);

            return result == ReturnValue.Success;
        }

        public List<Application> GetAppConfigurationsByApplicationType(string category)
        {
            ResetParameters();
            SetInputParameter("@ApplicationType", SqlDbType.NVarChar, category);

            var dataReader = ExecuteStoredProc("GCUSP_GetApplicationsByType");

            List<Application> returnList = new List<Application>();

            while (dataReader.Read())
            {
                Application newItem = new Application();

                newItem.Id = dataReader["ID"].ToString();
                newItem.Description = dataReader["Description"].ToString();
                newItem.ApplicationType = dataReader["ApplicationType"].ToString();
                newItem.Version = dataReader["Version"].ToString();

                returnList.Add(newItem);
            }

            dataReader.Close();

            return returnList;
        }

        public Application GetApplicationById(string applicationId)
        {
            ResetParameters();
            SetInputParameter("@ApplicationID", SqlDbType.NVarChar, applicationId);

            var dataReader = ExecuteStoredProc("GCUSP_GetApplicationsById");

            // Starting from null means a missing application returns null, unlike the
            // AppConfiguration lookups, which return an unfilled object. With several rows, the
            // last row wins.
            Application newItem = null;
            while (dataReader.Read())
            {
                newItem = new Application();

                newItem.Id = dataReader["ID"].ToString();
                newItem.Description = dataReader["Description"].ToString();
                newItem.ApplicationType = dataReader["ApplicationType"].ToString();
                newItem.Version = dataReader["Version"].ToString();
            }

            dataReader.Close();
            // Runs after the reader is closed, whether or not a row was found, and passes this
            // data object and the requested id.
            CurrentFileLocationForModule.Instance.WriteCurrentFileLocationToDatabase(this, applicationId);
            return newItem;
        }
    }
}
