/*
 * Windows Installer custom-action logic for the Access Control web application and its hardware
 * service, built on BaseCustomActionHelper, whose fields such as _dbname, _dbUser, _dbPassword,
 * _datasource and _scriptInstaller it fills and reads. RunSetIniValues runs with a live session:
 * it takes settings either from session properties (PACKAGEINSTALL true) or from an ini file,
 * derives the install paths, asks the database for the security service URL, and serializes
 * everything into three data properties. The deferred entry points RunInstallDatabase,
 * RunSecurityInstaller and RunSetConfigValues rebuild their configuration from that serialized
 * data, then run SQL scripts, register with the security service and seed permissions.
 * RunPostInstallTasks patches the installed config files. The service-installer pair records the
 * hardware service's settings, writes them into its appSettings and starts the service.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml;
using EncryptionManager;
using Meldaren.Common.Installer;
using Meldaren.Common.WixBaseCustomAction;
using Meldaren.Install;
using Meldaren.WebProtocol;
using Microsoft.CSharp;
using Microsoft.Deployment.WindowsInstaller;
using Newtonsoft.Json;
using File = System.IO.File;

namespace AccessControlWixCustomAction
{
    /// <summary>
    /// State lives in installPath, packageInstall and inherited fields such as _productVersion and
    /// _dbIsSingleDatabase. The immediate-phase methods fill these from the session or ini file.
    /// Each deferred entry point refills them from CustomActionData before use, because a deferred
    /// action receives only that serialized data.
    /// </summary>
    public class CustomActionHelper : BaseCustomActionHelper
    {
        /// <summary>
        /// Passed as the application name to both security installer calls and to
        /// UpdateDatabaseVersion, so the shared database records this app's version under this
        /// name.
        /// </summary>
        private const string APP_NAME = "Access";
        /// <summary>
        /// Folder appended to the web directory: INSTALLWEBDIR "C:\inetpub\wwwroot" gives
        /// installPath "C:\inetpub\wwwroot\Access".
        /// </summary>
        private const string INSTALL_DIR_SUB_ACCESS_FOLDER_NAME = "Access";
        /// <summary>
        /// Relative path appended to WEBAPIURL when the service installer checks that the API
        /// answers before starting the service.
        /// </summary>
        private const string ApiServiceFileName = "utils/version";

        /// <summary>
        /// Set by whichever RunSetValues method ran. It stays null when no web directory could be
        /// resolved, and SetArpInstallLocation is then skipped with only a log line.
        /// </summary>
        private string installPath;
        /// <summary>
        /// Parsed from PACKAGEINSTALL with bool.TryParse, so a missing value, "1" or "yes" all
        /// leave it false and select the ini-file path; only "true" in any casing selects the
        /// session path.
        /// </summary>
        private bool packageInstall;
        /// <summary>
        /// Immediate-phase entry point, and the order matters. ProductVersion comes first, because
        /// new Version throws on a missing or malformed value and stops the action. Next the
        /// settings source is chosen, then DBPREFIX is defaulted, and only then is the data
        /// serialized. The three data properties are snapshots of customActionData taken at that
        /// moment, so anything added afterwards never reaches the deferred actions.
        /// </summary>
        internal void RunSetIniValues(IInstallerSession installerSession, CustomActionData customActionData)
        {
            Log(installerSession, "Custom Action: Begin RunSetIniValues Custom Action");
            Log(installerSession, "Custom Action: About to call GetInstallerPropertyValue for ProductVersion");
            // Stored in both the session and the data so that the deferred actions can rebuild
            // _productVersion from the data alone.
            StorePropertyValue(installerSession, customActionData, "ProductVersion", installerSession.GetInstallerPropertyValue("ProductVersion"));
            Log(installerSession, "Custom Action: After calling GetInstallerPropertyValue for ProductVersion");
            _productVersionString = customActionData["ProductVersion"];
            Log(installerSession, string.Format("Custom Action: ProductVersion is {0}", _productVersionString));
            _productVersion = new Version(_productVersionString);
            Log(installerSession, "Custom Action: After calling GetInstallerPropertyValue");
            Log(installerSession, "Custom Action: About to call GetInstallerPropertyValue for PACKAGEINSTALL");
            string packageInstallString = installerSession.GetInstallerPropertyValue("PACKAGEINSTALL");
            Log(installerSession, "Custom Action: After calling GetInstallerPropertyValue for PACKAGEINSTALL");
            bool.TryParse(packageInstallString, out this.packageInstall);
            Log(installerSession, string.Format("Custom Action: PACKAGEINSTALL is {0}", this.packageInstall.ToString()));

            // Package installs carry every setting as a session property. PACKAGEINSTALL itself is
            // added to the data only in this branch, so deferred code sees the key only for
            // package installs.
            if (this.packageInstall)
            {
                StorePropertyValue(installerSession, customActionData, "PACKAGEINSTALL", this.packageInstall.ToString());
                RunSetValuesUsingSession(installerSession, customActionData);
            }
            else
            {
                RunSetValuesUsingIniFile(installerSession, customActionData);
            }

            // A prefix supplied by either source wins. Only when the DBPREFIX session property is
            // still empty does SetDBPrefix fall back to _dbname.
            string dbPrefix = installerSession.GetInstallerPropertyValue("DBPREFIX");

            if (string.IsNullOrEmpty(dbPrefix))
            {
                SetDBPrefix(installerSession, customActionData);
            }

            // A deferred action receives as its CustomActionData the value of the property named
            // like the action, so the same serialized string is set under all three names.
            installerSession.SetInstallerPropertyValue("RUNSETCONFIGVALUESDATA", customActionData.ToString());
            installerSession.SetInstallerPropertyValue("RUNINSTALLDATABASEDATA", customActionData.ToString());
            installerSession.SetInstallerPropertyValue("RUNSECURITYINSTALLERDATA", customActionData.ToString());

            // Logged through MaskSecrets because DBPASSWORD is among the copied keys and would
            // otherwise appear in the install log.
            Log(installerSession, string.Format("RUNSETCONFIGVALUESDATA: {0}", MaskSecrets(installerSession.GetInstallerPropertyValue("RUNSETCONFIGVALUESDATA"))));
            Log(installerSession, string.Format("RUNINSTALLDATABASEDATA: {0}", MaskSecrets(installerSession.GetInstallerPropertyValue("RUNINSTALLDATABASEDATA"))));
            Log(installerSession, string.Format("RUNSECURITYINSTALLERDATA: {0}", MaskSecrets(installerSession.GetInstallerPropertyValue("RUNSECURITYINSTALLERDATA"))));
        }

        /// <summary>
        /// Reparses the serialized string, overwrites only the DBPASSWORD value and reserializes
        /// it, passing every other key through unchanged. For example, "DBUSER=sa;DBPASSWORD=x"
        /// becomes "DBUSER=sa;DBPASSWORD=********". Null or empty input is returned as it is, and
        /// data without DBPASSWORD comes back reserialized but otherwise unaltered.
        /// </summary>
        private static string MaskSecrets(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return data;
            }

            var masked = new CustomActionData(data);
            if (masked.ContainsKey("DBPASSWORD"))
            {
                masked["DBPASSWORD"] = "********";
            }
            return masked.ToString();
        }

        /// <summary>
        /// Writes _dbname into both the data and the session. CustomActionData.Add rejects a key
        /// already present, so this is called only after the caller has seen an empty DBPREFIX
        /// session property.
        /// </summary>
        private void SetDBPrefix(IInstallerSession installerSession, CustomActionData customActionData)
        {
            customActionData.Add("DBPREFIX", _dbname);
            installerSession.SetInstallerPropertyValue("DBPREFIX", _dbname);
        }

        /// <summary>
        /// Package-install path. Every setting is read from session properties, the install paths
        /// are derived, the security service URL is resolved, the remaining IIS and database
        /// properties are copied into the data, and the website is checked and its port recorded.
        /// Any missing required value ends the action with an exception.
        /// </summary>
        private void RunSetValuesUsingSession(IInstallerSession installerSession, CustomActionData customActionData)
        {
            // An empty INIFILEPATH is the marker that SetSecurityServiceUrl and every deferred
            // action test when choosing session-based or data-based configuration over reading the
            // ini file.
            StorePropertyValue(installerSession, customActionData, "INIFILEPATH", "");
            if (installerSession != null)
            {
                Log(installerSession, "Custom Action: Session is ok");
                Log(installerSession, string.Format("Custom Action: IISWebDirAlias is {0}", installerSession.GetInstallerPropertyValue("IISWEBDIRALIAS")));
                Log(installerSession, string.Format("Custom Action: InstallWebDir is {0}", installerSession.GetInstallerPropertyValue("INSTALLWEBDIR")));

                // A missing alias aborts the action. If the alias is present but INSTALLWEBDIR is
                // empty, path derivation is skipped and installPath keeps whatever value it
                // already had.
                if (!String.IsNullOrEmpty(installerSession.GetInstallerPropertyValue("IISWEBDIRALIAS")))
                {
                    Log(installerSession, "Custom Action: IISWebDirAlias is ok");
                    if (!String.IsNullOrEmpty(installerSession.GetInstallerPropertyValue("INSTALLWEBDIR")))
                    {
                        Log(installerSession, "Custom Action: InstallWebDir is ok");
                        var webLocation = installerSession.GetInstallerPropertyValue("INSTALLWEBDIR");
                        const string subAccessFolderName = INSTALL_DIR_SUB_ACCESS_FOLDER_NAME;
                        installPath = Path.Combine(webLocation, subAccessFolderName);
                        if (!Directory.Exists(installPath))
                        {
                            Directory.CreateDirectory(installPath);
                        }
                        if (!String.IsNullOrEmpty(installPath) && Directory.Exists(installPath))
                        {
                            Directory.CreateDirectory(installPath);
                        }

                        if (!String.IsNullOrEmpty(installPath) && Directory.Exists(installPath))
                        {
                            // Worked trace: installPath "D:\Web\Access" gives iisRoot "D:\Web" for
                            // IISROOT and INSTALLDIR, APIDIR "D:\Web\Access\Api\" and WEBDIR
                            // "D:\Web\Access\Web\". Path.GetPathRoot of iisRoot then gives "D:\"
                            // for both TARGETDIR and ROOTDRIVE.
                            var iisRoot = Path.GetDirectoryName(installPath);
                            StorePropertyValue(installerSession, customActionData, "IISROOT", iisRoot);
                            StorePropertyValue(installerSession, customActionData, "INSTALLDIR", iisRoot);
                            StorePropertyValue(installerSession, customActionData, "INSTALLWEBLOCATION", installPath);
                            StorePropertyValue(installerSession, customActionData, "APIDIR", installPath + "\\Api\\");
                            StorePropertyValue(installerSession, customActionData, "WEBDIR", installPath + "\\Web\\");

                            var targetDir = Path.GetPathRoot(iisRoot);
                            StorePropertyValue(installerSession, customActionData, "TARGETDIR", targetDir);
                            StorePropertyValue(installerSession, customActionData, "ROOTDRIVE", targetDir);
                        }
                        else
                        {
                            throw new Exception(installPath + " does not exist.");
                        }
                    }
                }
                else
                {
                    throw new Exception("IISWebDirAlias IS NOT SET");
                }

                Log(installerSession, "Custom Action: Set Security Service URL");
                // A SECURITYURL already present in the session is used as it is. Only without one
                // is the database queried, through SetSecurityServiceUrl.
                var securityServiceUrl = installerSession.GetInstallerPropertyValue("SECURITYURL");
                if (!string.IsNullOrEmpty(securityServiceUrl))
                {
                    StorePropertyValue(installerSession, customActionData, "SECURITYURL", securityServiceUrl);
                }
                else
                {
                    SetSecurityServiceUrl(installerSession, customActionData);
                }

                Log(installerSession, "Custom Action: Set APP Pool Stuff");

                // Each listed property is copied into the data only when the session has it.
                // DBPASSWORD is among them, which is why every log of the serialized data goes
                // through MaskSecrets.
                SetPropertyIfExistsInSession(installerSession, customActionData, "IISWEBAPPPOOL", "IISAPPPOOL");
                SetPropertyIfExistsInSession(installerSession, customActionData, "IISWEBDIRALIAS", "IISWEBDIRALIAS");
                SetPropertyIfExistsInSession(installerSession, customActionData, "IISWEBSITE", "IISWEBSITE");
                SetPropertyIfExistsInSession(installerSession, customActionData, "DBPREFIX", "DBPREFIX");
                SetPropertyIfExistsInSession(installerSession, customActionData, "DBSERVER", "DBSERVER");
                SetPropertyIfExistsInSession(installerSession, customActionData, "DBUSER", "DBUSER");
                SetPropertyIfExistsInSession(installerSession, customActionData, "DBPASSWORD", "DBPASSWORD");
                SetPropertyIfExistsInSession(installerSession, customActionData, "DBISSINGLEDATABASE", "DBISSINGLEDATABASE");
                SetPropertyIfExistsInSession(installerSession, customActionData, "SCRIPTINSTALLER", "SCRIPTINSTALLER");
                SetPropertyIfExistsInSession(installerSession, customActionData, "APPID", "APPID");
                SetPropertyIfExistsInSession(installerSession, customActionData, "APPCONFIGACTION", "APPCONFIGACTION");
                SetPropertyIfExistsInSession(installerSession, customActionData, "EXISTINGAPPID", "EXISTINGAPPID");
                SetPropertyIfExistsInSession(installerSession, customActionData, "SECURITYURL", "SECURITYURL");
                // Boolean.Parse accepts only "True" or "False" (case-insensitive) and throws on
                // empty or other text, so DBISSINGLEDATABASE must be set for package installs. The
                // flag later picks the schema and database in PostSecurityInstallSql and the
                // configuration table in the two database lookups.
                _dbIsSingleDatabase = Boolean.Parse(installerSession.GetInstallerPropertyValue("DBISSINGLEDATABASE"));

                var iisWebsiteName = installerSession.GetInstallerPropertyValue("IISWEBSITE");
                // The website is validated before its port is looked up. The port then goes into
                // both the session and the data under IISWEBSITEPORT, so the deferred actions see
                // it as well.
                if (!DoesWebsiteNameExist(iisWebsiteName, installerSession))
                {
                    throw new Exception(string.Format("Website '{0}' does not exist", iisWebsiteName));
                }

                var portNumber = GetIisWebsitePort(iisWebsiteName, installerSession);
                installerSession.SetInstallerPropertyValue("IISWEBSITEPORT", portNumber.ToString());
                customActionData.Add("IISWEBSITEPORT", portNumber.ToString());

                SetPropertyIfExistsInSession(installerSession, customActionData, "IISRECYCLETIME", "IISRECYCLETIME");
                if (installPath != null)
                {
                    SetArpInstallLocation(installerSession, customActionData, installPath);
                }
                else
                {
                    Log(installerSession, string.Format("Invalid InstallPath is {0}", installPath));
                }
            }
            else
            {
                Log(installerSession, "Custom Action: Session IS NULL");
                throw new Exception("Session IS NULL");
            }
        }

        /// <summary>
        /// Ini-file path, reading AccessControlInstaller.ini as located by GetIniFilePath. If that
        /// file does not exist, only INIFILEPATH is stored and no other key is added. installPath
        /// then stays null unless it was set earlier, so only the log line of the ARP step runs.
        /// </summary>
        private void RunSetValuesUsingIniFile(IInstallerSession installerSession, CustomActionData customActionData)
        {
            var iniFilePath = GetIniFilePath(installerSession, "AccessControlInstaller.ini");
            StorePropertyValue(installerSession, customActionData, "INIFILEPATH", iniFilePath);
            if (File.Exists(iniFilePath))
            {
                Log(installerSession, "Custom Action: Reading ini file " + iniFilePath);
                var iniFile = new IniFileLight(iniFilePath);

                // Only the presence of the keys in the Database section is tested here, not their
                // values.
                if (!iniFile.Sections["Database"].ContainsKey("DBUser"))
                {
                    installerSession.Log("Custom Action: DBUser and DBPassword must not be empty.");
                    throw new Exception("DBUser and DBPassword must not be empty.");
                }

                if (!iniFile.Sections["Database"].ContainsKey("DBPassword"))
                {
                    installerSession.Log("Custom Action: DBUser and DBPassword must not be empty.");
                    throw new Exception("DBUser and DBPassword must not be empty.");
                }

                // Paths are derived only when the alias key in the IIS section and InstallWebDir
                // in the Installation section both exist. The derivation is the same as in the
                // session path, ending in the same set of directory properties.
                if (iniFile.Sections["IIS"].ContainsKey("IISWebDirAlias") && iniFile.Sections["Installation"].ContainsKey("InstallWebDir"))
                {
                    var webLocation = iniFile.Sections["Installation"]["InstallWebDir"];
                    const string subAccessFolderName = INSTALL_DIR_SUB_ACCESS_FOLDER_NAME;
                    installPath = Path.Combine(webLocation, subAccessFolderName);

                    if (!Directory.Exists(installPath))
                    {
                        Directory.CreateDirectory(installPath);
                    }

                    if (!String.IsNullOrEmpty(installPath) && Directory.Exists(installPath))
                    {
                        Directory.CreateDirectory(installPath);
                    }

                    if (!String.IsNullOrEmpty(installPath) && Directory.Exists(installPath))
                    {
                        var iisRoot = Path.GetDirectoryName(installPath);
                        StorePropertyValue(installerSession, customActionData, "IISROOT", iisRoot);
                        StorePropertyValue(installerSession, customActionData, "INSTALLDIR", iisRoot);
                        StorePropertyValue(installerSession, customActionData, "INSTALLWEBLOCATION", installPath);
                        StorePropertyValue(installerSession, customActionData, "APIDIR", installPath + "\\Api\\");
                        StorePropertyValue(installerSession, customActionData, "WEBDIR", installPath + "\\Web\\");

                        var targetDir = Path.GetPathRoot(iisRoot);
                        StorePropertyValue(installerSession, customActionData, "TARGETDIR", targetDir);
                        StorePropertyValue(installerSession, customActionData, "ROOTDRIVE", targetDir);
                    }
                    else
                    {
                        throw new Exception(installPath + " does not exist.");
                    }
                }

                // Unlike the session path, this path always looks the security URL up in the
                // database, before the ini's SecurityServiceURL from the Application section is
                // considered.
                SetSecurityServiceUrl(installerSession, customActionData);
                SetPropertyIfExistsInIniFile(installerSession, customActionData, iniFile, "IISWEBAPPPOOL", "IIS", "IISAppPool");
                SetPropertyIfExistsInIniFile(installerSession, customActionData, iniFile, "IISWEBDIRALIAS", "IIS", "IISWebDirAlias");
                SetPropertyIfExistsInIniFile(installerSession, customActionData, iniFile, "IISWEBSITE", "IIS", "IISWebSite");
                SetPropertyIfExistsInIniFile(installerSession, customActionData, iniFile, "SECURITYURL", "Application", "SecurityServiceURL");
                SetPropertyIfExistsInIniFile(installerSession, customActionData, iniFile, "DBPREFIX", "Database", "DBPrefix");
                SetPropertyIfExistsInIniFile(installerSession, customActionData, iniFile, "DBISSINGLEDATABASE", "Database", "DBIsSingleDatabase");
                // Read back from the DBISSINGLEDATABASE session property. If that property is
                // missing or holds anything other than True or False, Boolean.Parse throws and the
                // action fails.
                _dbIsSingleDatabase = Boolean.Parse(installerSession.GetInstallerPropertyValue("DBISSINGLEDATABASE"));

                var iisWebsiteName = installerSession.GetInstallerPropertyValue("IISWEBSITE");
                if (!DoesWebsiteNameExist(iisWebsiteName, installerSession))
                {
                    throw new Exception(string.Format("Website '{0}' does not exist", iisWebsiteName));
                }

                var portNumber = GetIisWebsitePort(iisWebsiteName, installerSession);
                installerSession.SetInstallerPropertyValue("IISWEBSITEPORT", portNumber.ToString());
                customActionData.Add("IISWEBSITEPORT", portNumber.ToString());

                SetPropertyIfExistsInIniFile(installerSession, customActionData, iniFile, "IISRECYCLETIME", "IIS", "IISRecycleTime");
            }
            // Reached even when the ini file was absent. In that case installPath is usually null,
            // so only the "Invalid InstallPath" line is logged.
            if (installPath != null)
            {
                SetArpInstallLocation(installerSession, customActionData, installPath);
            }
            else
            {
                Log(installerSession, string.Format("Invalid InstallPath is {0}", installPath));
            }
        }

        /// <summary>
        /// Deferred action. It rebuilds the configuration, skips everything and returns Success
        /// when _scriptInstaller is None, and otherwise authenticates against the security service
        /// and then installs Resource.SecurityData for APP_NAME. Exceptions inside the try block
        /// are logged and turned into Failure. Exceptions from filling the configuration happen
        /// before the try block, so they escape the method.
        /// </summary>
        public ActionResult RunSecurityInstaller(ISecurityInstaller securityInstaller, IInstallerSession ainstallerSession, CustomActionData customActionData, Session installerSession)
        {
            // An empty INIFILEPATH means the package path ran, which stored the empty marker
            // there.
            var iniFilePath = customActionData["INIFILEPATH"];
            if (String.IsNullOrEmpty(iniFilePath))
            {
                FillConfigValuesFromCustomAction(customActionData);
            }
            else
            {
                FillConfigValues(iniFilePath);
            }

            if (_scriptInstaller == eScriptInstaller.None)
            {
                Log(installerSession, "Skipping install of SecurityInstaller");
                return ActionResult.Success;
            }
            Log(installerSession, "Custom Action: Begin RunSecurityInstaller Custom Action");
            try
            {
                var securityServiceUrl = customActionData["SECURITYURL"];
                Log(installerSession, "Custom Action: RunSecurityInstaller Security Service Url: " + securityServiceUrl);
                // Authentication receives the Rijndael-encrypted form of the password. Install
                // receives the plain value together with the app user id that authentication
                // returned.
                var encryptedDbPassword = Crypto.Encryptor(_dbPassword, CryptoAlgorithmTypeEnum.Rijndael);
                var appUserID = securityInstaller.AuthenticateWithDbCredentials(APP_NAME, securityServiceUrl, _dbname, _datasource, _dbUser, encryptedDbPassword);
                securityInstaller.Install(APP_NAME, Resource.SecurityData, securityServiceUrl, false, _dbUser, _dbPassword, appUserID);
            }
            catch (Exception ex)
            {
                Log(installerSession, "Custom Action: Error in RunSecurityInstaller: " + ex.Message);
                return ActionResult.Failure;
            }
            Log(installerSession, "Custom Action: End RunSecurityInstaller Custom Action");
            return ActionResult.Success;
        }

        /// <summary>
        /// Writes the session property first and the data entry second. Add rejects duplicate keys,
        /// so storing the same key twice into one data instance throws after the session already
        /// holds the new value.
        /// </summary>
        private void StorePropertyValue(IInstallerSession installerSession, CustomActionData customActionData, string key, string value)
        {
            installerSession.SetInstallerPropertyValue(key, value);
            customActionData.Add(key, value);
        }

        /// <summary>
        /// Deferred action that sets the IIS recycle time and then runs the permission-seeding SQL.
        /// Only a false result from PostSecurityInstallSql becomes Failure. A throw from new
        /// Version or from SetIisRecycleTime escapes the method instead.
        /// </summary>
        public ActionResult RunSetConfigValues(IInstallerSession ainstallerSession, CustomActionData customActionData, Session installerSession)
        {
            Log(installerSession, "Custom Action: Begin RunSetConfigValues Custom Action");

            var customActionDataString = customActionData.ToString();
            // Masked for the same reason as in RunSetIniValues: the data carries DBPASSWORD.
            Log(installerSession, string.Format("Custom Action: CustomActionData: {0}", MaskSecrets(customActionDataString)));

            Log(installerSession, "Custom Action: About to call GetInstallerPropertyValue");
            _productVersionString = customActionData["ProductVersion"];
            Log(installerSession, string.Format("Custom Action: ProductVersion is {0}", _productVersionString));
            _productVersion = new Version(_productVersionString);
            Log(installerSession, "Custom Action: After calling GetInstallerPropertyValue");

            Log(installerSession, "Custom Action: About to call SetIisRecycleTime");
            // Passes the data key name, not its value.
            SetIisRecycleTime(customActionData, "IISWEBAPPPOOL");
            Log(installerSession, "Custom Action: After calling SetIisRecycleTime");

            Log(installerSession, "Custom Action: About to call PostSecurityInstallSql");
            if (!PostSecurityInstallSql(customActionData, installerSession))
            {
                return ActionResult.Failure;
            }
            Log(installerSession, "Custom Action: After calling PostSecurityInstallSql");

            Log(installerSession, "Custom Action: End RunSetConfigValues Custom Action");

            return ActionResult.Success;
        }

        /// <summary>
        /// Rebuilds the configuration, fills the shared database name and schema into the template
        /// and executes it. Any exception, including one from filling the configuration, is logged
        /// and turned into false, so the caller only sees success or failure.
        /// </summary>
        private bool PostSecurityInstallSql(CustomActionData customActionData, Session installerSession)
        {
            var retVal = true;
            try
            {
                var iniFilePath = customActionData["INIFILEPATH"];
                if (String.IsNullOrEmpty(iniFilePath))
                {
                    FillConfigValuesFromCustomAction(customActionData);
                }
                else
                {
                    FillConfigValues(iniFilePath);
                }

                var sql = GetPostSecurityInstallSql();

                //if its a single DB, the Shared tables are in the specified DB so use that
                //otherwise, use the Shared DB that was already computed.
                string schemaName = _dbIsSingleDatabase ? "Shared" : "dbo";
                // Worked trace with _dbname "AC": a single database gives schema Shared in
                // database "[AC]", while separate databases give schema dbo in "[AC_Shared]".
                string sharedDBName = _dbIsSingleDatabase ? _dbname : _dbname + "_Shared";

                sql = sql.Replace("<SCHEMA-SHARED>", schemaName);
                // Doubling "]" keeps the name a single bracketed identifier: "a]b" becomes
                // "[a]]b]", and a null name becomes "[]".
                sql = sql.Replace("<DB-SHARED>", "[" + (sharedDBName ?? string.Empty).Replace("]", "]]") + "]");

                // A fresh installer is built for each call from the current field values, so the
                // configuration must be filled before this line.
                CustomActionInstaller customActionDbInstaller = new CustomActionInstaller(_datasource, _dbIsSingleDatabase, _dbname, _dbUser, _dbPassword, _appId);
                customActionDbInstaller.ExecuteConfigSql(sql, _datasource, _dbname, _dbUser, _dbPassword);
            }
            catch (Exception ex)
            {
                Log(installerSession, string.Format("Error in PostSecurityInstallSql: {0}", ex.Message));
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the template with &lt;DB-SHARED&gt; and &lt;SCHEMA-SHARED&gt; still unfilled;
        /// the caller replaces them. USE switches the database, then one 'None' permission row is
        /// inserted for every feature paired with every role of its feature set's application that
        /// lacks one. The NOT EXISTS clause makes reruns add nothing new.
        /// </summary>
        private string GetPostSecurityInstallSql()
        {
            var sql = @"USE <DB-SHARED>
                INSERT INTO <SCHEMA-SHARED>.Permissions(FeatureSetID, FeatureID, ApplicationID, RoleID, PermissionTypeID)
                SELECT f.FeatureSetID, f.ID, ar.ApplicationID, ar.RoleID, pt.id 
                FROM <SCHEMA-SHARED>.Features f
                JOIN <SCHEMA-SHARED>.FeatureSets fs
	                ON fs.ID = f.FeatureSetID
                JOIN <SCHEMA-SHARED>.ApplicationRoles ar
	                ON ar.ApplicationID = fs.ApplicationID
                JOIN <SCHEMA-SHARED>.Roles r
	                ON r.ID = ar.RoleID
                JOIN <SCHEMA-SHARED>.PermissionTypes pt
	                ON pt.PermissionTypeName = 'None'
                WHERE NOT EXISTS (SELECT * FROM <SCHEMA-SHARED>.Permissions p
	                WHERE p.FeatureID = f.ID
	                AND p.FeatureSetID  = fs.ID
	                AND p.ApplicationID = ar.ApplicationID
	                AND p.RoleID = ar.RoleID)
                ";
            return sql;
        }

        /// <summary>
        /// Deferred action. The scripts folder comes from the data: ARPINSTALLLOCATION
        /// "D:\Web\Access" gives "D:\Web\Access\Api\SQL". The configuration is filled before
        /// InstallDatabase, which reads the inherited fields.
        /// </summary>
        public ActionResult RunInstallDatabase(IInstallerSession ainstallerSession, CustomActionData customActionData, Session installerSession)
        {
            Log(installerSession, "Custom Action: Begin RunInstallDatabase Custom Action");
            Log(installerSession, "Custom Action: About to call GetInstallerPropertyValue");
            _productVersionString = customActionData["ProductVersion"];
            Log(installerSession, string.Format("Custom Action: ProductVersion is {0}", _productVersionString));
            _productVersion = new Version(_productVersionString);
            Log(installerSession, "Custom Action: After calling GetInstallerPropertyValue");

            string iniFilePath = customActionData["INIFILEPATH"];
            if (String.IsNullOrEmpty(iniFilePath))
            {
                FillConfigValuesFromCustomAction(customActionData);
            }
            else
            {
                FillConfigValues(iniFilePath);
            }

            var sqlPath = customActionData["ARPINSTALLLOCATION"] + @"\Api\SQL";

            Log(installerSession, "Custom Action: About to call InstallDatabase");
            var retVal = InstallDatabase(_productVersionString, customActionData, sqlPath, installerSession);
            Log(installerSession, "Custom Action: After calling InstallDatabase");

            Log(installerSession, "Custom Action: End RunInstallDatabase Custom Action");

            return retVal;
        }

        /// <summary>
        /// Null-tolerant wrapper. The deferred entry points receive both session types but log
        /// through this Session overload.
        /// </summary>
        private void Log(Session installerSession, string message)
        {
            if (installerSession != null)
            {
                installerSession.Log(message);
            }
        }

        /// <summary>
        /// Null-tolerant wrapper for the immediate-phase methods, which hold only an
        /// IInstallerSession.
        /// </summary>
        private void Log(IInstallerSession installerSession, string message)
        {
            if (installerSession != null)
            {
                installerSession.Log(message);
            }
        }

        /// <summary>
        /// Steps run in a fixed order: core scripts, Access Control config scripts, the app
        /// version, then the core version. The first failing step returns Failure, later steps are
        /// skipped, and database changes already made stay in place. An empty version string throws
        /// before anything runs, and _scriptInstaller None returns Success with nothing done.
        /// </summary>
        internal ActionResult InstallDatabase(string installingVersionString, CustomActionData customActionData, string folderPath, Session installerSession)
        {
            if (String.IsNullOrEmpty(installingVersionString))
            {
                throw new ArgumentNullException("installingVersionString");
            }

            if (_scriptInstaller == eScriptInstaller.None)
            {
                return ActionResult.Success;
            }

            Log(installerSession, "About to install Meldaren.Core SQL");
            // Scripts are reapplied at an unchanged version number only when _scriptInstaller is
            // Always.
            var bValue = InstallCoreDatabase(folderPath, _scriptInstaller == eScriptInstaller.Always);
            if (!bValue)
            {
                Log(installerSession, "Failed to install Meldaren.Core SQL");
                return ActionResult.Failure;
            }
            Log(installerSession, "After installing Meldaren.Core SQL");

            Log(installerSession, "About to install Access Control Config SQL");
            // Config scripts come from CreateConfigFileList in the same folder as the core
            // scripts.
            bValue = InstallAppConfig(folderPath, "AccessControl", "Access Control", CreateConfigFileList(folderPath));
            if (!bValue)
            {
                Log(installerSession, "Failed to install Access Control Config SQL");
                return ActionResult.Failure;
            }
            Log(installerSession, "After installing Access Control Config SQL");

            string errorMessage;
            if (!UpdateDatabaseVersion(installingVersionString, APP_NAME, out errorMessage))
            {
                Log(installerSession, string.Format("Failed to update app version number in Shared database. Error:{0}", errorMessage));
                return ActionResult.Failure;
            }

            var coreVersion = GetCoreInstallingVersion();
            if (!UpdateDatabaseVersion(coreVersion.ToString(4), "Meldaren.Core", out errorMessage))
            {
                Log(installerSession, string.Format("Failed to update Core version number in Shared database. Error:{0}", errorMessage));
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// A new installer is built from the current fields on each call; errorMessage is whatever
        /// UpdateSharedDatabaseVersion reports.
        /// </summary>
        private bool UpdateDatabaseVersion(string installingVersionString, string appName, out string errorMessage)
        {
            CustomActionInstaller customActionDbInstaller = new CustomActionInstaller(_datasource, _dbIsSingleDatabase, _dbname, _dbUser, _dbPassword, _appId);
            var ret = customActionDbInstaller.UpdateSharedDatabaseVersion(installingVersionString, appName, out errorMessage);
            return ret;
        }

        /// <summary>
        /// Core script paths come from CreateCoreFileList for folderPath and are versioned with the
        /// loaded core assembly's version.
        /// </summary>
        internal bool InstallCoreDatabase(string folderPath, bool reapplyScriptsWhenVersionNumberMatches)
        {
            CustomActionInstaller customActionDbInstaller = new CustomActionInstaller(_datasource, _dbIsSingleDatabase, _dbname, _dbUser, _dbPassword, _appId);
            Dictionary<string, string> fileList = customActionDbInstaller.CreateCoreFileList(folderPath);
            var coreVersion = GetCoreInstallingVersion();
            var ret = customActionDbInstaller.InstallAppScripts("Core", fileList, coreVersion, false, reapplyScriptsWhenVersionNumberMatches);
            return ret;
        }

        /// <summary>
        /// Each script path is paired with a second string that travels with it into
        /// InstallAppConfig.
        /// </summary>
        private Dictionary<string, string> CreateConfigFileList(string folderPath)
        {
            return new Dictionary<string, string>
            {
                { Path.Combine(folderPath, "AccessControl_System_DefaultData.sql"),                          "System" },
                { Path.Combine(folderPath, "AccessControl_Members_SP.sql"),                                  "Members" }
            };
        }

        /// <summary>
        /// Assembly.Load resolves the assembly by name from the process's probing paths, and the
        /// version is read from that assembly's identity.
        /// </summary>
        private Version GetCoreInstallingVersion()
        {
            var assembly = Assembly.Load("MeldaRen.Core");
            var coreVersion = assembly.GetName().Version;
            if (coreVersion == null)
            {
                throw new Exception("MeldaRen.Core dll was not found.");
            }
            return coreVersion;
        }

        /// <summary>
        /// Fills the configuration from the session or the ini file, then patches files under
        /// ARPINSTALLLOCATION. The steps are: database information into
        /// Api\Configuration\AccessControlConfig.config, event log sources, the security URL into
        /// Api\Web.config, and the API assembly's version into Web\config.json. Only the security
        /// URL step can return Failure; exceptions from the other file operations escape the
        /// method.
        /// </summary>
        public ActionResult RunPostInstallTasks(IInstallerSession installerSession)
        {
            var iniFilePath = installerSession.GetInstallerPropertyValue("INIFILEPATH");
            if (string.IsNullOrEmpty(iniFilePath))
            {
                FillConfigValues(installerSession);
            }
            else
            {
                FillConfigValues(iniFilePath);
            }

            // Both paths derive from ARPINSTALLLOCATION: "D:\Web\Access" gives
            // "D:\Web\Access\Api\Configuration\AccessControlConfig.config" and
            // "D:\Web\Access\Api\Web.config".
            var configFilePath = installerSession.GetInstallerPropertyValue("ARPINSTALLLOCATION") + @"\Api\Configuration\AccessControlConfig.config";
            var apiWebConfigFilePath = installerSession.GetInstallerPropertyValue("ARPINSTALLLOCATION") + @"\Api\Web.config";
            Log(installerSession, string.Format("Custom Action: ConfigFilePath is {0}", configFilePath));

            Log(installerSession, "Custom Action: About to call AddInformationToApiConfig");
            AddDatabaseInformationToConfig(installerSession, configFilePath);
            Log(installerSession, "Custom Action: After calling AddInformationToApiConfig");

            installerSession.Log("Custom Action: About to call CreateEventLogSources");
            CreateEventLogSources(installerSession);
            installerSession.Log("Custom Action: Finished calling CreateEventLogSources");

            var securityServiceUrl = installerSession.GetInstallerPropertyValue("SECURITYURL");
            if (!AddSecurityServiceUrlToApiConfig(installerSession, apiWebConfigFilePath, securityServiceUrl))
            {
                Log(installerSession, string.Format("Custom Action: Unable to change security url in config file at: {0}", configFilePath));
                return ActionResult.Failure;
            }
            Log(installerSession, "Custom Action: After calling AddSecurityServiceUrlToApiConfig");

            // The version comes from the API assembly under Api\bin and is written into the web
            // front end's config.json.
            var webDllPath = installerSession.GetInstallerPropertyValue("ARPINSTALLLOCATION") + @"\Api\bin\AccessControl.dll";
            Log(installerSession, string.Format("Custom Action: Getting version from {0}", webDllPath));
            var version = GetFileVersion(webDllPath);

            var configJsonFilePath = installerSession.GetInstallerPropertyValue("ARPINSTALLLOCATION") + @"\Web\config.json";
            AddVersionToConfigJson(version, "version", configJsonFilePath);
            
            return ActionResult.Success;
        }

        private string GetFileVersion(string fileName)
        {
            var dll = Assembly.LoadFile(fileName);
            var version = dll.GetName().Version;
            return version.ToString(4);
        }

        /// <summary>
        /// Sets or replaces the top-level "version" property and keeps every other property. The
        /// top level must be a JSON object for the dynamic assignment to work. The file is
        /// rewritten with default serializer settings, which produce no indentation.
        /// </summary>
        private void AddVersionToConfigJson(string version, string configKey, string configJsonFilePath)
        {
            var jsonFile = File.ReadAllText(configJsonFilePath);
            dynamic array = JsonConvert.DeserializeObject(jsonFile);
            array.version = version;
            jsonFile = JsonConvert.SerializeObject(array);
            File.WriteAllText(configJsonFilePath, jsonFile);
        }
        
        /// <summary>
        /// Deferred action for the hardware service. It writes four appSettings from the data,
        /// stopping with Failure at the first one that fails, optionally checks that the API
        /// answers, and then starts the service. A failed service start is only logged, so the
        /// action still returns Success.
        /// </summary>
        internal ActionResult RunSetConfigValuesForServiceInstaller(IInstallerSession ainstallerSession, CustomActionData customActionData, Session installerSession)
        {
            Log(installerSession, "Custom Action: Begin RunSetConfigValuesForServiceInstaller Custom Action");

            var customActionDataString = customActionData.ToString();
            // Logged unmasked; the data built by the service-installer method holds service and
            // URL settings.
            Log(installerSession, string.Format("Custom Action: CustomActionData: {0}", customActionDataString));

            Log(installerSession, "Custom Action: About to call GetInstallerPropertyValue");
            _productVersionString = customActionData["ProductVersion"];
            Log(installerSession, string.Format("Custom Action: ProductVersion is {0}", _productVersionString));
            _productVersion = new Version(_productVersionString);
            Log(installerSession, "Custom Action: After calling GetInstallerPropertyValue");

            Log(installerSession, "Custom Action: About to get config file path");
            // Worked trace: ARPINSTALLLOCATION "D:\Apps\HwSvc" gives
            // "D:\Apps\HwSvc\HardwareService\AccessControlHardwareService.exe.config".
            var configFilePath = customActionData["ARPINSTALLLOCATION"] + @"\HardwareService\AccessControlHardwareService.exe.config";
            Log(installerSession, string.Format("Custom Action: Config file path is {0}", configFilePath));

            Log(installerSession, "Custom Action: About to set config file WebApiUrl");
            string errMessage;
            if (!AddAppSettingToConfig(customActionData, configFilePath, "WEBAPIURL", "WebApiUrl", out errMessage))
            {
                Log(installerSession, string.Format("Custom Action: Error setting WebApiUrl in config file at {0}: {1}", configFilePath, errMessage));
                return ActionResult.Failure;
            }
            Log(installerSession, "Custom Action: After setting config file WebApiUrl");

            Log(installerSession, "Custom Action: About to set config file Site");
            if (!AddAppSettingToConfig(customActionData, configFilePath, "SITE", "Site", out errMessage))
            {
                Log(installerSession, string.Format("Custom Action: Error setting Site in config file at {0}: {1}", configFilePath, errMessage));
                return ActionResult.Failure;
            }
            Log(installerSession, "Custom Action: After setting config file Site");

            Log(installerSession, "Custom Action: About to set config file ServiceName");
            if (!AddAppSettingToConfig(customActionData, configFilePath, "SERVICENAME", "ServiceName", out errMessage))
            {
                Log(installerSession, string.Format("Custom Action: Error setting ServiceName in config file at {0}: {1}", configFilePath, errMessage));
                return ActionResult.Failure;
            }
            Log(installerSession, "Custom Action: After setting config file ServiceName");

            Log(installerSession, "Custom Action: About to set config file ServiceDisplayName");
            if (!AddAppSettingToConfig(customActionData, configFilePath, "SERVICEDISPLAYNAME", "ServiceDisplayName", out errMessage))
            {
                Log(installerSession, string.Format("Custom Action: Error setting ServiceDisplayName in config file at {0}: {1}", configFilePath, errMessage));
                return ActionResult.Failure;
            }
            Log(installerSession, "Custom Action: After setting config file ServiceDisplayName");

            // The check defaults to on. A missing or unparsable CHECKAPIISVALIDATINSTALL makes
            // TryParse fail and sets true, so only "false" in any casing skips it.
            var checkApiIsValidAtInstallString = customActionData["CHECKAPIISVALIDATINSTALL"];
            var checkApiIsValidAtInstall = false;
            if (!bool.TryParse(checkApiIsValidAtInstallString, out checkApiIsValidAtInstall))
            {
                checkApiIsValidAtInstall = true;
            }

            var webApiUrl = customActionData["WEBAPIURL"];
            if (checkApiIsValidAtInstall)
            {
                Log(installerSession, "Custom Action: About to check WebApiUrl");
                // The URL is built by joining WEBAPIURL, a backslash and ApiServiceFileName.
                var apiServiceUrl = webApiUrl + "\\" + ApiServiceFileName;
                if (!ValidateUrl(apiServiceUrl, out errMessage))
                {
                    Log(installerSession, string.Format("Custom Action: Error checking WebApiUrl {0} is valid: {1}", webApiUrl, errMessage));
                    return ActionResult.Failure;
                }
                Log(installerSession, "Custom Action: After checking WebApiUrl");
            }

            var serviceName = customActionData["SERVICENAME"];

            Log(installerSession, string.Format("Custom Action: About to start service {0}", serviceName));

            // The exit code from net.exe is 0 on success and -1 when net.exe was not found. Any
            // other value is only logged.
            var retVal = StartWindowsService(serviceName);
            if (retVal != 0)
            {
                Log(installerSession, string.Format("Custom Action: Error starting service {0}, exit code {1}", serviceName, retVal));
            }

            Log(installerSession, string.Format("Custom Action: After starting service {0}", serviceName));

            Log(installerSession, "Custom Action: End RunSetConfigValuesForServiceInstaller Custom Action");

            return ActionResult.Success;
        }

        /// <summary>
        /// Builds the net.exe path from the windir environment variable. Quotes are stripped from
        /// the name so that it stays one quoted argument: My "Svc" gives start "My Svc", and a null
        /// name gives start "".
        /// </summary>
        private int StartWindowsService(string serviceName)
        {
            var cmdtemplate = "{0}\\system32\\net.exe";
            var cmd = string.Format(cmdtemplate, Environment.GetEnvironmentVariable("windir"));
            var parms = "start \"" + (serviceName ?? string.Empty).Replace("\"", string.Empty) + "\"";
            var retVal = ExecuteCmdLine(cmd, parms);
            return retVal;
        }

        /// <summary>
        /// Returns true only for status 200. Another status puts its description into errorMessage,
        /// and any exception, such as a failed connection, puts its message there instead.
        /// </summary>
        private bool ValidateUrl(string url, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                var webRequest = MeldarenHttpWebRequest.Create(url);
                var response = (HttpWebResponse)webRequest.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }

                errorMessage = response.StatusDescription;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }

            return false;
        }

        /// <summary>
        /// XmlResolver is set to null so that loading does not fetch external resources. A missing
        /// appSettings element throws. The leading "//" makes the key search document-wide, so the
        /// first add element with that key anywhere is returned. An absent key gives null, and an
        /// element without a value attribute gives an empty string.
        /// </summary>
        private string GetAppSetting(string configFilePath, string key)
        {
            var configDocument = new XmlDocument();
            configDocument.XmlResolver = null;
            configDocument.Load(configFilePath);
            var appSettingsNode = configDocument.SelectSingleNode("//appSettings");
            if (appSettingsNode == null)
            {
                throw new InvalidOperationException("appSettings section not found in config file.");
            }

            var addNode = (XmlElement)appSettingsNode.SelectSingleNode(String.Format("//add[@key='{0}']", key));
            if (addNode != null)
            {
                return addNode.GetAttribute("value");
            }

            return null;
        }
        /// <summary>
        /// With isInstall false, the service names are copied from the already installed config
        /// file so that the deferred action can use them. With isInstall true, settings are read
        /// from AccessControlServiceInstaller.ini. Every exception in either mode is logged and
        /// turned into Failure.
        /// </summary>
        internal ActionResult RunSetIniValuesForServiceInstaller(IInstallerSession installerSession, CustomActionData customActionData, bool isInstall)
        {
            try
            {
                if (!isInstall)
                {
                    // WINSERVICEREGISTRYPATH is expected to hold the folder that contains the
                    // HardwareService subfolder.
                    var serviceLocation = installerSession.GetInstallerPropertyValue("WINSERVICEREGISTRYPATH");
                    if (!string.IsNullOrEmpty(serviceLocation))
                    {
                        var configFilePath = Path.Combine(serviceLocation, @"HardwareService\AccessControlHardwareService.exe.config");

                        if (File.Exists(configFilePath))
                        {
                            var serviceNameFromConfig = GetAppSetting(configFilePath, "ServiceName");
                            StorePropertyValue(installerSession, customActionData, "SERVICENAME", serviceNameFromConfig);

                            var serviceDisplayNameFromConfig = GetAppSetting(configFilePath, "ServiceDisplayName");
                            StorePropertyValue(installerSession, customActionData, "SERVICEDISPLAYNAME", serviceDisplayNameFromConfig);
                        }
                    }

                    // Serialized even when no config file was found, so the deferred action then
                    // gets only what the data already held.
                    installerSession.SetInstallerPropertyValue("RUNSETCONFIGVALUESFORSERVICEINSTALLERDATA", customActionData.ToString());
                    Log(installerSession, string.Format("RUNSETCONFIGVALUESFORSERVICEINSTALLERDATA: {0}", installerSession.GetInstallerPropertyValue("RUNSETCONFIGVALUESFORSERVICEINSTALLERDATA")));
                    return ActionResult.Success;
                }

                Log(installerSession, "Custom Action: Begin RunSetIniValuesForServiceInstaller Custom Action");

                var iniFilePath = GetIniFilePath(installerSession, "AccessControlServiceInstaller.ini");

                string installLocation = null;
                // A missing or malformed ProductVersion makes new Version throw, which the catch
                // turns into Failure.
                StorePropertyValue(installerSession, customActionData, "ProductVersion", installerSession.GetInstallerPropertyValue("ProductVersion"));
                Log(installerSession, "Custom Action: About to call GetInstallerPropertyValue");
                _productVersionString = customActionData["ProductVersion"];
                Log(installerSession, string.Format("Custom Action: ProductVersion is {0}", _productVersionString));
                _productVersion = new Version(_productVersionString);
                Log(installerSession, "Custom Action: After calling GetInstallerPropertyValue");

                // Without the ini file the method returns Success without ever writing
                // RUNSETCONFIGVALUESFORSERVICEINSTALLERDATA.
                if (File.Exists(iniFilePath))
                {
                    Log(installerSession, "Custom Action: Reading ini file " + iniFilePath);
                    var iniFile = new IniFileLight(iniFilePath);

                    // These two only set session properties. Their data entries come from
                    // SetPropertyIfExistsInIniFile below, so no key is added to the data twice
                    // here.
                    if (iniFile.Sections["Installation"].ContainsKey("ServiceName"))
                    {
                        var packageServiceName = iniFile.Sections["Installation"]["ServiceName"];
                        installerSession.SetInstallerPropertyValue("SERVICENAME", packageServiceName);
                    }

                    if (iniFile.Sections["Installation"].ContainsKey("ServiceDisplayName"))
                    {
                        var serviceDisplayName = iniFile.Sections["Installation"]["ServiceDisplayName"];
                        installerSession.SetInstallerPropertyValue("SERVICEDISPLAYNAME", serviceDisplayName);
                    }

                    if (iniFile.Sections["Installation"].ContainsKey("InstallDir"))
                    {
                        installLocation = iniFile.Sections["Installation"]["InstallDir"];
                        if (!String.IsNullOrEmpty(installLocation))
                        {
                            // Worked trace: InstallDir "D:\Apps\HwSvc" is stored as
                            // INSTALLLOCATION and WINSERVICEFOLDERPATH. Its parent "D:\Apps" is
                            // used only to get the root "D:\" for TARGETDIR and ROOTDRIVE.
                            var iisRoot = Path.GetDirectoryName(installLocation);
                            StorePropertyValue(installerSession, customActionData, "INSTALLLOCATION", installLocation);
                            StorePropertyValue(installerSession, customActionData, "WINSERVICEFOLDERPATH", installLocation);

                            var targetDir = Path.GetPathRoot(iisRoot);
                            StorePropertyValue(installerSession, customActionData, "TARGETDIR", targetDir);
                            StorePropertyValue(installerSession, customActionData, "ROOTDRIVE", targetDir);
                        }
                    }

                    SetPropertyIfExistsInIniFile(installerSession, customActionData, iniFile, "SERVICENAME", "Installation", "ServiceName");
                    SetPropertyIfExistsInIniFile(installerSession, customActionData, iniFile, "SERVICEDISPLAYNAME", "Installation", "ServiceDisplayName");
                    SetPropertyIfExistsInIniFile(installerSession, customActionData, iniFile, "WEBAPIURL", "ExternalURL", "WebApiUrl");
                    SetPropertyIfExistsInIniFile(installerSession, customActionData, iniFile, "CHECKAPIISVALIDATINSTALL", "ExternalURL", "CheckApiIsValidAtInstall");
                    SetPropertyIfExistsInIniFile(installerSession, customActionData, iniFile, "SITE", "Config", "Site");

                    // An ini file without InstallDir ends in Failure before the data property is
                    // written.
                    if (installLocation != null)
                    {
                        SetArpInstallLocation(installerSession, customActionData, installLocation);
                    }
                    else
                    {
                        Log(installerSession, string.Format("Invalid InstallPath is {0}", installLocation));
                        return ActionResult.Failure;
                    }

                    // Event log sources are created only when _dbname has a value at this point.
                    if (!String.IsNullOrEmpty(_dbname))
                    {
                        CreateEventLogSources(installerSession);
                    }

                    installerSession.SetInstallerPropertyValue("RUNSETCONFIGVALUESFORSERVICEINSTALLERDATA", customActionData.ToString());
                    Log(installerSession, string.Format("RUNSETCONFIGVALUESFORSERVICEINSTALLERDATA: {0}", installerSession.GetInstallerPropertyValue("RUNSETCONFIGVALUESFORSERVICEINSTALLERDATA")));
                }
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                Log(installerSession, "Custom Action: Error in RunSetIniValuesForServiceInstaller");
                Log(installerSession, "Custom Action: " + ex.Message);
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Starts the process and polls HasExited every 250 ms, blocking with no timeout, then
        /// returns the exit code. It returns -1 without starting anything when the path does not
        /// name an existing file.
        /// </summary>
        private int ExecuteCmdLine(string cmdLine, string parms)
        {
            if (File.Exists(cmdLine))
            {
                var process = new Process();
                process.StartInfo.FileName = cmdLine;
                process.StartInfo.Arguments = parms;
                process.Start();
                while (!process.HasExited)
                {
                    Thread.Sleep(250);
                }

                return process.ExitCode;
            }

            return -1;
        }

        /// <summary>
        /// Decision table: a URL found with strong passwords enabled is stored in the data and the
        /// session. Strong passwords disabled throws whether or not a URL was found. Enabled with
        /// an empty URL throws the other message.
        /// </summary>
        private void SetSecurityServiceUrl(IInstallerSession installerSession, CustomActionData customActionData)
        {            
            var iniFilePath = installerSession.GetInstallerPropertyValue("INIFILEPATH");
            if (string.IsNullOrEmpty(iniFilePath))
            {
                FillConfigValues(installerSession);
            }
            else
            {
                FillConfigValues(iniFilePath);
            }
            // Both database lookups use the connection fields filled just above.
            var securityServiceUrl = GetSecurityServiceUrl(installerSession);
            var isStrongPasswordEnabled = IsStrongPasswordEnabled(installerSession);
            if (!string.IsNullOrEmpty(securityServiceUrl))
            {
                if (isStrongPasswordEnabled)
                {
                    customActionData.Add("SECURITYURL", securityServiceUrl);
                    installerSession.SetInstallerPropertyValue("SECURITYURL", securityServiceUrl);
                    return;
                }
            }

            if (!isStrongPasswordEnabled)
            {
                Log(installerSession, "StrongPassword is not enabled.");
                throw new Exception("Unable to get Security service url. UseStrongPassword is not enabled.");
            }

            if (string.IsNullOrEmpty(securityServiceUrl))
            {
                Log(installerSession, "securityServiceUrl is not defined in database.");
                throw new Exception("Unable to get Security service url. SecurityServiceURL is empty.");
            }
        }

        /// <summary>
        /// Reads UseStrongPassword for site HO from Members.SystemConfiguration in single-database
        /// mode, otherwise from dbo.SystemConfiguration. Val "1" gives true, while "0" or no row
        /// gives false. A non-numeric value throws FormatException, which is logged and rethrown.
        /// </summary>
        private bool IsStrongPasswordEnabled(IInstallerSession ainstallerSession)
        {
            Log(ainstallerSession, "IsStrongPasswordEnabled-begin");
            bool strongPasswordEnabled = false;
            try
            {
                var configTableName = _dbIsSingleDatabase ? "Members.SystemConfiguration" : "dbo.SystemConfiguration";
                var sqlQuery = "SELECT Val FROM " + configTableName + " WHERE id = 'UseStrongPassword' and SiteID='HO'";

                using (var sql = new SqlManager(_datasource, _dbIsSingleDatabase, _dbname, "Members", _dbUser, _dbPassword, false))
                {
                    sql.Open();
                    var result = sql.ExecuteScalar(sqlQuery);
                    if (result != null)
                    {
                        var isStrongPasswordEnabled = Convert.ToInt32(result.ToString());
                        strongPasswordEnabled = (isStrongPasswordEnabled == 1);
                    }
                }
            }
            catch (Exception exc)
            {
                Log(ainstallerSession, "Exception in IsStrongPasswordEnabled: " + exc.Message);
                throw;
            }
            Log(ainstallerSession, "IsStrongPasswordEnabled is = " + strongPasswordEnabled);
            return strongPasswordEnabled;
        }

        /// <summary>
        /// Reads SecurityServiceURL for site HO from the same table choice and cuts everything
        /// after the last "/Services", matched ignoring case. For example, "base/Services/Auth.svc"
        /// becomes "base/Services". A token at position 0 or no token leaves the value whole, no
        /// row gives an empty string, and errors are logged and rethrown.
        /// </summary>
        private string GetSecurityServiceUrl(IInstallerSession ainstallerSession)
        {
            Log(ainstallerSession, "GetSecurityServiceUrl-begin");
            string securityServiceUrl = string.Empty;
            try
            {
                var configTableName = _dbIsSingleDatabase ? "Members.SystemConfiguration" : "dbo.SystemConfiguration";
                var sqlQuery = "SELECT Val FROM " + configTableName + " WHERE id = 'SecurityServiceURL' and SiteID='HO'";

                using (var sql = new SqlManager(_datasource, _dbIsSingleDatabase, _dbname, "Members", _dbUser, _dbPassword, false))
                {
                    sql.Open();
                    var result = sql.ExecuteScalar(sqlQuery);
                    if (result != null)
                    {
                        securityServiceUrl = result.ToString();
                        string token = "/Services";
                        if (!string.IsNullOrEmpty(securityServiceUrl))
                        {
                            int idx = securityServiceUrl.LastIndexOf(token, StringComparison.InvariantCultureIgnoreCase);
                            if (idx > 0)
                            {
                                int endpos = idx + token.Length;
                                if (endpos <= securityServiceUrl.Length)
                                {
                                    securityServiceUrl = securityServiceUrl.Substring(0, endpos);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Log(ainstallerSession, "Exception in GetSecurityServiceUrl " + exc.Message);
                throw;
            }
            Log(ainstallerSession, "SecurityServiceUrl is = " + securityServiceUrl);
            return securityServiceUrl;
        }
    }
}
