using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using AccessControlHardwareService.Devices;
using AccessControlHardwareService.Helpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;
using Board = DoorBoard.DoorBoard;
using Gat = GatService.GatService;

namespace AccessControl.Tests
{
    /// <summary>
    /// The two jobs of the hardware service (011): the serial door boards (CRC) and the readers behind the GAT
    /// service (Pelnorex), each against its stand-in in stubs/ and a stand-in of 001's answers on 127.0.0.1.
    /// </summary>
    [TestClass]
    public class HardwareServiceTests
    {
        // A pseudo-terminal has no modem lines; as 011's start.sh does with a Mono config, Mono's set_signal
        // (DTR, RTS) is pointed at an ioctl that a terminal answers.
        [DllImport("__Internal")]
        private static extern void mono_dllmap_insert(IntPtr image, string dll, string func, string tdll, string tfunc);

        private static string configFile;
        private static AppDomain serviceDomain;
        private static Jobs jobs;
        private static string webApiUrl;

        /// <summary>
        /// The service reads its settings from its exe's config, so its jobs run in a domain of their own with
        /// a config file that points them at the stand-in of 001.
        /// </summary>
        [ClassInitialize]
        public static void StartServiceDomain(TestContext context)
        {
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libMonoPosixHelper.so", "get_bytes_in_buffer");
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            webApiUrl = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            configFile = Path.Combine(Path.GetTempPath(), "hardware-service-tests-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(configFile, "<configuration><appSettings><add key=\"WebApiUrl\" value=\"" + webApiUrl
                + "\" /><add key=\"InvokePelnorex\" value=\"true\" /></appSettings></configuration>");
            serviceDomain = AppDomain.CreateDomain("HardwareService", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile });
            jobs = (Jobs)serviceDomain.CreateInstanceAndUnwrap(typeof(Jobs).Assembly.FullName, typeof(Jobs).FullName);
        }

        [ClassCleanup]
        public static void EndServiceDomain()
        {
            try { AppDomain.Unload(serviceDomain); }
            catch (CannotUnloadAppDomainException) { }
            File.Delete(configFile);
        }

        /// <summary>The service's two jobs, in the service's domain, signed in as 001's stand-in expects.</summary>
        private sealed class Jobs : MarshalByRefObject
        {
            private CRC crc;
            private Pelnorex pelnorex;

            public void Start(bool serial)
            {
                WebServiceHelper web = new WebServiceHelper("hardware", "secret", "7");
                if (serial)
                    (crc = new CRC(web, "Tests")).Start();
                else
                    (pelnorex = new Pelnorex(web, "Tests")).Start();
            }

            /// <summary>As the service's OnPause and OnContinue.</summary>
            public void Pause()
            {
                crc.Stop();
                pelnorex.Stop();
            }

            public void Continue()
            {
                crc.Continue();
                pelnorex.Continue();
            }

            public void Stop()
            {
                crc?.Stop();
                pelnorex?.Stop();
                crc = null;
                pelnorex = null;
            }
        }

        // A swipe line "R<board>:<card>" from a board polled through the port 001 names becomes POST validate with
        // the card, the entry point $<prefix>:<board>:<site> and the controller type; an open answer sends the
        // door its time in tenths of a second. The board's version answer gives a heartbeat for its entry point.
        [TestMethod]
        public void Crc_SwipeIsValidatedOn001AndAnOpenAnswerOpensTheDoor()
        {
            using (Web001 web = new Web001())
            using (Board board = new Board("COM29", 1, "2.04"))
            {
                web.Answers["getconfiguration/comports"] = "{\"ComPorts\":[{\"Port\":29,\"BaudRate\":9600,\"Databits\":8,\"DevicePrefix\":3,"
                    + "\"DeviceType\":\"KwikAccessBT140\",\"Handshaking\":\"None\",\"Parity\":\"None\",\"Stopbits\":1,\"BoardCount\":1}]}";
                web.Answers["validate"] = "{\"CardId\":\"12345\",\"OpenDoor\":true,\"DoorOpenTime\":2.5,\"EntryPoint\":\"$3:1:7\","
                    + "\"FullName\":\"Pat Member\",\"Reason\":\"Valid\",\"Message\":\"Welcome\",\"MessageTimeout\":0}";
                BlockingCollection<string> commands = new BlockingCollection<string>();
                board.CommandReceived += (command, meaning) => commands.Add(command);
                jobs.Start(true);
                try
                {
                    JObject heartbeat = web.Next("monitor/heartbeat");
                    CollectionAssert.AreEqual(new[] { "$3:1:7" }, heartbeat["EntryPoints"].Select(e => (string)e).ToArray());

                    board.Swipe(1, "12345");

                    JObject validate = web.Next("validate");
                    Assert.AreEqual("12345", (string)validate["CardId"]);
                    Assert.AreEqual("$3:1:7", (string)validate["EntryPoint"]);
                    Assert.AreEqual("ASP", (string)validate["ControllerType"]);
                    string door = null;
                    while (commands.TryTake(out door, 5000) && !door.StartsWith("G")) { }
                    Assert.AreEqual("G1:025", door);
                }
                finally
                {
                    jobs.Stop();
                }
            }
        }

        // The service logs in to the GAT service 001 names, adds the site's reader, and a card event from it
        // becomes POST validate with the reader's entry point; a refusal goes back to the reader as a deny.
        [TestMethod]
        public void Pelnorex_CardEventIsValidatedOn001AndARefusalDeniesTheReader()
        {
            using (Web001 web = new Web001())
            using (Gat gat = new Gat(0))
            {
                web.Answers["getconfiguration/pelnorexconfig"] = "{\"ServiceAddress\":\"127.0.0.1:" + gat.Port
                    + "\",\"EntryPoints\":[{\"Id\":\"12\",\"Address\":\"127.0.0.1:7101\"}]}";
                web.Answers["validate"] = "{\"CardId\":\"778899\",\"OpenDoor\":false,\"DoorOpenTime\":0,\"EntryPoint\":\"12\","
                    + "\"FullName\":\"Pat Member\",\"Reason\":\"Expired\",\"Message\":\"See reception\",\"MessageTimeout\":0}";
                BlockingCollection<string> answers = new BlockingCollection<string>();
                gat.Answered += (reader, card, allowed, text) => answers.Add(reader + " " + card + " " + allowed + " " + text);
                jobs.Start(false);
                try
                {
                    for (int i = 0; i < 50 && gat.StartedReaders.Length == 0; i++)
                        Thread.Sleep(100);
                    CollectionAssert.AreEqual(new[] { "PelnorexReader1" }, gat.StartedReaders);

                    Assert.IsTrue(gat.Swipe(null, "778899"));

                    JObject validate = web.Next("validate");
                    Assert.AreEqual("778899", (string)validate["CardId"]);
                    Assert.AreEqual("12", (string)validate["EntryPoint"]);
                    Assert.AreEqual("Pelnorex", (string)validate["ControllerType"]);
                    string answer;
                    Assert.IsTrue(answers.TryTake(out answer, 5000));
                    Assert.AreEqual("PelnorexReader1 778899 False See reception", answer);
                }
                finally
                {
                    jobs.Stop();
                }
            }
        }

        // Pause closes the board's port and the GAT connection; continue opens the port again and logs in to the
        // GAT service afresh, so a swipe at either after it is validated and opens.
        [TestMethod]
        public void PauseAndContinue_SwipesAfterContinueAreValidatedAndOpen()
        {
            using (Web001 web = new Web001())
            using (Board board = new Board("COM28", 1, "2.04"))
            using (Gat gat = new Gat(0))
            {
                web.Answers["getconfiguration/comports"] = "{\"ComPorts\":[{\"Port\":28,\"BaudRate\":9600,\"Databits\":8,\"DevicePrefix\":3,"
                    + "\"DeviceType\":\"KwikAccessBT140\",\"Handshaking\":\"None\",\"Parity\":\"None\",\"Stopbits\":1,\"BoardCount\":1}]}";
                web.Answers["getconfiguration/pelnorexconfig"] = "{\"ServiceAddress\":\"127.0.0.1:" + gat.Port
                    + "\",\"EntryPoints\":[{\"Id\":\"12\",\"Address\":\"127.0.0.1:7101\"}]}";
                web.Answers["validate"] = "{\"CardId\":\"12345\",\"OpenDoor\":true,\"DoorOpenTime\":3,\"EntryPoint\":\"$3:1:7\","
                    + "\"FullName\":\"Pat Member\",\"Reason\":\"Valid\",\"Message\":\"Welcome\",\"MessageTimeout\":0}";
                BlockingCollection<string> commands = new BlockingCollection<string>();
                board.CommandReceived += (command, meaning) => commands.Add(command);
                BlockingCollection<string> answers = new BlockingCollection<string>();
                gat.Answered += (reader, card, allowed, text) => answers.Add(card + " " + allowed);
                ManualResetEventSlim gone = new ManualResetEventSlim();
                gat.Shown += line => { if (line.EndsWith(" gone")) gone.Set(); };
                jobs.Start(true);
                jobs.Start(false);
                try
                {
                    jobs.Pause();
                    Assert.IsTrue(gone.Wait(5000), "the GAT connection stays open");
                    jobs.Continue();
                    for (int i = 0; i < 50 && gat.StartedReaders.Length == 0; i++)
                        Thread.Sleep(100);

                    board.Swipe(1, "12345");
                    Assert.AreEqual("ASP", (string)web.Next("validate")["ControllerType"]);
                    string door = null;
                    while (commands.TryTake(out door, 5000) && !door.StartsWith("G")) { }
                    Assert.AreEqual("G1:030", door);

                    Assert.IsTrue(gat.Swipe(null, "12345"));
                    Assert.AreEqual("Pelnorex", (string)web.Next("validate")["ControllerType"]);
                    string answer;
                    Assert.IsTrue(answers.TryTake(out answer, 5000));
                    Assert.AreEqual("12345 True", answer);
                }
                finally
                {
                    jobs.Stop();
                }
            }
        }

        /// <summary>
        /// 001's answers for the routes the service calls (path without the query, lower case), on 127.0.0.1;
        /// each POST body is kept, and only calls with the service's credentials are answered.
        /// </summary>
        private sealed class Web001 : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly BlockingCollection<KeyValuePair<string, JObject>> posts = new BlockingCollection<KeyValuePair<string, JObject>>();
            public readonly ConcurrentDictionary<string, string> Answers = new ConcurrentDictionary<string, string>();

            public Web001()
            {
                listener.Prefixes.Add(webApiUrl);
                listener.Start();
                Answers["version"] = "{\"Version\":\"1.0.0.0\"}";
                Answers["monitor/heartbeat"] = "\"OK\"";
                new Thread(Serve) { IsBackground = true }.Start();
            }

            /// <summary>The next POST body, skipping those to other paths.</summary>
            public JObject Next(string path)
            {
                KeyValuePair<string, JObject> post;
                while (posts.TryTake(out post, 5000))
                {
                    if (post.Key == path)
                        return post.Value;
                }
                throw new AssertFailedException("no POST " + path);
            }

            private void Serve()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    string path = context.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
                    string answer = null;
                    bool signedIn = context.Request.Headers["Username"] == "hardware" && context.Request.Headers["Password"] == "secret";
                    if (context.Request.HttpMethod == "POST")
                    {
                        using (StreamReader reader = new StreamReader(context.Request.InputStream))
                            posts.Add(new KeyValuePair<string, JObject>(path, JObject.Parse(reader.ReadToEnd())));
                    }
                    context.Response.StatusCode = !signedIn ? 401 : Answers.TryGetValue(path, out answer) ? 200 : 404;
                    byte[] body = Encoding.UTF8.GetBytes(answer ?? "{}");
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                listener.Close();
            }
        }
    }
}
