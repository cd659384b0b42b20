// GAT service stand-in: the GAT reader service (GAT.Connect / GATDirect) that the hardware service (011, its
// Pelnorex job, through 017's JsonManager) logs in to can't be had here, so this plays it on 127.0.0.1. It speaks
// what 017 speaks: JSON between STX (0x02) and ETX (0x03) over TCP. It takes the log-in (AuthenticationRequestA
// is answered with a token encrypted the way 017 decrypts it; AuthenticationRequestB must bring it back in
// plain), the client name, registers the readers that DC_AddFunlineDeviceRequest names and starts them
// (FL_StartRequest), sends a card event (FL_CardIdentificationRequest) for a card that its user types and shows
// the allow or deny (FL_CardIdentificationResponse) that comes back, and answers locker-info requests (no locker)
// and DC_TerminateAllDevicesRequest.
// Usage: mono GatService.exe [port, default GAT_STANDIN_PORT or 7100]; then type "<card>" (first reader) or
// "<reader> <card>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GatService
{
    public class GatService : IDisposable
    {
        private readonly TcpListener listener;
        private readonly object gate = new object();
        private Socket client;
        private string token;
        private bool loggedIn;
        private readonly List<string> readers = new List<string>();
        private readonly Dictionary<Guid, string> cardEvents = new Dictionary<Guid, string>();

        /// <summary>What happened, for the user: a line per message in or out.</summary>
        public event Action<string> Shown;
        /// <summary>The answer to a card event: reader, card, allowed, text.</summary>
        public event Action<string, string, bool, string> Answered;

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public string[] StartedReaders { get { lock (gate) return readers.ToArray(); } }

        public GatService(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "GatService" }.Start();
        }

        /// <summary>
        /// Sends a card event from a started reader (the first when none is named); false when there is none.
        /// </summary>
        public bool Swipe(string reader, string card)
        {
            Guid id = Guid.NewGuid();
            lock (gate)
            {
                reader = reader ?? readers.FirstOrDefault();
                if (client == null || reader == null || !readers.Contains(reader))
                    return false;
                cardEvents[id] = reader + " " + card;
            }
            Send(new JObject
            {
                ["Caption"] = "FL_CardIdentificationRequest",
                ["Id"] = id.ToString(),
                ["UniqueDeviceId"] = reader,
                ["IsNotification"] = false,
                ["IsResponse"] = false,
                ["Parameters"] = new JObject { ["CardNumber"] = card }
            });
            return true;
        }

        private void Accept()
        {
            while (true)
            {
                Socket socket;
                try { socket = listener.AcceptSocket(); }
                catch (Exception) { return; }
                lock (gate)
                {
                    client = socket;
                    loggedIn = false;
                    token = null;
                    readers.Clear();
                }
                Show("client connected from " + socket.RemoteEndPoint);
                Serve(socket);
                Show("client gone");
            }
        }

        private void Serve(Socket socket)
        {
            byte[] buffer = new byte[4096];
            List<byte> pending = new List<byte>();
            while (true)
            {
                int count;
                try { count = socket.Receive(buffer); }
                catch (Exception) { count = 0; }
                if (count == 0)
                {
                    lock (gate) if (client == socket) client = null;
                    socket.Close();
                    return;
                }
                pending.AddRange(buffer.Take(count));
                int end;
                while ((end = pending.IndexOf(0x03)) >= 0)
                {
                    int start = pending.IndexOf(0x02);
                    if (start >= 0 && start < end)
                        Handle(Encoding.UTF8.GetString(pending.GetRange(start + 1, end - start - 1).ToArray()));
                    pending.RemoveRange(0, end + 1);
                }
            }
        }

        private void Handle(string text)
        {
            JObject message;
            try { message = JObject.Parse(text); }
            catch (JsonException) { Show("not JSON: " + text); return; }
            string caption = (string)message["Caption"];
            string device = (string)message["UniqueDeviceId"];
            switch (caption)
            {
                case "AuthenticationRequestA":
                    token = Guid.NewGuid().ToString("N");
                    Show("log-in asked, token sent");
                    Reply(message, new JObject { ["Caption"] = "AuthenticationResponseA", ["AuthenticationString"] = Encrypt(token) });
                    break;
                case "AuthenticationRequestB":
                    loggedIn = token != null && (string)message["AuthenticationString"] == token;
                    Show(loggedIn ? "logged in" : "log-in refused: the token did not come back");
                    Reply(message, new JObject { ["Caption"] = "AuthenticationResponseB", ["LoggedIn"] = loggedIn });
                    break;
                case "DC_SetClientNameRequest":
                    Show("client name " + message["Parameters"]?["name"]);
                    Reply(message, Status("DC_SetClientNameResponse", loggedIn));
                    break;
                case "DC_AddFunlineDeviceRequest":
                    JToken p = message["Parameters"];
                    Show("reader " + device + " registered at " + p?["remoteLocation"] + ":" + p?["tcpPort"] + (loggedIn ? "" : " REFUSED: not logged in"));
                    JObject added = Status("DC_AddFunlineDeviceResponse", loggedIn);
                    added["UniqueDeviceId"] = device;
                    Reply(message, added);
                    break;
                case "FL_StartRequest":
                    bool known = loggedIn && device != null;
                    if (known) lock (gate) if (!readers.Contains(device)) readers.Add(device);
                    Show("reader " + device + (known ? " started, ready for cards" : " not started"));
                    JObject started = Status("FL_StartResponse", known);
                    started["UniqueDeviceId"] = device;
                    Reply(message, started);
                    break;
                case "FL_CardIdentificationResponse":
                    Guid id;
                    Guid.TryParse((string)message["RequestId"] ?? (string)message["Id"], out id);
                    string swipe;
                    lock (gate) { cardEvents.TryGetValue(id, out swipe); cardEvents.Remove(id); }
                    bool allowed = (bool?)message["Parameters"]?["IsAuthorized"] ?? false;
                    string texts = (string)message["Parameters"]?["Texts"];
                    Show((allowed ? "ALLOW " : "DENY ") + (swipe ?? "(unknown card event " + id + ")") + ": " + texts);
                    string[] parts = (swipe ?? " ").Split(' ');
                    Answered?.Invoke(parts[0], parts[1], allowed, texts);
                    break;
                case "CR_GetLockerInfoRequest":
                    Show("locker info asked for " + device + ": no locker");
                    Reply(message, new JObject { ["Caption"] = "CR_GetLockerInfoResponse", ["UniqueDeviceId"] = device, ["Parameters"] = new JObject { ["LockerOneNumber"] = 0 } });
                    break;
                case "DC_TerminateAllDevicesRequest":
                    lock (gate) readers.Clear();
                    Show("all readers stopped");
                    Reply(message, Status("DC_TerminateAllDevicesResponse", true));
                    break;
                default:
                    Show("not handled: " + text);
                    break;
            }
        }

        private static JObject Status(string caption, bool successful)
        {
            return new JObject { ["Caption"] = caption, ["RequestStatus"] = new JObject { ["Successful"] = successful } };
        }

        private void Reply(JObject request, JObject response)
        {
            response["Id"] = Guid.NewGuid().ToString();
            response["RequestId"] = request["Id"];
            response["IsResponse"] = true;
            Send(response);
        }

        private void Send(JObject message)
        {
            byte[] payload = Encoding.UTF8.GetBytes(message.ToString(Formatting.None));
            byte[] frame = new byte[payload.Length + 2];
            frame[0] = 0x02;
            payload.CopyTo(frame, 1);
            frame[frame.Length - 1] = 0x03;
            Socket socket;
            lock (gate) socket = client;
            try { socket?.Send(frame); }
            catch (SocketException) { }
        }

        /// <summary>
        /// The key is "GAT" in UTF-16 padded with zeros to 32 bytes, the IV its first 16 bytes, the text UTF-16.
        /// </summary>
        private static string Encrypt(string text)
        {
            byte[] key = new byte[32];
            byte[] password = Encoding.Unicode.GetBytes("GAT");
            Array.Copy(password, key, password.Length);
            byte[] iv = new byte[16];
            Array.Copy(key, iv, 16);
            using (Rijndael rijndael = Rijndael.Create())
            {
                rijndael.Key = key;
                rijndael.IV = iv;
                rijndael.Padding = PaddingMode.PKCS7;
                byte[] plain = Encoding.Unicode.GetBytes(text);
                return Convert.ToBase64String(rijndael.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        private void Show(string line)
        {
            Shown?.Invoke(line);
        }

        public void Dispose()
        {
            listener.Stop();
            lock (gate) client?.Close();
        }

        static void Main(string[] args)
        {
            int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAT_STANDIN_PORT") ?? "7100");
            using (GatService gat = new GatService(port))
            {
                gat.Shown += line => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + "  " + line);
                Console.WriteLine("GAT service stand-in on 127.0.0.1:" + gat.Port);
                Console.WriteLine("Type a card number to present it at the first reader, or \"<reader> <card>\"; an empty line or end of input quits.");
                string input;
                while (!string.IsNullOrEmpty(input = Console.ReadLine()))
                {
                    string[] parts = input.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    string reader = parts.Length > 1 ? parts[0] : null;
                    if (!gat.Swipe(reader, parts[parts.Length - 1]))
                        Console.WriteLine("no started reader " + (reader ?? "yet") + "; readers: " + string.Join(", ", gat.StartedReaders));
                    else
                        Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + "  card " + parts[parts.Length - 1] + " presented at " + (reader ?? gat.StartedReaders.First()));
                }
            }
        }
    }
}
