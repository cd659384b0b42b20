using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using Microsoft.Deployment.WindowsInstaller;

namespace Meldaren.Common.Installer
{
    public class SqlInstaller : ISqlInstaller
    {
        private const string DatabaseVersion = "Version";

        private const string SHARED_DATABASE = "Shared";

        private const string DATE_FORMAT = "yyyy-MM-dd HH:mm";

        internal SqlConnectionStringBuilder sqlConnectionString;
        internal string dbprefix;
        internal string sqlserver;
        internal string dbuser;
        internal string dbpassword;
        internal string productVersion;
        internal string srciptsDirPath;
        internal string fullDatabaseName;
        internal string dbName;

        public IInstallerSession InstallerSession { get; set; }

        private bool _dbIsSingleDatabase;
        private CustomActionData _customActionData;


        /// <summary>
        /// Initializes a new instance of the <see cref="SqlInstaller"/> class.
        /// </summary>
        /// <param name="session">The installer session.</param>
        /// <param name="dbName">Database of the Installation Database referenced by the InstallerSession.</param>
        public SqlInstaller(IInstallerSession session, string dbName)
        {
            this.InstallerSession = session;
            this.dbName = dbName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlInstaller"/> class.
        /// </summary>
        /// <param name="session">The installer session.</param>
        /// <param name="initialize">if set to <c>true</c> [initialize].</param>
        /// <param name="dbName">Database of the Installation Database referenced by the InstallerSession.</param>
        public SqlInstaller(IInstallerSession session, bool initialize, string dbName) : this(session, dbName)
        {
            if (initialize)
            {
                Initializer(this.InstallerSession);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlInstaller"/> class.
        /// </summary>
        /// <param name="session">The session.</param>
        ///  <param name="dbName">Database of the Installation Database referenced by the InstallerSession.</param>
        public SqlInstaller(Session session, CustomActionData customActionData, string dbName)
        {
            // InstallerSession is always null at this point, so this wraps the MSI session.
            this.InstallerSession = this.InstallerSession ?? new InstallerSession(session);
            _customActionData = customActionData;
            this.dbName = dbName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlInstaller"/> class.
        /// </summary>
        /// <param name="session">The session.</param>
        ///  <param name="dbName">Database of the Installation Database referenced by the InstallerSession.</param>
        ///  <param name="initialize">if set to <c>true</c> [initialize].</param>
        public SqlInstaller(Session session, CustomActionData customActionData, bool initialize, string dbName) : this(session, customActionData, dbName)
        {
            this.InstallerSession = this.InstallerSession ?? new InstallerSession(session);

            if (initialize)
            {
                Initializer(customActionData);
            }
        }

        /// <summary>
        /// Initializers the specified session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <exception cref="ArgumentNullException">will throw exeption if session is null</exception>
        public void Initializer(IInstallerSession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            // get the properties to configure values
            bool.TryParse(session.GetInstallerPropertyValue("DBISSINGLEDATABASE"), out _dbIsSingleDatabase);
            dbprefix = session.GetInstallerPropertyValue("DBPREFIX");
            sqlserver = session.GetInstallerPropertyValue("SQLSERVER");
            dbuser = session.GetInstallerPropertyValue("DBUSER");
            dbpassword = session.GetInstallerPropertyValue("DBPASSWORD");
            productVersion = session.GetInstallerPropertyValue("ProductVersion");

            // Scripts are expected in a "Scripts" folder next to the installer package that
            // OriginalDatabase points to. Path.Combine throws if that property yields a null
            // directory.
            var directoryText = Path.GetDirectoryName(session.GetInstallerPropertyValue("OriginalDatabase"));
            srciptsDirPath = Path.Combine(directoryText, "Scripts");

            // In single-database mode every logical database maps to the prefix itself. Otherwise
            // the name is "prefix_dbName".
            fullDatabaseName = _dbIsSingleDatabase ? dbprefix : string.Format("{0}_{1}", dbprefix, this.dbName);
            sqlConnectionString = GetConnectionString(dbprefix, this.dbName, sqlserver, dbuser, dbpassword);
        }

        /// <summary>
        /// Initializers from the specified custom action data.
        /// </summary>
        /// <param name="customActionData">The custom action data.</param>
        /// <exception cref="ArgumentNullException">will throw exeption if customActionData is null</exception>
        public void Initializer(CustomActionData customActionData)
        {
            if (customActionData == null)
            {
                throw new ArgumentNullException("customActionData");
            }

            dbprefix = ReadFromCustomActionData(customActionData, "databasename");
            sqlserver = ReadFromCustomActionData(customActionData, "datasource");
            dbuser = ReadFromCustomActionData(customActionData, "dbUser");
            dbpassword = ReadFromCustomActionData(customActionData, "dbPassword");
            productVersion = ReadFromCustomActionData(customActionData, "ProductVersion");
            // The custom-action path always uses the "prefix_dbName" form. _dbIsSingleDatabase
            // keeps its default of false here, so single-database mode is not read from this data.
            fullDatabaseName = string.Format("{0}_{1}", dbprefix, this.dbName);
            sqlConnectionString = GetConnectionString(dbprefix, this.dbName, sqlserver, dbuser, dbpassword);
        }

        /// <summary>
        /// Reads from custom action data.
        /// </summary>
        /// <param name="customActionData">The custom action data.</param>
        /// <param name="customActionKey">The custom action key.</param>
        /// <returns>returns value</returns>
        private string ReadFromCustomActionData(CustomActionData customActionData, string customActionKey)
        {
            var value = string.Empty;
            if (customActionData.ContainsKey(customActionKey))
            {
                value = customActionData[customActionKey];
            }
            else
            {
                // Every key is mandatory. A missing key stops initialisation, while an empty value
                // is accepted.
                throw new InvalidOperationException(string.Format("Setting {0} not found in custom action data", customActionKey));
            }

            return value;
        }

        /// <summary>
        /// Gets the database version.
        /// </summary>
        /// <param name="appName">Name of the app.</param>
        /// <returns>the db version</returns>
        public string GetDatabaseVersion(string appName)
        {
            sqlConnectionString.InitialCatalog = fullDatabaseName;

            return GetDatabaseVersion(appName, fullDatabaseName, sqlConnectionString.ConnectionString);
        }

        /// <summary>
        /// Gets the database version.
        /// </summary>
        /// <param name="appName">Name of the app.</param>
        /// <param name="useSharedDatabaseForVersioning">if set to <c>true</c> [use shared database for versioning].</param>
        /// <returns>the version string</returns>
        public string GetDatabaseVersion(string appName, bool useSharedDatabaseForVersioning)
        {
            if (useSharedDatabaseForVersioning)
            {
                var databaseName = string.Format("{0}_{1}", dbprefix, SHARED_DATABASE);
                SqlConnectionStringBuilder connectionString = GetConnectionString(dbprefix, SHARED_DATABASE, sqlserver, dbuser, dbpassword);
                return GetDatabaseVersion(appName, databaseName, connectionString.ConnectionString);
            }

            return GetDatabaseVersion(appName);
        }

        /// <summary>
        /// Gets the database version.
        /// </summary>
        /// <param name="appName">Name of the app.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>the db version</returns>
        private string GetDatabaseVersion(string appName, string databaseName, string connectionString)
        {
            InstallerSession.Log("Custom Action: Fetching database Version.");

            // Versions are read only after the target is known to exist. A missing database means
            // a first install and returns an empty string. In single-database mode this check is
            // skipped.
            if (!_dbIsSingleDatabase && !DatabaseExists(databaseName))
            {
                InstallerSession.Log("Custom Action: Database at this point does not exists. First time installation of database.");
                return string.Empty;
            }

            using (var conn = new SqlConnection(connectionString))
            {
                conn.Open();

                object retValue = GetDatabaseVersion(conn, appName);

                if (retValue != null)
                {
                    InstallerSession.Log("Custom Action: database version is fetched.");

                    return retValue.ToString();
                }

                InstallerSession.Log("Custom Action: Could not find database version in Configuration table.");
            }

            return string.Empty;
        }

        /// <summary>
        /// Updates the database version number in [Configuration] table.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="updateConfiguration">if true, update the [Configuration] table.</param>
        public void UpdateDatabaseVersion(string version, bool updateConfiguration, string appName)
        {
            sqlConnectionString.InitialCatalog = fullDatabaseName;

            UpdateDatabaseVersion(version, updateConfiguration, appName, sqlConnectionString.ConnectionString);
        }

        /// <summary>
        /// Updates the database version.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="updateConfiguration">if set to <c>true</c> [update configuration].</param>
        /// <param name="appName">Name of the app.</param>
        /// <param name="useSharedDatabaseForVersioning">if set to <c>true</c> [use shared database for versioning].</param>
        public void UpdateDatabaseVersion(string version, bool updateConfiguration, string appName, bool useSharedDatabaseForVersioning)
        {
            if (useSharedDatabaseForVersioning)
            {
                SqlConnectionStringBuilder connectionString = GetConnectionString(dbprefix, SHARED_DATABASE, sqlserver, dbuser, dbpassword);

                UpdateDatabaseVersion(version, updateConfiguration, appName, connectionString.ConnectionString);
            }
            else
            {
                UpdateDatabaseVersion(version, updateConfiguration, appName);
            }
        }

        /// <summary>
        /// Inserts Event Source into [xConfiguration/Configuration] table.
        /// </summary>
        /// <param name="eventSourceName">Name of the event source.</param>
        /// <param name="eventId">The event id.</param>
        public void InsertEventSource(string eventSourceName, string eventId)
        {
            // Event-source settings are always written to the prefix_Shared database, or to the
            // bare prefix in single-database mode.
            string connectionString = GetConnectionString(dbprefix, SHARED_DATABASE, sqlserver, dbuser, dbpassword).ConnectionString;

            if (!string.IsNullOrEmpty(eventSourceName))
            {
                // The result is discarded, but the call throws when no Applications row matches,
                // because ExecuteScalar returns null. That stops the config writes for an unknown
                // application.
                GetAppIdByName(eventSourceName, connectionString);

                // throwException is false, so a failed write is logged and the next setting is
                // still tried.
                SetConfigEntityValue(connectionString, "Logger", "EventSource", "Logging", null, eventSourceName, eventSourceName, false);
                SetConfigEntityValue(connectionString, "Logger", "EventSourceDescription", "Logging", null, eventSourceName, eventSourceName + " EventSource", false);

                if (!string.IsNullOrEmpty(eventId))
                {
                    SetConfigEntityValue(connectionString, "Logger", "EventID", "Logging", null, eventSourceName, eventId, false);
                }
            }
        }

        /// <summary>
        /// Sets the value of config entity.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="entityItemName">Name of the entity item.</param>
        /// <param name="entityTypeName">Name of the entity type.</param>
        /// <param name="siteGroupName">Name of the site group.</param>
        /// <param name="appName">Name of the app.</param>
        /// <param name="value">The value.</param>
        /// <param name="throwException">if set to <c>true</c> [throw exception].</param>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        private void SetConfigEntityValue(string connectionString, string entityName, string entityItemName, string entityTypeName, string siteGroupName, string appName, string value, bool throwException)
        {
            try
            {
                // get the correct input parameters
                var sqlEntityName = new System.Data.SqlTypes.SqlString(entityName);
                var sqlEntityItemName = new System.Data.SqlTypes.SqlString(entityItemName);
                var sqlEntityTypeName = new System.Data.SqlTypes.SqlString(entityTypeName);
                var sqlSiteGroupName = new System.Data.SqlTypes.SqlString(siteGroupName);
                var sqlAppName = new System.Data.SqlTypes.SqlString(appName);
                var sqlValue = new System.Data.SqlTypes.SqlString(value);

                using (var conn = new SqlConnection(connectionString))
                {
                    using (var cmd = new SqlCommand())
                    {
                        CommandType commandType;
                        cmd.CommandText = GetCommandTextSetConfigEntityValue(connectionString, out commandType);
                        cmd.CommandType = commandType;

                        cmd.Parameters.AddWithValue("@ApplicationName", sqlAppName);
                        cmd.Parameters.AddWithValue("@ConfigEntityName", sqlEntityName);
                        cmd.Parameters.AddWithValue("@ConfigEntityItemName", sqlEntityItemName);
                        cmd.Parameters.AddWithValue("@ConfigEntityTypeName", sqlEntityTypeName);
                        cmd.Parameters.AddWithValue("@SiteGroupId", sqlSiteGroupName);
                        cmd.Parameters.AddWithValue("@Value", sqlValue);
                        cmd.Connection = conn;

                        conn.Open();

                        cmd.ExecuteNonQuery();
                    }
                }

                InstallerSession.Log("Custom Action: Config value set.");
            }
            catch (Exception ex)
            {
                InstallerSession.Log(string.Format("Custom Action: Config value {0} {1} {2} {3} could not be set. Error: {4}", entityName, entityItemName, entityTypeName, value, ex.Message));

                if (throwException)
                {
                    // Rethrow is opt-in. By default a failed setting is only logged.
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the command text set config entity value. If the SP exists, uses the SP else uses command text
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        private string GetCommandTextSetConfigEntityValue(string connectionString, out CommandType commandType)
        {
            commandType = CommandType.Text;
            const string COMMAND_TEXT_SET_CONFIG_VALUE = @"	DECLARE @ApplicationId INT

	SELECT @ApplicationId = Id
	FROM	Applications
	WHERE	ApplicationName = @ApplicationName

	IF NOT EXISTS (SELECT * 
		FROM	ConfigEntityValues CEV
		JOIN	ConfigEntities CE
			ON	CE.ID = CEV.ConfigEntityID
		JOIN	ConfigEntityTypes CET 
			ON	CET.ID = CE.ConfigEntityTypeID
		JOIN	ConfigEntityItems CEI 
			ON	CEI.ConfigEntityTypeID = CET.ID
		WHERE	CE.Description = @ConfigEntityName
			AND	CEI.ItemName = @ConfigEntityItemName
			AND	CET.Description = @ConfigEntityTypeName
			AND ISNULL(CEV.ApplicationID, -1) = ISNULL(@ApplicationId, -1)
		)
	BEGIN
		INSERT INTO ConfigEntityValues
				(ApplicationID,
				ConfigEntityID, 
				ConfigEntityItemID, 
				SiteGroupID, 
				Value) 
		SELECT	@ApplicationId,
				CE.ID, 
				CEI.ID, 
				@SiteGroupId, 
				@Value
		FROM	ConfigEntities CE 
		JOIN	ConfigEntityTypes CET 
			ON	CET.ID = CE.ConfigEntityTypeID 
		JOIN	ConfigEntityItems CEI 
			ON	CEI.ConfigEntityTypeID = CET.ID 
		WHERE	CE.Description = @ConfigEntityName
			AND	CEI.ItemName = @ConfigEntityItemName
			AND	CET.Description = @ConfigEntityTypeName
	END
	ELSE
	BEGIN
		UPDATE	CEV
		SET		Value = @Value
		FROM	ConfigEntityValues CEV
		JOIN	ConfigEntities CE
			ON	CE.ID = CEV.ConfigEntityID
		JOIN	ConfigEntityTypes CET 
			ON	CET.ID = CE.ConfigEntityTypeID
		JOIN	ConfigEntityItems CEI 
			ON	CEI.ConfigEntityTypeID = CET.ID
		WHERE	CE.Description = @ConfigEntityName
			AND	CEI.ItemName = @ConfigEntityItemName
			AND	CET.Description = @ConfigEntityTypeName
			AND ISNULL(CEV.ApplicationID, -1) = ISNULL(@ApplicationId, -1)
	END
";

            // The stored procedure is used when the database has one. Otherwise the inline script
            // does the same upsert.
            if (ProcExists(connectionString, "SetConfigEntityValue"))
            {
                commandType = CommandType.StoredProcedure;
                return "SetConfigEntityValue";
            }
            return COMMAND_TEXT_SET_CONFIG_VALUE;
        }

        /// <summary>
        /// Procs the exists.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="procName">Name of the proc.</param>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        private bool ProcExists(string connectionString, string procName)
        {
            using (var conn = new SqlConnection(connectionString))
            {
                using (var cmd = new SqlCommand())
                {
                    // This checks sysobjects by name only, so any object type with that name
                    // counts as the procedure.
                    cmd.CommandText = "Select name from sysobjects where name = @procName";
                    cmd.Parameters.AddWithValue("@procName", procName);
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = conn;
                    conn.Open();
                    var retVal = cmd.ExecuteScalar();
                    if (retVal != null && retVal != DBNull.Value && Convert.ToString(retVal).Equals(procName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the database version number in [Configuration] table.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="updateConfiguration">if true, update the [Configuration] table.</param>
        /// <param name="appName">Name of the application.</param>
        /// <param name="connectionString">The connection string.</param>
        private void UpdateDatabaseVersion(string version, bool updateConfiguration, string appName, string connectionString)
        {
            try
            {
                InstallerSession.Log("Custom Action: database version is updating.");

                using (var conn = new SqlConnection(connectionString))
                {
                    conn.Open();

                    // In single-database mode the Versions table is under the Shared schema of the
                    // one database, otherwise under dbo.
                    var theDatabaseName = _dbIsSingleDatabase ? SHARED_DATABASE : "dbo";
                    using (var cmd = new SqlCommand(string.Format(
                        @"
                        IF EXISTS (SELECT * FROM {0}.Versions WHERE AppName = @appName)
                        BEGIN
                            UPDATE {0}.Versions Set VersionNumber=@versionNumber, DateLastUpdatedUTC=@date WHERE AppName=@appName
                        END
                        ELSE
                        BEGIN
                            INSERT INTO {0}.Versions (AppName, VersionNumber, DateFirstInstalledUTC, DateLastUpdatedUTC) VALUES (@appName, @VersionNumber, @date, @dateLast)
                        END",
                        theDatabaseName),
                        conn))
                    {
                        const string DATE_PLACE_HOLDER = "yyyy-MM-dd HH:mm";

                        cmd.Parameters.AddWithValue("@versionNumber", version);
                        // Dates are sent as strings in "yyyy-MM-dd HH:mm" form, so seconds are
                        // dropped and SQL Server converts the text.
                        cmd.Parameters.AddWithValue("@date", DateTime.UtcNow.ToString(DATE_PLACE_HOLDER));
                        cmd.Parameters.AddWithValue("@dateLast", DateTime.UtcNow.ToString(DATE_PLACE_HOLDER));
                        cmd.Parameters.AddWithValue("@appName", appName);

                        if (cmd.ExecuteNonQuery() > 0)
                        {
                            InstallerSession.Log("Custom Action: database version is updated.");
                        }
                        else
                        {
                            InstallerSession.Log(string.Format("Custom Action: database version {0} could not be updated.", version));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                InstallerSession.Log("Custom Action: Error updating Version number.");
                InstallerSession.Log("    " + ex.Message);

                // Version-write failures are rethrown unchanged after logging, unlike the create
                // paths, which wrap and mask.
                throw;
            }
        }

        /// <summary>
        /// Create Only Database if not already exists on specified server.  
        /// If create has been successful then runs SQL statements in the script file against the DB.  
        /// Replaces the schemaName in the script file with the dbSuffix of this SQLInstaller instance
        /// NOTE: If the installation succeeds, in the application UI the User *MUST* manually go to database a create a server 
        /// login and then a database user against this new database
        /// </summary>
        /// <param name="databaseName">Name of the database to create.</param>
        /// <param name="scriptContent">the script content for creating the database.</param>
        /// <param name="replacingPrefix">The schema to be replaced (generally the new db name)</param>
        /// <returns>Boolean value.</returns>
        public bool CreateDatabase(string databaseName, string scriptContent, string replacingPrefix, bool credentialsEncrypted = false)
        {
            var dbAlreadyExists = false;

            var wasDbCreationSuccessful = false;

            if (CreateDatabase(databaseName, out dbAlreadyExists, credentialsEncrypted))
            {
                InstallScripts(scriptContent, replacingPrefix, dbAlreadyExists);
                wasDbCreationSuccessful = true;
            }

            return wasDbCreationSuccessful;
        }


        /// <summary>
        /// Create Database with specific Recovery Model if not already exists on specified server.  
        /// If create has been successful then runs SQL statements in the script file against the DB.  
        /// Replaces the schemaName in the script file with the dbSuffix of this SQLInstaller instance
        /// NOTE: If the installation succeeds, in the application UI the User *MUST* manually go to database a create a server 
        /// login and then a database user against this new database
        /// </summary>
        /// <param name="databaseName">Name of the database to create.</param>
        /// <param name="scriptContent">the script content for creating the database.</param>
        /// <param name="replacingPrefix">The schema to be replaced (generally the new db name)</param>
        /// <returns>Boolean value.</returns>
        public bool CreateDatabase(string databaseName, string scriptContent, string replacingPrefix, RecoveryModel recoveryModel, bool credentialsEncrypted = false)
        {

            var dbAlreadyExists = false;

            var wasDbCreationSuccessful = false;

            if (CreateDatabase(databaseName, out dbAlreadyExists, recoveryModel, credentialsEncrypted))
            {

                InstallScripts(scriptContent, replacingPrefix, dbAlreadyExists);
                wasDbCreationSuccessful = true;
            }

            return wasDbCreationSuccessful;
        }


        private bool CreateDatabase(string databaseName, out bool alreadyExists, RecoveryModel recoveryModel, bool credentialsEncrypted = false)
        {
            alreadyExists = false;

            InstallerSession.Log(string.Format("Custom Action: Creating database {0}.", databaseName));

            try
            {
                // GetConnectionString also sets fullDatabaseName, which the existence check and
                // create below depend on. The builder is then pointed at master because the target
                // may not exist yet.
                sqlConnectionString = GetConnectionString(databaseName, credentialsEncrypted);

                /* Connect to Master Database to Create Database*/
                sqlConnectionString.InitialCatalog = "master";
                using (var sqlConn = new SqlConnection(sqlConnectionString.ConnectionString))
                {
                    sqlConn.Open();

                    if (!DatabaseExists(sqlConn, fullDatabaseName))
                    {
                        CreateDatabase(sqlConn, fullDatabaseName, InstallerSession.GetInstallerPropertyValue("MDFPATH"), InstallerSession.GetInstallerPropertyValue("LDFPATH"));
                        InstallerSession.Log(string.Format("Custom Action: Created Database {0}.", databaseName));

                        InstallerSession.Log(string.Format("Custom Action: Setting Recovery Model of database {0} to {1}", fullDatabaseName, recoveryModel.ToString()));
                        ChangeRecoveryModel(sqlConn, fullDatabaseName, recoveryModel);
                        InstallerSession.Log(string.Format("Custom Action: Recovery Model of database {0} set to {1} successfully.", fullDatabaseName, recoveryModel.ToString()));
                    }
                    else
                    {
                        // An existing database still returns true, so callers go on to run scripts
                        // against it. alreadyExists only protects it from being dropped on
                        // failure.
                        alreadyExists = true;
                        InstallerSession.Log(string.Format("Custom Action: Database {0} already exists. Database install sequence aborted.", fullDatabaseName));
                    }
                }
            }
            catch (Exception exception)
            {
                InstallerSession.Log(string.Format("Custom Action: Error creating database {0}", databaseName));
                var exceptionMessage = RemoveUserFromException(exception.Message); 
                InstallerSession.Log("    " + exceptionMessage);
                // The rethrow wraps every failure as a plain Exception with the user name masked.
                throw new Exception(exceptionMessage, exception);
            }

            return true;
        }


        /// <summary>
        /// Create Database with DB default recovery model FULL if not already exists on specified server.  
        /// </summary>
        /// <param name="databaseName">Name of the database to create.</param>
        /// <returns>Boolean value.</returns>
        public bool CreateDatabase(string databaseName, out bool alreadyExists, bool credentialsEncrypted = false)
        {
            alreadyExists = false;

            InstallerSession.Log(string.Format("Custom Action: Creating database {0}.", databaseName));

            try
            {
                sqlConnectionString = GetConnectionString(databaseName, credentialsEncrypted);

                /* Connect to Master Database to Create Database*/
                sqlConnectionString.InitialCatalog = "master";
                using (var sqlConn = new SqlConnection(sqlConnectionString.ConnectionString))
                {
                    sqlConn.Open();

                    if (!DatabaseExists(sqlConn, fullDatabaseName))
                    {
                        CreateDatabase(sqlConn, fullDatabaseName, InstallerSession.GetInstallerPropertyValue("MDFPATH"), InstallerSession.GetInstallerPropertyValue("LDFPATH"));
                        InstallerSession.Log(string.Format("Custom Action: Created Database {0}.", databaseName));
                    }
                    else
                    {
                        alreadyExists = true;
                        InstallerSession.Log(string.Format("Custom Action: Database {0} already exists. Database install sequence aborted.", fullDatabaseName));
                    }
                }
            }
            catch (Exception exception)
            {
                InstallerSession.Log(string.Format("Custom Action: Error creating database {0}", databaseName));
                var exceptionMessage = RemoveUserFromException(exception.Message);
                InstallerSession.Log("    " + exceptionMessage);
                throw new Exception(exceptionMessage, exception);
            }

            return true;
        }

        /// <summary>
        /// Removes the user from exception.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private string RemoveUserFromException(string msg)
        {
            // dbuser holds the plain login, as GetConnectionString passes it as the UserID. The
            // mask only replaces it when it appears wrapped in single quotes. Example: login 'sa'
            // becomes '**'.
            var masked = new string('*', dbuser.Length);

            if (msg.Contains("'" + dbuser + "'"))
            {
                msg = msg.Replace("'" + dbuser + "'", "'" + masked + "'");
            }
            return msg;
        }

        /// <summary>
        /// Installs the scripts to create/upgrade the Schema to latest we have.
        /// </summary>
        /// <param name="scriptContent">The script content.</param>
        /// <param name="replacingPrefix">The schema to be replaced (generally the new db name).</param>
        /// <param name="dbAlreadyExists">if target db did not already exists and the installation of scripts failed, upon rollback the database is deleted</param>
        /// <exception cref="ArgumentNullException"> scriptContent : Content slipt parameter to build the query</exception>
        /// <remarks>
        /// USE THIS METHOD ONLY WHEN you have already run CreateDatabase() to insure that the
        /// target database is already created and up and can be connected to
        /// </remarks>
        public void InstallScripts(string scriptContent, string replacingPrefix, bool dbAlreadyExists)
        {
            if (string.IsNullOrEmpty(scriptContent))
            {
                throw new ArgumentNullException("scriptContent");
            }

            InstallerSession.Log(string.Format("Custom Action: Creating {0} database schema and adding setup data.", fullDatabaseName));

            // This must run after CreateDatabase, which rebuilds sqlConnectionString and
            // fullDatabaseName. Otherwise the scripts would run against whichever catalog the
            // builder last pointed to.
            sqlConnectionString.InitialCatalog = fullDatabaseName;

            SqlTransaction sqlTran = null;
            try
            {
                using (var sqlConn = new SqlConnection(sqlConnectionString.ConnectionString))
                {
                    sqlConn.Open();
                    // All batches share this one transaction. A failure rolls back every batch
                    // before the drop below. Statements that SQL Server does not allow inside a
                    // user transaction will fail here.
                    sqlTran = sqlConn.BeginTransaction();

                    // Now Create new dbs from Script File
                    string content = scriptContent;

                    if (!string.IsNullOrEmpty(replacingPrefix))
                    {
                        // replacingPrefix is used as a regular expression pattern, not as literal
                        // text. Characters such as '.', '[' or '(' in it change what gets matched,
                        // and every match, in any casing, becomes dbprefix.
                        content = Regex.Replace(content, replacingPrefix, dbprefix, RegexOptions.IgnoreCase);
                    }

                    if (string.IsNullOrEmpty(content))
                    {
                        InstallerSession.Log("Custom Action: Schema Script contents not found.");
                        throw new InstallerException("Custom Action: Script contents not found");
                    }

                    RunSqlInBatches(content, sqlTran, "Create DB " + fullDatabaseName);
                    InstallerSession.Log("Custom Action: Created database schema.");

                    sqlTran.Commit();
                }
            }
            catch (Exception exception)
            {
                // Connection is null once the transaction has been committed or rolled back, or
                // its connection is closed. This check keeps Rollback from throwing and hiding the
                // original exception.
                if (sqlTran != null && sqlTran.Connection != null)
                {
                    sqlTran.Rollback();
                }

                // The database is dropped only when this run created it. A database that already
                // existed keeps its data after a failed script.
                if (!dbAlreadyExists) /* Rolled Back but DB already existed then DONOT DELETE THE DB*/
                {
                    /* Clear all pool for drop database*/
                    SqlConnection.ClearAllPools();
                    UnInstallDatabase();
                }

                InstallerSession.Log(string.Format("Custom Action: Error creating {0} database schema or adding setup data:", fullDatabaseName));

                var exceptionMessage = RemoveUserFromException(exception.Message);
                InstallerSession.Log("    " + exceptionMessage);
                // The user name in the message is masked before it is logged and rethrown. The
                // original exception stays reachable as the inner exception.
                throw new Exception(exceptionMessage, exception);
            }
        }

        /// <summary>
        /// Retrieves the SQL connection string builder, that prepends the app DB prefix as required.
        /// </summary>
        /// <param name="dbName">The suffix to the db_prefix, if any.</param>
        /// <returns>Returns a connectionstring builder for Sql Server</returns>
        public SqlConnectionStringBuilder GetConnectionString(string dbName, bool credentialsEncrypted = false)
        {
            // Gather DB related installer properties from custom action propertues
            dbprefix = InstallerSession.GetInstallerPropertyValue("DBPREFIX");
            sqlserver = InstallerSession.GetInstallerPropertyValue("SQLSERVER");
            dbuser = InstallerSession.GetInstallerPropertyValue("DBUSER");
            dbpassword = InstallerSession.GetInstallerPropertyValue("DBPASSWORD");

            this.dbName = dbName;
            fullDatabaseName = string.Format("{0}_{1}", dbprefix, this.dbName);

            return GetConnectionString(dbprefix, this.dbName, sqlserver, dbuser, dbpassword);
        }


        /// <summary>
        /// Retrieves the SQL connection string builder, that prepends the app DB prefix as required.
        /// </summary>
        /// <param name="dbName">The suffix to the db_prefix, if any.</param>
        /// <param name="useDBPrefix">true for prefix, false otherwise</param>
        /// <returns>Returns a connectionstring builder for Sql Server</returns>
        public SqlConnectionStringBuilder GetConnectionString(string dbName, bool useDBPrefix, bool credentialsEncrypted = false)
        {
            // Gather DB related installer properties from custom action propertues
            dbprefix = InstallerSession.GetInstallerPropertyValue("DBPREFIX");
            sqlserver = InstallerSession.GetInstallerPropertyValue("SQLSERVER");
            dbuser = InstallerSession.GetInstallerPropertyValue("DBUSER");
            dbpassword = InstallerSession.GetInstallerPropertyValue("DBPASSWORD");

            this.dbName = dbName;
            // With useDBPrefix false, fullDatabaseName is the bare dbName, but the returned
            // builder's catalog still follows the prefix rules in the private overload.
            fullDatabaseName = this.dbName;

            if (useDBPrefix)
            {
                fullDatabaseName = string.Format("{0}_{1}", dbprefix, this.dbName);
            }

            return GetConnectionString(dbprefix, this.dbName, sqlserver, dbuser, dbpassword);
        }


        /// <summary>
        /// Retrieves the data base collation name from the supplied database name
        /// </summary>
        public string GetDataBaseCollationName(string databaseName)
        {
            var databaseCollation = string.Empty;

            // This picks the (string, bool, bool) overload, so fullDatabaseName becomes the bare
            // name. The collation lookup itself ignores databaseName and works from dbprefix.
            sqlConnectionString = GetConnectionString(databaseName, false);

            sqlConnectionString.InitialCatalog = "master";
            using (var sqlConn = new SqlConnection(sqlConnectionString.ConnectionString))
            {
                sqlConn.Open();

                databaseCollation = GetDatabaseCollation(sqlConn);
                
            }
            return databaseCollation;
        }


        /// <summary>
        /// Create DB
        /// </summary>
        /// <param name="sqlConn">SQL connection.</param>
        /// <param name="db">Name of the database to create.</param>
        /// <param name="dbFilePath">Database file path</param>
        /// <param name="dblogFilePath">Database log file path</param>
        /// <remarks>If DB Files don't already exist for the DB, their names are specified here with the db name used as the 
        /// basis for the .mdf*, .ldf file names</remarks>
        private void CreateDatabase(SqlConnection sqlConn, string db, string dbFilePath, string dblogFilePath)
        {
            string databaseCollation = GetDatabaseCollation(sqlConn);

            var query = new StringBuilder();

            // The existence check is repeated inside the batch, so a database created since
            // DatabaseExists ran is left as it is.
            query.Append("IF (SELECT db_id('");
            query.Append(EscapeLiteral(db));
            query.Append("')) IS NULL BEGIN ");
            query.Append("CREATE DATABASE ");
            query.Append(QuoteIdentifier(db));

            var hasDatabaseFilePath = !string.IsNullOrEmpty(dbFilePath);
            var hasDatabaseLogFilePath = !string.IsNullOrEmpty(dblogFilePath);

            // When both paths are given, the files are <mdfpath>\<db>.mdf and
            // <ldfpath>\<db>_log.LDF. Example: "D:\Data" with "Acme_Members" gives
            // "D:\Data\Acme_Members.mdf".
            if (hasDatabaseFilePath && hasDatabaseLogFilePath)
            {
                var databaseFile = dbFilePath + "\\" + db + ".mdf";
                var databaseLogicalName = db;
                query.Append(" ON  PRIMARY ( NAME = '" + EscapeLiteral(databaseLogicalName) + "', FILENAME = N'" + EscapeLiteral(databaseFile) + "')");

                var logfile = dblogFilePath + "\\" + db + "_log.LDF";
                var LogLogicalName = db + "_log";
                query.Append(" LOG ON	( NAME = '" + EscapeLiteral(LogLogicalName) + "', FILENAME = N'" + EscapeLiteral(logfile) + "')");
            }
            else if (hasDatabaseFilePath)
            {
                var databaseFile = dbFilePath + "\\" + db + ".mdf";
                var databaseLogicalName = db;
                query.Append(" ON  PRIMARY ( NAME = '" + EscapeLiteral(databaseLogicalName) + "', FILENAME = N'" + EscapeLiteral(databaseFile) + "')");

            }
            else if (hasDatabaseLogFilePath)
            {
                // When only the log path is given, it is used as the location of the primary .mdf
                // data file, and the log file goes to the server default.
                var logfile = dblogFilePath + "\\" + db + ".mdf";
                var LogLogicalName = db;
                query.Append(" ON  PRIMARY ( NAME = '" + EscapeLiteral(LogLogicalName) + "', FILENAME = N'" + EscapeLiteral(logfile) + "')");
            }

            if (!string.IsNullOrEmpty(databaseCollation))
            {
                // The collation name comes from the server and is appended unquoted. COLLATE must
                // follow the file clauses inside CREATE DATABASE.
                query.Append(" collate ").Append(databaseCollation).Append(" ");
            }

            query.Append(" END");

            // CREATE DATABASE must run from master. Callers may have changed the database on this
            // connection.
            sqlConn.ChangeDatabase("master");

            using (var sqlCommand = new SqlCommand(query.ToString(), sqlConn))
            {
                sqlCommand.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Change Database Recovery Model
        /// </summary>
        /// <param name="sqlConn">SQL connection.</param>
        /// <param name="db">Name of the database to Change Recovery Model.</param>
        /// <param name="recoveryModel">Recovery Model</param>
        private void ChangeRecoveryModel(SqlConnection sqlConn, string db, RecoveryModel recoveryModel)
        {
            // The database must exist first. recoveryModel's enum name is used as the keyword, so
            // each name must be a valid option such as FULL or SIMPLE.
            var query = " ALTER DATABASE  " + QuoteIdentifier(db) + " SET RECOVERY  " + recoveryModel.ToString();

            sqlConn.ChangeDatabase("master");

            using (var sqlCommand = new SqlCommand(query, sqlConn))
            {
                sqlCommand.ExecuteNonQuery();
            }
        }


        private string GetDatabaseCollation(SqlConnection sqlConn)
        {

            var query = new StringBuilder();

            // Collation is taken from prefix_Members, then prefix_SHARED, then master. New
            // databases therefore match a sibling database, so cross-database comparisons don't
            // hit collation conflicts.
            query.Append(
                string.Format(
                    @"Declare @Collation SQL_VARIANT
                         Set @Collation = DATABASEPROPERTYEX('{0}_Members', 'Collation')
                         IF @Collation IS NULL
                         BEGIN
	                        Set @Collation = DATABASEPROPERTYEX('{0}_SHARED', 'Collation')
	                        IF @Collation IS NULL 
	                        BEGIN
		                    Set @Collation = DATABASEPROPERTYEX('MASTER', 'Collation')
	                        END
                        END
                        SELECT @Collation", EscapeLiteral(dbprefix)));

            sqlConn.ChangeDatabase("master");

            object databaseCollation = null;
            using (var sqlCommand = new SqlCommand(query.ToString(), sqlConn))
            {
                databaseCollation = sqlCommand.ExecuteScalar();
            }

            if (databaseCollation != null)
            {
                return databaseCollation.ToString();
            }

            return null;
        }


        /// <summary>
        /// Check whether a database exists
        /// </summary>
        /// <param name="db">Db.</param>
        /// <returns>True if database exists else false.</returns>
        public bool DatabaseExists(string db)
        {
            sqlConnectionString.InitialCatalog = "master";
            using (var sqlConn = new SqlConnection(sqlConnectionString.ConnectionString))
            {
                sqlConn.Open();
                return DatabaseExists(sqlConn, db);
            }
        }

        /// <summary>
        /// Check whether a database exists
        /// </summary>
        /// <param name="sqlConn">SQL connection.</param>
        /// <param name="db">Dat.</param>
        /// <returns>True if database exists else false.</returns>
        private bool DatabaseExists(SqlConnection sqlConn, string db)
        {
            try
            {
                using (var cmd = new SqlCommand("IF (SELECT db_id(@db)) IS NULL BEGIN SELECT 0 END ELSE BEGIN SELECT 1 END", sqlConn))
                {
                    cmd.Parameters.AddWithValue("@db", db);
                    // db_id returns NULL for an unknown name, so the batch always returns 0 or 1.
                    return cmd.ExecuteScalar().ToString() == "1";
                }
            }
            catch (Exception exception)
            {
                InstallerSession.Log("Custom Action: Error checking if database exists.");
                var exceptionMessage = RemoveUserFromException(exception.Message);
                InstallerSession.Log("    " + exceptionMessage);
                throw new Exception(exceptionMessage, exception);
            }
        }

        /// <summary>
        /// Gets the datbase version from the [Versions] table.
        /// </summary>
        /// <param name="sqlConn">The sql connection.</param>
        /// <returns>db version.</returns>
        private object GetDatabaseVersion(SqlConnection sqlConn, string appName)
        {
            try
            {
                var theDatabaseName = _dbIsSingleDatabase ? SHARED_DATABASE : "dbo";

                // LOWER is applied only to the stored AppName. The argument is compared as given,
                // so callers must pass appName in lower case to match on a case-sensitive
                // collation.
                using (var cmd = new SqlCommand(string.Format("Select VersionNumber from {0}.Versions Where LOWER(AppName)=@appName", theDatabaseName), sqlConn))
                {
                    cmd.Parameters.AddWithValue("@appName", appName);
                    return cmd.ExecuteScalar();
                }
            }
            catch (Exception exception)
            {
                InstallerSession.Log("Custom Action: Error fetching Version from configuration table.");
                InstallerSession.Log("     " + exception.Message);
                throw;
            }
        }

        private SqlConnectionStringBuilder GetConnectionString(string dbPrefix, string dbSuffix, string serverName, string userId, string encryptedPassword)
        {
            // An empty user or password throws, so only SQL authentication is supported.
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(encryptedPassword))
            {
                throw new Exception("User Id and Password must not be empty");
            }

            // The password property always holds encrypted text and is decrypted just before it
            // goes into the builder. PersistSecurityInfo set to false keeps the password out of
            // ConnectionString once the connection is open.
            var password = (new Meldaren.Cryptography.CryptoWrapper()).Decryptor(encryptedPassword, CryptoAlgorithmTypeEnum.DES3);

            var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
            {
                PersistSecurityInfo = false,
                DataSource = serverName,
                ConnectTimeout = 15,
                UserID = userId,
                Password = password,
                Enlist = true
            };

            // In single-database mode the catalog is the bare prefix and dbSuffix is ignored.
            // Otherwise it is "prefix_suffix", for example DBPREFIX "Acme" with "Shared" gives
            // "Acme_Shared".
            if (_dbIsSingleDatabase)
            {
                sqlConnectionStringBuilder.InitialCatalog = dbPrefix;
            }
            else
            {
                sqlConnectionStringBuilder.InitialCatalog = string.Format("{0}_{1}", dbPrefix, dbSuffix);
            }

            return sqlConnectionStringBuilder;
        }

        /// <summary>
        /// Run SQL string broken up on GO commands
        /// </summary>
        /// <param name="sqlString">String containing SQL</param>
        /// <param name="sqlTran">Transaction to use for all SQL commands</param>
        /// <param name="sqlIdentifier">Friendly text to aid troubleshooting if issues are raised</param>
        ///   -- DON'T count on SQL Transactions to stop execution of following commands on an error
        private void RunSqlInBatches(string sqlString, SqlTransaction sqlTran, string sqlIdentifier)
        {
            string currentSql = null;

            try
            {
                foreach (string sql in GetSqlFromString(sqlString))
                {
                    // Every batch runs on the transaction's connection and inside it. currentSql
                    // is assigned here so the catch block can log the batch that failed.
                    using (SqlCommand sqlCommand = new SqlCommand(currentSql = sql, sqlTran.Connection, sqlTran))
                    {
                        sqlCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception exception)
            {
                // The failing batch text is logged as it is, and then the exception is rethrown
                // wrapped, so InstallScripts can roll back and drop the database.
                this.InstallerSession.Log("Custom Action: Error running batched SQL:" + sqlIdentifier + ". Check that any trailing GO keyword is followed by a new line.");
                this.InstallerSession.Log("    Error in SQL: " + currentSql);
                var exceptionMessage = RemoveUserFromException(exception.Message);
                InstallerSession.Log("    " + exceptionMessage);
                throw new Exception(exceptionMessage, exception);
            }
        }

        /// <summary>
        ///  Break string up into Go individual commands
        /// </summary>
        /// <param name="sqlString">string containing SQL.</param>
        /// <returns>SQL as a collection of individual </returns>
        private string[] GetSqlFromString(string sqlString)
        {
            string[] seperators = new string[] { Environment.NewLine + "GO" + Environment.NewLine,
                                                 Environment.NewLine + "go" + Environment.NewLine,
                                                 Environment.NewLine + "Go" + Environment.NewLine,
                                                 Environment.NewLine + "gO" + Environment.NewLine,
                                                 Environment.NewLine + "GO " ,
                                                 Environment.NewLine + "go ",
                                                 Environment.NewLine + "Go ",
                                                 Environment.NewLine + "gO ",
                                                 " GO " ,
                                                 " go ",
                                                 " Go ",
                                                 " gO "};

            // Splits on a line break plus any casing of GO followed by a line break or a space, or
            // on any casing of GO with a space on both sides, and drops empty pieces. A batch
            // ending in GO with no line break after it is not matched and stays part of the
            // previous batch. The space form also splits on a word GO that sits inside a statement
            // or string literal, for example "SELECT 1 go SELECT 2" becomes two batches.
            return sqlString.Split(seperators, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Uninstall database if installation is not successful.
        /// </summary>
        private void UnInstallDatabase()
        {
            InstallerSession.Log(string.Format("Custom Action: Uninstalling the database {0}.", fullDatabaseName));

            // This connects to master because a database cannot be dropped while connected to it.
            sqlConnectionString.InitialCatalog = "master";
            using (var sqlConn = new SqlConnection(sqlConnectionString.ConnectionString))
            {
                try
                {
                    sqlConn.Open();
                    if (DatabaseExists(sqlConn, fullDatabaseName))
                    {
                        using (var dropCmd = new SqlCommand("DROP DATABASE " + QuoteIdentifier(fullDatabaseName), sqlConn))
                        {
                            dropCmd.ExecuteNonQuery();
                        }

                        InstallerSession.Log(string.Format("Custom Action: Database {0} uninstalled.", fullDatabaseName));
                    }
                    else
                    {
                        InstallerSession.Log(string.Format("Custom Action: Database {0} does not exist. Uninstall aborted.", fullDatabaseName));
                    }
                }
                catch (Exception exception)
                {
                    InstallerSession.Log(string.Format("Custom Action: Error uninstalling the database {0}:", fullDatabaseName));
                    var exceptionMessage = RemoveUserFromException(exception.Message);
                    InstallerSession.Log("    " + exceptionMessage);
                    throw new Exception(exceptionMessage, exception);
                }
            }
        }

        private int GetAppIdByName(string appName, string connString)
        {
            string sql = "SELECT ID FROM Applications WHERE ApplicationName=@ApplicationName";
            int appId = 0;

            using (var conn = new SqlConnection(connString))
            using (var cmd = new SqlCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@ApplicationName", appName);
                cmd.Connection = conn;

                conn.Open();

                appId = Convert.ToInt32(cmd.ExecuteScalar().ToString());
            }

            return appId;
        }

        private bool EventSourceAlreadyExists(string eventSourceName, string connString)
        {
            string sql = "SELECT COUNT(ID) FROM ConfigEntityValues WHERE Value=@Value";
            bool retVal = false;
    
            using (var conn = new SqlConnection(connString))
            using (var cmd = new SqlCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@Value", eventSourceName);
                cmd.Connection = conn;
                
                conn.Open();                  
                retVal = Convert.ToInt32(cmd.ExecuteScalar().ToString()) > 0 ? true : false;                        
            }
            
            return retVal;
        }

        private static string QuoteIdentifier(string name)
        {
            // Brackets the name and doubles any ']', so a database name with spaces or brackets
            // stays a single identifier. Null becomes "[]".
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        private static string EscapeLiteral(string value)
        {
            // Doubles single quotes for use inside a T-SQL string literal. The caller must add the
            // quotes around it.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
