/*
 * Installs a folder of SQL script files on a database server for one named application, then
 * records that application's version there. InstallScripts runs the steps in a fixed order.
 * InitialiseSQLConnection creates the SqlManager held in _databaseManager. CheckVersionNumber asks
 * it whether to go ahead, and GetFileList fills FileList from FolderName. GetReplaceString builds
 * ReplaceStringList, a map from placeholder tokens to values chosen by AppName and
 * DbIsSingleDatabase, and InstallFileList hands each file and that map to the manager. The version
 * is written back only when every file installed without errors, and Dispose releases the manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Meldaren.Install
{
    /// <summary>
    /// Configured through its public properties, which must be set before InstallScripts runs. It
    /// implements IDisposable because it owns the SqlManager created by InitialiseSQLConnection.
    /// </summary>
    public class StoredProcedureInstaller : IDisposable
    {
        /// <summary>
        /// Sent to the manager for the version check and the final update, and written into the
        /// &lt;APPVERSION&gt; token. The named-application branches of GetReplaceString call
        /// ToString on it without a null check, so it must be set for them; only the default
        /// branches skip it when null.
        /// </summary>
        public Version VersionNumber { get; set; }
        /// <summary>
        /// Selects the switch branch in both GetReplaceString overloads and is passed with
        /// VersionNumber to the manager's version calls.
        /// </summary>
        public string AppName { get; set; }
        /// <summary>
        /// Only the folder itself is listed by GetFileList, through DirectoryInfo.GetFiles with a
        /// pattern, which does not descend into subfolders.
        /// </summary>
        public string FolderName { get; set; }
        /// <summary>
        /// Used to build database names and the xxxx_ tokens. DatabasePrefixWithUnderscore calls
        /// EndsWith on it, so a null prefix throws in any branch that adds those tokens.
        /// </summary>
        public string DatabasePrefix { get; set; }
        /// <summary>
        /// Maps a script's full path to the database suffix it is installed with. If a caller sets
        /// it before InstallScripts, GetFileList keeps it and FolderName is not scanned.
        /// </summary>
        public Dictionary<string, string> FileList { get; set; }
        /// <summary>
        /// Appended to "*" to form the search pattern, so it must include its leading dot, as the
        /// ".sql" default does.
        /// </summary>
        public string Extension { get; set; }
        public ILogger Logger { get; set; }
        /// <summary>
        /// Chooses between one shared database and one database per DbAreaEnum area. This changes
        /// database names, schema names and which tokens are added to the map.
        /// </summary>
        public bool DbIsSingleDatabase { get; set; }
        /// <summary>
        /// Passed to the SqlManager constructor and stored as the value for every file found by
        /// GetFileList.
        /// </summary>
        public string DatabaseSuffix { get; set; }
        public string ServerName { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Rebuilt by every InstallScripts call and passed with each file to the manager. A direct
        /// InstallFile call uses whatever value is here, including null.
        /// </summary>
        public Dictionary<string, string> ReplaceStringList { get; set; }
        /// <summary>
        /// Becomes the value of the &lt;APPLICATIONID&gt; token.
        /// </summary>
        public string TargetDirectory { get; set; }
        /// <summary>
        /// Copied into the manager only when InitialiseSQLConnection runs. A later change does not
        /// reach a manager that is already open.
        /// </summary>
        public int TimeoutSeconds { get; set; }
        /// <summary>
        /// Stays null until InitialiseSQLConnection runs. The version, file and path calls use it
        /// without a null check.
        /// </summary>
        private SqlManager _databaseManager;

        /// <summary>
        /// Member names are turned into text by ToString. They become the database name suffix in
        /// multi-database mode and the schema name in single-database mode, so renaming a member
        /// changes generated names such as "Prefix_Members".
        /// </summary>
        enum DbAreaEnum
        {
            Archive_Members,
            Archive_Pictures,
            ContactManager,
            DirectDebit,
            EyeQ,
            Interface,
            Learn2,
            Links,
            Members,
            Pictures,
            Shared,
            StockControl,
            System,
            SignalR
        }

        private const string DefaultFileExtension = ".sql";
        /// <summary>
        /// Written without quotes over a quoted database token, so a string literal naming a
        /// database becomes a call to the SQL DB_NAME() function.
        /// </summary>
        private const string SQL_DB_NAME = "DB_NAME()";

        /// <summary>
        /// Defaults: 30-second timeout and ".sql" files. The other settings stay unset until the
        /// caller supplies them.
        /// </summary>
        public StoredProcedureInstaller()
        {
            TimeoutSeconds = 30;
            Extension = DefaultFileExtension;
        }

        /// <summary>
        /// Passing null for the configuration map makes the two-argument overload build the
        /// replacements with the one-argument GetReplaceString.
        /// </summary>
        public virtual InstallationResults InstallScripts(bool reapplyScriptsWhenVersionNumberMatches)
        {
            return InstallScripts(reapplyScriptsWhenVersionNumberMatches, null);
        }

        /// <summary>
        /// Each failing step sets its own return code and skips the steps after it. The version
        /// update runs only when the file install returned Success. Exceptions from GetFileList are
        /// rethrown, and ones from GetReplaceString are not caught, so both propagate to the
        /// caller.
        /// </summary>
        public virtual InstallationResults InstallScripts(bool reapplyScriptsWhenVersionNumberMatches, Dictionary<string, string> configsToReplace)
        {
            var results = new InstallationResults();
            if (InitialiseSQLConnection())
            {
                if (CheckVersionNumber(reapplyScriptsWhenVersionNumberMatches))
                {
                    if (GetFileList())
                    {
                        // The folder existed but held no file matching Extension, or a caller
                        // supplied an empty FileList.
                        if (FileList.Count == 0)
                        {
                            results.Result = InstallationReturnCode.FileListEmpty;
                        }
                        else
                        {
                            // Any non-null map, even an empty one, selects the overload that
                            // switches on only three application names. Every other name there
                            // falls to its generic default, which ignores the map.
                            if (configsToReplace != null)
                            {
                                ReplaceStringList = GetReplaceString(AppName, configsToReplace);
                            }
                            else
                            {
                                ReplaceStringList = GetReplaceString(AppName);
                            }
                            // Replaces the results object, so its Result and Errors come entirely
                            // from the per-file install.
                            results = InstallFileList();
                        }
                    }
                    else
                    {
                        results.Result = InstallationReturnCode.FolderDoesNotExist;
                    }
                }
                else
                {
                    // CheckVersionNumber also returns false when it catches an exception, so a
                    // failed version query is reported with this code too.
                    results.Result = InstallationReturnCode.AlreadyInstalled;
                }

                // Only InstallFileList sets Success, so the version is recorded only after every
                // file installed without returning an error.
                if (results.Result == InstallationReturnCode.Success)
                {
                    if (!UpdateVersionNumber())
                    {
                        results.Result = InstallationReturnCode.ErrorUpdatingVersionNumber;
                    }
                    
                }
                
            }
            else
            {
                // No other step is attempted when the manager could not be created or opened.
                results.Result = InstallationReturnCode.DBConnectionFailure;
            }
            return results;
        }

        /// <summary>
        /// Returns false instead of throwing. The exception is logged and InstallScripts turns the
        /// false into ErrorUpdatingVersionNumber.
        /// </summary>
        public virtual bool UpdateVersionNumber()
        {
            bool result = false;
            try
            {
                LogMessage(string.Format("About to insert version number of application in database. Application {0}, Version {1}", AppName, VersionNumber));
                _databaseManager.UpdateVersionNumber(AppName, VersionNumber);
                result = true;
            }
            catch (Exception ex)
            {                
                LogError(ex, "StoredProcedureInstaller.UpdateVersionNumber");
            }
            return result;
        }

        /// <summary>
        /// The manager decides from the stored version and the flag whether installation should go
        /// ahead. True means go ahead; false means skip, or that an exception was caught and
        /// logged.
        /// </summary>
        public virtual bool CheckVersionNumber(bool reapplyScriptsWhenVersionNumberMatches)
        {
            var result = false;
            try
            {
                result = _databaseManager.CheckVersionNumber(AppName, VersionNumber, reapplyScriptsWhenVersionNumberMatches);
                LogMessage("Version checked");
            }
            catch (Exception ex)
            {
                LogError(ex, "StoredProcedureInstaller.CheckVersionNumber");
            }
            return result;
        }

        /// <summary>
        /// Returns true when FileList was already set or the folder was scanned. It returns false
        /// only when FolderName does not exist, leaving FileList null.
        /// </summary>
        public virtual bool GetFileList()
        {
            var result = false;
            if (FileList == null)
            {
                try
                {
                    if (Directory.Exists(FolderName))
                    {
                        FileList = new Dictionary<string, string>();
                        DirectoryInfo dir = new DirectoryInfo(FolderName);
                        // Every match is paired with the same DatabaseSuffix; no per-file suffix
                        // is derived here.
                        foreach (var file in dir.GetFiles("*" + Extension))
                        {
                            // Keys are full paths of files in one folder, so Add cannot meet a
                            // duplicate key here.
                            FileList.Add(file.FullName, DatabaseSuffix);
                        }
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex, "StoredProcedureInstaller.GetFileList");
                    // After logging, the exception is rethrown rather than turned into a return
                    // code, so it escapes InstallScripts.
                    throw;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Builds the token-to-value map from AppName. The listed application names share one full
        /// set of database, schema, version and location tokens. RDL gets only server file
        /// locations and prefix tokens, Biometrics gets prefix, version and server tokens, and
        /// Technogym and unknown names get the generic set. Every Add throws on a duplicate key, so
        /// each branch must add distinct keys.
        /// </summary>
        private Dictionary<string, string> GetReplaceString(string application)
        {
            var result = new Dictionary<string, string>();
            switch (application)
            {
                case "Core":
                case "SecurityService":
                case "KioskApi":
                case "ePOS":
                case "POS":
                case "Console":
                case "Home":
                case "AccessControl":
                case "CoreLink":
                case "Contacts":
                case "MWS":
                case "IM":
                case "UBM":
                case "USM":
                case "GBGroup":
                case "Join@Home":
                case "AWS":
                case "JWS":
                case "Connect":
                case "UrlRedirector":
                case "GCDirectDebit":
                case "GMCAll":
                case "GMC":
                case "BPM":
                    // In single-database mode all areas live in one database, so database
                    // qualifiers are removed or rewritten instead of replaced with per-area names.
                    if (DbIsSingleDatabase)
                    {
                        // Each key includes its trailing dot and maps to empty text, so a
                        // qualified name such as "<DB-MEMBERS>.dbo.Person" would read
                        // "dbo.Person".
                        result.Add("<DB-ARCHIVE_MEMBERS>.", string.Empty);
                        result.Add("<DB-ARCHIVE_PICTURES>.", string.Empty);
                        result.Add("<DB-CONTACTMANAGER>.", string.Empty);
                        result.Add("<DB-DIRECTDEBIT>.", string.Empty);
                        result.Add("<DB-EYEQ>.", string.Empty);
                        result.Add("<DB-INTERFACE>.", string.Empty);
                        result.Add("<DB-LEARN2>.", string.Empty);
                        result.Add("<DB-LINKS>.", string.Empty);
                        result.Add("<DB-MEMBERS>.", string.Empty);
                        result.Add("<DB-PICTURES>.", string.Empty);
                        result.Add("<DB-SHARED>.", string.Empty);
                        result.Add("<DB-STOCKCONTROL>.", string.Empty);
                        result.Add("<DB-SYSTEM>.", string.Empty);
                        result.Add("<DB-SIGNALR>.", string.Empty);

                        // Quoted forms map to the unquoted DB_NAME() text, so a comparison against
                        // '<DB-MEMBERS>' would compare against the current database name instead.
                        result.Add("'<DB-ARCHIVE_MEMBERS>'", SQL_DB_NAME);
                        result.Add("'<DB-ARCHIVE_PICTURES>'", SQL_DB_NAME);
                        result.Add("'<DB-CONTACTMANAGER>'", SQL_DB_NAME);
                        result.Add("'<DB-DIRECTDEBIT>'", SQL_DB_NAME);
                        result.Add("'<DB-EYEQ>'", SQL_DB_NAME);
                        result.Add("'<DB-INTERFACE>'", SQL_DB_NAME);
                        result.Add("'<DB-LEARN2>'", SQL_DB_NAME);
                        result.Add("'<DB-LINKS>'", SQL_DB_NAME);
                        result.Add("'<DB-MEMBERS>'", SQL_DB_NAME);
                        result.Add("'<DB-PICTURES>'", SQL_DB_NAME);
                        result.Add("'<DB-SHARED>'", SQL_DB_NAME);
                        result.Add("'<DB-STOCKCONTROL>'", SQL_DB_NAME);
                        result.Add("'<DB-SYSTEM>'", SQL_DB_NAME);
                        result.Add("'<DB-SIGNALR>'", SQL_DB_NAME);

                        // Adds four USE variants per area. Each maps to "USE" plus the prefix,
                        // because GetDbNameForPlaceholder returns DatabasePrefix alone in this
                        // mode.
                        result = GetUseDatabaseReplaceString(result, "<DB-ARCHIVE_MEMBERS>", DbAreaEnum.Archive_Members);
                        result = GetUseDatabaseReplaceString(result, "<DB-ARCHIVE_PICTURES>", DbAreaEnum.Archive_Pictures);
                        result = GetUseDatabaseReplaceString(result, "<DB-CONTACTMANAGER>", DbAreaEnum.ContactManager);
                        result = GetUseDatabaseReplaceString(result, "<DB-DIRECTDEBIT>", DbAreaEnum.DirectDebit);
                        result = GetUseDatabaseReplaceString(result, "<DB-EYEQ>", DbAreaEnum.EyeQ);
                        result = GetUseDatabaseReplaceString(result, "<DB-INTERFACE>", DbAreaEnum.Interface);
                        result = GetUseDatabaseReplaceString(result, "<DB-LEARN2>", DbAreaEnum.Learn2);
                        result = GetUseDatabaseReplaceString(result, "<DB-LINKS>", DbAreaEnum.Links);
                        result = GetUseDatabaseReplaceString(result, "<DB-MEMBERS>", DbAreaEnum.Members);
                        result = GetUseDatabaseReplaceString(result, "<DB-PICTURES>", DbAreaEnum.Pictures);
                        result = GetUseDatabaseReplaceString(result, "<DB-SHARED>", DbAreaEnum.Shared);
                        result = GetUseDatabaseReplaceString(result, "<DB-STOCKCONTROL>", DbAreaEnum.StockControl);
                        result = GetUseDatabaseReplaceString(result, "<DB-SYSTEM>", DbAreaEnum.System);
                        result = GetUseDatabaseReplaceString(result, "<DB-SIGNALR>", DbAreaEnum.SignalR);
                    }
                    else
                    {
                        // In multi-database mode each bare token maps to its own database. With
                        // prefix "Club", <DB-MEMBERS> becomes "Club_Members".
                        result.Add("<DB-ARCHIVE_MEMBERS>", GetDbNameForPlaceholder(DbAreaEnum.Archive_Members));
                        result.Add("<DB-ARCHIVE_PICTURES>", GetDbNameForPlaceholder(DbAreaEnum.Archive_Pictures));
                        result.Add("<DB-CONTACTMANAGER>", GetDbNameForPlaceholder(DbAreaEnum.ContactManager));
                        result.Add("<DB-DIRECTDEBIT>", GetDbNameForPlaceholder(DbAreaEnum.DirectDebit));
                        result.Add("<DB-EYEQ>", GetDbNameForPlaceholder(DbAreaEnum.EyeQ));
                        result.Add("<DB-INTERFACE>", GetDbNameForPlaceholder(DbAreaEnum.Interface));
                        result.Add("<DB-LEARN2>", GetDbNameForPlaceholder(DbAreaEnum.Learn2));
                        result.Add("<DB-LINKS>", GetDbNameForPlaceholder(DbAreaEnum.Links));
                        result.Add("<DB-MEMBERS>", GetDbNameForPlaceholder(DbAreaEnum.Members));
                        result.Add("<DB-PICTURES>", GetDbNameForPlaceholder(DbAreaEnum.Pictures));
                        result.Add("<DB-SHARED>", GetDbNameForPlaceholder(DbAreaEnum.Shared));
                        result.Add("<DB-STOCKCONTROL>", GetDbNameForPlaceholder(DbAreaEnum.StockControl));
                        result.Add("<DB-SYSTEM>", GetDbNameForPlaceholder(DbAreaEnum.System));
                        result.Add("<DB-SIGNALR>", GetDbNameForPlaceholder(DbAreaEnum.SignalR));
                    }

                    // Single-database mode uses the area name as the schema, for example
                    // "Members"; multi-database mode uses "dbo" for every area.
                    result.Add("<SCHEMA-ARCHIVE_MEMBERS>", GetSchemaNameForPlaceholder(DbAreaEnum.Archive_Members));
                    result.Add("<SCHEMA-ARCHIVE_PICTURES>", GetSchemaNameForPlaceholder(DbAreaEnum.Archive_Pictures));
                    result.Add("<SCHEMA-CONTACTMANAGER>", GetSchemaNameForPlaceholder(DbAreaEnum.ContactManager));
                    result.Add("<SCHEMA-DIRECTDEBIT>", GetSchemaNameForPlaceholder(DbAreaEnum.DirectDebit));
                    result.Add("<SCHEMA-EYEQ>", GetSchemaNameForPlaceholder(DbAreaEnum.EyeQ));
                    result.Add("<SCHEMA-INTERFACE>", GetSchemaNameForPlaceholder(DbAreaEnum.Interface));
                    result.Add("<SCHEMA-LEARN2>", GetSchemaNameForPlaceholder(DbAreaEnum.Learn2));
                    result.Add("<SCHEMA-LINKS>", GetSchemaNameForPlaceholder(DbAreaEnum.Links));
                    result.Add("<SCHEMA-MEMBERS>", GetSchemaNameForPlaceholder(DbAreaEnum.Members));
                    result.Add("<SCHEMA-PICTURES>", GetSchemaNameForPlaceholder(DbAreaEnum.Pictures));
                    result.Add("<SCHEMA-SHARED>", GetSchemaNameForPlaceholder(DbAreaEnum.Shared));
                    result.Add("<SCHEMA-STOCKCONTROL>", GetSchemaNameForPlaceholder(DbAreaEnum.StockControl));
                    result.Add("<SCHEMA-SYSTEM>", GetSchemaNameForPlaceholder(DbAreaEnum.System));
                    result.Add("<SCHEMA-SIGNALR>", GetSchemaNameForPlaceholder(DbAreaEnum.SignalR));

                    // A null VersionNumber throws here; a null TargetDirectory is stored as a null
                    // value.
                    result.Add("<APPVERSION>", VersionNumber.ToString());
                    result.Add("<APPLICATIONID>", TargetDirectory);

                    // File locations, collation and prefix tokens are only added when each area
                    // has its own database. They are queried from the manager, so this needs the
                    // open connection.
                    if (!DbIsSingleDatabase)
                    {
                        result.Add("<MDFLOCATION>", _databaseManager.GetMDFFilePath());
                        result.Add("<LDFLOCATION>", _databaseManager.GetLDFFilePath());
                        result.Add("<COLLATION_NAME>", _databaseManager.GetCollation());
                        result.Add("<DBPREFIX>", DatabasePrefix);

                        // Both letter cases of the token map to the same prefix, which
                        // DatabasePrefixWithUnderscore ends with exactly one underscore.
                        result.Add("xxxx_", DatabasePrefixWithUnderscore());
                        result.Add("XXXX_", DatabasePrefixWithUnderscore());
                    }
                    break;
                // RDL gets no database-area, schema, version or application tokens.
                case "RDL":
                    result.Add("<MDFLOCATION>", _databaseManager.GetMDFFilePath());
                    result.Add("<LDFLOCATION>", _databaseManager.GetLDFFilePath());
                    result.Add("<COLLATION_NAME>", _databaseManager.GetCollation());
                    result.Add("<DBPREFIX>", DatabasePrefix);
                    result.Add("xxxx_", DatabasePrefixWithUnderscore());
                    result.Add("XXXX_", DatabasePrefixWithUnderscore());
                    break;
                // Biometrics is the only branch that adds <SERVERNAME> and a bare "XXXX" token,
                // and it asks the manager for nothing.
                case "Biometrics":
                    result.Add("<APPLICATIONID>", TargetDirectory);
                    result.Add("<APPVERSION>", VersionNumber.ToString());
                    result.Add("xxxx_", DatabasePrefixWithUnderscore());
                    result.Add("XXXX_", DatabasePrefixWithUnderscore());
                    result.Add("XXXX", DatabasePrefix);
                    result.Add("<SERVERNAME>", ServerName);
                    break;
                // Technogym and any name not listed above share this generic set. Version and
                // application tokens are added only when their values are non-null.
                case "Technogym":
                default:
                    result.Add("<MDFLOCATION>", _databaseManager.GetMDFFilePath());
                    result.Add("<LDFLOCATION>", _databaseManager.GetLDFFilePath());
                    result.Add("<COLLATION_NAME>", _databaseManager.GetCollation());
                    result.Add("<DBPREFIX>", DatabasePrefix);
                    if (TargetDirectory != null) {
                        result.Add("<APPLICATIONID>", TargetDirectory);
                    }
                    if (VersionNumber != null) {
                        result.Add("<APPVERSION>", VersionNumber.ToString());
                    }
                    result.Add("xxxx_", DatabasePrefixWithUnderscore());
                    result.Add("XXXX_", DatabasePrefixWithUnderscore());
                    break;
            }
            return result;
        }

        /// <summary>
        /// Used when InstallScripts receives a configuration map. Only GCDirectDebit, Join@Home and
        /// BPM read the map. Any other name, including those listed in the one-argument overload,
        /// gets the generic default set here.
        /// </summary>
        private Dictionary<string, string> GetReplaceString(string application, Dictionary<string, string> configsToReplace)
        {
            var result = new Dictionary<string, string>(); 
            switch (application)
            {
                // Same database, schema and version tokens as the shared branch of the
                // one-argument overload, followed by four path tokens read from the configuration
                // map.
                case "GCDirectDebit":
                    if (DbIsSingleDatabase)
                    {
                        result.Add("<DB-ARCHIVE_MEMBERS>.", string.Empty);
                        result.Add("<DB-ARCHIVE_PICTURES>.", string.Empty);
                        result.Add("<DB-CONTACTMANAGER>.", string.Empty);
                        result.Add("<DB-DIRECTDEBIT>.", string.Empty);
                        result.Add("<DB-EYEQ>.", string.Empty);
                        result.Add("<DB-INTERFACE>.", string.Empty);
                        result.Add("<DB-LEARN2>.", string.Empty);
                        result.Add("<DB-LINKS>.", string.Empty);
                        result.Add("<DB-MEMBERS>.", string.Empty);
                        result.Add("<DB-PICTURES>.", string.Empty);
                        result.Add("<DB-SHARED>.", string.Empty);
                        result.Add("<DB-STOCKCONTROL>.", string.Empty);
                        result.Add("<DB-SYSTEM>.", string.Empty);
                        result.Add("<DB-SIGNALR>.", string.Empty);

                        result.Add("'<DB-ARCHIVE_MEMBERS>'", SQL_DB_NAME);
                        result.Add("'<DB-ARCHIVE_PICTURES>'", SQL_DB_NAME);
                        result.Add("'<DB-CONTACTMANAGER>'", SQL_DB_NAME);
                        result.Add("'<DB-DIRECTDEBIT>'", SQL_DB_NAME);
                        result.Add("'<DB-EYEQ>'", SQL_DB_NAME);
                        result.Add("'<DB-INTERFACE>'", SQL_DB_NAME);
                        result.Add("'<DB-LEARN2>'", SQL_DB_NAME);
                        result.Add("'<DB-LINKS>'", SQL_DB_NAME);
                        result.Add("'<DB-MEMBERS>'", SQL_DB_NAME);
                        result.Add("'<DB-PICTURES>'", SQL_DB_NAME);
                        result.Add("'<DB-SHARED>'", SQL_DB_NAME);
                        result.Add("'<DB-STOCKCONTROL>'", SQL_DB_NAME);
                        result.Add("'<DB-SYSTEM>'", SQL_DB_NAME);
                        result.Add("'<DB-SIGNALR>'", SQL_DB_NAME);

                        result = GetUseDatabaseReplaceString(result, "<DB-ARCHIVE_MEMBERS>", DbAreaEnum.Archive_Members);
                        result = GetUseDatabaseReplaceString(result, "<DB-ARCHIVE_PICTURES>", DbAreaEnum.Archive_Pictures);
                        result = GetUseDatabaseReplaceString(result, "<DB-CONTACTMANAGER>", DbAreaEnum.ContactManager);
                        result = GetUseDatabaseReplaceString(result, "<DB-DIRECTDEBIT>", DbAreaEnum.DirectDebit);
                        result = GetUseDatabaseReplaceString(result, "<DB-EYEQ>", DbAreaEnum.EyeQ);
                        result = GetUseDatabaseReplaceString(result, "<DB-INTERFACE>", DbAreaEnum.Interface);
                        result = GetUseDatabaseReplaceString(result, "<DB-LEARN2>", DbAreaEnum.Learn2);
                        result = GetUseDatabaseReplaceString(result, "<DB-LINKS>", DbAreaEnum.Links);
                        result = GetUseDatabaseReplaceString(result, "<DB-MEMBERS>", DbAreaEnum.Members);
                        result = GetUseDatabaseReplaceString(result, "<DB-PICTURES>", DbAreaEnum.Pictures);
                        result = GetUseDatabaseReplaceString(result, "<DB-SHARED>", DbAreaEnum.Shared);
                        result = GetUseDatabaseReplaceString(result, "<DB-STOCKCONTROL>", DbAreaEnum.StockControl);
                        result = GetUseDatabaseReplaceString(result, "<DB-SYSTEM>", DbAreaEnum.System);
                        result = GetUseDatabaseReplaceString(result, "<DB-SIGNALR>", DbAreaEnum.SignalR);
                    }
                    else
                    {
                        result.Add("<DB-ARCHIVE_MEMBERS>", GetDbNameForPlaceholder(DbAreaEnum.Archive_Members));
                        result.Add("<DB-ARCHIVE_PICTURES>", GetDbNameForPlaceholder(DbAreaEnum.Archive_Pictures));
                        result.Add("<DB-CONTACTMANAGER>", GetDbNameForPlaceholder(DbAreaEnum.ContactManager));
                        result.Add("<DB-DIRECTDEBIT>", GetDbNameForPlaceholder(DbAreaEnum.DirectDebit));
                        result.Add("<DB-EYEQ>", GetDbNameForPlaceholder(DbAreaEnum.EyeQ));
                        result.Add("<DB-INTERFACE>", GetDbNameForPlaceholder(DbAreaEnum.Interface));
                        result.Add("<DB-LEARN2>", GetDbNameForPlaceholder(DbAreaEnum.Learn2));
                        result.Add("<DB-LINKS>", GetDbNameForPlaceholder(DbAreaEnum.Links));
                        result.Add("<DB-MEMBERS>", GetDbNameForPlaceholder(DbAreaEnum.Members));
                        result.Add("<DB-PICTURES>", GetDbNameForPlaceholder(DbAreaEnum.Pictures));
                        result.Add("<DB-SHARED>", GetDbNameForPlaceholder(DbAreaEnum.Shared));
                        result.Add("<DB-STOCKCONTROL>", GetDbNameForPlaceholder(DbAreaEnum.StockControl));
                        result.Add("<DB-SYSTEM>", GetDbNameForPlaceholder(DbAreaEnum.System));
                        result.Add("<DB-SIGNALR>", GetDbNameForPlaceholder(DbAreaEnum.SignalR));
                    }

                    result.Add("<SCHEMA-ARCHIVE_MEMBERS>", GetSchemaNameForPlaceholder(DbAreaEnum.Archive_Members));
                    result.Add("<SCHEMA-ARCHIVE_PICTURES>", GetSchemaNameForPlaceholder(DbAreaEnum.Archive_Pictures));
                    result.Add("<SCHEMA-CONTACTMANAGER>", GetSchemaNameForPlaceholder(DbAreaEnum.ContactManager));
                    result.Add("<SCHEMA-DIRECTDEBIT>", GetSchemaNameForPlaceholder(DbAreaEnum.DirectDebit));
                    result.Add("<SCHEMA-EYEQ>", GetSchemaNameForPlaceholder(DbAreaEnum.EyeQ));
                    result.Add("<SCHEMA-INTERFACE>", GetSchemaNameForPlaceholder(DbAreaEnum.Interface));
                    result.Add("<SCHEMA-LEARN2>", GetSchemaNameForPlaceholder(DbAreaEnum.Learn2));
                    result.Add("<SCHEMA-LINKS>", GetSchemaNameForPlaceholder(DbAreaEnum.Links));
                    result.Add("<SCHEMA-MEMBERS>", GetSchemaNameForPlaceholder(DbAreaEnum.Members));
                    result.Add("<SCHEMA-PICTURES>", GetSchemaNameForPlaceholder(DbAreaEnum.Pictures));
                    result.Add("<SCHEMA-SHARED>", GetSchemaNameForPlaceholder(DbAreaEnum.Shared));
                    result.Add("<SCHEMA-STOCKCONTROL>", GetSchemaNameForPlaceholder(DbAreaEnum.StockControl));
                    result.Add("<SCHEMA-SYSTEM>", GetSchemaNameForPlaceholder(DbAreaEnum.System));
                    result.Add("<SCHEMA-SIGNALR>", GetSchemaNameForPlaceholder(DbAreaEnum.SignalR));

                    result.Add("<APPVERSION>", VersionNumber.ToString());
                    result.Add("<APPLICATIONID>", TargetDirectory);

                    if (!DbIsSingleDatabase)
                    {
                        result.Add("<MDFLOCATION>", _databaseManager.GetMDFFilePath());
                        result.Add("<LDFLOCATION>", _databaseManager.GetLDFFilePath());
                        result.Add("<COLLATION_NAME>", _databaseManager.GetCollation());
                        result.Add("<DBPREFIX>", DatabasePrefix);

                        result.Add("xxxx_", DatabasePrefixWithUnderscore());
                        result.Add("XXXX_", DatabasePrefixWithUnderscore());
                    }
                    // The indexer throws KeyNotFoundException if the map lacks any of these four
                    // keys. The token names and config keys differ: <Plus2RejectionFileName> takes
                    // "Plus2RejectionFilePath" and <ThirdPartyRejectionFileName> takes
                    // "RejectionFilesSavePath".
                    result.Add("<EncryptionKeysExportPath>", configsToReplace["KeyExportFolderPath"]);
                    result.Add("<CollectionFilesSavePath>", configsToReplace["CollectionFilesSavePath"]);
                    result.Add("<Plus2RejectionFileName>", configsToReplace["Plus2RejectionFilePath"]);
                    result.Add("<ThirdPartyRejectionFileName>", configsToReplace["RejectionFilesSavePath"]);
                    break;
                // Only the System database tokens are added. The xxxx_ prefix tokens appear only
                // in multi-database mode, but all fourteen schema tokens are added in both modes.
                case "Join@Home":
                    if (DbIsSingleDatabase)
                    {
                        result.Add("<DB-SYSTEM>.", string.Empty);
                        result.Add("'<DB-SYSTEM>'", SQL_DB_NAME);
                        result = GetUseDatabaseReplaceString(result, "<DB-SYSTEM>", DbAreaEnum.System);
                    }
                    else
                    {
                        result.Add("xxxx_", DatabasePrefixWithUnderscore());
                        result.Add("XXXX_", DatabasePrefixWithUnderscore());
                        result.Add("<DB-SYSTEM>", GetDbNameForPlaceholder(DbAreaEnum.System));
                    }
                    result.Add("<APPLICATIONID>", TargetDirectory);
                    result.Add("<APPVERSION>", VersionNumber.ToString());
                    result.Add("<SCHEMA-ARCHIVE_MEMBERS>", GetSchemaNameForPlaceholder(DbAreaEnum.Archive_Members));
                    result.Add("<SCHEMA-ARCHIVE_PICTURES>", GetSchemaNameForPlaceholder(DbAreaEnum.Archive_Pictures));
                    result.Add("<SCHEMA-CONTACTMANAGER>", GetSchemaNameForPlaceholder(DbAreaEnum.ContactManager));
                    result.Add("<SCHEMA-DIRECTDEBIT>", GetSchemaNameForPlaceholder(DbAreaEnum.DirectDebit));
                    result.Add("<SCHEMA-EYEQ>", GetSchemaNameForPlaceholder(DbAreaEnum.EyeQ));
                    result.Add("<SCHEMA-INTERFACE>", GetSchemaNameForPlaceholder(DbAreaEnum.Interface));
                    result.Add("<SCHEMA-LEARN2>", GetSchemaNameForPlaceholder(DbAreaEnum.Learn2));
                    result.Add("<SCHEMA-LINKS>", GetSchemaNameForPlaceholder(DbAreaEnum.Links));
                    result.Add("<SCHEMA-MEMBERS>", GetSchemaNameForPlaceholder(DbAreaEnum.Members));
                    result.Add("<SCHEMA-PICTURES>", GetSchemaNameForPlaceholder(DbAreaEnum.Pictures));
                    result.Add("<SCHEMA-SHARED>", GetSchemaNameForPlaceholder(DbAreaEnum.Shared));
                    result.Add("<SCHEMA-STOCKCONTROL>", GetSchemaNameForPlaceholder(DbAreaEnum.StockControl));
                    result.Add("<SCHEMA-SYSTEM>", GetSchemaNameForPlaceholder(DbAreaEnum.System));
                    result.Add("<SCHEMA-SIGNALR>", GetSchemaNameForPlaceholder(DbAreaEnum.SignalR));
                    // Requires a "DirectDebitFolderPath" entry in the map, or the indexer throws.
                    result.Add("<DirectDebitFolderPath>", configsToReplace["DirectDebitFolderPath"]);
                    break;
                // Starts from the full one-argument map for BPM and then copies every entry of the
                // configuration map. A config key equal to a generated token, such as
                // <APPVERSION>, makes Add throw ArgumentException.
                case "BPM":
                    result = GetReplaceString(application);
                    foreach (var item in configsToReplace)
                    {
                        result.Add(item.Key, item.Value);
                    }
                    break;
                // The configuration map is ignored here. The set matches the default branch of the
                // one-argument overload.
                default:
                    result.Add("<MDFLOCATION>", _databaseManager.GetMDFFilePath());
                    result.Add("<LDFLOCATION>", _databaseManager.GetLDFFilePath());
                    result.Add("<COLLATION_NAME>", _databaseManager.GetCollation());
                    result.Add("<DBPREFIX>", DatabasePrefix);
                    if (TargetDirectory != null)
                    {
                        result.Add("<APPLICATIONID>", TargetDirectory);
                    }
                    if (VersionNumber != null)
                    {
                        result.Add("<APPVERSION>", VersionNumber.ToString());
                    }
                    result.Add("xxxx_", DatabasePrefixWithUnderscore());
                    result.Add("XXXX_", DatabasePrefixWithUnderscore());
                    break;
            }
            return result;
        }

        /// <summary>
        /// Adds four keys to the given dictionary and returns that same instance, so callers
        /// reassigning the result keep the same map. Each key has a different number of spaces
        /// between USE and the token; all four map to a single-space USE statement.
        /// </summary>
        private Dictionary<string, string> GetUseDatabaseReplaceString(Dictionary<string, string> replaceStringList, string dbToReplace, DbAreaEnum dbArea)
        {

            string useString = "USE";
            for (var i = 1; i < 5; i++)
            {
                // PadRight grows the string by 1 each pass. Starting from "USE" (length 3), the
                // lengths are 4, 5, 6 and 7, so the spaces after USE number 1, 2, 3 and 4.
                useString = useString.PadRight(useString.Length + 1, ' ');
                // With token "<DB-MEMBERS>" and prefix "Club" in single-database mode, the keys
                // "USE <DB-MEMBERS>" through "USE    <DB-MEMBERS>" all map to "USE Club".
                // Repeating a token throws on the first duplicate key.
                replaceStringList.Add(useString + dbToReplace, "USE " + GetDbNameForPlaceholder(dbArea));
            }
            return replaceStringList;
        }

        /// <summary>
        /// Ensures exactly one trailing underscore is added: "Club" and "Club_" both give "Club_".
        /// Only one underscore is removed first, so "Club__" also stays "Club__", and an empty
        /// prefix gives "_".
        /// </summary>
        private string DatabasePrefixWithUnderscore()
        {
            string result = DatabasePrefix;
            if (result.EndsWith("_"))
            {
                result = result.Substring(0, result.Length - 1);
            }
            return result + "_";
        }

        /// <summary>
        /// The prefix is used unchanged here, so a prefix ending in an underscore yields a double
        /// underscore, such as "Club__Members".
        /// </summary>
        private string GetDbNameForPlaceholder(DbAreaEnum dbArea)
        {
            string result;
            if (DbIsSingleDatabase)
            {
                result = DatabasePrefix;
            }
            else
            {
                result = string.Format("{0}_{1}", DatabasePrefix, dbArea.ToString());
            }
            return result;
        }

        /// <summary>
        /// In single-database mode areas are told apart by schema, for example Archive_Pictures,
        /// instead of by database.
        /// </summary>
        private string GetSchemaNameForPlaceholder(DbAreaEnum dbArea)
        {
            string result;
            if (DbIsSingleDatabase)
            {
                result = dbArea.ToString();
            }
            else
            {
                result = "dbo";
            }
            return result;
        }

        /// <summary>
        /// Starts as Success and keeps going after a failing file, so every file is attempted. Any
        /// file that returns errors turns the overall result into Failure.
        /// </summary>
        public virtual InstallationResults InstallFileList()
        {
            var result = new InstallationResults {Result = InstallationReturnCode.Success};
            foreach (KeyValuePair<string, string> inputFile in FileList)
            {
                var installResult = InstallFile(inputFile.Key, inputFile.Value);
                // A null or empty list from InstallFile counts as that file succeeding.
                if (installResult != null && installResult.Count > 0)
                {
                    result.Result = InstallationReturnCode.Failure;
                    result.Errors.AddRange(installResult);
                    // Logs every error collected so far, not only the new ones. If the first
                    // failing file gives two errors and a later one gives one, the log gets two
                    // messages and then three.
                    foreach (var error in result.Errors)
                    {
                        LogMessage(error.Message);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Must run before any method that uses _databaseManager; InstallScripts calls it first.
        /// Returns the manager's Open result, or false if building or opening it threw.
        /// </summary>
        public virtual bool InitialiseSQLConnection()
        {
            var result = false;
            try
            {
                // Passes the connection credentials and database naming settings once. Later
                // property changes do not reach this manager.
                _databaseManager = new SqlManager(ServerName, DbIsSingleDatabase, DatabasePrefix, DatabaseSuffix, UserID, Password, false)
                {
                    TimeoutSeconds = TimeoutSeconds
                };
                result = _databaseManager.Open();
                // Logged whenever Open returns without throwing, including when it returned false.
                LogMessage("SQL Connection Open");
            }
            catch (Exception ex)
            {
                LogError(ex, "StoredProcedureInstaller.InitialiseSQLConnection");
            }
            return result;
        }

        /// <summary>
        /// Never throws. A missing file and any exception are both returned as errors, so
        /// InstallFileList sees every problem as an entry in the list.
        /// </summary>
        public virtual List<InstallationError> InstallFile(string file, string databaseSuffix)
        {
            var result = new List<InstallationError>();
            try
            {
                if (File.Exists(file))
                {
                    // The file path, its suffix and the current replacement map all go to the
                    // manager, which reports its own errors as a list.
                    var fileResult = _databaseManager.InstallFile(file, databaseSuffix, ReplaceStringList);
                    result.AddRange(fileResult);
                }
                else
                {
                    result.Add(new InstallationError(string.Format("File {0} does not exist", file)));
                }
            }
            catch (Exception ex)
            {
                LogError(ex, "StoredProcedureInstaller.InstallFile");
                // The exception text becomes an error entry, so one failing file marks the run
                // Failure without ending it.
                result.Add(new InstallationError(ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Nulling the field after disposing makes a second Dispose call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_databaseManager != null)
            {
                _databaseManager.Dispose();
                _databaseManager = null;
            }
        }

        /// <summary>
        /// Does nothing when no Logger is set. It is virtual so a subclass can send errors
        /// elsewhere.
        /// </summary>
        protected virtual void LogError(Exception ex, string message)
        {
            if (Logger != null)
            {
                Logger.LogError(ex, message);
            }
        }

        /// <summary>
        /// Does nothing when no Logger is set, so progress messages are optional.
        /// </summary>
        protected virtual void LogMessage(string message)
        {
            if (Logger != null)
            {
                Logger.LogMessage(message);
            }
        }
    }
}
