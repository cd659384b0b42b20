/*
 * Contract for writing errors, warnings and info messages, with an optional hint for errors, and
 * for reading event logs back as a DataTable filtered by search criteria. The params Log overload
 * is marked obsolete.
 */
using System;
using System.Data;
using System.Data.Common;
using Meldaren.Common.Logging.Interfaces;
using Meldaren.Common.Logging.Constants;
using Meldaren.Common.Logging.Event;

namespace Meldaren.Common.Logging
{
    public interface ILogInvoker
    {
        [Obsolete("Log is deprecated for logging errors, please use LogError instead.")]
        void Log(params IMessage[] messages);
        void LogError(Exception ex, string hint);
        void LogError(string message, string hint);
        void LogInfo(string message);
        void LogWarning(string message);
        DataTable GetEventLogs(LogSearchCriteria searchCriteria);
    }
}
