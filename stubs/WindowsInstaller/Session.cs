// Stand-in for the Session of Windows Installer's Microsoft.Deployment.WindowsInstaller (DTF): the real one
// talks to msi.dll, which does not exist here. Only what the installer libraries call: the property indexer,
// Log, CustomActionData and EvaluateCondition. The properties live in memory (whoever starts a custom action
// sets them first, as Windows Installer does); log lines go to System.Diagnostics.Trace and, when a log file
// is given, are appended to it (as msiexec /l writes its log).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class Session
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        private readonly string logFilePath;
        private CustomActionData customActionData;

        public Session()
        {
        }

        public Session(string logFilePath)
        {
            this.logFilePath = logFilePath;
        }

        /// <summary>
        /// An unset property reads as an empty string, as with MsiGetProperty.
        /// </summary>
        public string this[string property]
        {
            get
            {
                if (string.IsNullOrEmpty(property))
                {
                    throw new ArgumentNullException("property");
                }
                string value;
                return properties.TryGetValue(property, out value) ? value : string.Empty;
            }
            set
            {
                if (string.IsNullOrEmpty(property))
                {
                    throw new ArgumentNullException("property");
                }
                properties[property] = value ?? string.Empty;
                if (property == "CustomActionData")
                {
                    customActionData = null;
                }
            }
        }

        /// <summary>
        /// The names of the properties set so far, for the runner (RunAction) that lists them as msiexec's log does.
        /// </summary>
        internal IEnumerable<string> PropertyNames
        {
            get { return properties.Keys; }
        }

        /// <summary>
        /// The deferred action's data, parsed from the CustomActionData property.
        /// </summary>
        public CustomActionData CustomActionData
        {
            get
            {
                if (customActionData == null)
                {
                    customActionData = new CustomActionData(this["CustomActionData"]);
                }
                return customActionData;
            }
        }

        public void Log(string msg)
        {
            Trace.WriteLine(msg, "MSI");
            if (!string.IsNullOrEmpty(logFilePath))
            {
                File.AppendAllText(logFilePath, msg + Environment.NewLine);
            }
        }

        /// <summary>
        /// Evaluates a condition of the form the custom actions use: a bare property name, true when the
        /// property is set. An empty condition gives defaultValue; other forms are not supported here.
        /// </summary>
        public bool EvaluateCondition(string condition, bool defaultValue)
        {
            string text = (condition ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return defaultValue;
            }
            if (text.IndexOfAny(new[] { ' ', '(', ')', '<', '>', '=', '~', '"' }) >= 0)
            {
                throw new InvalidOperationException("Condition not supported by the stand-in: " + condition);
            }
            return this[text].Length > 0;
        }
    }
}
