using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;

namespace AccessControl.Tests
{
    /// <summary>
    /// The access-control web service (001) as its users reach it, for the tests of its jobs: AccessControl/start.sh
    /// runs it on two free ports (nginx + fastcgi-mono-server4, the SQL Server stand-in, the schema of Database/*.sql),
    /// the sample (Database/Sample/*.sql in name order, and seed-security.sh for the user hardware/hardware) is loaded
    /// once, and requests go over HTTP. Needs the security stand-in running (stubs/SecurityService/start.sh), as CI has it.
    /// </summary>
    [TestClass]
    public class AccessControlService
    {
        private static readonly object Gate = new object();
        private static string port, fastCgiPort;
        private static HttpClient client;

        /// <summary>The checkout's root: the test exe runs in AccessControl.Tests/bin[.slot]/Debug.</summary>
        internal static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));

        /// <summary>
        /// Sends a request to the running 001 (started on first use) with the sample user's headers (UserName,
        /// Password) unless <paramref name="user"/> is null, and an AuthenticationToken header when one is given; a body
        /// goes as JSON.
        /// </summary>
        internal static HttpResponseMessage Send(HttpMethod method, string path, string json = null,
            string user = "hardware", string password = "hardware", string token = null)
        {
            Start();
            var request = new HttpRequestMessage(method, path);
            request.Headers.Add("Accept", "application/json");
            if (user != null)
            {
                request.Headers.Add("UserName", user);
                request.Headers.Add("Password", password);
            }
            if (token != null) request.Headers.Add("AuthenticationToken", token);
            if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return client.SendAsync(request).Result;
        }

        /// <summary>Sends as <see cref="Send"/> does and gives the body of a 200 answer (any other status fails the test).</summary>
        internal static string Call(HttpMethod method, string path, string json = null)
        {
            HttpResponseMessage response = Send(method, path, json);
            string body = response.Content.ReadAsStringAsync().Result;
            Assert.AreEqual(HttpStatusCode.OK, response.StatusCode, path + ": " + body);
            return body;
        }

        /// <summary>A swipe as a turnstile posts it to POST /validate, and the answer (which must be a 200).</summary>
        internal static JObject Validate(string card, string entryPoint, string controllerType)
        {
            return JObject.Parse(Call(HttpMethod.Post, "validate",
                "{\"CardId\":\"" + card + "\",\"EntryPoint\":\"" + entryPoint + "\",\"ControllerType\":\"" + controllerType + "\"}"));
        }

        /// <summary>Runs a line of bash in the checkout's root, with the test ports; a failure fails the test.</summary>
        internal static string Bash(string command)
        {
            var start = new ProcessStartInfo("bash", "-c \"" + command.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")
            {
                WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            if (port != null)
            {
                start.EnvironmentVariables["ACCESSCONTROL_PORT"] = port;
                start.EnvironmentVariables["ACCESSCONTROL_FASTCGI_PORT"] = fastCgiPort;
            }
            using (Process process = Process.Start(start))
            {
                string error = null;
                process.ErrorDataReceived += (s, e) => { if (e.Data != null) error += e.Data + "\n"; };
                process.BeginErrorReadLine();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.AreEqual(0, process.ExitCode, command + "\n" + output + error);
                return output;
            }
        }

        /// <summary>Loads the sample again (Database/Sample/*.sql), for a test that needs it as it was.</summary>
        internal static void LoadSample()
        {
            Bash("for f in AccessControl/Database/Sample/*.sql; do mariadb AccessControl <\"$f\" || exit 1; done");
        }

        private static void Start()
        {
            lock (Gate)
            {
                if (client != null) return;
                port = FreePort();
                fastCgiPort = FreePort();
                Bash("bash AccessControl/start.sh");
                LoadSample();
                Bash("bash AccessControl/Database/Sample/seed-security.sh");
                client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port + "/"), Timeout = TimeSpan.FromMinutes(2) };
            }
        }

        private static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free.ToString();
        }

        [AssemblyCleanup]
        public static void Stop()
        {
            lock (Gate)
            {
                if (client == null) return;
                client.Dispose();
                client = null;
                Bash("bash AccessControl/stop.sh");
            }
        }
    }
}
