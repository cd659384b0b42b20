/*
 * Runs the installer custom actions in process against files made in a fresh temp folder, then
 * reads back the session properties, the deferred data and the config files they write. Immediate
 * actions read the ini and fill session properties. Deferred ones get their input only through a
 * CustomActionData string, so the service test copies that string from one session into a new one
 * as the installer would. The helper statics of BaseCustomAction are cleared before each test so
 * that no session carries over.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using CustomActions = AccessControlWixCustomAction.CustomActions;
using ClientMugshotSetupAction;
using Meldaren.Common.WixBaseCustomAction;
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;

namespace AccessControl.Tests
{
    /// <summary>
    /// The installer custom actions of 012 through their entry points, over the Windows Installer and IIS stand-ins,
    /// and 003's Installer class. RunSetIniValues reads the security service address from the database through the
    /// SQL Server stand-in, which must be running (stubs/SqlServer/start.sh, port SQLSERVER_STANDIN_PORT, 14330).
    /// The actions build paths with backslashes, so these tests need MONO_IOMAP=all (as build.sh runs them).
    /// </summary>
    [TestClass]
    public class CustomActionTests
    {
        /// <summary>
        /// The per-test temp folder; every ini, config and install directory of a test lives under
        /// it and is removed afterwards.
        /// </summary>
        private string dir;

        /// <summary>
        /// Reads SQLSERVER_STANDIN_ followed by the name from the environment so that CI can set
        /// the port and login; otherwise the given default applies, such as 14330 for PORT.
        /// </summary>
        static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_" + name) ?? fallback;

        [TestInitialize]
        public void MakeFolder()
        {
            // The N format gives a Guid without hyphens, so each test gets its own folder and runs
            // can't collide.
            dir = Path.Combine(Path.GetTempPath(), "custom-action-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // the actions keep their helpers in statics, as within one msiexec process; each test is a new install
            BaseCustomAction.InstallerSession = null;
            BaseCustomAction.SecurityInstaller = null;
        }

        [TestCleanup]
        public void RemoveFolder()
        {
            // The variable is process-wide; clearing it keeps a later test from reading the host
            // config of this one, whose folder is deleted next.
            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", null);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Writes an installer ini with the given server, database prefix and ScriptInstaller flag.
        /// The password is stored encrypted with Simple256Aes, and the install folder points at www
        /// inside the temp folder.
        /// </summary>
        private string WriteIni(string server, string prefix, string scriptInstaller)
        {
            string ini = Path.Combine(dir, "AccessControlInstaller.ini");
            File.WriteAllText(ini, "[Database]\nDBServer=" + server + "\nDBPrefix=" + prefix + "\nDBIsSingleDatabase=False\nDBUser=" + Setting("LOGIN", "leisure")
                + "\nDBPassword=" + Crypto.Encryptor(Setting("LOGIN_PASSWORD", "leisure"), CryptoAlgorithmTypeEnum.Simple256Aes)
                + "\n[IIS]\nIISWebSite=Leisure\nIISAppPool=AccessControl\nIISWebDirAlias=Access\nIISRecycleTime=02:30\n[Installation]\nInstallWebDir="
                + Path.Combine(dir, "www") + "\n[Application]\nSecurityServiceURL=\nScriptInstaller=" + scriptInstaller + "\nAppId=Access\n");
            return ini;
        }

        [TestMethod]
        public void RunSetIniValues_ReadsTheIniBesideThePackage_IntoPropertiesAndDeferredData()
        {
            // Host and port joined by a comma, the SQL Server data source form; the same string
            // goes into the ini as DBServer.
            string server = "127.0.0.1," + Setting("PORT", "14330");
            using (var connection = new SqlConnection("Data Source=" + server + ";User ID=" + Setting("LOGIN", "leisure") + ";Password=" + Setting("LOGIN_PASSWORD", "leisure")))
            {
                connection.Open();
                // Creates the prefixed databases and a SystemConfiguration table whose HO row
                // holds the security service address. The ini's SecurityServiceURL is left empty,
                // so the action must take the address from here.
                new SqlCommand(@"CREATE DATABASE IF NOT EXISTS CaTest_System; CREATE DATABASE IF NOT EXISTS CaTest_Members;
                    CREATE OR REPLACE TABLE CaTest_Members.SystemConfiguration (id VARCHAR(50), SiteID VARCHAR(10), Val VARCHAR(255));
                    INSERT INTO CaTest_Members.SystemConfiguration VALUES ('UseStrongPassword', 'HO', '1'),
                        ('SecurityServiceURL', 'HO', 'http://127.0.0.1:18090/Services/AuthenticationService.svc');", connection).ExecuteNonQuery();
            }
            string ini = WriteIni(server, "CaTest", "1");
            string host = Path.Combine(dir, "applicationHost.config");
            // A minimal IIS host config: the site Leisure, which is the ini's IISWebSite, bound to
            // port 8081, which the action should report as IISWEBSITEPORT.
            File.WriteAllText(host, "<configuration><system.applicationHost><sites><site name=\"Leisure\" id=\"2\"><bindings>"
                + "<binding protocol=\"http\" bindingInformation=\"*:8081:\" /></bindings></site></sites></system.applicationHost></configuration>");
            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", host);
            var session = new Session();
            // OriginalDatabase is where the package lies; the ini the action reads is in the same
            // folder, here the temp folder.
            session["OriginalDatabase"] = Path.Combine(dir, "AccessControl.msi");
            session["ProductVersion"] = "2.1.0.0";

            Assert.AreEqual(ActionResult.Success, CustomActions.RunSetIniValues(session));

            // InstallWebDir plus IISWebDirAlias gives www/Access under the temp folder, which the
            // action must also create.
            string installPath = Path.Combine(dir, "www", "Access");
            Assert.IsTrue(Directory.Exists(installPath));
            Assert.AreEqual(installPath, session["ARPINSTALLLOCATION"]);
            Assert.AreEqual("http://127.0.0.1:18090/Services", session["SECURITYURL"]);
            Assert.AreEqual("8081", session["IISWEBSITEPORT"]);
            Assert.AreEqual("CaTest", session["DBPREFIX"]);
            // CustomActionData parses the semicolon-separated key=value pairs that the action
            // packed for its deferred step.
            var data = new CustomActionData(session["RUNSECURITYINSTALLERDATA"]);
            Assert.AreEqual(ini, data["INIFILEPATH"]);
            Assert.AreEqual("2.1.0.0", data["ProductVersion"]);
            Assert.AreEqual("02:30", data["IISRECYCLETIME"]);
            // Both deferred steps receive the same packed data.
            Assert.AreEqual(session["RUNSECURITYINSTALLERDATA"], session["RUNSETCONFIGVALUESDATA"]);
        }

        [TestMethod]
        public void RunPostInstallTasks_WritesTheWebServicesConfigFiles()
        {
            string ini = WriteIni("127.0.0.1,14330", "CaTest", "1");
            // Lays out an install folder with the Api and Web parts the action writes into, each
            // file starting from minimal content.
            string api = Path.Combine(dir, "Access", "Api");
            Directory.CreateDirectory(Path.Combine(api, "Configuration"));
            Directory.CreateDirectory(Path.Combine(api, "bin"));
            Directory.CreateDirectory(Path.Combine(dir, "Access", "Web"));
            File.WriteAllText(Path.Combine(api, "Configuration", "AccessControlConfig.config"), "<appSettings />");
            // Both endpoints start on an https address, and one names a BasicHttps binding
            // configuration. After the action they must follow SECURITYURL, which is http, and the
            // binding name loses its s.
            File.WriteAllText(Path.Combine(api, "Web.config"), "<configuration><system.serviceModel><client>"
                + "<endpoint address=\"https://127.0.0.1:9/Services/AuthenticationService.svc\" binding=\"basicHttpBinding\" bindingConfiguration=\"BasicHttpsBinding_IAuthenticationService\" contract=\"AuthenticationService.IAuthenticationService\" />"
                + "<endpoint address=\"https://127.0.0.1:9/Services/SecurityAdminService.svc\" binding=\"basicHttpBinding\" contract=\"SecurityAdminService.ISecurityAdminService\" />"
                + "</client></system.serviceModel></configuration>");
            // the web service's assembly, whose version goes to the web front end's config.json
            File.Copy(typeof(Meldaren.Install.SqlManager).Assembly.Location, Path.Combine(api, "bin", "AccessControl.dll"));
            // config.json starts with apiUrl only; the action must add version and keep apiUrl as
            // it was.
            File.WriteAllText(Path.Combine(dir, "Access", "Web", "config.json"), "{\"apiUrl\":\"../Api\"}");
            var session = new Session();
            session["INIFILEPATH"] = ini;
            session["ARPINSTALLLOCATION"] = Path.Combine(dir, "Access");
            session["SECURITYURL"] = "http://127.0.0.1:18090/Services";

            Assert.AreEqual(ActionResult.Success, CustomActions.RunPostInstallTasks(session));

            var config = new XmlDocument();
            config.Load(Path.Combine(api, "Configuration", "AccessControlConfig.config"));
            // Reads the value attribute of the add element with the given key. A missing key makes
            // the cast element null, and the call then throws, which fails the test.
            Func<string, string> setting = key => ((XmlElement)config.SelectSingleNode("/appSettings/add[@key='" + key + "']")).GetAttribute("value");
            Assert.AreEqual("127.0.0.1,14330", setting("datasource"));
            Assert.AreEqual("CaTest", setting("databasename"));
            // The config keeps the password encrypted; decrypting it with Simple256Aes, the
            // algorithm used for the ini, gives back the login password.
            Assert.AreEqual(Setting("LOGIN_PASSWORD", "leisure"), Crypto.Decryptor(setting("dbPassword"), CryptoAlgorithmTypeEnum.Simple256Aes));
            var web = new XmlDocument();
            web.Load(Path.Combine(api, "Web.config"));
            XmlNodeList endpoints = web.SelectNodes("//client/endpoint");
            Assert.AreEqual("http://127.0.0.1:18090/Services/AuthenticationService.svc", ((XmlElement)endpoints[0]).GetAttribute("address"));
            Assert.AreEqual("BasicHttpBinding_IAuthenticationService", ((XmlElement)endpoints[0]).GetAttribute("bindingConfiguration"));
            Assert.AreEqual("http://127.0.0.1:18090/Services/SecurityAdminService.svc", ((XmlElement)endpoints[1]).GetAttribute("address"));
            JObject json = JObject.Parse(File.ReadAllText(Path.Combine(dir, "Access", "Web", "config.json")));
            Assert.AreEqual("1.0.0.0", (string)json["version"]);
            Assert.AreEqual("../Api", (string)json["apiUrl"]);
        }

        [TestMethod]
        public void ServiceInstaller_IniValuesReachTheHardwareServicesConfig_ThroughTheDeferredData()
        {
            string installDir = Path.Combine(dir, "Access");
            File.WriteAllText(Path.Combine(dir, "AccessControlServiceInstaller.ini"), "[Installation]\nServiceName=ACHardware\nServiceDisplayName=AC Hardware\nInstallDir="
                + installDir + "\n[ExternalURL]\nWebApiUrl=http://127.0.0.1:8080/Access/Api\nCheckApiIsValidAtInstall=false\n[Config]\nSite=HO\n");
            // The hardware service's config starts with an empty Site setting only; the action
            // must fill it and add three more.
            string config = Path.Combine(installDir, "HardwareService", "AccessControlHardwareService.exe.config");
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, "<configuration><appSettings><add key=\"Site\" value=\"\" /></appSettings></configuration>");
            var immediate = new Session();
            immediate["OriginalDatabase"] = Path.Combine(dir, "AccessControlHardwareService.msi");
            immediate["ProductVersion"] = "2.1.0.0";

            // The immediate step reads AccessControlServiceInstaller.ini beside the package named
            // by OriginalDatabase and packs its values for the deferred step.
            Assert.AreEqual(ActionResult.Success, CustomActions.RunSetIniValuesForServiceInstaller(immediate));
            var deferred = new Session();
            // The new session gets only the packed string, as a deferred action would, so the
            // values can reach the config only through it.
            deferred["CustomActionData"] = immediate["RUNSETCONFIGVALUESFORSERVICEINSTALLERDATA"];
            // starting the service (net.exe) is a Windows step that is only logged when it fails
            Assert.AreEqual(ActionResult.Success, CustomActions.RunSetConfigValuesForServiceInstaller(deferred));

            var doc = new XmlDocument();
            doc.Load(config);
            Func<string, string> setting = key => ((XmlElement)doc.SelectSingleNode("//appSettings/add[@key='" + key + "']")).GetAttribute("value");
            // There are four settings: the existing Site, now HO from the ini's Config section,
            // plus WebApiUrl, ServiceName and ServiceDisplayName, with no second Site added.
            Assert.AreEqual(4, doc.SelectNodes("//appSettings/add").Count);
            Assert.AreEqual("http://127.0.0.1:8080/Access/Api", setting("WebApiUrl"));
            Assert.AreEqual("HO", setting("Site"));
            Assert.AreEqual("ACHardware", setting("ServiceName"));
            Assert.AreEqual("AC Hardware", setting("ServiceDisplayName"));
        }

        [TestMethod]
        public void RunSecurityInstaller_WithScriptInstallerNone_SkipsTheSecurityService()
        {
            string ini = WriteIni("127.0.0.1,14330", "CaTest", "0");
            var session = new Session();
            // nothing answers here: with ScriptInstaller 0 the service is never called
            session["CustomActionData"] = new CustomActionData("INIFILEPATH=" + ini + ";SECURITYURL=http://127.0.0.1:9/Services").ToString();

            Assert.AreEqual(ActionResult.Success, CustomActions.RunSecurityInstaller(session));
        }

        [TestMethod]
        public void MugshotSetup_WritesTheProgramsConfig_WithEncryptedServiceCredentials()
        {
            string config = Path.Combine(dir, "Meldaren.Leisure.ClientMugshot.exe.config");
            // The config starts with defaultImagePersistenceProvider at 1, which Install must set
            // to 0.
            File.WriteAllText(config, "<configuration><appSettings><add key=\"defaultImagePersistenceProvider\" value=\"1\" /></appSettings></configuration>");
            // Install reads its inputs from Context.Parameters, as an installer command line would
            // supply them.
            var installer = new ClientMugShotActions { Context = new InstallContext() };
            installer.Context.Parameters["targetdir"] = dir;
            installer.Context.Parameters["dbname"] = "CaTest";
            installer.Context.Parameters["datasource"] = "127.0.0.1,14330";
            installer.Context.Parameters["dbUser"] = "leisure";
            installer.Context.Parameters["dbPassword"] = "leisure";
            installer.Context.Parameters["scriptinstaller"] = "0";

            installer.Install(new Hashtable());

            var doc = new XmlDocument();
            doc.Load(config);
            Func<string, string> setting = key => ((XmlElement)doc.SelectSingleNode("//appSettings/add[@key='" + key + "']"))?.GetAttribute("value");
            Assert.AreEqual("0", setting("defaultImagePersistenceProvider"));
            Assert.AreEqual("ClientMugShot", setting("mwsapplicationid"));
            // The service user id is stored encrypted with AES, unlike the ini's password, which
            // uses Simple256Aes.
            Assert.AreEqual("ClientMugshotUser", Crypto.Decryptor(setting("mwsuserid"), CryptoAlgorithmTypeEnum.AES));
            // the database settings are written only when the setup runs the database scripts
            Assert.IsNull(setting("datasource"));
        }
    }
}
