/*
 * Connects to Pelnorex card readers through a JsonManager. It logs in to a gateway service, adds
 * one device per configured reader, and answers each card read with allow or deny based on the web
 * service's validation. Configuration comes from JSON returned by the web service, or from app
 * settings when that gives no readers. A three-minute timer pings every reader's IP address and
 * then reports the readers that answered as heartbeats. Start tears down any previous manager and
 * rebuilds the reader list, so Continue simply calls Start again, while Stop halts the timer and
 * disconnects.
 */
using AccessControlHardwareService.Handlers;
using System;
using System.Configuration;
using System.Linq;
using System.Threading;
using Meldaren.Common.Logging;
using Meldaren.WebProtocol;
using Meldaren.Pelnorex;
using AccessControlHardwareService.Helpers;
using AccessControlHardwareService.Factories;
using System.Runtime.InteropServices;
using AccessControlHardwareService.ResponseTypes;
using System.Collections.Generic;
using System.Timers;
using System.Net;
using System.Net.NetworkInformation;
using Timer = System.Timers.Timer;

namespace AccessControlHardwareService.Devices
{
	internal class Pelnorex : BaseDevice
	{

		#region Pelnorex 
		private WebServiceHelper WebHelper;

		private JsonManager _jsonManager;

		/// <summary>
		/// The gateway address and port are held as text, filled by GetConfigFromJson or
		/// GetConfigFromFile, and parsed in Start.
		/// </summary>
		private string GATDirectIPAddress;
		private string GATDirectPort;

		private List<PelnorexReader> Readers = new List<PelnorexReader>();
		internal class PelnorexReader
		{
			internal string IpAddress;
			internal int Port;
			internal string DeviceName;
			/// <summary>
			/// Set by a successful ping or a card read, and cleared at the start of each ping
			/// round; only readers with a value are sent as heartbeats.
			/// </summary>
			internal DateTime? LastContact;
			internal string EntryPoint;
		}

		private Timer pingTimer;

		/// <summary>
		/// Set only from the InvokePelnorex setting; when it is false, Start and Continue do
		/// nothing.
		/// </summary>
		private bool Invoked;


		#endregion


		public Pelnorex(WebServiceHelper webHelper, string appName)
		{
			WebHelper = webHelper;
			AppName = appName;
			string invokePelnorex = ConfigurationManager.AppSettings.Get("InvokePelnorex");
			if (!bool.TryParse(invokePelnorex, out Invoked))
			{
				// A missing or invalid InvokePelnorex setting means disabled.
				Invoked = false;
			}
			if (!Invoked)
			{
				LogWarning("Pelnorex has been enabled in global configuration but disabled on this machine");
			}
		}

		public override void Start()
		{
			if (!Invoked)
			{
				return;
			}
			// Dropping any existing manager first lets Start run again after a pause without
			// leaving an old connection or duplicate event handlers.
			Disconnect();
			var logger = new EventLogLogger();
			// The logger given to JsonManager is set to the Error level.
			logger.SetErrorLevel(PelnorexErrorLevels.Error);

			_jsonManager = new JsonManager(logger, null, null);
			_jsonManager.MessageReceived += _jsonManager_MessageReceived;
			_jsonManager.StatusMessageReceived += _jsonManager_StatusMessageReceived;
			_jsonManager.LockerDataReceived += _jsonManager_LockerDataReceived;
			_jsonManager.CardIdReceived += _jsonManager_CardIdReceived;

			// The reader list is rebuilt on each start, so calling Start again through Continue
			// does not add the configured readers a second time.
			Readers = new List<PelnorexReader>();
			GetConfig();

			IPAddress ipAddress;
			// An invalid address or port is logged and thrown to the caller, after the manager has
			// been created but before it connects.
			if (!IPAddress.TryParse(GATDirectIPAddress, out ipAddress))
			{
				LogError(string.Format("Pelnorex: Invalid IP address: '{0}'", GATDirectIPAddress), "Pelnorex");
				throw new Exception("Invalid IP address");
			}

			var port = 0;
			if (!int.TryParse(GATDirectPort, out port))
			{
				LogError(string.Format("Pelnorex: Invalid Port: '{0}'", GATDirectPort), "Pelnorex");
				throw new Exception("Invalid port");
			}

			try
			{
				// The login passes the COMPUTERNAME environment variable. Readers are added only
				// after the login returns, and any failure is logged and rethrown.
				_jsonManager.ConnectToDeviceAndLogin(ipAddress, port, Environment.GetEnvironmentVariable("COMPUTERNAME"));
				// Add a controller for each of our locations
				foreach (PelnorexReader r in Readers)
				{
					AddDevice(r);
				}
			}
			catch (Exception ex)
			{
				LogError(ex, string.Format("Pelnorex: Error opening connection to {0}:{1}", ipAddress, port));
				throw;
			}

			// We have to ping the device once in a while to avoid the 10 minute connection timeout
			if (pingTimer == null)
			{
				// The timer is created once and reused across restarts, so its Elapsed handler is
				// attached only once.
				pingTimer = new Timer(180000);
				pingTimer.Elapsed += PerformPingCheck;

			}
			pingTimer.Start();
		}

		private void PerformPingCheck(object sender, EventArgs e)
		{
			DoPingCheck();
		}

		private void DoPingCheck()
		{
			if (pingTimer != null)
			{
				LogInfo("Pelnorex: Performing reader ping check");
				// The timer is stopped during the round because each ping can wait up to a second;
				// it restarts after the heartbeats are sent.
				pingTimer.Stop();

				// Ping Readers

				PingReaders();

				RecordHeartbeats();

				pingTimer.Start();
			}
		}

		private void PingReaders()
		{
			// An ICMP ping with a 1000 ms timeout checks only that the reader's IP answers, not
			// its port.
			Ping pingSender = new Ping();
			bool success;

			foreach (PelnorexReader r in Readers)
			{
				success = false;
				// Clearing first means a reader that fails this ping gets no heartbeat, even if it
				// read a card since the last round.
				r.LastContact = null;
				try
				{
					PingReply reply = pingSender.Send(r.IpAddress, 1000);
					success = reply.Status == IPStatus.Success;
				}
				catch (Exception)
				{
					// Any exception is treated as the reader being offline
				}

				if (success)
				{
					r.LastContact = DateTime.Now;
					LogInfo("Pelnorex: Reader on IP " + r.IpAddress + " is online");
				}
				else
				{
					LogError("Pelnorex: Reader on IP " + r.IpAddress + " is offline", "Pelnorex");
				}
			}
		}
		private void GetConfig()
		{
			// Readers from the web service JSON take priority. The file is read only if the JSON
			// produced none, and its GATDirect setting then replaces any gateway address taken
			// from the JSON.
			string config = WebHelper.GetPelnorexConfig();
			if (!string.IsNullOrEmpty(config))
			{
				GetConfigFromJson(config);
			}
			if (Readers.Count == 0)
			{
				GetConfigFromFile();
			}
		}

		private void GetConfigFromJson(string json)
		{
			Newtonsoft.Json.Linq.JObject config = Newtonsoft.Json.Linq.JObject.Parse(json);

			// ServiceAddress is split as host:port, and each EntryPoints item supplies Address as
			// host:port and Id as the entry point.
			string GATDirect = config["ServiceAddress"].ToString();
			var tmp = GATDirect.Split(new char[] { ':' });
			GATDirectIPAddress = tmp[0];
			GATDirectPort = tmp[1];
			int i = 1;
			foreach (var rdr in (IEnumerable<Newtonsoft.Json.Linq.JToken>)config["EntryPoints"])
			{
				var info = rdr["Address"].ToString().Split(new char[] { ':' });
				// Entries whose Address does not split into exactly two parts are skipped, and i
				// advances only for accepted entries. The addresses host:4001, bad and host:4002
				// therefore give PelnorexReader1 and PelnorexReader2.
				if (info.Length == 2)
				{
					Readers.Add(new PelnorexReader() { IpAddress = info[0], Port = int.Parse(info[1]), DeviceName = "PelnorexReader" + i++, EntryPoint = rdr["Id"].ToString() });
				}
			}
		}

		public override void Stop()
		{
			// The timer is stopped whether or not Pelnorex is enabled; the disconnect runs only
			// when it is enabled.
			if (pingTimer != null)
			{
				pingTimer.Stop();
			}

			if (Invoked)
			{
				Disconnect();
			}
		}

		public override void Continue()
		{
			if (Invoked)
			{
				Start();
			}
		}

		private bool Disconnect()
		{
			if (_jsonManager != null)
			{
				// Handlers are removed before Dispose so events from the released manager no
				// longer reach them. The field is then cleared, so the card handler skips
				// replying.
				_jsonManager.DisconnectFromDevice();
				_jsonManager.MessageReceived -= _jsonManager_MessageReceived;
				_jsonManager.StatusMessageReceived -= _jsonManager_StatusMessageReceived;
				_jsonManager.CardIdReceived -= _jsonManager_CardIdReceived;
				_jsonManager.LockerDataReceived -= _jsonManager_LockerDataReceived;
				_jsonManager.Dispose();
				_jsonManager = null;
			}
			return true;
		}

		private void AddDevice(PelnorexReader device)
		{
			// Waits for up to 10 checks, 500 ms apart (about 5 seconds), for the manager to report
			// device info or locker data before connecting the reader. An Error state stops the
			// wait at once, and any other state after the tenth check leaves the reader
			// unconnected with no log entry.
			for (int attemptIndex = 0; attemptIndex < 10; attemptIndex++)
			{
				Thread.Sleep(500);

				var state = _jsonManager.State;

				switch (state)
				{
					case JsonManagerState.DeviceInfoReceived:
					case JsonManagerState.LockerDataReceived:
						LogInfo("Pelnorex: Adding Pelnorex reader \"" + device.DeviceName + "\" on " + device.IpAddress + ":" + device.Port + ", Entry Point ID " + device.EntryPoint);
						_jsonManager.ConnectToDevice(device.DeviceName, device.IpAddress, device.Port);
						LogInfo("Pelnorex: Connected to " + device.DeviceName);
						return;

					case JsonManagerState.Error:
						LogError("Pelnorex: Error opening connection to Pelnorex device", "Pelnorex");
						return;
				}
			}
		}
		private void _jsonManager_LockerInfoReceived(string message)
		{
		}

		private void _jsonManager_StatusMessageReceived(string message)
		{
		}

		private void _jsonManager_MessageReceived(string message)
		{
		}

		private void _jsonManager_LockerDataReceived(string message)
		{
		}

		private void _jsonManager_CardIdReceived(string message, Guid requestId, string deviceName)
		{
			LogInfo("Pelnorex: CardId received on " + deviceName + "\n\n" + message);
			// A card read from a device name not in Readers gets no allow or deny reply.
			var r = Readers.Where(r1 => r1.DeviceName == deviceName).FirstOrDefault();
			if (r != null)
			{
				r.LastContact = DateTime.Now;

				if (_jsonManager != null)
				{
					// Validation uses the reader's configured entry point and the chipset name
					// Pelnorex; the response message is sent back with the allow or deny for this
					// requestId.
					var response = WebHelper.Validate(message, r.EntryPoint, "Pelnorex");
					
					string info = "Validated data from " + r.DeviceName + ":\r\n";
					info += response.FullName + ": " + response.Reason + "\r\n";
					info += "Open door: " + response.OpenDoor + " (" + response.DoorOpenTime + " seconds)";
					LogInfo("Pelnorex: " + info);

					if (response.OpenDoor)
					{
						_jsonManager.SendAllowAccess(requestId, response.Message);
						// After access is allowed, locker data is requested from the same device,
						// and its reply goes to the empty LockerDataReceived handler.
						_jsonManager.RequestLockerData(deviceName);
					}
					else
					{
						_jsonManager.SendDenyAccess(requestId, response.Message);
					}
				}
			}
		}

		private void StartListening(string ipAddressAsString, string portAsString, string deviceName)
		{
			// Requires a manager created by Start; the port text is converted with
			// Convert.ToInt32, which throws on non-numeric text.
			if (_jsonManager == null)
			{
				throw new Exception("Please connect to the service first");
			}

			_jsonManager.ConnectToDevice(
				deviceName,
				ipAddressAsString,
				Convert.ToInt32(portAsString)
			);
		}
		private void GetConfigFromFile()
		{
			var GATDirect = ConfigurationManager.AppSettings.Get("GATDirect");
			// GATDirect is split as host:port.
			var tmp = GATDirect.Split(new char[] { ':' });
			GATDirectIPAddress = tmp[0];
			GATDirectPort = tmp[1];
			LogInfo("Pelnorex: GATDirect service configured as " + GATDirectIPAddress + ":" + GATDirectPort);

			// Reads PelnorexReader1 to PelnorexReader98 and stops at the first gap, so numbering
			// must be continuous.
			for (int i = 1; i < 99; i++)
			{
				string key = "PelnorexReader" + i;
				var device = ConfigurationManager.AppSettings.Get(key);
				if (string.IsNullOrEmpty(device))
				{
					return;
				}
				// Each PelnorexReaderN value has the form host:port,entryPointId. For
				// PelnorexReader1 set to host:4001,17, the reader gets port 4001, entry point 17
				// and device name PelnorexReader1. An address without exactly one colon is
				// skipped, but the loop continues.
				var data = device.Split(new char[] { ',' });
				string[] info = data[0].Split(new char[] { ':' });
				if (info.Length == 2)
				{
					Readers.Add(new PelnorexReader() { IpAddress = info[0], Port = int.Parse(info[1]), DeviceName = key, EntryPoint = data[1] });
				}
			}
		}

		private void RecordHeartbeats()
		{

			// Heartbeats carry each reader's configured entry point directly, instead of building
			// one from a prefix and a board id.
			List<string> heartbeats = new List<string>();
			foreach (var r in Readers)
			{
				if (r.LastContact.HasValue)
				{
					heartbeats.Add(r.EntryPoint);
				}
			}

			WebHelper.Heartbeat(heartbeats);
		}

	}
}
