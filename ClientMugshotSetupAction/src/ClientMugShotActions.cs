/*
 * Runs as an installer custom action that reads database settings from the installer's parameters,
 * may run the Core SQL scripts, and writes database and MWS settings into the application's config
 * file. Install fills the instance fields and a dictionary of settings. GetDbSettings and
 * GetMWSSettings add their values to that dictionary, encrypting credentials in place.
 * AddInformationToConfig then inserts or updates each key under appSettings through addKey and
 * saves the file. GetMWSSettings replaces the MWS fields with their encrypted form, so calling it
 * twice on one instance would encrypt them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Xml;
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using Meldaren.Install;

namespace ClientMugshotSetupAction {
    /// <summary>
    /// RunInstaller(true) lets installer tooling find this class and call its Install override.
    /// </summary>
    [RunInstaller(true)]
    public class ClientMugShotActions : BaseCustomActionInstaller {
        #region constants
        /// <summary>
        /// Joined with the installation folder in AddInformationToConfig to locate the file that is
        /// edited.
        /// </summary>
        private const string CONFIG_File = "Meldaren.Leisure.ClientMugshot.exe.config";
        /// <summary>
        /// Each of these names becomes the key attribute of an add element under appSettings.
        /// </summary>
        private const string DBNAME = "databasename"; 
        private const string DATASOURCE = "datasource";
        private const string DBUSER = "dbUser";
        private const string DBPASSWORD = "dbPassword";
        private const string DEFAULT_PROVIDER = "defaultImagePersistenceProvider";

        private const string MWSSERVICEURL = "mwsserviceurl";
        private const string MWSUSERNAME = "mwsuserid";
        private const string MWSPASSWORD = "mwspassword";
        private const string MWSAPPLICATIONID = "mwsapplicationid";

        /// <summary>
        /// These two keys only carry the config file's location inside the dictionary;
        /// AddInformationToConfig never writes them to the file.
        /// </summary>
        private const string INSTALLATIONFOLDERKEY = "installationFolder";
        private const string CONFIGFILEKEY = "configFile";

        private const string _MwsAppName = "ClientMugShot";
        #endregion

        #region members
        private IContainer components;
        /// <summary>
        /// GetMWSSettings overwrites these starting values with their AES-encrypted form.
        /// </summary>
        private string _MwsUser = "ClientMugshotUser";
        private string _MwsPassword = "<MWS_PASSWORD>";
        #endregion

        //default constructor
        public ClientMugShotActions() {
            InitializeComponent();
        }

        //Installer needs to pass in any arguments to install.
        public override void Install(IDictionary stateSaver) {
            base.Install(stateSaver);

            Dictionary<string, string> configs = new Dictionary<string, string>();

            // The target folder is also the root for the SQL folder and the folder holding the
            // config file.
            string _installerDir = Context.Parameters["targetdir"];
            _installerDir = _installerDir.Replace("\\\\", ""); 
            string scriptinstaller = Context.Parameters["scriptinstaller"];
            string silentinstallation = Context.Parameters["silentinstallation"];
            // Any value other than "1", including a missing one, reads the unsuffixed parameter
            // names; "1" reads the names ending in "1".
            if (silentinstallation != "1") { 
                _dbname = Context.Parameters["dbname"];
                _datasource = Context.Parameters["datasource"];
                _dbUser = Context.Parameters["dbUser"];
                _dbPassword = Context.Parameters["dbPassword"];
            } else {
                _dbname = Context.Parameters["dbname1"];
                _datasource = Context.Parameters["datasource1"];
                _dbUser = Context.Parameters["dbUser1"];
                _dbPassword = Context.Parameters["dbPassword1"];
            }
            // The logger writes under an event source named after the database prefix, so it is made once that is known.
            _logger = GetLogger();
            // The defaults are used only when both are blank after trimming; if just one is blank,
            // both are kept as given.
            if (string.IsNullOrEmpty(_dbUser.Trim()) && string.IsNullOrEmpty(_dbPassword.Trim())) {
                _dbUser = DB_USER_NAME;
                _dbPassword = DB_PWD;
            }

            // The password is written to the log as a fixed mask, never as its value.
            _logger.LogMessage(string.Format("Database Prefix={0} DataSource={1} DBUser={2} DBPassword={3} script installer={4} Silent Installation={5}", _dbname, _datasource, _dbUser, "****", scriptinstaller, silentinstallation));

            string _scriptPath = _installerDir + "\\SQL";
            string corePath = _installerDir;
            // With "1", scripts are run without reapplying those whose version matches; "2"
            // reapplies them. Any other value runs no scripts, and GetDbSettings then also leaves
            // the database entries out.
            if (scriptinstaller == "1") {
                InstallScripts(_installerDir, _scriptPath, corePath, false);
            } else if (scriptinstaller == "2") {
                InstallScripts(_installerDir, _scriptPath, corePath, true);
            }

            // Dictionary.Add throws on a repeated key, so each key must be added only once across
            // Install and the two Get methods.
            configs.Add(DEFAULT_PROVIDER, "0");
            configs.Add(INSTALLATIONFOLDERKEY, corePath);
            configs.Add(CONFIGFILEKEY, CONFIG_File);

            GetDbSettings(scriptinstaller, configs);
            GetMWSSettings(configs);

            AddInformationToConfig(configs);
        }
     
        /// <summary>
        /// Adds the four database entries only when a database name is present and scripts were
        /// run. The user and password fields are encrypted in place before being stored.
        /// </summary>
        private void GetDbSettings(string scriptinstaller, Dictionary<string, string> configs) {
            if (!string.IsNullOrEmpty(_dbname)) {
                if ((scriptinstaller == "1") || (scriptinstaller == "2")) {
                    _dbUser = Crypto.Encryptor(_dbUser, CryptoAlgorithmTypeEnum.AES);
                    _dbPassword = Crypto.Encryptor(_dbPassword, CryptoAlgorithmTypeEnum.AES);
                    configs.Add(DATASOURCE, _datasource);
                    configs.Add(DBNAME, _dbname);
                    configs.Add(DBUSER, _dbUser);
                    configs.Add(DBPASSWORD, _dbPassword);
                }
            }
        }
        /// <summary>
        /// Always adds all four MWS entries, with an empty service URL and the fixed application
        /// name.
        /// </summary>
        private void GetMWSSettings(Dictionary<string, string> configs) {
                _MwsUser = Crypto.Encryptor(_MwsUser, CryptoAlgorithmTypeEnum.AES);
                _MwsPassword = Crypto.Encryptor(_MwsPassword, CryptoAlgorithmTypeEnum.AES);

                configs.Add(MWSSERVICEURL, string.Empty);
                configs.Add(MWSAPPLICATIONID, _MwsAppName);
                configs.Add(MWSUSERNAME, _MwsUser);
                configs.Add(MWSPASSWORD, _MwsPassword);
        }

        /// <summary>
        /// scriptFileName holds the SQL folder path. The scripts are compared with the version read
        /// from the assembly in corePath.
        /// </summary>
        private void InstallScripts(string targetDirectory, string scriptFileName, string corePath, bool reapplyScriptsWhenVersionNumberMatches) {
            // The Core scripts are checked against the version of Meldaren.Core.dll in the install
            // folder.
            InstallAppScripts("Core", CreateCoreFileList(scriptFileName), GetVersionByAssemblyPath(Path.Combine(corePath, "Meldaren.Core.dll")),false, reapplyScriptsWhenVersionNumberMatches);
        }

        private void AddInformationToConfig(Dictionary<string,string> configs) {
            try {
                // Both parts come from the dictionary entries Install always adds before this
                // call.
                string config = Path.Combine(configs.FirstOrDefault(x=>x.Key == INSTALLATIONFOLDERKEY).Value, configs.FirstOrDefault(x=>x.Key == CONFIGFILEKEY).Value);
                XmlDocument xDoc = new XmlDocument();
                // With no resolver, loading does not fetch external resources such as DTDs.
                xDoc.XmlResolver = null;
                xDoc.Load(config);

                // Takes the first appSettings element found anywhere in the document.
                XmlNode appSettingsNode = xDoc.SelectSingleNode("//appSettings");

                if (appSettingsNode == null) {
                    throw new InvalidOperationException("appSettings section not found in config file.");
                }

                // A key is written only if it is in the dictionary, so any database entries
                // already in the file stay unchanged when GetDbSettings added none.
                if (configs.Keys.Contains(DEFAULT_PROVIDER)) 
                    addKey(DEFAULT_PROVIDER, "0", appSettingsNode, xDoc);

                if (configs.Keys.Contains(DATASOURCE))
                    addKey(DATASOURCE, configs.FirstOrDefault(x => x.Key == DATASOURCE).Value, appSettingsNode, xDoc);

                if (configs.Keys.Contains(DBNAME)) 
                    addKey(DBNAME, configs.FirstOrDefault(x => x.Key == DBNAME).Value, appSettingsNode, xDoc);

                if (configs.Keys.Contains(DBUSER)) 
                    addKey(DBUSER, configs.FirstOrDefault(x => x.Key == DBUSER).Value, appSettingsNode, xDoc);

                if (configs.Keys.Contains(DBPASSWORD)) 
                    addKey(DBPASSWORD, configs.FirstOrDefault(x => x.Key == DBPASSWORD).Value, appSettingsNode, xDoc);

                if (configs.Keys.Contains(MWSSERVICEURL))
                    addKey(MWSSERVICEURL, configs.FirstOrDefault(x => x.Key == MWSSERVICEURL).Value, appSettingsNode, xDoc);

                if (configs.Keys.Contains(MWSAPPLICATIONID))
                    addKey(MWSAPPLICATIONID, configs.FirstOrDefault(x => x.Key == MWSAPPLICATIONID).Value, appSettingsNode, xDoc);

                if (configs.Keys.Contains(MWSUSERNAME)) 
                    addKey(MWSUSERNAME, configs.FirstOrDefault(x => x.Key == MWSUSERNAME).Value, appSettingsNode, xDoc);

                if (configs.Keys.Contains(MWSPASSWORD)) 
                    addKey(MWSPASSWORD, configs.FirstOrDefault(x => x.Key == MWSPASSWORD).Value, appSettingsNode, xDoc);

                // The file is saved only after every key is applied, so a failure partway leaves
                // it unchanged on disk.
                xDoc.Save(config);
            }
            catch (Exception ex) {
                // Every failure, such as a missing file or section, leaves Install as an
                // InvalidOperationException that keeps only the inner message text.
                throw new InvalidOperationException("Settings could not be added to config file: " + ex.Message);
            }
        }

        private void AddInformationToConfig2(string targetDirectory, string configurationFile, string datasource, string dbName, string uid, string pwd) {
            try {
                string config = Path.Combine(targetDirectory, configurationFile);
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(config);

                XmlNode appSettingsNode = xDoc.SelectSingleNode("//appSettings");

                if (appSettingsNode == null) {
                    throw new InvalidOperationException("appSettings section not found in config file.");
                }

                addKey(DEFAULT_PROVIDER, "0", appSettingsNode, xDoc);
                addKey(DATASOURCE, datasource, appSettingsNode, xDoc);
                addKey(DBNAME, dbName, appSettingsNode, xDoc);
                addKey(DBUSER, uid, appSettingsNode, xDoc);
                addKey(DBPASSWORD, pwd, appSettingsNode, xDoc);
                xDoc.Save(config);
            }
            catch (Exception ex) {
                throw new InvalidOperationException("Settings could not be added to config file: " + ex.Message);
            }
        }

        private void addKey(string key, string value, XmlNode node, XmlDocument xDoc) {
            XmlElement xKey = (XmlElement)node.SelectSingleNode(string.Format("//add[@key='{0}']", key));
            if (xKey != null) {
                xKey.SetAttribute("value", value);
            }
            else {
                xKey = xDoc.CreateElement("add");
                xKey.SetAttribute("key", key);
                xKey.SetAttribute("value", value);
                node.AppendChild(xKey);
            }
        }

        protected override void Dispose(bool disposing) {
            // The container exists once the constructor has called InitializeComponent, and it is
            // disposed only on an explicit Dispose, not during finalization.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }
    }
}
