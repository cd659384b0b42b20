/*
 * Exercises the installer helpers, each test in its own temporary folder. The tests cover
 * splitting a SQL script into batches and creating a database on a server that does not answer.
 * They also cover rewriting database prefixes in procedure text and writing database settings into
 * a config file, from an ini file or from custom action data. The last test replaces an
 * application pool's recycle schedule in an applicationHost.config that the APPLICATIONHOST_CONFIG
 * environment variable points to. The nested SettingsHelper is how the tests reach members of
 * BaseCustomActionHelper.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using Meldaren.Common.Installer;
using Meldaren.Common.WixBaseCustomAction;
using Meldaren.Install;
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    /// <summary>
    /// The installer libraries: 013's script batches, 008's prefix rewrite, and 016's settings and IIS
    /// recycle time (IIS through the stubs/WebAdministration stand-in and its applicationHost.config).
    /// </summary>
    [TestClass]
    public class InstallerTests
    {
        /// <summary>
        /// Unique per test through a GUID, so leftover folders or other runs never share files.
        /// </summary>
        private string dir;

        [TestInitialize]
        public void MakeFolder()
        {
            dir = Path.Combine(Path.GetTempPath(), "installer-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
        }

        [TestCleanup]
        public void RemoveFolder()
        {
            // Cleared before the delete, so a failed delete still leaves no test pointing IIS
            // settings at this folder.
            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", null);
            Directory.Delete(dir, true);
        }

        [TestMethod]
        public void SqlInstaller_SplitsScriptOnGoLines_TrailingGoWithoutNewLineStays()
        {
            string nl = Environment.NewLine;
            // A null session is passed. The test relies on the split not touching it.
            var installer = new SqlInstaller((IInstallerSession)null, "Members");
            // The split is private and is reached by reflection. Renaming it leaves split null,
            // and Invoke then throws.
            MethodInfo split = typeof(SqlInstaller).GetMethod("GetSqlFromString", BindingFlags.NonPublic | BindingFlags.Instance);

            var batches = (string[])split.Invoke(installer, new object[] {
                "CREATE TABLE Visits (Id INT)" + nl + "GO" + nl + "INSERT Visits VALUES (1)" + nl + "go" + nl + nl + "SELECT 1" + nl + "GO" });

            // A line holding only GO, in any case, ends a batch. The separating newlines are not
            // kept, so the first two batches have no line breaks. The final GO has no newline
            // after it, so it stays inside the last batch. That batch also keeps the leading
            // newline from the blank line.
            CollectionAssert.AreEqual(new[] { "CREATE TABLE Visits (Id INT)", "INSERT Visits VALUES (1)", nl + "SELECT 1" + nl + "GO" }, batches);
        }

        [TestMethod]
        public void SqlInstaller_CreateDatabase_OnAServerThatDoesNotAnswer_ReportsTheServersError()
        {
            var session = new Session();
            // The host,port form points at port 1 on loopback, where no SQL Server is expected to
            // answer.
            session["SQLSERVER"] = "127.0.0.1,1";
            session["DBPREFIX"] = "Unreached";
            session["DBUSER"] = "leisure";
            // The password is stored encrypted, the same form the other tests give the installer.
            session["DBPASSWORD"] = Crypto.Encryptor("leisure", CryptoAlgorithmTypeEnum.Simple256Aes);
            var installer = new SqlInstaller(new InstallerSession(session), "Members");
            Exception error = null;
            bool alreadyExists;

            try { installer.CreateDatabase("Members", out alreadyExists); }
            catch (Exception ex) { error = ex; }

            // The SQL error must arrive wrapped, as the inner exception. error.ToString() supplies
            // the whole chain as the failure message. If nothing is thrown, error stays null and
            // the test fails on the dereference.
            Assert.IsInstanceOfType(error.InnerException, typeof(System.Data.SqlClient.SqlException), error.ToString());
        }

        [TestMethod]
        public void PrefixUpdater_RewritesKnownSuffixesOnly_AndCreateBecomesAlter()
        {
            // The constructor reads the suffix lists from SQL Server; the rewrite itself needs only these three.
            var updater = (PrefixUpdater)FormatterServices.GetUninitializedObject(typeof(PrefixUpdater));
            // No constructor has run, so every field the rewrite reads must be set here by its
            // private name.
            SetField(updater, "_oldPrefix", "OLD");
            SetField(updater, "_newPrefix", "NEW");
            // Suffixes are separated by "|".
            SetField(updater, "_allPossibleSuffixes", "Members|Shared");

            // Both database names are rewritten: OLD_Members and lowercase old_shared each take
            // the new prefix. The suffix keeps its own case, as in NEW_shared. 'OLD_Archive' is
            // left alone because Archive is not a listed suffix. The doubled space in "create
            // procedure" still becomes a single "ALTER".
            string procedure = "create  procedure dbo.GetMember AS SELECT * FROM OLD_Members.dbo.Member m JOIN old_shared.dbo.Sites s ON 1 = 1 WHERE m.Note <> 'OLD_Archive'";
            string updated = updater.ReplaceCreateWithAlter(updater.ReplaceAllOccurencesOfPrefix(procedure));

            Assert.AreEqual("ALTER procedure dbo.GetMember AS SELECT * FROM NEW_Members.dbo.Member m JOIN NEW_shared.dbo.Sites s ON 1 = 1 WHERE m.Note <> 'OLD_Archive'", updated);
        }

        [TestMethod]
        public void IniSettings_AreWrittenToConfig_WithPasswordEncryptedAgain()
        {
            // The semicolon checks that a separator character survives being written and read
            // back.
            string password = "s3cret;Pa55";
            string ini = Path.Combine(dir, "AccessControlInstaller.ini");
            // The ini has a comment line, spaces around "=", and a lowercase key. "true" comes out
            // as "True" in the config.
            File.WriteAllText(ini, "; installer settings\r\n[database]\r\nDBServer = 127.0.0.1,14330\r\nDBPrefix=Leisure\r\ndbuser=installer\r\n"
                + "DBPassword=" + Crypto.Encryptor(password, CryptoAlgorithmTypeEnum.Simple256Aes) + "\r\nDBIsSingleDatabase=true\r\n[Application]\r\nAppId=Access\r\n");
            string config = Path.Combine(dir, "AccessControlConfig.config");
            // The config starts with two keys.
            File.WriteAllText(config, "<configuration><appSettings><add key=\"datasource\" value=\"old-server\" /><add key=\"dbUser\" value=\"old-user\" /></appSettings></configuration>");

            var helper = new SettingsHelper();
            helper.WriteDatabaseSettings(ini, config);

            var doc = new XmlDocument();
            doc.Load(config);
            // A missing key makes the cast or GetAttribute throw, so each lookup also asserts that
            // the key exists.
            Func<string, string> setting = key => ((XmlElement)doc.SelectSingleNode("//appSettings/add[@key='" + key + "']")).GetAttribute("value");
            // Six keys in total means datasource and dbUser were overwritten in place, not added
            // twice. databasename, dbIsSingleDatabase, AppId and dbPassword are new.
            Assert.AreEqual(6, doc.SelectNodes("//appSettings/add").Count);
            Assert.AreEqual("127.0.0.1,14330", setting("datasource"));
            Assert.AreEqual("Leisure", setting("databasename"));
            Assert.AreEqual("True", setting("dbIsSingleDatabase"));
            Assert.AreEqual("installer", setting("dbUser"));
            Assert.AreEqual("Access", setting("AppId"));
            // Only the decrypted value is compared, since the stored text is ciphertext.
            Assert.AreEqual(password, Crypto.Decryptor(setting("dbPassword"), CryptoAlgorithmTypeEnum.Simple256Aes));
        }

        [TestMethod]
        public void DeferredSettings_FromCustomActionData_KeepSingleDatabaseFlag_AndDecryptCredentials()
        {
            var data = new CustomActionData();
            data.Add("DBPREFIX", "Leisure");
            data.Add("DBSERVER", "127.0.0.1,14330");
            // User and password are given encrypted. In the config the user comes out as plain
            // text, while the password stays encrypted.
            data.Add("DBUSER", Crypto.Encryptor("installer", CryptoAlgorithmTypeEnum.Simple256Aes));
            data.Add("DBPASSWORD", Crypto.Encryptor("pa;ss", CryptoAlgorithmTypeEnum.Simple256Aes));
            data.Add("DBISSINGLEDATABASE", "True");
            string config = Path.Combine(dir, "AccessControlConfig.config");
            File.WriteAllText(config, "<configuration><appSettings /></configuration>");

            // The data goes through ToString and is parsed again, as deferred actions receive it.
            // The ";" in the password checks that the escaping holds.
            new SettingsHelper().WriteDeferredDatabaseSettings(new CustomActionData(data.ToString()), config);

            var doc = new XmlDocument();
            doc.Load(config);
            Func<string, string> setting = key => ((XmlElement)doc.SelectSingleNode("//appSettings/add[@key='" + key + "']")).GetAttribute("value");
            Assert.AreEqual("True", setting("dbIsSingleDatabase"));
            Assert.AreEqual("installer", setting("dbUser"));
            Assert.AreEqual("pa;ss", Crypto.Decryptor(setting("dbPassword"), CryptoAlgorithmTypeEnum.Simple256Aes));
        }

        [TestMethod]
        public void IisRecycleTime_ReplacesThePoolsSchedule_WithOneTimeWithoutSeconds()
        {
            string host = Path.Combine(dir, "applicationHost.config");
            // Only AccessPool has a schedule, and it holds two times.
            File.WriteAllText(host, @"<configuration><system.applicationHost>
  <applicationPools>
    <add name=""DefaultAppPool"" />
    <add name=""AccessPool""><recycling><periodicRestart><schedule><add value=""01:00:00"" /><add value=""13:00:00"" /></schedule></periodicRestart></recycling></add>
  </applicationPools>
</system.applicationHost></configuration>");
            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", host);

            // 03:30:45 becomes one entry of 03:30:00. Both old times are removed and the seconds
            // are dropped. DefaultAppPool gains no recycling element.
            new SettingsHelper().SetRecycleTime(new CustomActionData("IISWEBAPPPOOL=AccessPool;IISRECYCLETIME=03:30:45"));

            var doc = new XmlDocument();
            doc.Load(host);
            XmlNodeList times = doc.SelectNodes("//applicationPools/add[@name='AccessPool']/recycling/periodicRestart/schedule/add");
            Assert.AreEqual(1, times.Count);
            Assert.AreEqual("03:30:00", ((XmlElement)times[0]).GetAttribute("value"));
            Assert.IsNull(doc.SelectSingleNode("//applicationPools/add[@name='DefaultAppPool']/recycling"));
        }

        /// <summary>
        /// An unknown field name makes GetField return null, and SetValue then throws.
        /// </summary>
        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>
        /// The custom actions reach these through their own helper derived from BaseCustomActionHelper, as 012 does.
        /// </summary>
        private class SettingsHelper : BaseCustomActionHelper
        {
            public void WriteDatabaseSettings(string iniFilePath, string configFilePath)
            {
                // The ini values are loaded first, and the config write below uses them.
                FillConfigValues(iniFilePath);
                // The null session means the values come from the ini, not from an installer
                // session.
                AddDatabaseInformationToConfig((IInstallerSession)null, configFilePath);
            }

            public void WriteDeferredDatabaseSettings(CustomActionData data, string configFilePath)
            {
                // Same order as the ini path, with the custom action data as the source.
                FillConfigValuesFromCustomAction(data);
                AddDatabaseInformationToConfig(data, configFilePath);
            }

            public void SetRecycleTime(CustomActionData data)
            {
                SetIisRecycleTime(data);
            }
        }
    }
}
