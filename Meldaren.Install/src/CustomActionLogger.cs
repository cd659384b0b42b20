using System;

using System.Configuration.Install;
using System.Diagnostics;

namespace Meldaren.Install
{
    /// <summary>
    /// Writes to the Windows event log under a source named from the database prefix, so each
    /// installed prefix gets its own source and log.
    /// </summary>
    public class CustomActionLogger : ILogger
    {
        private const string EVENT_LOG_SOURCE = "Meldaren.Install";
        private const string EVENT_LOG_NAME = "Application";

        /// <summary>
        /// This is static, so constructing a logger with a new prefix changes the source for every
        /// existing instance.
        /// </summary>
        private static string EVENT_LOG_DBPREFIX { get ; set; }

        public CustomActionLogger(string dbPrefix)
        {
            EVENT_LOG_DBPREFIX = dbPrefix;
        }
        public CustomActionLogger()
        { }

        #region ILogger Members

        public virtual void LogError(Exception ex, string message)
        {
            string messageToWriteToLog = string.Format("{0}\r\n{1}\r\n{2}", message, ex.Message, ex.StackTrace);
            WriteToEventLog(messageToWriteToLog, EventLogEntryType.Error);
        }

        public virtual void LogMessage(string message)
        {
            WriteToEventLog(message, EventLogEntryType.Information);
        }

        #endregion

        protected virtual void WriteToEventLog(string message, EventLogEntryType entryType)
        {
            #region create event source source if it doesn't exist
            try
            {
                // Creating an event source needs administrative rights. A failure here is
                // swallowed and the write is still attempted.
                if (!EventLog.SourceExists(GetEventSource()))
                {
                    // Parameters: Application Name, Event Log Name
                    EventLog.CreateEventSource(GetEventSource(), EVENT_LOG_DBPREFIX);
                }
                if (!EventLog.SourceExists(EVENT_LOG_SOURCE))
                {
                    // Parameters: Application Name, Event Log Name
                    EventLog.CreateEventSource(EVENT_LOG_SOURCE, EVENT_LOG_NAME);
                }

            }
            catch (Exception)
            {
                // If there was a problem creating the event source, move on - 
                // we'll attempt to log the message anyway.
            }


            #endregion

            // Logging never throws, so a broken event log cannot fail the install.
            try
            {
                // write the message to the event log
                EventLog.WriteEntry(GetEventSource(), message, entryType);
            }
            catch (Exception)
            {
                // If there was a problem writing the entry, move on
            }
        }

        private string GetEventSource()
        {
            // Throws when no prefix was ever set, because the static is still null. The write path
            // catches this.
            return EVENT_LOG_SOURCE + "_" + EVENT_LOG_DBPREFIX.ToUpper();
        }
    }
}
