namespace MeldaRen.Core.Utilities
{
    using System;
    using System.Configuration;
    using System.Data.SqlClient;

    /// <summary>
    /// common methods used across classes for sql connection
    /// </summary>
    public class Connection
    {
        /// <summary>
        /// Gets or sets a value indicating whether to set application name property
        /// </summary>
        public static bool SetApplicationNameForSupport
        {
            // Reads and writes are not synchronized, so concurrent callers may see the flag and
            // its start time briefly out of step.
            get { return _setApplicationNameForSupport; }
            set
            {
                // Turning the flag on stamps the start time, which starts a twenty-minute window
                // checked by IsRecent.
                _setApplicationNameForSupport = value;
                if (_setApplicationNameForSupport)
                {
                    ApplicationNameForSupportDateTimeStarted = DateTime.Now;
                }
                else
                {
                    ApplicationNameForSupportDateTimeStarted = DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// Gets <see cref="_applicationNameForSupportDateTimeStarted"/>
        /// </summary>
        public static DateTime ApplicationNameForSupportDateTimeStarted
        {
            get { return _applicationNameForSupportDateTimeStarted; }
            private set { _applicationNameForSupportDateTimeStarted = value; }
        }

        /// <summary>
        /// returns the connection string built by the arguments
        /// </summary>
        /// <param name="dbName">dbNameValue</param>
        /// <param name="isSingleDatabase">isSingleDatabase</param>
        /// <returns>The connection string.</returns>
        public static string GetConnectionString(string dbName, bool isSingleDatabase = false)
        {
            // The empty strings are used only for their type, to tell AppSettingsReader to return
            // strings.
            string dbNameValue = string.Empty;
            string serverNameValue = string.Empty;

            System.Configuration.AppSettingsReader reader = new System.Configuration.AppSettingsReader();
            // AppSettingsReader throws if "databasename" or "datasource" is absent from app
            // settings.
            dbNameValue = (string)reader.GetValue("databasename", dbNameValue.GetType());
            serverNameValue = (string)reader.GetValue("datasource", serverNameValue.GetType());

            // Suffixes are matched case-insensitively, but the original casing of the prefix is
            // kept, e.g. "Club_Members" gives "Club".
            string lowerItem = dbNameValue.ToLower();
            // Each later check still searches the unshortened lower-case name, so only the last
            // suffix that matches wins.
            if (lowerItem.Contains("_members")) dbNameValue = dbNameValue.Substring(0, lowerItem.IndexOf("_members"));
            if (lowerItem.Contains("_system")) dbNameValue = dbNameValue.Substring(0, lowerItem.IndexOf("_system"));
            if (lowerItem.Contains("_shared")) dbNameValue = dbNameValue.Substring(0, lowerItem.IndexOf("_shared"));

            // A single-database setup uses the bare prefix, otherwise the caller's name is
            // appended, e.g. "Club" and "System" give "Club_System".
            string newDBName = isSingleDatabase ? dbNameValue : string.Format("{0}_{1}", dbNameValue, dbName);
            return GetConnectionString(newDBName, serverNameValue);
        }

        /// <summary>
        /// returns the connection string built by the arguments along with the server name
        /// </summary>
        /// <param name="dbName">dbNameValue</param>
        /// <param name="serverName">server name</param>
        /// <returns>The connection string.</returns>
        public static string GetConnectionString(string dbName, string serverName)
        {
            string userId = null;
            string password = null;

            string dbUserConfigured = System.Configuration.ConfigurationManager.AppSettings["dbUser"];
            string dbPasswordConfigured = System.Configuration.ConfigurationManager.AppSettings["dbPassword"];

            // Both settings must be present and the password must decrypt to a non-empty value,
            // otherwise an exception is thrown and no connection string is returned.
            if(!string.IsNullOrEmpty(dbUserConfigured) && !string.IsNullOrEmpty(dbPasswordConfigured))
            {
                Crypting crypting = Crypting.DecryptMe(dbPasswordConfigured);
                if(crypting.Success && !string.IsNullOrEmpty(crypting.CryptResultData))
                {
                    password = crypting.CryptResultData;
                    userId = dbUserConfigured;
                }
                else
                {
                    throw new Exception("Invalid database credentials.");
                }
            }
            else
            {
                throw new Exception("DbUser and DbPassword cannot be empty.");
            }
            return GetConnectionString(dbName, serverName, userId, password);
        }

        /// <summary>
        /// returns the connection string built by the arguments along with the server name, userName and password
        /// </summary>
        /// <param name="dbName">dbNameValue</param>
        /// <param name="serverName">server name</param>
        /// <param name="userId"> The user Id</param>
        /// <param name="password">The password.</param>
        /// <returns>
        /// The connection string.
        /// </returns>
        public static string GetConnectionString(string dbName, string serverName, string userId, string password)
        {
            return GetConnectionString(dbName,serverName,userId,password,false,null);
        }

        /// <summary>
        /// Internal, so assemblies with access can set it without the setter, which leaves the
        /// start time untouched.
        /// </summary>
        internal static bool _setApplicationNameForSupport = false;
        private static DateTime _applicationNameForSupportDateTimeStarted = DateTime.MinValue;

        /// <summary>
        /// returns the connection string built by the arguments along with the server name, userName and password
        /// </summary>
        /// <param name="dbName">dbNameValue</param>
        /// <param name="serverName">server name</param>
        /// <param name="userId"> The user Id</param>
        /// <param name="password">The password.</param>
        /// <param name="useTrustedSecurity"></param>
        /// <param name="applicationName"></param>
        /// <returns>The connection string.</returns>
        public static string GetConnectionString(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            string connectionString = "";
            SqlConnectionStringBuilder conBuilder = new SqlConnectionStringBuilder();

            // Keeps the password out of the connection string once a connection has opened.
            conBuilder.PersistSecurityInfo = false;
            conBuilder.DataSource = serverName;
            conBuilder.ConnectTimeout = 15;

            if (useTrustedSecurity)
            {
                conBuilder.IntegratedSecurity = true;
            }
            else
            {
                conBuilder.UserID = userId;
                conBuilder.Password = password;
            }
            conBuilder.Enlist = true;
            // While support mode is active, the passed applicationName is ignored in favour of the
            // helper's value.
            if (SetApplicationNameForSupport)
            {
                if (IsRecent(ApplicationNameForSupportDateTimeStarted))
                {
                    applicationName = SqlApplicationNameHelper.GetAppName();
                    if (!string.IsNullOrEmpty(applicationName))
                    {
                        conBuilder.ApplicationName = applicationName;
                    }
                }
                else
                {
                    // After twenty minutes support mode switches itself off, so this call and
                    // later calls fall back to the passed name.
                    SetApplicationNameForSupport = false;
                }
            }
            else if (!string.IsNullOrEmpty(applicationName))
            {
                conBuilder.ApplicationName = applicationName;
            }

            conBuilder.InitialCatalog = dbName;
            connectionString = conBuilder.ConnectionString;
            return connectionString;
        }

        /// <summary>
        /// Determine if the date passed in + 20 mins is still equal to or greater than now. If so return true else false
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static bool IsRecent(DateTime dateTime)
        {
            // A future date yields a negative span and counts as recent, and DateTime.MinValue
            // never counts as recent.
            TimeSpan timeSpan = DateTime.Now.Subtract(dateTime);
            if (timeSpan.TotalMinutes > 20)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the database from the connection name
        /// E.g. Club_Members => Club
        /// </summary>
        /// <param name="constr">Connection String</param>
        /// <returns></returns>
        public static string GetDatabaseFromConnection(string constr)
        {
            if(!string.IsNullOrEmpty(constr))
            {
                var builder = new SqlConnectionStringBuilder();
                builder.ConnectionString = constr;
                var dbKey = builder["Initial Catalog"] as string;

                // A catalog with no underscore, as in single-database mode, is returned whole.
                if (!string.IsNullOrEmpty(dbKey))
                    return dbKey.LastIndexOf('_') < 0 ? dbKey : dbKey.Substring(0, dbKey.LastIndexOf('_'));
            }

            return "";
        }
    }
}
