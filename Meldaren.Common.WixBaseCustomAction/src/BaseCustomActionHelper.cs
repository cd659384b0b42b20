/*
 * Collects database and application settings for an installer from an INI file, the installer
 * session or deferred custom action data, decrypting credentials as they are read. It then writes
 * them into the appSettings section of .NET config files, encrypting the password again. Derived
 * custom actions call one of the fill methods first; later steps such as
 * AddDatabaseInformationToConfig, InstallAppConfig and CreateEventLogSources read the protected
 * fields those fills set. The remaining methods check prerequisites, copy values between INI
 * sections, session properties and CustomActionData, and adjust IIS sites and application pools
 * through ServerManager. The config writers share AddKey, which updates an existing add element or
 * appends a new one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Xml;
using Meldaren.Common.Installer;
using Meldaren.Install;
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Web.Administration;
using Microsoft.Win32;

namespace Meldaren.Common.WixBaseCustomAction
{
    /// <summary>
    /// Can be created directly, as CustomActions does, or derived from so that subclasses share the
    /// protected fields and helpers.
    /// </summary>
    public class BaseCustomActionHelper
    {
        //// This is supposed to be a base class for the most commonly used functions during installation processes

        protected bool _dbIsSingleDatabase;
        /// <summary>
        /// Database server, read from DBServer in the INI file or DBSERVER elsewhere, and written
        /// to the datasource appSetting.
        /// </summary>
        protected string _datasource;
        /// <summary>
        /// Filled from DBPrefix or DBPREFIX, so it holds that prefix value; CreateEventLogSources
        /// also upper-cases it to name an event log.
        /// </summary>
        protected string _dbname;
        /// <summary>
        /// The session and custom action fills decrypt this after reading it.
        /// </summary>
        protected string _dbUser;
        /// <summary>
        /// Every fill decrypts this after reading it, and the config writers encrypt it again
        /// before storing it, so in memory it holds plaintext.
        /// </summary>
        protected string _dbPassword;
        protected string _appId;
        /// <summary>
        /// Passed to ConfigurationHelper as OldApplicationID.
        /// </summary>
        protected string _existingAppId;
        /// <summary>
        /// Only the value 1 changes behaviour: InstallAppConfig then imports from the database
        /// before the scripts. A value that fails to parse becomes 0.
        /// </summary>
        protected int _appConfigAction;
        protected int _scriptInstaller;
        protected string _productVersionString;
        /// <summary>
        /// Passed to ConfigurationHelper as Version; none of the methods shown here assign it.
        /// </summary>
        protected Version _productVersion;
        /// <summary>
        /// Only the INI fill sets this, and only the session overload of
        /// AddDatabaseInformationToConfig writes it, and only when it is non-empty.
        /// </summary>
        protected string _directDebitAppId;

        /// <summary>
        /// The constants from here to DBSINGLE are appSettings keys written by
        /// AddDatabaseInformationToConfig.
        /// </summary>
        protected const string DATASOURCE = "datasource";
        protected const string DBNAME = "databasename";
        protected const string DBUSER = "dbUser";
        protected const string DBPASSWORD = "dbPassword";
        protected const string DBSINGLE = "dbIsSingleDatabase";
        /// <summary>
        /// Used both as the value name under the INI Application section and as the appSettings
        /// key.
        /// </summary>
        protected const string APPID = "AppId";
        /// <summary>
        /// Installer property name read by DoesInstallerRequireDotNet4Point5.
        /// </summary>
        protected const string REQUIRES_DOT_NET_FOUR_POINT_FIVE = "RequiresDotNet4.5";
        /// <summary>
        /// File names that AddSecurityServiceUrlToApiConfig appends to the security service base
        /// URL.
        /// </summary>
        private const string SecurityServiceFileName = "AuthenticationService.svc";
        private const string SecurityAdminServiceFileName = "SecurityAdminService.svc";

        /// <summary>
        /// Serves both as the INI value name and as the appSettings key.
        /// </summary>
        protected const string DirectDebitAppId = "DirectDebitAppId";

        protected const string NOT_ADMIN_ERROR_MESSAGE = "You must have administrator rights to run this installation program. Please retry running as administrator.";
        protected const string NEEDS_DOTNET_45_ERROR_MESSAGE = "This product required Microsoft .Net Framework 4.5 or later. Please install this component then re-run the installation program.";

        /// <summary>
        /// ARPINSTALLLOCATION is the Windows Installer property that Add/Remove Programs shows as
        /// the install location.
        /// </summary>
        protected void SetArpInstallLocation(IInstallerSession installerSession, string path)
        {
            installerSession.Log("Custom Action: Writing ARP install location" + path);
            installerSession.SetInstallerPropertyValue("ARPINSTALLLOCATION", path);
        }

        /// <summary>
        /// Also mirrors the path into custom action data, replacing any earlier entry, so a
        /// deferred action can read it.
        /// </summary>
        protected void SetArpInstallLocation(IInstallerSession installerSession, CustomActionData customActionData, string path)
        {
            installerSession.Log("Custom Action: Writing ARP install location" + path);
            installerSession.SetInstallerPropertyValue("ARPINSTALLLOCATION", path);
            if (customActionData != null)
            {
                // Removing first lets Add insert the new value whether or not the key was already
                // present.
                if (customActionData.ContainsKey("ARPINSTALLLOCATION"))
                {
                    customActionData.Remove("ARPINSTALLLOCATION");
                }
                customActionData.Add("ARPINSTALLLOCATION", path);
            }
        }

        /// <summary>
        /// Places the INI file beside the running package, because OriginalDatabase holds the MSI
        /// path. For example, C:\Setup\app.msi with app.ini gives C:\Setup\app.ini.
        /// </summary>
        protected string GetIniFilePath(IInstallerSession installerSession, string iniFileName)
        {
            // calculate the path to the ini file
            string sourceDirectoryPath = Path.GetDirectoryName(installerSession.GetInstallerPropertyValue("OriginalDatabase"));
            installerSession.Log("Custom Action: Source directory path " + sourceDirectoryPath);
            string filePath = Path.Combine(sourceDirectoryPath, iniFileName);
            return filePath;
        }

        /// <summary>
        /// Chooses where the config fields come from: a non-empty INIFILEPATH property selects the
        /// INI file, and anything else falls back to session properties.
        /// </summary>
        protected void FillConfigValues(IInstallerSession installerSession)
        {
            // Log ignores a null session, so this call is harmless before the null check below.
            Log(installerSession, "Custom Action: Start FillConfigValues");
            //// get the configuration details either from the ini file or the current session
            if (installerSession == null)
            {
                Log(installerSession, "Custom Action: Installer Session IS NULL");
                throw new Exception("Installer Session NULL in BaseCustomActionHelper");
            }

            string iniFilePath = installerSession.GetInstallerPropertyValue("INIFILEPATH");
            Log(installerSession, "Custom Action: INIFILEPATH set as " + iniFilePath);
            if (!string.IsNullOrEmpty(iniFilePath))
            {
                Log(installerSession, "Custom Action: Start FillConfigValues from INI file");
                FillConfigValues(iniFilePath);

            }
            else
            {
                Log(installerSession, "Custom Action: Start FillConfigValues from Session");
                FillConfigValuesFromIISession(installerSession);
            }
        }

        /// <summary>
        /// Each value is copied only when its key is present, so a field keeps its earlier value
        /// when the key is missing. Values that fail to parse set the bool to false and the ints to
        /// 0, since TryParse writes its default on failure.
        /// </summary>
        protected void FillConfigValues(string iniFilePath)
        {
            IniFileLight inifile = new IniFileLight(iniFilePath);

            if (inifile.Sections["Database"].ContainsKey("DBIsSingleDatabase"))
            {
                bool.TryParse(inifile.Sections["Database"]["DBIsSingleDatabase"], out _dbIsSingleDatabase);
            }
            if (inifile.Sections["Database"].ContainsKey("DBPrefix"))
            {
                // The DBPrefix value is stored in _dbname.
                _dbname = inifile.Sections["Database"]["DBPrefix"];
            }
            if (inifile.Sections["Database"].ContainsKey("DBServer"))
            {
                _datasource = inifile.Sections["Database"]["DBServer"];
            }
            if (inifile.Sections["Database"].ContainsKey("DBUser"))
            {
                _dbUser = inifile.Sections["Database"]["DBUser"];
            }
            if (inifile.Sections["Database"].ContainsKey("DBPassword"))
            {
                _dbPassword = inifile.Sections["Database"]["DBPassword"];
            }
            // Runs whether or not DBPassword was present; Decrypt returns null or empty input
            // unchanged.
            _dbPassword = Decrypt(_dbPassword);
            if (inifile.Sections["Application"].ContainsKey("ScriptInstaller"))
            {
                int.TryParse(inifile.Sections["Application"]["ScriptInstaller"], out _scriptInstaller);
            }
            if (inifile.Sections["Application"].ContainsKey(APPID))
            {
                _appId = inifile.Sections["Application"][APPID];
            }
            if (inifile.Sections["Application"].ContainsKey("AppConfigAction"))
            {
                int.TryParse(inifile.Sections["Application"]["AppConfigAction"], out _appConfigAction);
            }
            if (inifile.Sections["Application"].ContainsKey("ExistingAppId"))
            {
                _existingAppId = inifile.Sections["Application"]["ExistingAppId"];
            }
            if (inifile.Sections["Application"].ContainsKey(DirectDebitAppId))
            {
                _directDebitAppId = inifile.Sections["Application"][DirectDebitAppId];
            }

        }

        /// <summary>
        /// Reads the same settings from uppercase session properties. A property is applied
        /// whenever GetInstallerPropertyValue returns non-null, so an empty string still overwrites
        /// the field, and for DBISSINGLEDATABASE it sets false.
        /// </summary>
        protected void FillConfigValuesFromIISession(IInstallerSession session)
        {
            if (session.GetInstallerPropertyValue("DBPREFIX") != null)
            {
                _dbname = session.GetInstallerPropertyValue("DBPREFIX");
            }
            if (session.GetInstallerPropertyValue("DBISSINGLEDATABASE") != null)
            {
                bool.TryParse(session.GetInstallerPropertyValue("DBISSINGLEDATABASE"), out _dbIsSingleDatabase);
            }
            if (session.GetInstallerPropertyValue("DBSERVER") != null)
            {
                _datasource = session.GetInstallerPropertyValue("DBSERVER");
            }
            if (session.GetInstallerPropertyValue("DBUSER") != null)
            {
                _dbUser = session.GetInstallerPropertyValue("DBUSER");
            }
            if (session.GetInstallerPropertyValue("DBPASSWORD") != null)
            {
                _dbPassword = session.GetInstallerPropertyValue("DBPASSWORD");
            }
            // Both credentials come in encrypted and are decrypted here; Decrypt leaves empty
            // values untouched.
            _dbUser = Decrypt(_dbUser);
            _dbPassword = Decrypt(_dbPassword);
            if (session.GetInstallerPropertyValue("SCRIPTINSTALLER") != null)
            {
                int.TryParse(session.GetInstallerPropertyValue("SCRIPTINSTALLER"), out _scriptInstaller);
            }
            if (session.GetInstallerPropertyValue("APPID") != null)
            {
                _appId = session.GetInstallerPropertyValue("APPID");
            }
            if (session.GetInstallerPropertyValue("APPCONFIGACTION") != null)
            {
                int.TryParse(session.GetInstallerPropertyValue("APPCONFIGACTION"), out _appConfigAction);
            }
            if (session.GetInstallerPropertyValue("EXISTINGAPPID") != null)
            {
                _existingAppId = session.GetInstallerPropertyValue("EXISTINGAPPID");
            }
        }

        /// <summary>
        /// Deferred-action counterpart of FillConfigValuesFromIISession, reading the same uppercase
        /// keys from CustomActionData. A key whose lookup throws counts as absent.
        /// </summary>
        protected void FillConfigValuesFromCustomAction(CustomActionData customAction)
        {
            if (GetInstallerPropertyValueFromCustomAction(customAction, "DBPREFIX") != null)
            {
                _dbname = GetInstallerPropertyValueFromCustomAction(customAction, "DBPREFIX");
            }
            if (GetInstallerPropertyValueFromCustomAction(customAction, "DBISSINGLEDATABASE") != null)
            {
                bool.TryParse(GetInstallerPropertyValueFromCustomAction(customAction, "DBISSINGLEDATABASE"), out _dbIsSingleDatabase);
            }
            if (GetInstallerPropertyValueFromCustomAction(customAction, "DBSERVER") != null)
            {
                _datasource = GetInstallerPropertyValueFromCustomAction(customAction, "DBSERVER");
            }
            if (GetInstallerPropertyValueFromCustomAction(customAction, "DBUSER") != null)
            {
                _dbUser = GetInstallerPropertyValueFromCustomAction(customAction, "DBUSER");
            }
            if (GetInstallerPropertyValueFromCustomAction(customAction, "DBPASSWORD") != null)
            {
                _dbPassword = GetInstallerPropertyValueFromCustomAction(customAction, "DBPASSWORD");
            }
            _dbUser = Decrypt(_dbUser);
            _dbPassword = Decrypt(_dbPassword);
            if (GetInstallerPropertyValueFromCustomAction(customAction, "SCRIPTINSTALLER") != null)
            {
                int.TryParse(GetInstallerPropertyValueFromCustomAction(customAction, "SCRIPTINSTALLER"), out _scriptInstaller);
            }
            if (GetInstallerPropertyValueFromCustomAction(customAction, "APPID") != null)
            {
                _appId = GetInstallerPropertyValueFromCustomAction(customAction, "APPID");
            }
            if (GetInstallerPropertyValueFromCustomAction(customAction, "APPCONFIGACTION") != null)
            {
                int.TryParse(GetInstallerPropertyValueFromCustomAction(customAction, "APPCONFIGACTION"), out _appConfigAction);
            }
            if (GetInstallerPropertyValueFromCustomAction(customAction, "EXISTINGAPPID") != null)
            {
                _existingAppId = GetInstallerPropertyValueFromCustomAction(customAction, "EXISTINGAPPID");
            }
        }

        /// <summary>
        /// Any exception from the indexer becomes null, which the fill methods treat as an absent
        /// setting.
        /// </summary>
        public string GetInstallerPropertyValueFromCustomAction(CustomActionData customAction, string propertyKey)
        {
            try
            {
                return customAction[propertyKey];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same Simple256Aes algorithm that the config writers use to encrypt; null or
        /// empty input is returned as it is.
        /// </summary>
        private string Decrypt(string cipherText)
        {
            if (!string.IsNullOrEmpty(cipherText))
            {
                return Crypto.Decryptor(cipherText, CryptoAlgorithmTypeEnum.Simple256Aes);
            }
            return cipherText;
        }

        /// <summary>
        /// Writes the in-memory database and application settings into an existing XML config file
        /// and saves it in place. Any failure while loading, editing or saving is rethrown as
        /// InvalidOperationException carrying only the inner message. For example, a missing
        /// section surfaces as "setting could not be added in config file: appSettings section not
        /// found in config file."
        /// </summary>
        protected void AddDatabaseInformationToConfig(IInstallerSession session, string configFilePath)
        {
            if (File.Exists(configFilePath))
            {
                try
                {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.Load(configFilePath);

                    // The first appSettings element anywhere in the document is used.
                    XmlNode appSettingsNode = xDoc.SelectSingleNode("//appSettings");
                    if (appSettingsNode == null)
                    {
                        throw new InvalidOperationException("appSettings section not found in config file.");
                    }
                    AddKey(DATASOURCE, _datasource, appSettingsNode, xDoc);
                    AddKey(DBNAME, _dbname, appSettingsNode, xDoc);
                    // bool.ToString writes "True" or "False".
                    AddKey(DBSINGLE, _dbIsSingleDatabase.ToString(), appSettingsNode, xDoc);
                    if (!string.IsNullOrEmpty(_dbUser))
                    {
                        AddKey(DBUSER, _dbUser, appSettingsNode, xDoc);
                    }
                    else
                    {
                        // null out the existing value
                        AddKey(DBUSER, string.Empty, appSettingsNode, xDoc);
                    }
                    // Only the password is encrypted before it is stored.
                    if (!string.IsNullOrEmpty(_dbPassword))
                    {
                        AddKey(DBPASSWORD, Crypto.Encryptor(_dbPassword, CryptoAlgorithmTypeEnum.Simple256Aes), appSettingsNode, xDoc);
                    }
                    else
                    {
                        // null out the existing value
                        AddKey(DBPASSWORD, string.Empty, appSettingsNode, xDoc);
                    }
                    AddKey(APPID, _appId, appSettingsNode, xDoc);

                    // DirectDebitAppId is written only when set; otherwise any existing key for it
                    // in the file is left alone.
                    if (!string.IsNullOrEmpty(_directDebitAppId))
                    {
                        AddKey(DirectDebitAppId, _directDebitAppId, appSettingsNode, xDoc);
                    }

                    xDoc.Save(configFilePath);
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException(string.Format("setting could not be added in config file: {0}", e.Message));
                }
            }
            else
            {
                // A missing file is reported here, outside the try, so its message is not wrapped.
                throw new InvalidOperationException(string.Format("File {0} does not exist", configFilePath));
            }
        }

        /// <summary>
        /// Performs the same writes as the session overload except DirectDebitAppId, which this
        /// overload does not touch.
        /// </summary>
        protected void AddDatabaseInformationToConfig(CustomActionData customActionData, string configFilePath)
        {
            if (File.Exists(configFilePath))
            {
                try
                {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.Load(configFilePath);

                    XmlNode appSettingsNode = xDoc.SelectSingleNode("//appSettings");
                    if (appSettingsNode == null)
                    {
                        throw new InvalidOperationException("appSettings section not found in config file.");
                    }
                    AddKey(DATASOURCE, _datasource, appSettingsNode, xDoc);
                    AddKey(DBNAME, _dbname, appSettingsNode, xDoc);
                    AddKey(DBSINGLE, _dbIsSingleDatabase.ToString(), appSettingsNode, xDoc);
                    if (!string.IsNullOrEmpty(_dbUser))
                    {
                        AddKey(DBUSER, _dbUser, appSettingsNode, xDoc);
                    }
                    else
                    {
                        // null out the existing value
                        AddKey(DBUSER, string.Empty, appSettingsNode, xDoc);
                    }
                    if (!string.IsNullOrEmpty(_dbPassword))
                    {
                        AddKey(DBPASSWORD, Crypto.Encryptor(_dbPassword, CryptoAlgorithmTypeEnum.Simple256Aes), appSettingsNode, xDoc);
                    }
                    else
                    {
                        // null out the existing value
                        AddKey(DBPASSWORD, string.Empty, appSettingsNode, xDoc);
                    }
                    AddKey(APPID, _appId, appSettingsNode, xDoc);

                    xDoc.Save(configFilePath);
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException(string.Format("setting could not be added in config file: {0}", e.Message));
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("File {0} does not exist", configFilePath));
            }
        }

        /// <summary>
        /// Updates or inserts an add element with key and value attributes. The XPath begins with
        /// //, so the search covers the whole document rather than only node. The first match
        /// anywhere is updated in place; a new element is appended under node only when there is no
        /// match.
        /// </summary>
        internal void AddKey(string key, string value, XmlNode node, XmlDocument xDoc)
        {
            XmlElement element = (XmlElement)node.SelectSingleNode(string.Format("//add[@key='{0}']", key));
            if (element != null)
            {
                element.SetAttribute("value", value);
                return;
            }
            else
            {
                element = xDoc.CreateElement("add");
                element.SetAttribute("key", key);
                element.SetAttribute("value", value);

                node.AppendChild(element);
            }
        }

        /// <summary>
        /// Drives ConfigurationHelper with the current fields, using _appId for both AppDescription
        /// and NewApplicationID. With _appConfigAction equal to 1 it first imports from the
        /// database and returns false if that fails. Otherwise, or after a successful database
        /// import, it imports from SQL scripts and returns that result.
        /// </summary>
        protected bool InstallAppConfig(string folderPath, string appName, string appType, Dictionary<string, string> fileList)
        {
            ConfigurationHelper configHelper = new ConfigurationHelper()
            {
                DbIsSingleDatabase = _dbIsSingleDatabase,
                DatabasePrefix = _dbname,
                DatabaseSource = _datasource,
                DatabaseUser = _dbUser,
                DatabasePassword = _dbPassword,
                ApplicationName = appName,
                AppDescription = _appId,
                ApplicationType = appType,
                FileList = fileList,
                Version = _productVersion,
                NewApplicationID = _appId,
                OldApplicationID = _existingAppId,
                FolderPath = folderPath
            };
            //### On upgrade, import from the database first. Then always import from scripts.
            if (_appConfigAction == 1)
            {
                configHelper.ImportType = ConfigImportType.Database;
                if (!configHelper.ImportCongfigurationFromDatabase())
                {
                    return false;
                }
            }
            // ImportType is switched before the script import so that the scripts are read even
            // after a database pass.
            configHelper.ImportType = ConfigImportType.Scripts;
            return configHelper.ImportCongfigurationFromSqlScript();
        }

        /// <summary>
        /// Admin rights are checked before .NET, so a run without admin rights fails on that
        /// message alone. Each failure is logged and then thrown as a plain Exception with the same
        /// text.
        /// </summary>
        public void CheckPrerequisites(IInstallerSession installerSession)
        {

            if (!IsAdmin())
            {
                installerSession.Log(NOT_ADMIN_ERROR_MESSAGE);
                throw new Exception(NOT_ADMIN_ERROR_MESSAGE);
            }
            if (DoesInstallerRequireDotNet4Point5(installerSession) && !ServerHasDotNet4Point5(installerSession))
            {
                installerSession.Log(NEEDS_DOTNET_45_ERROR_MESSAGE);
                throw new Exception(NEEDS_DOTNET_45_ERROR_MESSAGE);
            }
        }

        /// <summary>
        /// Treats any Release value under the v4 Full setup key as .NET 4.5 or later without
        /// comparing its number; that value first appears with 4.5.
        /// </summary>
        internal bool ServerHasDotNet4Point5(IInstallerSession installerSession)
        {
            try
            {
                const string subkey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey, false))
                {
                    if (key != null && key.GetValue("Release") != null)
                        return true;
                }
            }
            catch (Exception ex)
            {
				// Registry errors count as not installed. The log call is wrapped because logging
				// itself may fail.
				try
				{
                	installerSession.Log("Error checking for presence of registry key to check for install of Microsoft .Net 4.5. Ignoring this error. Error message: " + ex.Message);
				}
				catch (Exception)
				{
					// ignore, there is some problem with writing installer log messages
				}
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the property equals "true" in any letter case. Any exception,
        /// including one from calling ToUpper on a null value, is logged and treated as not
        /// required.
        /// </summary>
        internal bool DoesInstallerRequireDotNet4Point5(IInstallerSession installerSession)
        {
            try
            {
                // check if this product is configured to require that customer install .Net 4.5 first
                if (installerSession.GetInstallerPropertyValue(REQUIRES_DOT_NET_FOUR_POINT_FIVE).ToUpper() == "TRUE")
                {
                    return true;
                }
            }

            catch (Exception ex)
            {
				try
				{
                	installerSession.Log("Error checking for presence of an installer session variable named 'RequiresDotNet4.5'. Ignoring this error. Error message: " + ex.Message);
				}
				catch (Exception)
				{
					// ignore, there is some problem with writing installer log messages
				}
            }
            return false;
        }

        /// <summary>
        /// Checks the token of the current process. Under UAC a token that is not elevated is not
        /// in the Administrators role, so the installer has to run elevated.
        /// </summary>
        internal bool IsAdmin()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        internal ActionResult SetDatabaseCredentials(IInstallerSession installerSession)
        {
            installerSession.Log("Calling SetDatabaseCredentials - not yet implemented");
            return ActionResult.Success;
        }

        /// <summary>
        /// Overload that updates only the session property.
        /// </summary>
        protected void SetPropertyIfExistsInIniFile(IInstallerSession installerSession, IniFileLight file, string propertyName, string sectionName, string valueName)
        {
            SetPropertyIfExistsInIniFile(installerSession, null, file, propertyName, sectionName, valueName);
        }

        /// <summary>
        /// Copies an INI value into installer property propertyName and, when given, into custom
        /// action data. A missing key or an empty value is skipped, which leaves both targets
        /// unchanged.
        /// </summary>
        protected void SetPropertyIfExistsInIniFile(IInstallerSession installerSession, CustomActionData customActionData, IniFileLight file, string propertyName, string sectionName, string valueName)
        {
            if (file.Sections[sectionName].ContainsKey(valueName))
            {
                string value = file.Sections[sectionName][valueName];
                if (!string.IsNullOrEmpty(value))
                {
                    installerSession.SetInstallerPropertyValue(propertyName, value);
                    if (customActionData != null)
                    {
                        if (customActionData.ContainsKey(propertyName))
                        {
                            customActionData.Remove(propertyName);
                        }
                        customActionData.Add(propertyName, value);
                    }
                }
            }
        }

        /// <summary>
        /// Copies installer property valueName into propertyName and into custom action data when
        /// given. A null or empty source leaves everything unchanged; for example, valueName
        /// DBSERVER and propertyName X copy the value of DBSERVER into X.
        /// </summary>
        protected void SetPropertyIfExistsInSession(IInstallerSession installerSession, CustomActionData customActionData, string propertyName, string valueName)
        {
            if (installerSession.GetInstallerPropertyValue(valueName) != null)
            {
                string value = installerSession.GetInstallerPropertyValue(valueName);
                if (!string.IsNullOrEmpty(value))
                {
                    installerSession.SetInstallerPropertyValue(propertyName, value);
                    if (customActionData != null)
                    {
                        if (customActionData.ContainsKey(propertyName))
                        {
                            customActionData.Remove(propertyName);
                        }
                        customActionData.Add(propertyName, value);
                    }
                }
            }
        }

        /// <summary>
        /// For each source name from BaseCustomActionInstaller, registers two event sources: the
        /// name suffixed with the upper-cased _dbname in a log of that name, and the bare name in
        /// the Application log. For example, source Svc with _dbname members gives Svc_MEMBERS in
        /// log MEMBERS plus Svc in Application. _dbname must be set first, because ToUpper is
        /// called on it.
        /// </summary>
        protected void CreateEventLogSources(IInstallerSession installerSession)
        {
            installerSession.Log("Custom Action: Begin CreateEventLogSources");
            BaseCustomActionInstaller myInstaller = new BaseCustomActionInstaller();
            foreach (string sourceName in myInstaller.GetApplicationEventLogSourceNames)
            {
                installerSession.Log("Custom Action: Adding new source = " + sourceName);

                string currentDbName = _dbname.ToUpper();
                // The SourceExists checks let the action run again without error, since
                // CreateEventSource throws for a source that already exists.
                if (!EventLog.SourceExists(sourceName + "_" + currentDbName))
                {
                    EventLog.CreateEventSource(sourceName + "_" + currentDbName, currentDbName);
                }
                if (!EventLog.SourceExists(sourceName))
                {
                    EventLog.CreateEventSource(sourceName, "Application");
                }

            }
            installerSession.Log("Custom Action: End CreateEventLogSources");
        }

        /// <summary>
        /// Deletes the source if it is registered.
        /// </summary>
        private void RemoveOldEventSources(string sourceName, string logName)
        {
            if (EventLog.SourceExists(sourceName))
                EventLog.DeleteEventSource(sourceName);
        }

        /// <summary>
        /// Returns the port of the first http or https binding of the named site, in binding order.
        /// It returns 80 when the name is empty, the site is missing or the site has no such
        /// binding. For example, bindings https:443 then http:8080 give 443. IIS errors are logged
        /// and rethrown.
        /// </summary>
        protected int GetIisWebsitePort(string websiteName, IInstallerSession installerSession)
        {
            installerSession.Log("Custom Action: Begin GetIisWebsitePort Custom Action");

            int port = 80;

            try
            {
                if (!string.IsNullOrEmpty(websiteName))
                {
                    using (ServerManager manager = new ServerManager())
                    {
                        // The name comparison is exact and case-sensitive.
                        Site site = manager.Sites.FirstOrDefault(s => s.Name == websiteName);
                        if (site != null)
                        {
                            foreach (Binding binding in site.Bindings)
                            {
                                if (binding.Protocol == "http" || binding.Protocol == "https")
                                {
                                    port = binding.EndPoint.Port;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                installerSession.Log("Custom Action: Error in GetIisWebsitePort Custom Action" + ex.ToString());
                throw;
            }
            installerSession.Log("Custom Action: End GetIisWebsitePort Custom Action");
            return port;
        }

        /// <summary>
        /// True only if an IIS site with exactly this name exists; an empty name gives false.
        /// Errors are logged and rethrown.
        /// </summary>
        protected bool DoesWebsiteNameExist(string websiteName, IInstallerSession installerSession)
        {
            bool nameExists = false;
            installerSession.Log("Custom Action: Begin DoesWebsiteNameExist Custom Action");

            try
            {
                if (!string.IsNullOrEmpty(websiteName))
                {
                    using (ServerManager manager = new ServerManager())
                    {
                        Site site = manager.Sites.FirstOrDefault(s => s.Name == websiteName);
                        if (site != null)
                        {
                            nameExists = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                installerSession.Log("Custom Action: Error in DoesWebsiteNameExist Custom Action" + ex.ToString());
                throw;
            }
            installerSession.Log("Custom Action: End DoesWebsiteNameExist Custom Action");
            return nameExists;
        }



        /// <summary>
        /// Replaces every scheduled periodic restart time of the IISWEBAPPPOOL pool with one time
        /// from GetIisRecycleTimeSpan and commits the change to the IIS configuration. An empty
        /// pool name does nothing; errors are logged and rethrown.
        /// </summary>
        protected void SetIisRecycleTime(IInstallerSession installerSession)
        {
            installerSession.Log("Custom Action: Begin SetIisRecycleTime Custom Action");

            try
            {
                string appPoolName = installerSession.GetInstallerPropertyValue("IISWEBAPPPOOL");
                if (!string.IsNullOrEmpty(appPoolName))
                {
                    using (ServerManager manager = new ServerManager())
                    {
                        ApplicationPool pool = manager.ApplicationPools[appPoolName];
                        // Clearing first leaves a single schedule entry instead of adding to the
                        // existing ones.
                        pool.Recycling.PeriodicRestart.Schedule.Clear();
                        Schedule schedule = pool.Recycling.PeriodicRestart.Schedule.CreateElement("add");
                        schedule.Time = GetIisRecycleTimeSpan(installerSession);
                        pool.Recycling.PeriodicRestart.Schedule.Add(schedule);
                        // Nothing is saved to IIS until CommitChanges runs.
                        manager.CommitChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                installerSession.Log("Custom Action: Error in SetIisRecycleTime Custom Action" + ex.ToString());
                throw;
            }
            installerSession.Log("Custom Action: End SetIisRecycleTime Custom Action");
        }

        /// <summary>
        /// Parses IISRECYCLETIME and keeps only the hours and minutes; null or unparsable input
        /// falls back to 00:55. For example, 02:30:45 gives 02:30:00, and 1.02:30 drops the day and
        /// gives 02:30:00.
        /// </summary>
        private TimeSpan GetIisRecycleTimeSpan(IInstallerSession installerSession)
        {
            TimeSpan defaultRecycleTime = new TimeSpan(0, 55, 0);
            TimeSpan recycleTime;

            if (TimeSpan.TryParse(installerSession.GetInstallerPropertyValue("IISRECYCLETIME"), out recycleTime))
            {
                // throw away the seconds, as they would distort the effect of the selection in the GUI
                return new TimeSpan(recycleTime.Hours, recycleTime.Minutes, 0);
            }
            return defaultRecycleTime;
        }

        /// <summary>
        /// Deferred-action variant: it reads the pool name from customActionData under key, and it
        /// catches and logs no errors.
        /// </summary>
        protected void SetIisRecycleTime(CustomActionData customActionData, string key = "IISWEBAPPPOOL")
        {
            string appPoolName = customActionData[key];
            if (!string.IsNullOrEmpty(appPoolName))
            {
                using (ServerManager manager = new ServerManager())
                {
                    ApplicationPool pool = manager.ApplicationPools[appPoolName];
                    pool.Recycling.PeriodicRestart.Schedule.Clear();
                    Schedule schedule = pool.Recycling.PeriodicRestart.Schedule.CreateElement("add");
                    schedule.Time = GetIisRecycleTimeSpan(customActionData);
                    pool.Recycling.PeriodicRestart.Schedule.Add(schedule);
                    manager.CommitChanges();
                }
            }
        }

        /// <summary>
        /// Applies the same rounding and the same 00:55 default as the session overload, reading
        /// IISRECYCLETIME from custom action data.
        /// </summary>
        private TimeSpan GetIisRecycleTimeSpan(CustomActionData customActionData)
        {
            TimeSpan defaultRecycleTime = new TimeSpan(0, 55, 0);
            TimeSpan recycleTime;

            if (TimeSpan.TryParse(customActionData["IISRECYCLETIME"], out recycleTime))
            {
                // throw away the seconds, as they would distort the effect of the selection in the GUI
                return new TimeSpan(recycleTime.Hours, recycleTime.Minutes, 0);
            }
            return defaultRecycleTime;
        }

        /// <summary>
        /// Assembly.Load throws on its own if MeldaRen.Core can't be loaded; the explicit exception
        /// covers a null version.
        /// </summary>
        protected Version GetCoreInstallingVersion()
        {
            Version ver = System.Reflection.Assembly.Load("MeldaRen.Core").GetName().Version;
            if (ver != null)
                return ver;
            throw new Exception("MeldaRen.Core dll was not found.");
        }

        /// <summary>
        /// Both Log overloads skip a null session instead of throwing, so they can be called before
        /// a session is known to exist.
        /// </summary>
        protected void Log(Session installerSession, string message)
        {
            if (installerSession != null)
            {
                installerSession.Log(message);
            }
        }

        protected void Log(IInstallerSession installerSession, string message)
        {
            if (installerSession != null)
            {
                installerSession.Log(message);
            }
        }

        /// <summary>
        /// Writes the value to the installer property when a session is given and to custom action
        /// data when that is given, overwriting any existing entry there.
        /// </summary>
        protected void StorePropertyValue(IInstallerSession installerSession, CustomActionData customActionData, string key, string value)
        {
            if (installerSession != null)
            {
                installerSession.SetInstallerPropertyValue(key, value);
            }

            if (customActionData != null)
            {
                if (customActionData.Keys.Contains(key))
                {
                    customActionData[key] = value;
                }
                else
                {
                    customActionData.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Copies one custom action data entry into an appSettings key of an existing config file.
        /// It never throws: every failure returns false with errorMessage set. A missing
        /// customActionKey gives "setting could not be added in config file: Setting X not found in
        /// custom action data", while a missing file gives "File X does not exist" without the
        /// prefix.
        /// </summary>
        protected bool AddAppSettingToConfig(CustomActionData customActionData, string configFilePath, string customActionKey, string appSettingsKey, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                if (File.Exists(configFilePath))
                {
                    try
                    {
                        XmlDocument xDoc = new XmlDocument();
                        xDoc.Load(configFilePath);

                        XmlNode appSettingsNode = xDoc.SelectSingleNode("//appSettings");
                        if (appSettingsNode == null)
                        {
                            throw new InvalidOperationException("appSettings section not found in config file.");
                        }

                        string siteValue = null;

                        if (customActionData.ContainsKey(customActionKey))
                        {
                            siteValue = customActionData[customActionKey];
                        }
                        else
                        {
                            throw new InvalidOperationException(string.Format("Setting {0} not found in custom action data", customActionKey));
                        }

                        AddKey(appSettingsKey, siteValue, appSettingsNode, xDoc);
                        xDoc.Save(configFilePath);
                    }
                    catch (Exception e)
                    {
                        throw new InvalidOperationException(string.Format("setting could not be added in config file: {0}", e.Message));
                    }
                }
                else
                {
                    throw new InvalidOperationException(string.Format("File {0} does not exist", configFilePath));
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Points the authentication and security admin client endpoints at the given base URL,
        /// adding a trailing "/" if needed. It returns true if at least one endpoint was updated.
        /// Non-element children and children without a contract attribute are skipped. Children
        /// without an address attribute throw a NullReferenceException.
        /// </summary>
        protected bool AddSecurityServiceUrlToApiConfig(IInstallerSession installerSession, string configFilePath, string securityServiceUrl)
        {
            bool urlParsed = false;

            XmlDocument xDoc = new XmlDocument();
            // The file must exist, since Load throws otherwise and nothing here catches the
            // exception.
            xDoc.Load(configFilePath);
            XmlNode serviceModelNode = xDoc.SelectSingleNode("//system.serviceModel/client");

            if (serviceModelNode == null)
            {
                throw new InvalidOperationException("Service model section not found in config file.");
            }


            // Only direct children of the first system.serviceModel/client element are scanned.
            foreach (XmlNode serviceModelChild in serviceModelNode.ChildNodes)
            {
                if (serviceModelChild == null || serviceModelChild.NodeType != XmlNodeType.Element || serviceModelChild.Attributes["contract"] == null)
                {
                    continue;
                }

                //Update web account module security service url
                if (serviceModelChild.Attributes["contract"].Value == "AuthenticationService.IAuthenticationService" && !string.IsNullOrEmpty(serviceModelChild.Attributes["address"].Value))
                {
                    if (!securityServiceUrl.EndsWith("/"))
                    {
                        securityServiceUrl += "/";
                    }
                    string newSecurityService = string.Format("{0}{1}", securityServiceUrl, SecurityServiceFileName);
                    serviceModelChild.Attributes["address"].Value = newSecurityService;

                    //Check if security service on Http
                    if (securityServiceUrl.Contains("http:"))
                    {
                        // Only a URL containing "http:" switches the binding configuration; an
                        // https URL leaves the existing bindingConfiguration as it is.
                        serviceModelChild.Attributes["bindingConfiguration"].Value = "BasicHttpBinding_IAuthenticationService";
                    }

                    urlParsed = true;
                }

                //Update web account module security admin service url
                if (serviceModelChild.Attributes["contract"].Value == "SecurityAdminService.ISecurityAdminService" && !string.IsNullOrEmpty(serviceModelChild.Attributes["address"].Value))
                {
                    if (!securityServiceUrl.EndsWith("/"))
                    {
                        securityServiceUrl += "/";
                    }
                    string newSecurityAdminService = string.Format("{0}{1}", securityServiceUrl, SecurityAdminServiceFileName);
                    serviceModelChild.Attributes["address"].Value = newSecurityAdminService;

                    urlParsed = true;
                }
            }

            // The file is saved even when no endpoint matched.
            xDoc.Save(configFilePath);

            return urlParsed;
        }
    }
}
