/*
 * Contract for a logger with a settable event source that records exceptions or messages,
 * optionally with a hint, at an ErrorLevel.
 */
using System;
using Meldaren.Common.Logging.Constants;

namespace Meldaren.Common.Logging.Interfaces
{
    public interface ILogger
    {
        string EventSource { get; set; }
        void LogException(Exception ex);
        void LogException(Exception ex, string hint);
        void LogMessage(string message, ErrorLevel level);
        void LogMessage(string message, string hint, ErrorLevel errorLevel);
    }
}
