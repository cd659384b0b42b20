/*
 * Defines the logging contract the library writes through, plus a level enum. Error shares None's
 * value, so the two compare equal.
 */
using System;

namespace Meldaren.Pelnorex
{
    public enum PelnorexErrorLevels
    {
        None,
        Normal,
        Eleven,
        // Errors only: the level that silences ordinary messages.
        Error = None
    }

    public interface ILogger
    {
        void LogError(Exception ex, string message);

        void LogError(string message);

        void LogMessage(string message);

        void LogDiagnostics(string message);

        void SetErrorLevel(PelnorexErrorLevels errorLevel);
    }
}
