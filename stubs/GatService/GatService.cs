// GAT service stand-in: the GAT reader service (GAT.Connect / GATDirect) that the hardware service (011, its
// Pelnorex job, through 017's JsonManager) logs in to can't be had here, so this plays it on 127.0.0.1. It speaks
// what 017 speaks: JSON between STX (0x02) and ETX (0x03) over TCP. It takes the log-in (AuthenticationRequestA
// is answered with a token encrypted the way 017 decrypts it; AuthenticationRequestB must bring it back in
// plain), the client name, registers the readers that DC_AddFunlineDeviceRequest names and starts them
// (FL_StartRequest), sends a card event (FL_CardIdentificationRequest) for a card that its user types and shows
// the allow or deny (FL_CardIdentificationResponse) that comes back, and answers locker-info requests (no locker)
// and DC_TerminateAllDevicesRequest. Each client has its own connection, log-in and readers, as many as connect.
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
        private readonly List<Client> clients = new List<Client>();
        /// <summary>Each started reader and the client that started it.</summary>
        private readonly Dictionary<string, Client> readers = new Dictionary<string, Client>();
        private readonly Dictionary<Guid, string> cardEvents = new Dictionary<Guid, string>();

        /// <summary>What happened, for the user: a line per message in or out.</summary>
        public event Action<string> Shown;
        /// <summary>The answer to a card event: reader, card, allowed, text.</summary>
        public event Action<string, string, bool, string> Answered;

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public string[] StartedReaders { get { lock (gate) return readers.Keys.ToArray(); } }

        /// <summary>One connection and its log-in.</summary>
        private sealed class Client
        {
            public Socket Socket;
            public string Token;
            public bool LoggedIn;
        }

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
            Client client;
            lock (gate)
            {
                reader = reader ?? readers.Keys.FirstOrDefault();
                if (reader == null || !readers.TryGetValue(reader, out client))
                    return false;
                cardEvents[id] = reader + " " + card;
            }
            Send(client, new JObject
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
                Client client = new Client { Socket = socket };
                lock (gate) clients.Add(client);
                Show("client connected from " + socket.RemoteEndPoint);
                new Thread(() => Serve(client)) { IsBackground = true, Name = "GatService client" }.Start();
            }
        }

        private void Serve(Client client)
        {
            Socket socket = client.Socket;
            string from = socket.RemoteEndPoint.ToString();
            byte[] buffer = new byte[4096];
            List<byte> pending = new List<byte>();
            while (true)
            {
                int count;
                try { count = socket.Receive(buffer); }
                catch (Exception) { count = 0; }
                if (count == 0)
                {
                    lock (gate) { clients.Remove(client); Stop(client); }
                    socket.Close();
                    Show("client " + from + " gone");
                    return;
                }
                pending.AddRange(buffer.Take(count));
                int end;
                while ((end = pending.IndexOf(0x03)) >= 0)
                {
                    int start = pending.IndexOf(0x02);
                    if (start >= 0 && start < end)
                        Handle(client, Encoding.UTF8.GetString(pending.GetRange(start + 1, end - start - 1).ToArray()));
                    pending.RemoveRange(0, end + 1);
                }
            }
        }

        /// <summary>The readers a client started stop.</summary>
        private void Stop(Client client)
        {
            foreach (string reader in readers.Where(r => r.Value == client).Select(r => r.Key).ToList())
                readers.Remove(reader);
        }

        private void Handle(Client client, string text)
        {
            JObject message;
            try { message = JObject.Parse(text); }
            catch (JsonException) { Show("not JSON: " + text); return; }
            string caption = (string)message["Caption"];
            string device = (string)message["UniqueDeviceId"];
            switch (caption)
            {
                case "AuthenticationRequestA":
                    client.Token = Guid.NewGuid().ToString("N");
                    Show("log-in asked, token sent");
                    Reply(client, message, new JObject { ["Caption"] = "AuthenticationResponseA", ["AuthenticationString"] = Encrypt(client.Token) });
                    break;
                case "AuthenticationRequestB":
                    client.LoggedIn = client.Token != null && (string)message["AuthenticationString"] == client.Token;
                    Show(client.LoggedIn ? "logged in" : "log-in refused: the token did not come back");
                    Reply(client, message, new JObject { ["Caption"] = "AuthenticationResponseB", ["LoggedIn"] = client.LoggedIn });
                    break;
                case "DC_SetClientNameRequest":
                    Show("client name " + message["Parameters"]?["name"]);
                    Reply(client, message, Status("DC_SetClientNameResponse", client.LoggedIn));
                    break;
                case "DC_AddFunlineDeviceRequest":
                    JToken p = message["Parameters"];
                    Show("reader " + device + " registered at " + p?["remoteLocation"] + ":" + p?["tcpPort"] + (client.LoggedIn ? "" : " REFUSED: not logged in"));
                    JObject added = Status("DC_AddFunlineDeviceResponse", client.LoggedIn);
                    added["UniqueDeviceId"] = device;
                    Reply(client, message, added);
                    break;
                case "FL_StartRequest":
                    bool known = client.LoggedIn && device != null;
                    if (known) lock (gate) readers[device] = client;
                    Show("reader " + device + (known ? " started, ready for cards" : " not started"));
                    JObject started = Status("FL_StartResponse", known);
                    started["UniqueDeviceId"] = device;
                    Reply(client, message, started);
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
                    Reply(client, message, new JObject { ["Caption"] = "CR_GetLockerInfoResponse", ["UniqueDeviceId"] = device, ["Parameters"] = new JObject { ["LockerOneNumber"] = 0 } });
                    break;
                case "DC_TerminateAllDevicesRequest":
                    lock (gate) Stop(client);
                    Show("all readers stopped");
                    Reply(client, message, Status("DC_TerminateAllDevicesResponse", true));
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

        private void Reply(Client client, JObject request, JObject response)
        {
            response["Id"] = Guid.NewGuid().ToString();
            response["RequestId"] = request["Id"];
            response["IsResponse"] = true;
            Send(client, response);
        }

        private void Send(Client client, JObject message)
        {
            byte[] payload = Encoding.UTF8.GetBytes(message.ToString(Formatting.None));
            byte[] frame = new byte[payload.Length + 2];
            frame[0] = 0x02;
            payload.CopyTo(frame, 1);
            frame[frame.Length - 1] = 0x03;
            try { client.Socket.Send(frame); }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }   // the client is gone or the stand-in stopped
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
            lock (gate) clients.ForEach(c => c.Socket.Close());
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
