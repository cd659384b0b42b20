using System;
using System.Web;
using System.Web.SessionState;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.Utilities
{
    /// <summary>
    /// Gets the application name kept in the session for the connection object, so the DBA staff can tell what's going on with some sort of clearity
    /// </summary>
    public class SqlApplicationNameHelper
    {
        public const string SQL_APPLICATION_NAME = "SqlApplicationName";

        /// <summary>
        /// Returns null outside a web request, without session state, or when no string is stored
        /// under the key.
        /// </summary>
        public static string GetAppName()
        {
            try
            {
                HttpContext context = HttpContext.Current;

                if (context != null)
                {
                    HttpSessionState session = context.Session;
                    if (session != null)
                    {
                        // A non-string value becomes null and is treated like a missing entry.
                        string applicationName = session[SQL_APPLICATION_NAME] as string;
                        if (applicationName != null)
                        {
                            return applicationName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetAppName", ex);
                // Any failure also turns application naming off on Connection, and the method
                // returns null instead of throwing.
                Connection.SetApplicationNameForSupport = false;
            }

            return null;
        }
    }
}
