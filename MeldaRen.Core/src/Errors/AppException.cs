/*
 * Provides an exception type that writes an event-log entry whenever an instance is constructed,
 * plus static methods that log errors or information without throwing. Every path ends in the
 * three-argument LogEvent. That method reads the databasename app setting, registers the source if
 * it is not yet known, and writes the entry. Any failure inside it is swallowed.
 */
using System;
using System.Diagnostics;
using System.Configuration;

namespace MeldaRen.Core.Errors
{
    public class AppException : ApplicationException
    {
        private const string EVENT_LOG_NAME = "Application";
        private const string DEFAULT_SOURCE = "Meldaren.Core";

        /// <summary>
        /// Logs a fixed text, while the exception's own Message stays the base class default.
        /// </summary>
        public AppException()
        {
            LogEvent("An unexpected error occurred.", GetSourceToLog());
        }

        public AppException(string message)
            : base(message)
        {
            LogEvent(message, GetSourceToLog());
        }

        public AppException(string message, string source)
            : base(message)
        {
            LogEvent(message, source);
        }

        public AppException(string message, Exception innerException)
            : base(message, innerException)
        {
            LogEvent(message, GetSourceToLog(), innerException);
        }

        public AppException(string message, string source, Exception innerException)
            : base(message, innerException)
        {
            LogEvent(message, source, innerException);
        }

        private static void LogEvent(string message, string source)
        {
            LogEvent(message, source, EventLogEntryType.Error);
        }

        /// <summary>
        /// The log name handed to CreateEventSource is the databasename setting itself, e.g. a new
        /// source is registered under a log called "Club1".
        /// </summary>
        private static void LogEvent(string message, string source, EventLogEntryType entryType)
        {
            try
            {
                AppSettingsReader appSettings = new AppSettingsReader();
                string databaseName = (string)appSettings.GetValue("databasename", typeof(String));

                // Registering a source needs elevated rights; any failure here or in WriteEntry
                // drops into the catch below, and the entry is lost.
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, databaseName);
                }

                EventLog.WriteEntry(source, message, entryType);
            }
            catch (Exception)
            {
                // We should never receive the error, but if we do
                // swallow it just to stop the loadmanager crashing!
            }
        }

        /// <summary>
        /// Only the inner exception's Message is appended, on a new line; its type and stack trace
        /// are not logged. A null inner exception leaves the message unchanged.
        /// </summary>
        private static void LogEvent(string message, string source, Exception innerException)
        {
            if (innerException != null)
            {
                message += Environment.NewLine + innerException.Message;
            }

            LogEvent(message, source);
        }

        public static void LogError(string message, string source)
        {
            LogEvent(message, source);
        }

        public static void LogError(string message)
        {
            LogEvent(message, GetSourceToLog());
        }

        public static void LogMessage(string message)
        {
            // This is the only path that writes an Information entry; every other method writes
            // Error.
            LogEvent(message, GetSourceToLog(), EventLogEntryType.Information);
        }

        public static void LogError(string message, string source, Exception innerException)
        {
            LogEvent(message, source, innerException);
        }

        public static void LogError(string message, Exception innerException)
        {
            LogEvent(message, GetSourceToLog(), innerException);
        }

        /// <summary>
        /// The source is per database, e.g. databasename "Club1" gives "Meldaren.Core_Club1"; a
        /// missing setting throws here, outside the swallowing catch.
        /// </summary>
        private static string GetSourceToLog()
        {
            AppSettingsReader appSettings = new AppSettingsReader();
            string databaseName = (string)appSettings.GetValue("databasename", typeof(String));
            string source = "Meldaren.Core_" + databaseName;

            return source;
        }
    }
}
