using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

namespace Meldaren.Install
{
    /// <summary>
    /// Base of the product installers: holds the database settings a setup gathers and runs the
    /// product's SQL scripts with them through StoredProcedureInstaller.
    /// </summary>
    public class BaseCustomActionInstaller : Installer
    {
        /// <summary>
        /// Credentials used when the setup is given neither a user nor a password. The product's
        /// own values are not part of these sources; these placeholders stand in their place.
        /// </summary>
        protected const string DB_USER_NAME = "<DB_USER_NAME>";
        protected const string DB_PWD = "<DB_PWD>";

        protected ILogger _logger;
        protected string _targetDirectory;
        protected string _datasource;
        protected string _dbname;
        protected string _dbUser;
        protected string _dbPassword;
        protected bool _dbIsSingleDatabase;

        /// <summary>
        /// The event sources the installed programs write under: Meldaren.Core (its AppException)
        /// and Meldaren.Install (CustomActionLogger), each also per database as source_DBNAME.
        /// </summary>
        public IEnumerable<string> GetApplicationEventLogSourceNames
        {
            get { return new[] { "Meldaren.Core", "Meldaren.Install" }; }
        }

        /// <summary>
        /// Reuses the logger already set, otherwise one named after the current database prefix.
        /// </summary>
        protected virtual ILogger GetLogger()
        {
            if (_logger == null)
            {
                _logger = new CustomActionLogger(_dbname);
            }
            return _logger;
        }

        /// <summary>
        /// Reads the version from the assembly's metadata without loading it, so the file is not
        /// locked.
        /// </summary>
        protected Version GetVersionByAssemblyPath(string assemblyPath)
        {
            return AssemblyName.GetAssemblyName(assemblyPath).Version;
        }

        /// <summary>
        /// The Core scripts in the order they must run, each with the database it runs in: the
        /// script that creates the shared database first (in Members, which is there already), then
        /// Shared, System, Members and Pictures; in each, tables before functions and procedures,
        /// data and descriptions last.
        /// </summary>
        protected Dictionary<string, string> CreateCoreFileList(string rootPath)
        {
            return new Dictionary<string, string>
            {
                { Path.Combine(rootPath, "Core_Shared_Database.sql"),          "Members" },
                { Path.Combine(rootPath, "Core_Shared_Tables.sql"),            "Shared" },
                { Path.Combine(rootPath, "Core_Shared_SP.sql"),                "Shared" },
                { Path.Combine(rootPath, "Core_Shared_DefaultData.sql"),       "Shared" },
                { Path.Combine(rootPath, "Core_Shared_SchemaDescription.sql"), "Shared" },
                { Path.Combine(rootPath, "Core_System_Tables.sql"),            "System" },
                { Path.Combine(rootPath, "Core_System_SP.sql"),                "System" },
                { Path.Combine(rootPath, "Core_System_DefaultData.sql"),       "System" },
                { Path.Combine(rootPath, "Core_System_SchemaDescription.sql"), "System" },
                { Path.Combine(rootPath, "Core_Members_Tables.sql"),           "Members" },
                { Path.Combine(rootPath, "Core_Members_UDF.sql"),              "Members" },
                { Path.Combine(rootPath, "Core_Members_SP.sql"),               "Members" },
                { Path.Combine(rootPath, "Core_Members_SchemaDescription.sql"), "Members" },
                { Path.Combine(rootPath, "Core_Pictures_SP.sql"),              "Pictures" },
                { Path.Combine(rootPath, "Core_Pictures_SchemaDescription.sql"), "Pictures" }
            };
        }

        /// <summary>
        /// Runs the scripts unless the database already holds this version (or a newer one, or the
        /// same one when reapplying is off). Returns true when they ran without error or were not
        /// needed. Errors are logged; with ignoreErrors they do not make the result false.
        /// </summary>
        protected bool InstallAppScripts(string appName, Dictionary<string, string> fileList, Version appVersion, bool ignoreErrors, bool reapplyScriptsWhenVersionNumberMatches)
        {
            InstallationResults results;
            using (var spInstaller = new StoredProcedureInstaller())
            {
                spInstaller.TargetDirectory = _targetDirectory;
                spInstaller.DbIsSingleDatabase = _dbIsSingleDatabase;
                spInstaller.DatabasePrefix = _dbname;
                spInstaller.ServerName = _datasource;
                spInstaller.UserID = _dbUser;
                spInstaller.Password = _dbPassword;
                spInstaller.AppName = appName;
                spInstaller.VersionNumber = appVersion;
                spInstaller.Logger = GetLogger();
                spInstaller.FileList = fileList;

                results = spInstaller.InstallScripts(reapplyScriptsWhenVersionNumberMatches);
            }

            bool succeeded = (results.Result == InstallationReturnCode.Success || results.Result == InstallationReturnCode.AlreadyInstalled)
                && results.Errors.Count == 0;
            GetLogger().LogMessage(string.Format("{0} SQL Scripts: {1}, error count: {2}", appName, results.Result, results.Errors.Count));
            foreach (InstallationError error in results.Errors)
            {
                GetLogger().LogMessage(string.Format("{0} SQL installation error: {1}", appName, error.Message));
            }
            return succeeded || ignoreErrors;
        }

        /// <summary>
        /// Runs one batch of configuration SQL (no GO separators) against the product's database;
        /// any failure is thrown to the caller.
        /// </summary>
        protected void ExecuteConfigSql(string configSQL, string datasource, string dbname, string dbUser, string dbPassword)
        {
            using (var sqlManager = new SqlManager(datasource, _dbIsSingleDatabase, dbname, null, dbUser, dbPassword, false))
            {
                sqlManager.Open();
                sqlManager.ExecuteNonQuery(configSQL);
            }
        }
    }
}
