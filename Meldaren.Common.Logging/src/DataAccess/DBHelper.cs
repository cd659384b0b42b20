/*
 * Builds EXEC statements for stored procedures and runs the config-entry lookup procedure through
 * a LoggingDatabase. GetConfigEntry returns rows for any type, entity and application.
 * GetEventSourceByName asks for the application's Logging/Logger entry, falls back to the shared
 * Default Logger entry, and picks its EventSource value. Every query opens its context through
 * GetDatabaseContext, so a null or empty connection string means the named shared connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PetaPoco;
using System.Data.SqlClient;
using Meldaren.Common.Logging.Constants;
using Meldaren.Common.Logging.Event;

namespace Meldaren.Common.Logging.DataAccess
{
    public static class DBHelper
    {
        const string sp_GetConfigEntriesItems = "GetConfigEntitiesItemsByCriteria";

        internal static string ConnectionStringName
        {
            get { return "SharedConnectionString"; }
        }

        internal static string GetSpCommand(string spName, params string[] args)
        {
            var result = new StringBuilder(string.Format("EXEC {0}", spName));
            if (args == null) return result.ToString();
            foreach (var arg in args)
                result.Append(" @").Append(arg).Append(",");
            return result.ToString(0, result.Length - 1);
        }

        /// <summary>
        /// The names passed to GetSpCommand must match the anonymous object's property names, or
        /// the procedure parameters will not bind.
        /// </summary>
        internal static IEnumerable<dynamic> GetConfigEntry(string configEntityTypeDescription, string configEntityDescription, string applicationName, string connectionString)
        {
            using (var db = GetDatabaseContext(connectionString))
            {
                var sql = GetSpCommand(sp_GetConfigEntriesItems, "ConfigEntityTypeDescription",
                        "ConfigEntityDescription", "ApplicationName");

                // As a rule, we expect ApplicationName to never equal string.Empty. Therefore, use null; otherwise, we may strip
                // some errors of critical information.
                return db.Query<dynamic>(sql, new { ConfigEntityTypeDescription = configEntityTypeDescription, ConfigEntityDescription = configEntityDescription, ApplicationName = String.IsNullOrEmpty(applicationName) ? (string)null : applicationName });
            }
        }

        internal static string GetEventSourceByName(string applicationName, string connectionString)
        {
            // Without an application name there is nothing to look up, so no query is run.
            if (String.IsNullOrEmpty(applicationName)) return null;

            using (var db = GetDatabaseContext(connectionString))
            {
                var entries =
                    db.Query<dynamic>(GetSpCommand(sp_GetConfigEntriesItems, "ConfigEntityTypeDescription",
                        "ConfigEntityDescription", "ApplicationName"), new { ConfigEntityTypeDescription = "Logging", ConfigEntityDescription = "Logger", ApplicationName = applicationName });

                // No record found. Use the generic default logger.
                if (entries == null || entries.Count() == 0)
                {
                    entries =
                        db.Query<dynamic>(GetSpCommand(sp_GetConfigEntriesItems, "ConfigEntityTypeDescription",
                                                       "ConfigEntityDescription", "ApplicationName"), new { ConfigEntityTypeDescription = "Logging", ConfigEntityDescription = "Default Logger", ApplicationName = (string)null });
                }

                // Takes the value of the first item named "EventSource" from whichever set was
                // found, or null when that set has none.
                var item = entries.FirstOrDefault(c => c.ConfigItemName == "EventSource");
                return item != null ? (string)item.ConfigItemValue : null;
            }
        }

        /// <summary>
        /// A null or empty string uses the constructor bound to the "SharedConnectionString" named
        /// connection; anything else is taken as a literal SQL Server connection string.
        /// </summary>
        public static LoggingDatabase GetDatabaseContext(string connectionString)
        {
            var result = (string.IsNullOrEmpty(connectionString)) ? new LoggingDatabase() : new LoggingDatabase(connectionString);
            result.EnableAutoSelect = false; // Disable auto select of Id columns
            return result;
        }
    }
}
