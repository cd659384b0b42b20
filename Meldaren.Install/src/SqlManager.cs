/*
 * Runs installation SQL scripts and records installed version numbers on a SQL Server setup made
 * either of separate prefixed databases (a main one picked by suffix plus a "_System" one) or of
 * one combined database split by schema. The constructors build connection strings, and Open must
 * then be called before any query. InstallFile calls SetSuffix, which closes, rebuilds and reopens
 * the connections when the target suffix changes, then splits the script on GO lines, applies text
 * replacements and runs each batch on the main connection. Version rows are read and written
 * through the system connection. Close or Dispose shuts both connections.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Linq;

namespace Meldaren.Install
{
    /// <summary>
    /// Keeps two connections: _connection to the main database and _systemConnection to the system
    /// database. After Close both fields are null until Open runs again.
    /// </summary>
    public class SqlManager : IDisposable
    {
        #region internal variables
        /// <summary>
        /// Rebuilt by InitialiseConnectionString whenever DatabaseSuffix changes; Open does nothing
        /// and returns false while it is null.
        /// </summary>
        private string _connectionString;
        private SqlConnection _connection;

        /// <summary>
        /// Null when the sysConNotRequired constructor skips it or after SetSystemConnectionNull;
        /// Open then leaves _systemConnection unset.
        /// </summary>
        private string _systemConnectionString;
        private SqlConnection _systemConnection;

        private const string _systemSuffix = "System";
        private const string _membersSuffix = "Members";
        /// <summary>
        /// Appended to app names to form SystemConfiguration IDs, e.g. "Core" becomes
        /// "CoreVersion".
        /// </summary>
        private const string _appNameSuffix = "Version";
        #endregion

        #region properties
        private string ServerName { get; set; }
        private string DatabasePrefix { get; set; }
        private string UserID { get; set; }
        private string Password { get; set; }
        private string DatabaseSuffix { get; set; }
        #endregion

        /// <summary>
        /// When true, DatabasePrefix is the whole database name, and system and shared tables are
        /// told apart by schema rather than by database.
        /// </summary>
        private bool _dbIsSingleDatabase { get; set; }
        private bool _sqlTransactionIsRequired { get; set; }
        
        /// <summary>
        /// Default timeout for most commands. InstallFile uses a fixed 600 for batches that
        /// GetHasLongTimeOut flags, even when this value is larger.
        /// </summary>
        public int TimeoutSeconds { get; set; }
        /// <summary>
        /// A null suffix becomes "Members", so prefix "Prod" gives a main database "Prod_Members"
        /// and a system database "Prod_System".
        /// </summary>
        public SqlManager(string serverName, string databasePrefix, string databaseSuffix, string userID, string password)
        {
            TimeoutSeconds = 600;
            ServerName = serverName;
            DatabasePrefix = databasePrefix;
            DatabaseSuffix = databaseSuffix ?? _membersSuffix;
            UserID = userID;
            Password = password;

            _systemConnectionString = GetConnectionString(serverName, GetFullDatabaseName(databasePrefix, _systemSuffix), userID, password);

            InitialiseConnectionString();
        }
        /// <summary>
        /// In single-database mode both connection strings name the prefix itself.
        /// sqlTransactionIsRequired makes InstallFile run each file inside one transaction.
        /// </summary>
        public SqlManager(string serverName, bool dbIsSingleDatabase, string databasePrefix, string databaseSuffix, string userID, string password, bool sqlTransactionIsRequired = false)
        {
            TimeoutSeconds = 600;
            ServerName = serverName;
            _dbIsSingleDatabase = dbIsSingleDatabase;
            DatabasePrefix = databasePrefix;
            DatabaseSuffix = databaseSuffix ?? _membersSuffix;
            UserID = userID;
            Password = password;
            _sqlTransactionIsRequired = sqlTransactionIsRequired;

            var databaseName = _dbIsSingleDatabase ? DatabasePrefix : GetFullDatabaseName(databasePrefix, _systemSuffix);
            _systemConnectionString = GetConnectionString(serverName, databaseName, userID, password);

            InitialiseConnectionString();
        }

        /// <summary>
        /// Allows the connection to the system database to be skipped
        /// when it is not required
        /// </summary>
        public SqlManager(string serverName,  string databasePrefix, string databaseSuffix, string userID, string password, bool sysConNotRequired)
        {
            TimeoutSeconds = 600;
            ServerName = serverName;
            DatabasePrefix = databasePrefix;
            DatabaseSuffix = databaseSuffix ?? _membersSuffix;
            UserID = userID;
            Password = password;

            // Skipping the string here is all that is needed: Open checks it for null before
            // creating the system connection.
            if (!sysConNotRequired)
            {
                _systemConnectionString = GetConnectionString(serverName, GetFullDatabaseName(databasePrefix, _systemSuffix), userID, password);
            }
            
            InitialiseConnectionString();
        }

        /// <summary>
        /// A null or empty userId switches to integrated Windows security and ignores password.
        /// PersistSecurityInfo false keeps the password out of the connection's ConnectionString
        /// once it is open. ConnectTimeout covers opening only; command timeouts are set per
        /// command. Enlist lets the connection join an ambient System.Transactions transaction.
        /// </summary>
        public string GetConnectionString(string serverName, string databaseName, string userId, string password)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
            {
                DataSource = serverName,
                InitialCatalog = databaseName
            };

            if (string.IsNullOrEmpty(userId))
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = userId;
                builder.Password = password;
            }

            builder.PersistSecurityInfo = false;
            builder.ConnectTimeout = 15;
            builder.Enlist = true;
            return builder.ConnectionString;
        }
        /// <summary>
        /// Each call creates new SqlConnection objects. The system connection is opened only when
        /// its string is set, and true is returned whenever the main connection opened.
        /// </summary>
        public bool Open()
        {
            bool isOpen = false;
            if (_connectionString != null)
            {
                _connection = new SqlConnection(_connectionString);
                _connection.Open();
                if (_systemConnectionString != null)
                {
                    _systemConnection = new SqlConnection(_systemConnectionString);
                    _systemConnection.Open();
                }
                isOpen = true;
            }
            return isOpen;
        }
        /// <summary>
        /// Closes the system connection first, then the main one. Nulling both means the Execute
        /// methods have no connection until Open, except ExecuteNonQuerySP, which reopens for
        /// itself.
        /// </summary>
        public void Close()
        {
            if (_systemConnection != null)
            {
                if (_systemConnection.State == ConnectionState.Open)
                {
                    _systemConnection.Close();
                }
                _systemConnection = null;
            }
            if (_connection != null)
            {
                if (_connection.State == ConnectionState.Open)
                {
                    _connection.Close();
                }
                _connection = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
        /// <summary>
        /// Returns an empty list on success. The first failing batch stops the loop, rolls back
        /// when a transaction is in use, and adds one error naming the file; without a transaction,
        /// batches that ran before the failure stay applied.
        /// </summary>
        public List<InstallationError> InstallFile(string file, string databaseSuffix, Dictionary<string, string> replaceStringList)
        {
            SqlTransaction transaction = null;
            var result = new List<InstallationError>();
            SetSuffix(databaseSuffix);
            string[] sqlList = GetSqlFromFile(file);

            // The transaction is begun on _connection, so Open (directly or through SetSuffix)
            // must have run first.
            if (_sqlTransactionIsRequired)
            {
                transaction = _connection.BeginTransaction();
            }

            try
            {
                foreach (string sql in sqlList)
                {
                    var sqlString = ReplaceSqlString(sql, replaceStringList);

                    var hasLongTimeOut = GetHasLongTimeOut(sqlString);

                    int? timeout = null;

                    if (hasLongTimeOut)
                    {
                        //10 mins
                        timeout = 600;
                    }

                    ExecuteNonQuery(sqlString, timeout, transaction);
                }

                // SqlTransaction.Connection is null once the transaction has already ended, for
                // example after the server rolled it back, so Commit and Rollback are only called
                // on a live transaction.
                if (transaction != null && transaction.Connection != null)
                {
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                if (transaction != null && transaction.Connection != null)
                {
                    transaction.Rollback();
                }

                result.Add(new InstallationError("File \"" + file + "\":\n\n" + ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Case-insensitive search anywhere in the batch, comments and strings included. "create
        /// unique nonclustered index IX_A" and "ALTER TABLE" match, while "CREATE TABLE" does not,
        /// and neither does "ALTER&lt;tab&gt;TABLE", because only spaces are allowed between the
        /// words.
        /// </summary>
        public bool GetHasLongTimeOut(string query)
        {
            var alterTableRegEx = new Regex(@"(create[ ]+(unique )?(clustered |nonclustered )?[ ]*index|ALTER[ ]+TABLE|DROP[ ]+INDEX)+", RegexOptions.IgnoreCase);
            var match = alterTableRegEx.Match(query);
            return match.Success;
        }

        /// <summary>
        /// The comparison is case-sensitive, so "members" against "Members" still reopens both
        /// connections. In multi-database mode a null suffix reaches GetFullDatabaseName and throws
        /// there.
        /// </summary>
        public void SetSuffix(string databaseSuffix)
        {
            if (databaseSuffix != DatabaseSuffix)
            {
                Close();
                DatabaseSuffix = databaseSuffix;
                InitialiseConnectionString();
                Open();
            }
        }
        /// <summary>
        /// Upserts one SystemConfiguration row keyed by the truncated ID: schema "System" in
        /// single-database mode, otherwise dbo in the system database. Afterwards, for "core" in
        /// any case, it also writes a shared Versions row under "Meldaren.Core".
        /// </summary>
        public void UpdateVersionNumber(string appName, Version versionNumber)
        {
            var ID = GetIdFromAppName(appName + _appNameSuffix);
            var versionNumberStr = versionNumber.ToString();
            var dbSuffix = _dbIsSingleDatabase ? _systemSuffix : "dbo";

            string sqlString = string.Format(
                                @"
                    UPDATE {0}.SystemConfiguration
                    SET Val = @Val
                    WHERE ID = @ID

                    IF NOT EXISTS (SELECT * FROM {0}.SystemConfiguration WHERE ID = @ID)
                    BEGIN
                        INSERT INTO {0}.SystemConfiguration (ID, Val)
                        SELECT @ID, @Val
                    END", dbSuffix);

            ExecuteSystemNonQuery(sqlString, new SqlParameter("@Val", versionNumberStr), new SqlParameter("@ID", ID));

            //It came to light that UpdateVersionNumbers does not store Shared applications e.g. Meldaren.Core. This means that any code that uses the shared version number will have to hard code the version e.g. Meldaren.Core
            //Rather than go through the whole code, this is the cleaner solution
            if (appName.ToLower() == "core")
            {
                appName = "Meldaren.Core";
                UpdateSharedVersionNumber(appName, versionNumber);
            }
        }

        /// <summary>
        /// Writes to a Versions table reached by a three-part name on the system connection, and
        /// does nothing when that table is missing. The database and schema names are formatted
        /// into the text rather than passed as parameters.
        /// </summary>
        public void UpdateSharedVersionNumber(string appName, Version versionNumber)
        {
            var versionNumberStr = versionNumber.ToString();

            var databaseName = _dbIsSingleDatabase ? DatabasePrefix : DatabasePrefix + "_Shared";
            var schemaName = _dbIsSingleDatabase ? "Shared" : "dbo";

            // The update runs through sp_executesql, so it is compiled only after the existence
            // check passes, and the outer parameters are handed on to it.
            string sqlString = string.Format(@"
                IF EXISTS (
                    SELECT *
                    FROM {0}.sys.objects
                    WHERE name = 'Versions'
                    AND type = 'U'
                    AND [schema_id] = SCHEMA_ID('{1}'))
                BEGIN
                    EXEC sp_executesql N'
                        UPDATE {0}.{1}.Versions
                        SET VersionNumber = @VersionNumber, DateLastUpdatedUTC = GETUTCDATE()
                        WHERE AppName = @AppName

                    IF NOT EXISTS (SELECT * FROM {0}.{1}.Versions WHERE AppName = @AppName)
                    BEGIN
                        INSERT INTO {0}.{1}.Versions (AppName, VersionNumber, DateFirstInstalledUTC, DateLastUpdatedUTC)
                        SELECT @AppName, @VersionNumber, GETUTCDATE(), GETUTCDATE()
                    END',
                    N'@VersionNumber nvarchar(max), @AppName nvarchar(max)',
                    @VersionNumber = @VersionNumber, @AppName = @AppName
                END", databaseName, schemaName);

            // A null appName is sent as an empty string.
            ExecuteSystemNonQuery(sqlString, new SqlParameter("@VersionNumber", versionNumberStr), new SqlParameter("@AppName", appName ?? ""));
        }

        /// <summary>
        /// Deleting an ID that has no row affects nothing and raises no error.
        /// </summary>
        public void RemoveVersionNumber(string appName)
        {
            var dbSuffix = _dbIsSingleDatabase ? _systemSuffix : "dbo";
            var ID = GetIdFromAppName(appName + _appNameSuffix);
            var sqlString = string.Format(@"  DELETE {0}.SystemConfiguration
                    WHERE ID = @ID", dbSuffix);

            ExecuteSystemNonQuery(sqlString, new SqlParameter("@ID", ID));
        }

        public Version GetVersionNumber(string appName)
        {
            var ID = GetIdFromAppName(appName + _appNameSuffix);
            var dbSuffix = _dbIsSingleDatabase ? _systemSuffix : "dbo";
            var sqlString = string.Format(@"  SELECT Val
                    FROM {0}.SystemConfiguration
                    WHERE ID = @ID", dbSuffix);

            // A missing row or a NULL value becomes null here, which is what
            // VersionUtils.ParseVersion receives.
            var version = ExecuteSystemScalar(sqlString, new SqlParameter("@ID", ID)) as string;

            return VersionUtils.ParseVersion(version);
        }
        /// <summary>
        /// Stored 1.2 against 1.3 gives true; 1.3 against 1.3 gives true only with
        /// reapplyScriptsWhenVersionNumberMatches; 1.4 against 1.3 gives false.
        /// </summary>
        public bool CheckVersionNumber(string appName, Version versionNumber, bool reapplyScriptsWhenVersionNumberMatches)
        {
            var databaseVersion = GetVersionNumber(appName);
            return CompareVersionNumbers(databaseVersion, versionNumber, reapplyScriptsWhenVersionNumberMatches);
        }
        public void ExecuteSystemNonQuery(string sql)
        {
            using (var command = new SqlCommand(sql, _systemConnection))
            {
                command.CommandTimeout = TimeoutSeconds;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Looks the database up in master..sysdatabases through the main connection. With no
        /// matching row the scalar is null, and Path.GetDirectoryName returns null.
        /// </summary>
        public string GetMDFFilePath()
        {
            var fullDatabase = _dbIsSingleDatabase ? DatabasePrefix : GetFullDatabaseName(DatabasePrefix, DatabaseSuffix);
            var sqlString = @"  SELECT FileName
                    FROM master..sysdatabases 
                    WHERE  name=@Name ";

            var mdbFile = ExecuteScalar(sqlString, new SqlParameter("@Name", fullDatabase)) as string;

            return System.IO.Path.GetDirectoryName(mdbFile);
        }

        /// <summary>
        /// Reads sysfiles of whichever database the main connection is on; fileid 2 is normally the
        /// first log file there.
        /// </summary>
        public string GetLDFFilePath()
        {
            var sqlString = string.Format(@"  SELECT FileName
                    FROM sysfiles
                    WHERE  fileid = 2");

            var ldbFile = ExecuteScalar(sqlString) as string;

            return System.IO.Path.GetDirectoryName(ldbFile);
        }

        public string GetCollation()
        {
            var sqlString = "SELECT DATABASEPROPERTYEX(@DatabaseName, 'Collation')";
            // Unlike GetMDFFilePath, this uses the prefix plus "_Members" and ignores the current
            // suffix. In single-database mode it uses the prefix alone.
            var collation = ExecuteScalar(sqlString, new SqlParameter("@DatabaseName", _dbIsSingleDatabase ? DatabasePrefix : DatabasePrefix + "_Members"));
            // Formatting turns null or DBNull into an empty string instead of throwing.
            return string.Format("{0}", collation);
        }

        public object ExecuteSystemScalar(string sql)
        {
            object dbVersion;
            using (var command = new SqlCommand(sql, _systemConnection))
            {
                command.CommandTimeout = TimeoutSeconds;
                dbVersion = command.ExecuteScalar();
            }
            return dbVersion;
        }

        public void ExecuteNonQuery(string sql)
        {
            ExecuteNonQuery(sql, null, null);
        }
        /// <summary>
        /// A null timeoutSeconds falls back to TimeoutSeconds. The transaction, when given, must
        /// belong to _connection.
        /// </summary>
        public void ExecuteNonQuery(string sql, int? timeoutSeconds, SqlTransaction transaction = null)
        {
            using (var command = new SqlCommand(sql, _connection, transaction))
            {
                if (timeoutSeconds.HasValue)
                {
                    command.CommandTimeout = timeoutSeconds.Value;
                }
                else
                {
                    command.CommandTimeout = TimeoutSeconds;
                }

                command.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar(string sql)
        {
            object returnRow;
            using (var command = new SqlCommand(sql, _connection))
            {
                command.CommandTimeout = TimeoutSeconds;
                returnRow = command.ExecuteScalar();
            }
            return returnRow;
        }

        /// <summary>
        /// The reader outlives the disposed command and keeps _connection busy; the connection
        /// string never turns on multiple active result sets, so the caller must close the reader
        /// before running another command here.
        /// </summary>
        public SqlDataReader ExecuteReader(string sql)
        {
            SqlDataReader reader;
            using (var command = new SqlCommand(sql, _connection))
            {
                command.CommandTimeout = TimeoutSeconds;
                reader = command.ExecuteReader();
            }
            return reader;
        }

        /// <summary>
        /// Fill works on the already open connection; if it were closed, the adapter would open and
        /// close it around the fill.
        /// </summary>
        public DataTable ExecuteDataTable(string sql)
        {
            var dataTable = new DataTable();
            using (var command = new SqlCommand(sql, _connection))
            {
                command.CommandTimeout = TimeoutSeconds;
                using (var adapter = new SqlDataAdapter(command))
                {
                    adapter.Fill(dataTable);
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Returns the affected-row count reported by the procedure, which is -1 when it sets
        /// NOCOUNT on. This command keeps the default 30-second timeout, not TimeoutSeconds.
        /// </summary>
        public int ExecuteNonQuerySP(string spName, SPParameter spParams)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                // Opening again replaces _connection and _systemConnection with new objects
                // without closing the old ones, so it is only done when not already open.
                if (_connection == null || _connection.State != ConnectionState.Open)
                {
                    Open();
                }
                cmd.Connection = _connection;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = spName;
                // Parse the nameValues object to add parameters to the command
                spParams.ParseParameters(cmd);
                // run the SQL
                int count = cmd.ExecuteNonQuery();

                cmd.Parameters.Clear();
                return count;
            }
        }
        #region private methods
        /// <summary>
        /// These parameterised overloads are the ones the version methods use; each runs with
        /// TimeoutSeconds.
        /// </summary>
        private void ExecuteSystemNonQuery(string sql, params SqlParameter[] parameters)
        {
            using (var command = new SqlCommand(sql, _systemConnection))
            {
                command.CommandTimeout = TimeoutSeconds;
                command.Parameters.AddRange(parameters);
                command.ExecuteNonQuery();
            }
        }
        private object ExecuteSystemScalar(string sql, params SqlParameter[] parameters)
        {
            using (var command = new SqlCommand(sql, _systemConnection))
            {
                command.CommandTimeout = TimeoutSeconds;
                command.Parameters.AddRange(parameters);
                return command.ExecuteScalar();
            }
        }
        private object ExecuteScalar(string sql, params SqlParameter[] parameters)
        {
            using (var command = new SqlCommand(sql, _connection))
            {
                command.CommandTimeout = TimeoutSeconds;
                command.Parameters.AddRange(parameters);
                return command.ExecuteScalar();
            }
        }
        /// <summary>
        /// A newline is appended before splitting, so the text always ends in a line break.
        /// </summary>
        private string[] GetSqlFromFile(string filePath)
        {
            var sqlString = "";
            using (var reader = System.IO.File.OpenText(filePath))
            {
                sqlString = reader.ReadToEnd() + Environment.NewLine;
            }

            return GetSqlFromString(sqlString);
        }
        private string[] GetSqlFromString(string sqlString)
        {
            // A separator is a GO that starts a line, possibly after blank or indented lines, in
            // any case; \b keeps "GOTO" from matching. Empty pieces are dropped, while
            // whitespace-only pieces are kept and run.
            return Regex.Split(sqlString, @"\n{1,}\s*GO\b\n*", RegexOptions.IgnoreCase).Where(x => !string.IsNullOrEmpty(x)).ToArray();
        }
        /// <summary>
        /// Pairs are applied in dictionary order with case-sensitive ordinal Replace, and later
        /// keys also see text inserted by earlier values. A null list returns the SQL unchanged.
        /// </summary>
        private string ReplaceSqlString(string sql, Dictionary<string, string> replaceStringList)
        {
            string result = sql;
            if (replaceStringList != null)
            {
                foreach (KeyValuePair<string, string> pair in replaceStringList)
                {
                    result = result.Replace(pair.Key, pair.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// "master" in any case comes back as it is. Otherwise at most one underscore is trimmed on
        /// each side before joining: ("Prod_", "_Members") gives "Prod_Members", while "Prod__"
        /// still gives "Prod__Members". A null prefix or suffix throws.
        /// </summary>
        public string GetFullDatabaseName(string prefix, string suffix)
        {
            if (prefix.ToLower() == "master")
            {
                return prefix;
            }

            if (prefix.EndsWith("_"))
            {
                prefix = prefix.Substring(0, prefix.Length - 1);
            }
            if (suffix.StartsWith("_"))
            {
                suffix = suffix.Substring(1, suffix.Length - 1);
            }

            return prefix + "_" + suffix;
        }
        /// <summary>
        /// Builds a new SqlConnection but does not open it; Open replaces it with another one
        /// anyway.
        /// </summary>
        private void InitialiseConnectionString()
        {
            var dbName = _dbIsSingleDatabase ? DatabasePrefix : GetFullDatabaseName(DatabasePrefix, DatabaseSuffix);
            _connectionString = GetConnectionString(ServerName, dbName, UserID, Password);
            _connection = new SqlConnection(_connectionString);
        }
        private bool CompareVersionNumbers(Version databaseVersion, Version versionNumber, bool reapplyScriptsWhenVersionNumberMatches)
        {
            bool completeInstall = false;
            if (databaseVersion == null)
            {
                completeInstall = true;
            }
            else
            {
                int result = databaseVersion.CompareTo(versionNumber);
                if (result < 0 || (result == 0 && reapplyScriptsWhenVersionNumberMatches))
                {
                    completeInstall = true;
                }
            }
            return completeInstall;
        }
        /// <summary>
        /// Truncation to 50 characters means two names that share their first 50 characters share
        /// one SystemConfiguration row.
        /// </summary>
        private string GetIdFromAppName(string appName)
        {
            if (appName.Length > 50)
            {
                return appName.Substring(0, 50);
            }

            return appName;
        }
        #endregion

        /// <summary>
        /// Only the string is cleared: an open system connection stays open until Close, and the
        /// next Open skips it.
        /// </summary>
        internal void SetSystemConnectionNull()
        {
            _systemConnectionString = null;
        }
    }
}
