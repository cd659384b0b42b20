/*
 * Drives a configuration import for one application: the caller sets the properties, then calls
 * ImportConfiguration, which switches on ImportType. One path runs SQL script files through
 * StoredProcedureInstaller; the other executes a stored procedure that copies configuration from
 * an existing application ID. Script runs are judged by the InstallationResults they return, and
 * anything but a clean Success or AlreadyInstalled is logged entry by entry and raised as an
 * InstallException. Database source, prefix, credentials and the single-database flag are read
 * from the properties at call time, so they must be set before importing. A separate method reads
 * one system configuration value back from the database.
 */
using System;
using System.Collections.Generic;

using System.Configuration.Install;

using System.DirectoryServices;
using System.Security.Cryptography;


namespace Meldaren.Install
{
    public class ConfigurationHelper
    {
        #region variables
        private string _newApplicationID;
        private string _oldApplicationId;
        private string _applicationName;
        private string _applicationType;
        private string _folderPath;
        private ConfigImportType _configType;
        private string _databasePrefix;
        private string _databaseSource;
        private string _databaseUser;
        private string _databasePassword;
        
        private Dictionary<string, string> _fileList;
        private Dictionary<string, string> _configToUpdate;
        /// <summary>
        /// Shared by every log call here and handed to the script installer; GetLogger fills it
        /// only while it is null, so a logger assigned before that point is kept.
        /// </summary>
        public ILogger _logger;
        private Version _version;
        #endregion

        #region properties
        public string NewApplicationID
        {
            get { return _newApplicationID; }
            set { _newApplicationID = value; }
        }
        public string OldApplicationID
        {
            get { return _oldApplicationId; }
            set { _oldApplicationId = value; }
        }
        public string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

        public ConfigImportType ImportType
        {
            get { return _configType; }
            set { _configType = value; }
        }
        public string FolderPath
        {
            get { return _folderPath; }
            set { _folderPath = value; }
        }
        public string ApplicationType
        {
            get { return _applicationType; }
            set { _applicationType = value; }
        }
        /// <summary>
        /// Picks the schema owner in the SQL built below ("System" or "Members" rather than "dbo")
        /// and is passed on to the script installer and to SqlManager.
        /// </summary>
        public bool DbIsSingleDatabase { get; set; }
        public string DatabasePrefix
        {
            get { return _databasePrefix; }
            set { _databasePrefix = value; }
        }
        public string DatabaseSource
        {
            get { return _databaseSource; }
            set { _databaseSource = value; }
        }
        public string DatabaseUser
        {
            get { return _databaseUser; }
            set { _databaseUser = value; }
        }
        public string DatabasePassword
        {
            get { return _databasePassword; }
            set { _databasePassword = value; }
        }
        /// <summary>
        /// Handed unchanged to StoredProcedureInstaller.FileList, where its keys and values are
        /// interpreted.
        /// </summary>
        public Dictionary<string, string> FileList     
        {
            get { return _fileList; }
            set { _fileList = value; }
        }
        /// <summary>
        /// When null, InstallScript calls the InstallScripts overload without configuration values;
        /// otherwise this dictionary is passed as its second argument.
        /// </summary>
        public Dictionary<string, string> ConfigData
        {
            get { return _configToUpdate; }
            set { _configToUpdate = value; }
        }
        public Version Version
        {
            get { return _version; }
            set { _version = value; }
        }
        #endregion

        private string _appdescription = string.Empty;
        /// <summary>
        /// In this class GetLogger runs here, before any property can be set, so the logger is
        /// created while DatabasePrefix is still null; later GetLogger calls return that same
        /// instance, so a prefix set afterwards is not passed to it.
        /// </summary>
        public ConfigurationHelper()
        {
            _logger = GetLogger();
        }

        public string AppDescription
        {
            get
            {
                 
                // A null or empty description falls back to ApplicationName, so assigning ""
                // restores the fallback; ImportCongfigurationFromDatabase sends this value as the
                // new application name.
                if (string.IsNullOrEmpty(_appdescription))
                {return ApplicationName;}
                else
                {return _appdescription;}
            }
            set { _appdescription = value; }
        }

        /// <summary>
        /// Returns true whenever the chosen branch finishes without throwing; the branch's own bool
        /// result is not read.
        /// </summary>
        public bool ImportConfiguration()
        {
            try
            {
                switch (_configType)
                {
                    case ConfigImportType.DefaultSetting:
                        ImportCongfigurationFromSqlScript();
                        break;
                    case ConfigImportType.ImportFromDatabase:
                        ImportCongfigurationFromDatabase();
                        break;
                    case ConfigImportType.ImportFromXML:
                        ImportCongfigurationFromXML();
                        break;
                    // AmendExisting runs the same script install as DefaultSetting, so which
                    // scripts run depends only on FileList.
                    case ConfigImportType.AmendExisting:
                        ImportCongfigurationFromSqlScript();
                        break;
                    // Any other value, such as an integer cast to ConfigImportType that has no
                    // named member, is rejected here.
                    default:
                        throw new InvalidOperationException("Invalid operation");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Runs the script install whatever ImportType holds.
        /// </summary>
        public bool AmendDefaultDataScript()
        {
            try
            {
                ImportCongfigurationFromSqlScript();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        public bool ImportCongfigurationFromXML()
        {
            return true;
        }

        public bool ImportCongfigurationFromDatabase()
        {
            try
            {
                // All arguments come from the current property values; AppDescription goes in as
                // the new application name, and Version must be set because
                // ImportConfigByApplicationID calls ToString on it.
                ImportConfigByApplicationID(_newApplicationID, _applicationType, AppDescription , _version ,_oldApplicationId, _databaseSource, _databasePrefix, _databaseUser, _databasePassword);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        public bool ImportCongfigurationFromSqlScript()
        {
            bool result = false;
            _logger.LogMessage(String.Format("{0} Sql script Installation started", _applicationName));
            // True is passed for the reapply flag, so scripts run again even when the version
            // number matches. If InstallScript throws, for example on a missing user or password,
            // the completion message below is never logged.
            InstallationResults installationResults = InstallScript(_fileList, _version, _applicationName, true, _configToUpdate);
            _logger.LogMessage(String.Format("{0} Sql script Installation completed", _applicationName));

            // Only Success or AlreadyInstalled with an empty error list counts as a pass; either
            // code with errors still ends in an exception below.
            if (installationResults.Result == InstallationReturnCode.Success || installationResults.Result == InstallationReturnCode.AlreadyInstalled)
            {
                if (installationResults.Errors.Count == 0)
                {
                    _logger.LogMessage(string.Format("Message: {1} SQL Scripts: {0}", installationResults.Result, _applicationName));
                    result = true;
                }
                else
                {
                    string errorDetails = string.Empty;
                    _logger.LogMessage(string.Format("Error(s) installing {2} SQL Scripts: {0}!\n\nError count: {1}", installationResults.Result, installationResults.Errors.Count, _applicationName));
                    int x = 0;
                    foreach (InstallationError error in installationResults.Errors)
                    {
                        x++;
                        _logger.LogMessage(string.Format("Error #{2}:\n\n{1} SQL Installation error message: {0}", error.Message, _applicationName, x));
                        // Messages are joined with no separator: errors "a" and "b" give "ERROR:
                        // aERROR: b" in the exception text.
                        errorDetails = errorDetails + "ERROR: " + error.Message;
                    }
                    throw new InstallException(string.Format("Error(s) installing {1} SQL Scripts: {0} - Error from SQL: {2}", installationResults.Result, _applicationName, errorDetails));
                }
            }
            else
            {
                // Any other return code, NotSet included, is logged and thrown the same way, even
                // when the error list is empty.
                string errorDetails = string.Empty;
                _logger.LogMessage(string.Format("Error(s) installing {2} SQL Scripts: {0}!\n\nError count: {1}", installationResults.Result, installationResults.Errors.Count, _applicationName));
                int x = 0;
                foreach (InstallationError error in installationResults.Errors)
                {
                    x++;
                    _logger.LogMessage(string.Format("Error #{2}:\n\n{1} SQL Installation error message: {0}", error.Message, _applicationName, x));
                    errorDetails = errorDetails + "ERROR: " + error.Message;
                }
                throw new InstallException(string.Format("Error(s) installing {1} SQL Scripts: {0} - Error from SQL: {2}", installationResults.Result, _applicationName, errorDetails));
            }

            return result;
        }


        #region Methods
        /// <summary>
        /// Configures a fresh StoredProcedureInstaller for one run and returns its results; being
        /// protected virtual, a subclass can supply the results in its place.
        /// </summary>
        protected virtual InstallationResults InstallScript(Dictionary<string, string> fileList, Version version, string appName, bool reapplyScriptsWhenVersionNumberMatches, Dictionary<string, string> _configNeedToupdate)
        {
            // Starts as NotSet; both InstallScripts branches below replace it with the installer's
            // own result.
            InstallationResults results = new InstallationResults { Result = InstallationReturnCode.NotSet };

            using (StoredProcedureInstaller spInstaller = new StoredProcedureInstaller())
            {
                // The new application ID is used as the installer's target directory.
                spInstaller.TargetDirectory = NewApplicationID;
                spInstaller.DbIsSingleDatabase = DbIsSingleDatabase;
                spInstaller.DatabasePrefix = _databasePrefix;
                spInstaller.ServerName = _databaseSource;
                // Credentials are checked after the installer is created, so a missing user or
                // password throws inside the using block and the installer is still disposed.
                if (String.IsNullOrEmpty(_databaseUser) || String.IsNullOrEmpty(_databasePassword))
                {
                    throw new InstallException("Error(s) installing SQL Scripts: Dbuser and/or Dbpassword cannot be empty");
                }
                else
                {
                    spInstaller.UserID = _databaseUser;
                    spInstaller.Password = _databasePassword;
                    spInstaller.AppName = appName;
                    spInstaller.VersionNumber = version;
                    // GetLogger returns the helper's existing logger, so installer messages go to
                    // the same log as this class's own.
                    spInstaller.Logger = GetLogger();
                    spInstaller.FileList = fileList;
                }

                if (_configNeedToupdate != null)
                    results = spInstaller.InstallScripts(reapplyScriptsWhenVersionNumberMatches, _configNeedToupdate);
                else
                    results = spInstaller.InstallScripts(reapplyScriptsWhenVersionNumberMatches);
            }

            return results;
        }


        private void ImportConfigByApplicationID(string newAppId, string newAppType , string newAppName ,Version version, string oldAppId, string dbSource, string dbPrefix, string dbUser, string dbPassword)
        {

            // Single-database installs keep this procedure under the System schema; separate
            // databases use dbo.
            string dbOwner = (DbIsSingleDatabase) ? "System" : "dbo";

            string commandText = string.Format("EXEC {5}.GCUSP_ImportAppConfigurationByApplicationId '{0}','{1}','{2}','{3}','{4}'", EscapeSqlLiteral(newAppId), EscapeSqlLiteral(newAppName), EscapeSqlLiteral(newAppType), EscapeSqlLiteral(version.ToString()), EscapeSqlLiteral(oldAppId), dbOwner);
            using (SqlManager sqlManager = new SqlManager(dbSource, DbIsSingleDatabase, dbPrefix, "System", dbUser, dbPassword, false))
            {
                sqlManager.Open();
                sqlManager.ExecuteNonQuery(commandText);
            }
        }

        public string GetSystemConfigurationPropertyValue(string dbSource, string dbPrefix, string dbUser, string dbPassword, bool dbIsSingleDatabase, string configPropertyName, string siteID)
        {
            // Members schema in single-database mode, dbo otherwise, matching the "Members"
            // argument passed to SqlManager below.
            string dbOwner = (dbIsSingleDatabase) ? "Members" : "dbo";
            // The procedure writes into an NVARCHAR(255) output variable that the batch then
            // selects, so the value returned holds at most 255 characters.
            string commandText = string.Format("DECLARE @nvVal NVARCHAR(255) EXEC {0}.GCUSP_GetSystemConfig_Members '{1}','{2}', @nvVal OUTPUT SELECT @nvVal", dbOwner, EscapeSqlLiteral(configPropertyName), EscapeSqlLiteral(siteID));
            using (SqlManager sqlManager = new SqlManager(dbSource, dbIsSingleDatabase, dbPrefix, "Members", dbUser, dbPassword, false))
            {
                sqlManager.Open();
                // ToString turns the scalar from the final SELECT into the returned text.
                return sqlManager.ExecuteScalar(commandText).ToString();
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal: O'Brien becomes
        /// O''Brien. Null stays null, and string.Format renders it as empty, giving ''.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
        /// <summary>
        /// Creates a CustomActionLogger on the first call, using the prefix held at that moment,
        /// and returns the cached instance afterwards; it is virtual, so a subclass can supply
        /// another ILogger, including during construction.
        /// </summary>
        public virtual ILogger GetLogger()
        {
            if (_logger == null)
            {
                _logger = new CustomActionLogger(_databasePrefix);
            }
            return _logger;
        }
    }
}
