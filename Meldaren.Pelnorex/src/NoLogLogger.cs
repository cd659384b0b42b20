/*
 * Implements ILogger with empty bodies, so every call, SetErrorLevel included, is discarded. Pass
 * it where a logger is required but no output is wanted.
 */
using System;

namespace Meldaren.Pelnorex
{
    public class NoLogLogger : ILogger
    {
        public void SetErrorLevel(PelnorexErrorLevels errorLevel)
        {
        }

        public void LogDiagnostics(string message)
        {
        }

        public void LogError(string message)
        {
        }

        public void LogError(Exception ex, string message)
        {
        }

        public void LogMessage(string message)
        {
        }
    }
}
