/*
 * Runs the access-control hardware as a Windows service built on GSServiceBase, or directly
 * through Start and DoStop. The constructor copies names and the polling interval from an
 * IAccessControlHardwareService, which defaults to one backed by app settings. Starting builds a
 * WebServiceHelper from the configured user name, password and site. It then creates the CRC and
 * Pelnorex device handlers and starts each one the web service reports as in use. Pause, continue
 * and stop are passed on to both handlers, which share that one WebServiceHelper.
 */
using System;
using System.Configuration;
using Meldaren.Common.Logging;
using AccessControlHardwareService.Handlers;
using Meldaren.Common.Service;
using AccessControlHardwareService.Helpers;
using AccessControlHardwareService.Devices;

namespace AccessControlHardwareService
{
	public class AccessControlHardwareService : GSServiceBase
	{

		internal readonly IAccessControlHardwareService serviceInfo;
		private string AppName = "Meldaren360 Access";
		private ILogInvoker LogInvoker;
		private WebServiceHelper webHelper;

		private CRC crc;
		private Pelnorex pelnorex;


		public AccessControlHardwareService() : this(null) { }

		public AccessControlHardwareService(IAccessControlHardwareService serviceMeta) : base(string.Empty, true)
		{
			// A null argument, as from the parameterless constructor, falls back to values read
			// from the app config.
			serviceInfo = serviceMeta ?? new AccessControlHardwareServiceInfo();
			LogInfo("Access Control Service Constructor");
			try
			{
				ServiceName = serviceInfo.Name;
				ServiceDisplayName = serviceInfo.DisplayName;
				ServiceDescription = serviceInfo.Description;
				// The interval is multiplied by 1000 for ServiceMainInterval, while
				// MaxHeartBeatInterval gets the raw value; a value of 30 gives 30000 and 30.
				ServiceMainInterval = serviceInfo.ServiceMainInterval * 1000;
				MaxHeartBeatInterval = serviceInfo.ServiceMainInterval;
			}
			catch (Exception ex)
			{
				LogError(ex, "Error in Access Control Service Constructor");
			}
		}

		#region Service Control

		protected override void ServiceMain()
		{
		}

		protected override void ServiceStart()
		{
			base.ServiceStart();
		}

		protected override void ServiceEnd()
		{
			base.ServiceEnd();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Provide access to the windows service run the app directly
		/// </summary>
		public void Start()
		{
			OnStart(null);
		}

		public void DoStop()
		{
			OnStop();
		}

		/// <summary>
		/// A failure in StartListening is only logged, so base.OnStart still runs even when no
		/// device handler was started.
		/// </summary>
		protected override void OnStart(string[] args)
		{
			try
			{
				StartListening();
			}
			catch (Exception ex)
			{
				LogError(ex, "Error in OnStart");
			}
			base.OnStart(args);
		}

		protected override void OnStop()
		{
			try
			{
				StopListening();
			}
			catch (Exception ex)
			{
				LogError(ex, "Error in OnStop");
			}
			base.OnStop();
		}


		/// <summary>
		/// crc and pelnorex are assigned only in StartListening, so it must have run before a pause
		/// or continue reaches them.
		/// </summary>
		protected override void OnPause()
		{
			LogInfo("Paused");
			crc.Stop();
			pelnorex.Stop();
			base.OnPause();
		}

		/// <summary>
		/// The web service version is queried again before the handlers resume, and exceptions here
		/// are not caught.
		/// </summary>
		protected override void OnContinue()
		{

			LogInfo("Resumed");
			string version = webHelper.Version();
			LogInfo("Access Control Web Services version is " + version);

			crc.Continue();
			pelnorex.Continue();
			base.OnContinue();
		}

		#endregion

		#region Logging

		// **************************************************

		private void LogError(Exception ex, string message)
		{
			// With LogInvoker unset, each call creates a new LogInvoker for AppName.
			var logger = LogInvoker ?? new LogInvoker(AppName, null, null);
			logger.LogError(ex, message);
		}
		private void LogWarning(string message)
		{
			var logger = LogInvoker ?? new LogInvoker(AppName, null, null);
			logger.LogWarning(message);
		}

		private void LogInfo(string message)
		{
			var logger = LogInvoker ?? new LogInvoker(AppName, null, null);
			logger.LogInfo(message);
		}

		private void LogDiagnostics(string message)
		{
			var logger = LogInvoker ?? new LogInvoker(AppName, null, null);
			logger.LogInfo(message);
		}

		// **************************************************

		#endregion

		private void StartListening()
		{
			// Both handlers are always created, which OnPause, OnContinue and StopListening depend
			// on. Each is started only when the web service reports it in use, and each also
			// checks its own local setting before doing anything.
			LogInfo("StartListening");
			webHelper = new WebServiceHelper(serviceInfo.UserName, serviceInfo.Password, serviceInfo.SiteId);
			string info = string.Format("Configuration information:\n\nAccess Control Web Services URL: {0}\nUserName: {1}\nSite ID: {2}", webHelper.URL, serviceInfo.UserName, serviceInfo.SiteId);
			LogInfo(info);

			string version = webHelper.Version();
			LogInfo("Access Control Web Services version is " + version);

			crc = new CRC(webHelper, AppName);
			pelnorex = new Pelnorex(webHelper, AppName);

			if (webHelper.IsPelnorexInvoked())
			{
				LogInfo("Access Control Windows Services is using Pelnorex");
				pelnorex.Start();
			}
			if (webHelper.IsASPInvoked())
			{
				LogInfo("Access Control Windows Services is using Kwik440");
				crc.Start();
			}
		}



		private void StopListening()
		{
			LogInfo("StopListening");
			crc.Stop();
			pelnorex.Stop();
		}


	}
}
