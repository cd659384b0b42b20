/*
 * Drives serial-port controller boards through a CommsFactory. It opens the configured ports,
 * polls every board for door state and firmware version, and turns card reads into door-open
 * commands. Replies arrive through the factory's DataReceived event and go to DataHandler.
 * DataHandler either records a board's version and contact time in the devices list, or validates
 * a card with the web service. A three-minute timer repeats the poll, each version reply reports
 * every board heard from so far as a heartbeat, Stop closes the ports, and Continue runs Start
 * again.
 */
using AccessControlHardwareService.Handlers;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Meldaren.Common.Logging;
using Meldaren.WebProtocol;
using AccessControlHardwareService.Helpers;
using AccessControlHardwareService.Factories;
using AccessControlHardwareService.ResponseTypes;
using System.Collections.Generic;
using System.Timers;
using Timer = System.Timers.Timer;

namespace AccessControlHardwareService.Devices
{
	internal class CRC : BaseDevice
	{
		private CommsFactory commsFactory;
		private Timer pingTimer;
		/// <summary>
		/// Built up from version replies; each port appears once, and each board once per port,
		/// keyed by its board id.
		/// </summary>
		private List<DeviceMap> devices = new List<DeviceMap>();
		private WebServiceHelper WebHelper;
		/// <summary>
		/// Set once in the constructor; when it is false, Start, Stop and Continue do nothing.
		/// </summary>
		private bool Invoked;

		internal class Board
		{
			public string Id;
			public string Version;
			public DateTime? LastContact;
		}

		internal class DeviceMap
		{
			public string ComPort;
			public List<Board> Boards;
			public string SwipeReaderPrefix;

			public DeviceMap()
			{
				Boards = new List<Board>();
			}
		}


		public CRC(WebServiceHelper webHelper, string appName)
		{
			WebHelper = webHelper;
			AppName = appName;
			string invokeKwik440 = ConfigurationManager.AppSettings.Get("InvokeKwik440");
			// Unlike Pelnorex, a missing or invalid InvokeKwik440 setting means enabled.
			if (!bool.TryParse(invokeKwik440, out Invoked))
			{
				Invoked = true;
			}
			if (!Invoked)
			{
				LogWarning("Kwik440 has been enabled in global configuration but disabled on this machine");
			}
		}

		public override void Start()
		{
			if (!Invoked)
			{
				return;
			}
			// A new factory is made on every Start, including each Continue after a pause.
			commsFactory = new CommsFactory(WebHelper);
			var ports = string.Join(", ", commsFactory.AvailablePorts().Select(n => n).ToArray());
			var configuredPorts = string.Join("\n", commsFactory.PortConfiguration().Select(n => n).ToArray());
			LogInfo("Kwik440: Comm ports configured:\n\n" + configuredPorts);
			commsFactory.DataReceived += factory_DataReceived;
			if (commsFactory.Listen())
			{
				LogInfo("Kwik440: Listening on comm ports " + ports + ", getting firmware versions");
				GetControllerVersions();
			}
			else
			{
				LogWarning("Kwik440: Unable to listen on some or all of comm ports " + ports);
			}

			// 180000 ms is three minutes; Elapsed is raised on a thread-pool thread, while the
			// first poll above ran on the caller's thread.
			pingTimer = new Timer(180000);
			pingTimer.Elapsed += PerformPingCheck;
			pingTimer.Start();
		}

		private void PerformPingCheck(object sender, EventArgs e)
		{
			DoPingCheck();
		}

		private void DoPingCheck()
		{
			// Stopping the timer during a round, which sleeps between commands, keeps a slow poll
			// from overlapping the next tick.
			if (pingTimer != null)
			{
				LogDiagnostic("Kwik440: Performing controller ping check");
				pingTimer.Stop();

				// Startup Process
				GetControllerVersions();

				pingTimer.Start();
			}
		}

		private void factory_DataReceived(object sender, ReceivedDataEventArgs e)
		{
			LogDiagnostic("Processing response received data on " + e.PortName + ": " + e.DataReceived + "\r\n");
			DataHandler(e.PortName, e.DataReceived);
		}

		private void GetControllerVersions()
		{
			// Both delays are milliseconds passed to Thread.Sleep; missing or invalid settings
			// leave 0, so commands are then sent back to back.
			string pingDelayAsString = ConfigurationManager.AppSettings.Get("PingDelay");
			string boardCycleDelayAsString = ConfigurationManager.AppSettings.Get("BoardCycleDelay");
			int pingDelay = 0;
			int boardCycleDelay = 0;
			int.TryParse(pingDelayAsString, out pingDelay);
			int.TryParse(boardCycleDelayAsString, out boardCycleDelay);

			// Clearing every known board first means a board that does not answer this round shows
			// as Unknown and is left out of the heartbeats.
			foreach (var d in devices)
			{
				foreach (var b in d.Boards)
				{
					b.LastContact = null;
					b.Version = string.Empty;
				}
			}

			foreach (string portName in commsFactory.AvailablePorts())
			{
				// Boards are numbered from 1 to BoardCount. For board 2 the commands are F2:001,
				// W2:000 and I2:001, each ended by a carriage return, with PingDelay after the
				// first two and BoardCycleDelay after the third.
				for (int portIndex = 1; portIndex <= commsFactory.BoardCount(portName); portIndex++)
				{
					// Force the entry point output door state to be closed		
					commsFactory.Send(portName, "F" + portIndex + ":001\r"); Thread.Sleep(pingDelay);

					// Get the current status of the entry point output door state
					commsFactory.Send(portName, "W" + portIndex + ":000\r"); Thread.Sleep(pingDelay);

					// Request the current firmware version code from the board
					commsFactory.Send(portName, "I" + portIndex + ":001\r"); Thread.Sleep(boardCycleDelay);
				}
			}
		}


		// Received data from the controller has been read
		private void DataHandler(string portName, string data)
		{
			// Version replies come in two shapes: text starting with V, or a second
			// colon-separated field starting with VERSION in any case. Either shape updates the
			// board and then sends a heartbeat list.
			if (data.StartsWith("V"))
			{
				LogDiagnostic("Data starts with V - handling version data and record heartbeats");
				HandleVersionData(portName, data);
				RecordHeartbeats();
				return;
			}

			// For a card read such as R3:12345678, temp holds R3 and 12345678, and boardId is 3.
			string[] temp = data.Split(new char[] { ':' });
			string boardId = temp[0].Substring(1);
			if (temp[1].ToUpper().StartsWith("VERSION"))
			{
				LogDiagnostic("Response starts with VERSION - handling version data and record heartbeats");
				HandleVersionData(portName, data);
				RecordHeartbeats();
				return;
			}

			LogDiagnostic("Kwik440: Received data on " + portName + ": " + data + "\r\n");

			// Only replies whose first field starts with R are card reads; any other reply is
			// logged and ignored.
			if (temp[0].StartsWith("R")) // ignore the other data.
			{
				LogDiagnostic("Response starts with R - check the device and log");
				// A card read also counts as contact, but only for a board already known from a
				// version reply.
				var d = devices.Where(d1 => d1.ComPort == portName).FirstOrDefault();
				if (d != null)
				{
					var b = d.Boards.Where(b1 => b1.Id == boardId).FirstOrDefault();
					if (b != null)
					{
						b.LastContact = DateTime.Now;
					}
				}
				LogDiagnostic("Kwik440: Validating " + temp[1] + ", prefix " + commsFactory.SwipeReaderPrefix(portName) + ", board " + boardId);
				// The entry point is built from the port's swipe-reader prefix and the board id,
				// and the chipset passed is ASP.
				var entryPoint = WebHelper.MakeEntryPoint(commsFactory.SwipeReaderPrefix(portName), boardId);
				var response = WebHelper.Validate(temp[1], entryPoint, "ASP");

				var info = "Validated data from " + portName + ": " + data + "\r\n";
				info += response.FullName + ": " + response.Reason + "\r\n";
				info += "Open door: " + response.OpenDoor + " (" + response.DoorOpenTime + " seconds)";
				LogInfo("Kwik440: " + info);

				if (response.OpenDoor)
				{
					// DoorOpenTime is in seconds, while the command takes tenths padded to three
					// digits: 2.5 seconds becomes 25, formatted as 025, so board 3 gets G3:025.
					decimal time = response.DoorOpenTime * 10;
					string formattedTime = time.ToString("000");
					commsFactory.Send(portName, "G" + boardId + ":" + formattedTime + "\r");
				}
			}
		}


		private void HandleVersionData(string portName, string data)
		{
			// A port is added the first time any board on it replies, and its prefix is captured
			// then.
			var d = devices.Where(d1 => d1.ComPort == portName).FirstOrDefault();
			if (d == null)
			{
				d = new DeviceMap()
				{
					ComPort = portName,
					SwipeReaderPrefix = commsFactory.SwipeReaderPrefix(portName)
				};
				devices.Add(d);
			}

			LogDiagnostic("Handling data for device - PortName:" + d.ComPort + " SwipeReaderPrefix: " + d.SwipeReaderPrefix);

			string[] temp = data.Split(new char[] { ':' });
			// For V2:x the board id is 2 and the version is x; anything after a second colon is
			// dropped.
			string boardId = temp[0].Substring(1);

			{
				var b = d.Boards.Where(b1 => b1.Id == boardId).FirstOrDefault();
				if (b == null)
				{
					b = new Board()
					{
						Id = boardId,

					};
					d.Boards.Add(b);
					LogDiagnostic("Board added to collection - Name: " + b.Id + " ID: " + b.Id);
				}
				b.Version = temp[1];
				b.LastContact = DateTime.Now;		// use the app server rather than responder for contact time		
			}
		}

		public override void Stop()
		{
			if (Invoked)
			{
				// The timer is stopped but kept, which is how Continue tells that Start has
				// already run.
				if (pingTimer != null)
				{
					pingTimer.Stop();
				}
				if (commsFactory != null)
				{
					LogInfo("Kwik440: Closing comm ports");
					commsFactory.Close();
					commsFactory.Dispose();
				}
			}
		}

		public override void Continue()
		{
			if (Invoked && pingTimer != null)
			{
				// Pause closed the ports, so resume opens them again and polls as start does.
				Start();
			}
		}

		/// <summary>
		/// Runs after every version reply rather than once per round. During a poll the web service
		/// therefore receives several heartbeat lists, each holding the boards that have answered
		/// so far.
		/// </summary>
		private void RecordHeartbeats()
		{
			LogDiagnostic("Recording Heartbeats...");

			List<string> heartbeats = new List<string>();

			string info = "";
			foreach (var d in devices)
			{
				info += "Checking firmware versions on " + d.ComPort + "...\r\n";
				foreach (var b in d.Boards)
				{
					// A board with no contact since the last clear is shown as Unknown and gets no
					// heartbeat.
					info += "    ID" + b.Id + ": version " + (b.Version == string.Empty ? "Unknown" : b.Version) + ", " + (b.LastContact.HasValue ? b.LastContact.Value.ToString("G") : "Unknown") + "\r\n";
					if (b.LastContact.HasValue)
					{
						heartbeats.Add(WebHelper.MakeEntryPoint(d.SwipeReaderPrefix, b.Id));
					}
				}
				info += "\r\n";
			}
			LogInfo("Kwik440: " + info);

			WebHelper.Heartbeat(heartbeats);
		}


	}
}
