/*
 * Sends diagnostic, error and ordinary messages to the Windows event log, with a stored level that
 * gates the informational writes. The constructor registers the source if it is absent,
 * SetErrorLevel stores the level, and each log method checks that level before writing.
 */
using System;
using System.Diagnostics;

namespace Meldaren.Pelnorex
{
    /// <summary>
    /// Writes to the Windows Application event log under the "Meldaren.Pelnorex" source. Every write
    /// swallows its own exceptions, so logging never throws into the caller.
    /// </summary>
    public class EventLogLogger : ILogger
    {
        /// <summary>
        /// Holds the enum's zero value until SetErrorLevel is called, and at zero LogMessage writes
        /// nothing.
        /// </summary>
        private PelnorexErrorLevels _errorLevel;

        public EventLogLogger()
        {
            try
            {
                // If this check or the creation throws, the exception is discarded and the logger
                // is still constructed.
                if (!EventLog.SourceExists("Meldaren.Pelnorex"))
                    EventLog.CreateEventSource("Meldaren.Pelnorex", "Application");
            }
            catch (Exception e)
            {
                var msg = e.Message;
            }
        }

        public void SetErrorLevel(PelnorexErrorLevels errorLevel)
        {
            _errorLevel = errorLevel;
        }

        public void LogDiagnostics(string message)
        {
            try
            {
                // Diagnostics are written only at level Eleven.
                if (_errorLevel == PelnorexErrorLevels.Eleven)
                    EventLog.WriteEntry("Meldaren.Pelnorex", message, EventLogEntryType.Information);
            }
            catch
            {
            }
        }

        public void LogError(string message)
        {
            try
            {
                EventLog.WriteEntry("Meldaren.Pelnorex", message, EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                var msg = e.Message;
            }
        }

        public void LogError(Exception ex, string message)
        {
            try
            {
                // Puts the caller's message first, then the exception's string form on the next
                // line.
                EventLog.WriteEntry("Meldaren.Pelnorex", string.Format("{0}\r\n{1}", message, ex), EventLogEntryType.Error);
            }
            catch
            {
            }
        }

        public void LogMessage(string message)
        {
            try
            {
                // Level zero silences ordinary messages, while errors are written at any level.
                if (_errorLevel == 0)
                    return;

                EventLog.WriteEntry("Meldaren.Pelnorex", message, EventLogEntryType.Information);
            }
            catch
            {
            }
        }
    }
}
