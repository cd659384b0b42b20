/*
 * Logger backed by log4net that writes to the Windows event log. The private constructor builds
 * one EventLogAppender with a fixed pattern layout. It picks the log name and event source and
 * attaches the appender to the root of the log4net repository. GetInstance creates that configured
 * instance once and hands it out after that. The sync overrides, reached through BaseLogger's
 * background tasks, map ErrorLevel to log4net calls and add any hint. The public constructor
 * configures nothing, so its instances depend on log4net setup done elsewhere.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using log4net.Core;
using Meldaren.Common.Logging.Constants;
using Meldaren.Common.Logging.Interfaces;
using System.Linq;
using Meldaren.Common.Logging.DataAccess;
using ILogger = Meldaren.Common.Logging.Interfaces.ILogger;

namespace Meldaren.Common.Logging
{
	public class Log4NetLogger : BaseLogger
	{
		private const string LOG_PATTERN = "%date [%thread] %-5level %message%newline";
		private const string APP_NAME = "Meldaren1";

		/// <summary>
		/// Shared by every caller of GetInstance; only the first call's arguments configure the
		/// appender.
		/// </summary>
		internal static Log4NetLogger logger;

		public Log4NetLogger()
		{

		}

		private Log4NetLogger(string appName, string connectionString, string dbPrefix = null)
		{
			Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();

			EventLogAppender eventLogAppender = new EventLogAppender();
			PatternLayout patternLayout = new PatternLayout();
			patternLayout.ConversionPattern = LOG_PATTERN;
			patternLayout.ActivateOptions();
			eventLogAppender.Layout = patternLayout;

			// A dbPrefix of "sales" selects the event log named "SALES"; with no prefix the
			// standard Application log is used.
			if (string.IsNullOrEmpty(dbPrefix))
			{
				eventLogAppender.LogName = "Application";
			}
			else
			{
				eventLogAppender.LogName = dbPrefix.ToUpper();
			}

			eventLogAppender.ApplicationName = APP_NAME;

			// Source name order is the database EventSource, then appName, then APP_NAME. With a
			// connection string the database result replaces appName entirely, so an empty lookup
			// result leaves APP_NAME, not appName.
			if (!string.IsNullOrEmpty(connectionString))
			{
				appName = GetEventSource(appName, connectionString);
			}

			if (!string.IsNullOrEmpty(appName))
			{
				eventLogAppender.ApplicationName = appName;
			}

			// ActivateOptions applies the properties set above, so it must run after they are set
			// and before the appender is attached.
			eventLogAppender.ActivateOptions();
			hierarchy.Root.AddAppender(eventLogAppender);
			// Level All lets the root pass every level through to the appender.
			hierarchy.Root.Level = log4net.Core.Level.All;
			hierarchy.Configured = true;
		}



		private string GetEventSource(string applicationName, string connectionString)
		{
			// Any failure during the lookup is logged through log4net and yields an empty string.
			try
			{
				var logInfo = DBHelper.GetConfigEntry("Logging", "Logger", applicationName, connectionString);

				//if logger is not present for a particular application. Log it to default Logger
				if (logInfo == null || logInfo.Count() == 0)
				{
					logInfo = DBHelper.GetConfigEntry("Logging", "Default Logger", null, connectionString);
				}
				if (logInfo != null && logInfo.Count() > 0)
				{
					var eventSource = logInfo.FirstOrDefault(c => c.ConfigItemName == "EventSource").ConfigItemValue;
					return eventSource;
				}
			}
			catch (Exception ex)
			{
				LogManager.GetLogger(typeof(Log4NetLogger)).Error(ex.Message, ex);
			}
			return string.Empty;
		}


		internal static ILogger GetInstance(string appName, string connectionString, string dbPrefix = null)
		{
			if (logger == null)
			{
				logger = new Log4NetLogger(appName, connectionString, dbPrefix);
			}
			return logger;
		}


		protected override void LogMessageSync(string message, string hint, ErrorLevel level)
		{
			var logger = LogManager.GetLogger(typeof(Log4NetLogger));

			string fullMessage = message;
			if (!String.IsNullOrEmpty(hint))
			{
				// For message "Disk full" and hint "retry" this gives "Disk full" and "Hint:
				// retry" on separate lines.
				fullMessage = String.Format("{0}\nHint: {1}", message, hint);
			}

			switch (level)
			{
				case ErrorLevel.Info:
					logger.Info(fullMessage);
					break;
				case ErrorLevel.Warning:
					logger.Warn(fullMessage);
					break;
				case ErrorLevel.DEBUG:
					logger.Debug(fullMessage);
					break;
				case ErrorLevel.Error:
				// Any other level is logged as an error.
				default:
					logger.Error(fullMessage);
					break;
			}
		}

		protected override void LogExceptionSync(Exception ex, string hint)
		{
			var logger = LogManager.GetLogger(typeof(Log4NetLogger));

			string fullMessage = ex.Message;
			if (!String.IsNullOrEmpty(hint))
			{
				fullMessage = String.Format("{0}\nHint: {1}", ex.Message, hint);
			}
			// The exception object is passed along so log4net receives it together with the
			// message text.
			logger.Error(fullMessage, ex);
		}
	}
}
