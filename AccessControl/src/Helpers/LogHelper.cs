/*
 * Sends messages to a shared logging library through three level-specific loggers. LogHelper
 * creates each one on first use and links it back to itself. A call such as log.Error.Log(msg)
 * runs ErrorLogger, then LoggerItem.Log, then LogHelper.Log. LogHelper.Log writes only when DoLog
 * allows the level under the AuditLoggingLevel app setting. Info messages must also pass the
 * Diagnosis setting, which InfoLogger reads once and caches.
 */
using Meldaren.Common.Logging;
using System;
using System.Configuration;

namespace AccessControl.Helpers
{
    internal class LogHelper
    {
        /// <summary>
        /// Joined with the databasename app setting to name the log source, for example
        /// "Meldaren360 Access_Main" for database "Main".
        /// </summary>
        private const string APP_NAME = "Meldaren360 Access";

        InfoLogger _info;
        WarningLogger _warning;
        ErrorLogger _error;

        /// <summary>
        /// The getter sets Helper so the new logger's messages reach this instance. A logger
        /// assigned through the setter keeps its own Helper, and with a null Helper its messages
        /// are dropped.
        /// </summary>
        internal InfoLogger Info
        {
            get
            {
                if (_info == null)
                {
                    _info = new InfoLogger();
                    _info.Helper = this;
                }
                return _info;
            }
            set { _info = value; }
        }
        internal WarningLogger Warning
        {
            get
            {
                if (_warning == null)
                {
                    _warning = new WarningLogger();
                    _warning.Helper = this;
                }
                return _warning;
            }
            set { _warning = value; }
        }
        internal ErrorLogger Error
        {
            get
            {
                if (_error == null)
                {
                    _error = new ErrorLogger();
                    _error.Helper = this;
                }
                return _error;
            }
            set { _error = value; }
        }

        /// <summary>
        /// Declaration order matters because DoLog compares these as numbers, from None = 0 to All
        /// = 4.
        /// </summary>
        internal enum LogLevels
        {
            None,
            Error,
            Warning,
            Info,
            All
        }

        ILogInvoker logInvoker { get; set; }

        /// <summary>
        /// The invoker is built once, on this instance's first call; databasename is reread on
        /// every call but used only then. None and All match no case, so nothing is written for
        /// them.
        /// </summary>
        internal void Log(LogLevels eventType, string messageText)
        {

            var databaseName = ConfigurationManager.AppSettings["databasename"];

            logInvoker = logInvoker ?? new LogInvoker(APP_NAME + "_" + databaseName, null, databaseName);

            switch (eventType)
            {
                case LogLevels.Info:
                    if (DoLog(LogLevels.Info))
                    {
                        logInvoker.LogInfo(messageText);
                    }
                    break;
                case LogLevels.Warning:
                    if (DoLog(LogLevels.Warning))
                    {
                        logInvoker.LogWarning(messageText);
                    }
                    break;
                case LogLevels.Error:
                    if (DoLog(LogLevels.Error))
                    {
                        logInvoker.LogError(messageText, "");
                    }
                    break;
            }
        }

        /// <summary>
        /// A blank setting counts as Error. With "Warning" (2), an Error (1) message passes, and an
        /// Info (3) message is skipped because 2 &lt; 3. Enum.TryParse here is case-sensitive and
        /// accepts numbers, so "2" means Warning. A value it cannot parse, such as "warning",
        /// allows every level.
        /// </summary>
        internal bool DoLog(LogLevels errorLevel)
        {
            var auditLoggingLevelSetting = ConfigurationManager.AppSettings["AuditLoggingLevel"];
            if (string.IsNullOrEmpty(auditLoggingLevelSetting))
            {
                auditLoggingLevelSetting = LogLevels.Error.ToString();
            }
            LogLevels l;
            if (Enum.TryParse<LogLevels>(auditLoggingLevelSetting, out l))
            {
                if (l < errorLevel)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Base for the three loggers, holding an optional preset message and the LogHelper that does
    /// the writing.
    /// </summary>
    internal class LoggerItem
    {
        string msg;
        public LogHelper Helper { get; set; }

        /// <summary>
        /// Used by InfoLogger to read the Diagnosis setting only once; null until that first read.
        /// </summary>
        internal ApplicationConfigHelper _config { get; set; }

        public LoggerItem() { }
        public LoggerItem(string message)
        {
            msg = message;
        }
        protected void Log(LogHelper.LogLevels eventType)
        {
            if (Helper != null)
            {
                Helper.Log(eventType, msg);
            }
        }
        protected void Log(LogHelper.LogLevels eventType, string message)
        {
            if (Helper != null)
            {
                Helper.Log(eventType, message);
            }
        }
    }

    internal class InfoLogger : LoggerItem
    {
        /// <summary>
        /// Starts true, so Info logging is on unless the Diagnosis setting says otherwise.
        /// </summary>
        bool _advancedLogging = true;

        // Constructor calls CheckForAdvancedLogging() because availability of the log
        // would be dependent on whether diagnosing was turned on at this time which 
        // usually means it is too late
        // If it is NOT ON it is skipped so performance not an issue
        public InfoLogger()
            : base()
        {
            CheckForAdvancedLogging();
        }
        /// <summary>
        /// Unlike the parameterless constructor, this one does not read Diagnosis; that happens on
        /// the first Log call.
        /// </summary>
        public InfoLogger(string message)
            : base(message)
        {
        }

        public void Log()
        {
            if (CheckForAdvancedLogging())
            {
                Log(LogHelper.LogLevels.Info);
            }
        }
        public void Log(string message)
        {
            if (CheckForAdvancedLogging())
            {
                Log(LogHelper.LogLevels.Info, message);
            }
        }

        /// <summary>
        /// After the first call _config is set, so later calls return the cached flag without
        /// rereading. A blank or missing setting keeps true. A non-boolean value such as "yes"
        /// makes Boolean.TryParse set the flag to false.
        /// </summary>
        bool CheckForAdvancedLogging()
        {
            if (_config == null)
            {
                _config = new ApplicationConfigHelper();
                var diag = _config.GetPropertyValue("GeneralSettings", "Diagnosis");
                if (!string.IsNullOrEmpty(diag))
                {
                    Boolean.TryParse(diag, out _advancedLogging);
                }
            }
            return _advancedLogging;
        }
    }
    internal class WarningLogger : LoggerItem
    {
        public WarningLogger()
            : base()
        {
        }
        public WarningLogger(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Logs the message given to the constructor, which is null after the parameterless one.
        /// </summary>
        public void Log()
        {
            Log(LogHelper.LogLevels.Warning);
        }
        public void Log(string message)
        {
            Log(LogHelper.LogLevels.Warning, message);
        }
    }
    internal class ErrorLogger : LoggerItem
    {
        public ErrorLogger()
            : base()
        {
        }
        public ErrorLogger(string message)
            : base(message)
        {
        }
        /// <summary>
        /// Same as WarningLogger.Log: it writes the constructor's message at Error level.
        /// </summary>
        public void Log()
        {
            Log(LogHelper.LogLevels.Error);
        }

        public void Log(string message)
        {
            Log(LogHelper.LogLevels.Error, message);
        }
    }

}
