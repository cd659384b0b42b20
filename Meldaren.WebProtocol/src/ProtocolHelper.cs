/*
 * Changes process-wide ServicePointManager settings that later connections in the process use:
 * 100-Continue, the security protocol set and the per-host connection limit. Allow methods OR
 * flags into the existing set, and Force methods replace it with TLS 1.2 alone. Exceptions from
 * each step are logged and swallowed, so callers never learn of a failure.
 */
using System;
using System.Net;

namespace Meldaren.WebProtocol
{
    public static class ProtocolHelper
    {
        public static void AllowLatestProtocol()
        {
            try
            {
                // Set first, so it stays changed even if a later step throws.
                ServicePointManager.Expect100Continue = true;
                DebugEventLogger.LogInfo(string.Format("Meldaren.WebProtocol allowing latest protocol. Before change: {0}", ServicePointManager.SecurityProtocol));
                // The compound OR keeps existing flags. For example, Ssl3|Tls becomes
                // Ssl3|Tls|Tls11|Tls12, so older protocols remain enabled.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11;
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                DebugEventLogger.LogInfo(string.Format("Meldaren.WebProtocol allowing latest protocol. After change: {0}", ServicePointManager.SecurityProtocol));
                // If setting the protocol throws, control jumps to the catch and this limit keeps
                // its previous value.
                ServicePointManager.DefaultConnectionLimit = 9999;
            }
            catch (Exception ex)
            {
                DebugEventLogger.LogError("Meldaren.WebProtocol error allowing latest protocol", ex);
            }
        }

        public static void ForceLatestProtocol()
        {
            try
            {
                ServicePointManager.Expect100Continue = true;
                DebugEventLogger.LogInfo(string.Format("Meldaren.WebProtocol forcing latest protocol. Before change: {0}", ServicePointManager.SecurityProtocol));
                // Plain assignment drops every other flag, so Tls|Tls11 becomes just Tls12.
                // Servers offering only older protocols will fail the handshake.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                DebugEventLogger.LogInfo(string.Format("Meldaren.WebProtocol forcing latest protocol. After change: {0}", ServicePointManager.SecurityProtocol));
                ServicePointManager.DefaultConnectionLimit = 9999;
            }
            catch (Exception ex)
            {
                DebugEventLogger.LogError("Meldaren.WebProtocol error forcing latest protocol", ex);
            }
        }

        public static void AllowTLS1Point2()
        {
            try
            {
                ServicePointManager.Expect100Continue = true;
                DebugEventLogger.LogInfo(string.Format("Meldaren.WebProtocol allowing latest protocol. Before change: {0}", ServicePointManager.SecurityProtocol));
                // Only Tls12 is ORed in, so Tls11 stays as it was.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                DebugEventLogger.LogInfo(string.Format("Meldaren.WebProtocol allowing latest protocol. After change: {0}", ServicePointManager.SecurityProtocol));
                ServicePointManager.DefaultConnectionLimit = 9999;
            }
            catch (Exception ex)
            {
                DebugEventLogger.LogError("Meldaren.WebProtocol error allowing latest protocol", ex);
            }
        }

        public static void ForceTLS1Point2()
        {
            try
            {
                ServicePointManager.Expect100Continue = true;
                DebugEventLogger.LogInfo(string.Format("Meldaren.WebProtocol forcing latest protocol. Before change: {0}", ServicePointManager.SecurityProtocol));
                // The result is the same as ForceLatestProtocol: the set becomes exactly Tls12.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                DebugEventLogger.LogInfo(string.Format("Meldaren.WebProtocol forcing latest protocol. After change: {0}", ServicePointManager.SecurityProtocol));
                ServicePointManager.DefaultConnectionLimit = 9999;
            }
            catch (Exception ex)
            {
                DebugEventLogger.LogError("Meldaren.WebProtocol error forcing latest protocol", ex);
            }
        }
    }
}
