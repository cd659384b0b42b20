/*
 * Base class for the device handlers. It gives them logging helpers tied to AppName, and empty
 * Start, Stop and Continue methods that the subclasses override.
 */
using AccessControlHardwareService.Handlers;
using System;
using System.Configuration;
using Meldaren.Common.Logging;
using Meldaren.WebProtocol;
using AccessControlHardwareService.Helpers;
using AccessControlHardwareService.Factories;
using AccessControlHardwareService.ResponseTypes;
using System.Timers;
using Meldaren.Pelnorex;

namespace AccessControlHardwareService.Devices
{
	internal class BaseDevice : IDevice
	{
		/// <summary>
		/// When this is null, each helper builds a new LogInvoker for AppName for every message.
		/// </summary>
		internal ILogInvoker LogInvoker;

		internal string AppName;

		#region Logging

		// **************************************************

		internal void LogInfo(string message)
		{
			var logger = LogInvoker ?? new LogInvoker(AppName, null, null);
			logger.LogInfo(message);
		}

		internal void LogDiagnostic(string message)
		{
			bool debugEnabled;
			// The AdvancedLogging setting is read on every call; a missing or unparsable value
			// leaves debugEnabled false, and the message is dropped.
			bool.TryParse(ConfigurationManager.AppSettings.Get("AdvancedLogging"), out debugEnabled);

			if (debugEnabled)
			{
				var logger = LogInvoker ?? new LogInvoker(AppName, null, null);
				logger.LogInfo(message);
			}
		}
		internal void LogError(Exception ex, string message)
		{
			var logger = LogInvoker ?? new LogInvoker(AppName, null, null);
			logger.LogError(ex, message);
		}
		/// <summary>
		/// Takes a message and a hint string instead of an exception; the device handlers pass
		/// their own name as the hint.
		/// </summary>
		internal void LogError(string message, string hint)
		{
			var logger = LogInvoker ?? new LogInvoker(AppName, null, null);
			logger.LogError(message, hint);
		}

		internal void LogWarning(string message)
		{
			var logger = LogInvoker ?? new LogInvoker(AppName, null, null);
			logger.LogWarning(message);
		}

		// **************************************************

		#endregion
		public virtual void Start()
		{

		}

		public virtual void Stop()
		{

		}
		
		public virtual void Continue()
		{

		}
	}
}
