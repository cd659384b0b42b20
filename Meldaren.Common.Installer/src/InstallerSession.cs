/*
 * Wraps a Windows Installer Session so installer code can read and write properties and send each
 * log message both to the installer log and to the Application event log. Construction first
 * probes the session by writing ALLUSERS and records the outcome in CanAccessSession, then makes
 * sure an event source exists before Log writes to it.
 */
using System.Diagnostics;
using Microsoft.Deployment.WindowsInstaller;

namespace Meldaren.Common.Installer
{
    public class InstallerSession : IInstallerSession
    {
        Session session;
        const string AllUsersProperty = "ALLUSERS";
        private const string defaultEventSource = "Meldaren.Install";
        public bool CanAccessSession { get; set; }
        string customEventSource = "";
        /// <summary>
        /// The flag starts true and is cleared only if the ALLUSERS probe throws; the default
        /// source is registered here even when a custom one follows.
        /// </summary>
        public InstallerSession(Session session)
        {
            CanAccessSession = true;
            this.session = session;
            CheckIfSessionIsAccessible();
            SetDefaultProperties();
            CreateEventSource("");
            this.customEventSource = defaultEventSource;
        }

        /// <summary>
        /// Runs the one-argument constructor first, so the default source is always registered; a
        /// null or empty name falls back to it.
        /// </summary>
        public InstallerSession(Session session, string eventSourceName) : this(session)
        {
            if (session != null)
            {
                SetDefaultProperties();
            }
            this.customEventSource = string.IsNullOrEmpty(eventSourceName) ? defaultEventSource : eventSourceName;
            CreateEventSource(eventSourceName);
        }
        /// <summary>
        /// Returns null instead of throwing when the session indexer fails, after logging the key.
        /// </summary>
        public string GetInstallerPropertyValue(string propertyKey)
        {
            try
            {
                return session[propertyKey];
            }
            catch (System.Exception)
            {
                Log(string.Format("{0} property doesnot exists in ini file", propertyKey));
            }
            return null;
        }

        public void SetInstallerPropertyValue(string propertyKey, string value)
        {
            session[propertyKey] = value;
        }

        public void Log(string message)
        {
            session.Log(message);
            // Case-insensitive substring test, e.g. "Unhandled Exception in step" gives an Error
            // entry and "Copied files" an Information entry.
            if (message.ToLower().Contains("error") || message.ToLower().Contains("exception"))
            {
                EventLog.WriteEntry(this.customEventSource, message, EventLogEntryType.Error);
            }
            else
            {
                EventLog.WriteEntry(this.customEventSource, message, EventLogEntryType.Information);
            }
        }
        /// <summary>
        /// Registers the given source, or the default when the name is null or empty, under the
        /// Application log only if it is not already there.
        /// </summary>
        private void CreateEventSource(string eventSourceName)
        {
            if (!string.IsNullOrEmpty(eventSourceName))
            {
                if (!EventLog.SourceExists(eventSourceName))
                {
                    EventLog.CreateEventSource(eventSourceName, "Application");
                }
            }
            else
            {
                if (!EventLog.SourceExists(InstallerSession.defaultEventSource))
                {
                    EventLog.CreateEventSource(InstallerSession.defaultEventSource, "Application");
                }
            }
        }

        private void RemoveOldEventSources(string sourceName, string logName)
        {
            // Deletes the source only when it is registered under logName on the local machine
            // (".").
            if (EventLog.SourceExists(sourceName))
            {
                // Get name of log for the source to delete.
                string oldLogName = EventLog.LogNameFromSourceName(sourceName, ".");

                // If intended log name matches name of log containing 
                // source, delete the source.
                if (logName == oldLogName)
                {
                    EventLog.DeleteEventSource(sourceName);
                }
            }
        }

        /// <summary>
        /// Tests access by setting ALLUSERS to 1, which stays set on success and marks the install
        /// per-machine; any exception marks the session inaccessible.
        /// </summary>
        private void CheckIfSessionIsAccessible()
        {
            try
            {
                SetInstallerPropertyValue(InstallerSession.AllUsersProperty, "1");
            }
            catch
            {
                CanAccessSession = false;
            }
        }
        private void SetDefaultProperties()
        {
            if (CanAccessSession)
            {

            }
        }
    }
}
