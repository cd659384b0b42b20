/*
 * Runs the installer's database custom action twice against SQL Server and checks the databases it
 * leaves behind. The test builds a temporary install folder that holds a copy of the SQL payload
 * and an ini file. It creates the System database by hand. It then calls RunInstallDatabase
 * through a Session whose CustomActionData names the ini, the folder and the product version.
 * Every check goes through Sql, which opens a fresh connection for each query and returns the
 * first column of the first row.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using CustomActions = AccessControlWixCustomAction.CustomActions;
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    /// <summary>
    /// The access-control installer's database job (012 RunInstallDatabase) with its script payload (the SQL folder
    /// beside 012) on the SQL Server stand-in, which must be running (stubs/SqlServer/start.sh, SQLSERVER_STANDIN_PORT).
    /// The action builds paths with backslashes, so this needs MONO_IOMAP=all (as build.sh runs the tests).
    /// </summary>
    [TestClass]
    public class InstallerDatabaseTests
    {
        /// <summary>
        /// Each setting falls back to a fixed value when its environment variable is unset. The
        /// "host,port" form is how a SqlClient data source names a port.
        /// </summary>
        static readonly string Server = "127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT") ?? "14330");
        static readonly string Login = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_LOGIN") ?? "leisure";
        static readonly string Password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_LOGIN_PASSWORD") ?? "leisure";

        /// <summary>
        /// Each call opens and disposes its own connection, so statements never share session
        /// state. An empty database name leaves Initial Catalog blank. ExecuteScalar returns null
        /// when the statement yields no rows.
        /// </summary>
        static object Sql(string database, string sql)
        {
            using (var connection = new SqlConnection("Data Source=" + Server + ";Initial Catalog=" + database + ";User ID=" + Login + ";Password=" + Password))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        [TestMethod]
        public void RunInstallDatabase_OnANewPrefix_MakesItsDatabases_AndAgainAtTheSameVersionRunsNoCoreScript()
        {
            string dir = Path.Combine(Path.GetTempPath(), "installer-database-tests-" + Guid.NewGuid().ToString("N"));
            string payload = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQL");
            // The folder passed as ARPINSTALLLOCATION gets an Api/SQL subfolder holding a copy of
            // every payload script.
            Directory.CreateDirectory(Path.Combine(dir, "Api", "SQL"));
            foreach (string script in Directory.GetFiles(payload))
                File.Copy(script, Path.Combine(dir, "Api", "SQL", Path.GetFileName(script)));
            string ini = Path.Combine(dir, "AccessControlInstaller.ini");
            // The ini holds the password encrypted with Simple256Aes rather than in plain text.
            // DBIsSingleDatabase=False with the IdbTest prefix gives the separate Members, System,
            // Shared and Pictures databases that the checks below query by name.
            File.WriteAllText(ini, "[Database]\nDBServer=" + Server + "\nDBPrefix=IdbTest\nDBIsSingleDatabase=False\nDBUser=" + Login + "\nDBPassword="
                + Crypto.Encryptor(Password, CryptoAlgorithmTypeEnum.Simple256Aes) + "\n[Application]\nScriptInstaller=1\nAppId=Access\n");
            // an installed system: its Members and System databases, the System one with its configuration table
            Sql("", "DROP DATABASE IF EXISTS IdbTest_Members; DROP DATABASE IF EXISTS IdbTest_System; DROP DATABASE IF EXISTS IdbTest_Shared;"
                + " DROP DATABASE IF EXISTS IdbTest_Pictures; CREATE DATABASE IdbTest_Members; CREATE DATABASE IdbTest_System;");
            // Only System gets its tables up front, so what the checks find in Shared, Pictures
            // and Members was made by the action.
            Sql("IdbTest_System", File.ReadAllText(Path.Combine(payload, "Core_System_Tables.sql")));
            var session = new Session();
            // CustomActionData packs the semicolon-separated key=value pairs into the single
            // string a deferred action reads from the session.
            session["CustomActionData"] = new CustomActionData("ProductVersion=2.1.0.0;INIFILEPATH=" + ini + ";ARPINSTALLLOCATION=" + dir).ToString();

            Assert.AreEqual(ActionResult.Success, CustomActions.RunInstallDatabase(session));

            Assert.AreEqual("2.1.0.0", Sql("IdbTest_Shared", "SELECT VersionNumber FROM Versions WHERE AppName = 'Access'"));
            Assert.AreEqual("1.0.0.0", Sql("IdbTest_System", "SELECT Val FROM SystemConfiguration WHERE ID = 'CoreVersion'"));
            const string pictureProcedure = "SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = 'IdbTest_Pictures' AND ROUTINE_NAME = 'GCUSP_CreateMemberPicture'";
            // ROUTINE_SCHEMA is compared with the database name, so each count is 1 when the
            // procedure exists there and 0 when it doesn't. Convert.ToInt64 accepts whichever
            // integer type the server returns for COUNT(*).
            Assert.AreEqual(1L, Convert.ToInt64(Sql("", pictureProcedure)));
            Assert.AreEqual(1L, Convert.ToInt64(Sql("", "SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = 'IdbTest_Members' AND ROUTINE_NAME = 'ACUSP_GetConfigProperty'")));

            // the Core scripts of the version the database holds run again only with ScriptInstaller=2
            Sql("IdbTest_Pictures", "DROP PROCEDURE GCUSP_CreateMemberPicture");
            // The second run reuses the session, and so the same version. The procedure was
            // dropped just before, so a count of 0 afterwards shows the Core script that creates
            // it did not run again.
            Assert.AreEqual(ActionResult.Success, CustomActions.RunInstallDatabase(session));
            Assert.AreEqual(0L, Convert.ToInt64(Sql("", pictureProcedure)));
            // The folder is deleted only when every assertion passes. The IdbTest databases stay
            // and are dropped at the start of the next run.
            Directory.Delete(dir, true);
        }
    }
}
