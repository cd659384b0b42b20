/*
 * Saves a drawn 320×240 frame through ImageSaveManager.SavePicture to each SaveLocation and checks
 * that the stored bytes decode as a JPEG of that size. Each test gets a fresh temporary folder.
 * That folder is the file target, and also the picture folder of a PictureService started on a
 * free loopback port. The database case loads the GCUSP_CreateMemberPicture script and reads the
 * stored blob back.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ClientMugshot.BL;
using MemberWebServiceStandIn;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    /// <summary>
    /// 002's ImageSaveManager with each save method, handed a 320-px frame as the mugshot form hands it:
    /// to a folder, to the member web service (its stand-in, stubs/MemberWebService, started here) and to
    /// the database (through the SQL Server stand-in, which must be running: stubs/SqlServer/start.sh).
    /// </summary>
    [TestClass]
    public class MugshotTests
    {
        private string dir;

        [TestInitialize]
        public void MakeFolder()
        {
            dir = Path.Combine(Path.GetTempPath(), "mugshot-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
        }

        [TestCleanup]
        public void RemoveFolder()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Draws a filled background and an ellipse so the encoder gets real content. The caller
        /// owns the bitmap and disposes it.
        /// </summary>
        private static Bitmap Frame()
        {
            var frame = new Bitmap(320, 240);
            using (Graphics g = Graphics.FromImage(frame))
            {
                g.Clear(Color.SteelBlue);
                g.FillEllipse(Brushes.Bisque, 110, 40, 100, 130);
            }
            return frame;
        }

        /// <summary>
        /// 0xFF 0xD8 is the JPEG start-of-image marker. Decoding then confirms the width and height
        /// survived the save. A picture shorter than two bytes throws IndexOutOfRangeException
        /// here.
        /// </summary>
        private static void AssertJpeg320(byte[] picture)
        {
            CollectionAssert.AreEqual(new byte[] { 0xFF, 0xD8 }, new[] { picture[0], picture[1] });
            using (var image = Image.FromStream(new MemoryStream(picture)))
            {
                Assert.AreEqual(320, image.Width);
                Assert.AreEqual(240, image.Height);
            }
        }

        [TestMethod]
        public void FileSave_WritesTheMembersJpegInTheFolder()
        {
            // With SaveLocation.File the picture is expected at Path/MemberID.jpg, here 1234.jpg
            // in the test folder.
            var config = new MugshotConfig { SaveLocation = SaveLocation.File, Path = dir, MemberID = 1234 };

            using (Bitmap frame = Frame())
                Assert.IsTrue(new ImageSaveManager().SavePicture(frame, config));

            AssertJpeg320(File.ReadAllBytes(Path.Combine(dir, "1234.jpg")));
        }

        /// <summary>
        /// Port 0 lets the OS pick a free loopback port, which is released and handed to
        /// PictureService. The service listens at the root URL, while the client is given the asmx
        /// path under it.
        /// </summary>
        private static PictureService StartMemberWebService(string folder, out string url)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The service is built with the user, password and app name that the accepted config
            // below sends, and it keeps pictures in the given folder.
            var service = new PictureService("http://127.0.0.1:" + port + "/", folder, "ClientMugshotUser", "mws-secret", "ClientMugShot");
            service.Start();
            url = "http://127.0.0.1:" + port + "/MemberWebService/Members.asmx";
            return service;
        }

        [TestMethod]
        public void MwsSave_SendsThePictureForTheMember_AWrongPasswordSavesNothing()
        {
            string url;
            PictureService service = StartMemberWebService(dir, out url);
            try
            {
                var config = new MugshotConfig
                {
                    SaveLocation = SaveLocation.MWS, MemberID = 4321, MwsUrl = url,
                    MwsUserId = "ClientMugshotUser", MwsPassword = "mws-secret", MwsAppName = "ClientMugShot"
                };
                using (Bitmap frame = Frame())
                {
                    Assert.IsTrue(new ImageSaveManager().SavePicture(frame, config));
                    AssertJpeg320(File.ReadAllBytes(service.PicturePath(4321)));

                    // A new member id is paired with a wrong password, so SavePicture returns
                    // false and no file for 4322 appears.
                    config.MemberID = 4322;
                    config.MwsPassword = "guess";
                    Assert.IsFalse(new ImageSaveManager().SavePicture(frame, config));
                    Assert.IsFalse(File.Exists(service.PicturePath(4322)));
                }
            }
            finally
            {
                // Stopping in finally frees the listener's port even when an assertion fails.
                service.Stop();
            }
        }

        [TestMethod]
        public void DatabaseSave_StoresThePictureThroughTheMemberPictureProcedure()
        {
            // Server, login and password use the same environment variables and defaults as the
            // installer tests.
            string server = "127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT") ?? "14330");
            string login = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_LOGIN") ?? "leisure";
            string password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_LOGIN_PASSWORD") ?? "leisure";
            string connection = "Data Source=" + server + ";User ID=" + login + ";Password=" + password;
            using (var sql = new SqlConnection(connection))
            {
                sql.Open();
                // Makes sure MugshotTry_Pictures exists, selects it with USE and drops any
                // MemberPictures table left from an earlier run. The procedure script then runs on
                // the same connection, so it lands in that database.
                new SqlCommand("CREATE DATABASE IF NOT EXISTS MugshotTry_Pictures; USE MugshotTry_Pictures; DROP TABLE IF EXISTS MemberPictures;", sql).ExecuteNonQuery();
                new SqlCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GCUSP_CreateMemberPicture.sql")), sql).ExecuteNonQuery();
            }
            // DatabaseName is just MugshotTry, while the blob is read back from
            // MugshotTry_Pictures, so the save is expected to go to the _Pictures database.
            var config = new MugshotConfig
            {
                SaveLocation = SaveLocation.Database, MemberID = 5150, DatabaseName = "MugshotTry", ServerName = server,
                DbUserId = login, DbPassword = password
            };

            using (Bitmap frame = Frame())
                Assert.IsTrue(new ImageSaveManager().SavePicture(frame, config));

            using (var sql = new SqlConnection(connection + ";Initial Catalog=MugshotTry_Pictures"))
            {
                sql.Open();
                // ExecuteScalar returns the Picture of the first matching row. If nothing was
                // saved for 5150, it returns null and AssertJpeg320 fails when indexing it.
                var picture = (byte[])new SqlCommand("SELECT Picture FROM MemberPictures WHERE MemberID = 5150", sql).ExecuteScalar();
                AssertJpeg320(picture);
            }
        }
    }
}
