/*
 * Logging entry points that ProtocolHelper calls before and after each global protocol change, and
 * when a change throws.
 */
using System;

namespace Meldaren.WebProtocol
{
    internal class DebugEventLogger
    {
        private const string SOURCE = "Meldaren.Core";

        internal static void LogInfo(string message)
        {
        }

        internal static void LogError(string message, Exception ex)
        {
        }

        private static void CreateEventSourceIfNotExists()
        {
        }
    }
}
