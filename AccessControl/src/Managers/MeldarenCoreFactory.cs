/*
 * Builds DatabaseContext objects from application settings and creates the cached system
 * configuration lookup. The default context reads the unsuffixed keys, and an indexed context
 * reads the same keys with the index number appended. Both kinds decrypt the password, fall back
 * to trusted security when no user is set, and end in ValidateDatabaseContext, which logs and
 * throws on an invalid context. GetDefaultDbContext also stores what it read in static fields
 * shared across the process and overwrites them on each call.
 */
using System;
using System.Configuration;
using AccessControl.Core;
using AccessControl.Helpers;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.LoyaltyLink.Cryptography;

namespace AccessControl.Managers
{
    internal static class MeldarenCoreFactory
    {
        internal static bool _hasCachedData;
        /// <summary>
        /// Hold the values read by the most recent GetDefaultDbContext call; GetDbContextByIndex
        /// never writes them.
        /// </summary>
        static string _dbPrefix, _serverName, _userId, _password;
        static bool _useTrustedSecurity;

        /// <summary>
        /// The stored dbPassword setting is encrypted, the same way Connection reads it; this turns
        /// it back into plain text for the connection.
        /// </summary>
        static string Decrypt(string encryptedText)
        {
            return EncryptionManager.Crypto.Decryptor(encryptedText, EncryptionManager.CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
        }

        /// <summary>
        /// Reads the settings without trimming, unlike the indexed path. For example, an empty
        /// dbUser leaves UserId null and turns on trusted security, and a non-empty dbPassword is
        /// decrypted before it is stored.
        /// </summary>
        internal static DatabaseContext GetDefaultDbContext()
        {
            if (_log == null) new LogHelper();

            DatabaseContext dbContext = new DatabaseContext();

            _dbPrefix = ConfigurationManager.AppSettings["databasename"];
            _serverName = ConfigurationManager.AppSettings["datasource"];
            string user = ConfigurationManager.AppSettings["dbUser"];
            string password = ConfigurationManager.AppSettings["dbPassword"];

            // These are reset on every call so that values from an earlier call do not carry over
            // when a setting is now empty.
            _useTrustedSecurity = false;
            _userId = null;


            _password = null;
            if (!String.IsNullOrEmpty(user))
            {
                _userId = user;
            }
            else
            {
                _useTrustedSecurity = true;
            }

            if (!String.IsNullOrEmpty(password))
            {
                _password = Decrypt(password);
            }

            dbContext.DatabasePrefix = _dbPrefix;
            dbContext.ServerName = _serverName;
            dbContext.UserId = _userId;
            dbContext.Password = _password;
            dbContext.UseTrustedSecurity = _useTrustedSecurity;


            dbContext.SqlProfilerApplicationName = "Meldaren360 Access";
            
            ValidateDatabaseContext(dbContext);
            return dbContext;
        }

        /// <summary>
        /// Index 2 reads "databasename2", "datasource2", "dbUser2" and "dbPassword2". An index of 0
        /// or below returns the default context instead.
        /// </summary>
        internal static DatabaseContext GetDbContextByIndex(int dbContextIndex)
        {
            
            if (dbContextIndex < 1)
            {
                return GetDefaultDbContext();
            }
            DatabaseContext dbContext = new DatabaseContext();
            
            string connectionIndex = dbContextIndex.ToString();
            dbContext.DatabasePrefix = ConfigurationManager.AppSettings["databasename" + connectionIndex];
            dbContext.ServerName = ConfigurationManager.AppSettings["datasource" + connectionIndex];
            string user = ConfigurationManager.AppSettings["dbUser" + connectionIndex];
            string password = ConfigurationManager.AppSettings["dbPassword" + connectionIndex];

            // Becomes true only when the trimmed user setting is empty or missing.
            dbContext.UseTrustedSecurity = false;

            // A missing indexed setting stays null rather than being trimmed.
            user = user == null ? null : user.Trim();
            password = password == null ? null : password.Trim();

            if (!String.IsNullOrEmpty(user))
            {
                dbContext.UserId = user;
            }
            else
            {
                dbContext.UseTrustedSecurity = true;
            }

            if (!String.IsNullOrEmpty(password))
            {
                dbContext.Password = Decrypt(password);
            }


            dbContext.SqlProfilerApplicationName = "Meldaren360 Access";
           
           
            ValidateDatabaseContext(dbContext);
            return dbContext;
        }

        /// <summary>
        /// Logs through _log when it is set and otherwise through a new LogHelper. A null context
        /// throws ArgumentException. A context that fails IsValid throws Exception, with a message
        /// built from its fields and the reason IsValid gives.
        /// </summary>
        internal static void ValidateDatabaseContext(DatabaseContext dbContext)
        {
            LogHelper log = _log ?? new LogHelper();

            if (dbContext == null)
            {
                string text = "Database context must be supplied";
                log.Log(LogHelper.LogLevels.Error, text);
                throw new ArgumentException(text);
            }

            string readableReason = "";

            if (!dbContext.IsValid(out readableReason))
            {
                // Placeholder {4} is readableReason, the fifth array element, yet it appears first
                // in the text. The password itself is never included; only "Null" or "<HIDDEN>" is
                // written.
                string text = string.Format("Invalid database credentials ({4}): Db Prefix: {0}, Server: {1}, UserId: {2}, Password: {3}", new object[]
				{
					dbContext.DatabasePrefix,
					dbContext.ServerName,
					dbContext.UserId,
					dbContext.Password == null ? "Null" : "<HIDDEN>",
                    readableReason
				});
                log.Log(LogHelper.LogLevels.Error, text);
                throw new Exception(text);
            }
        }

        /// <summary>
        /// Joins with an underscore, e.g. prefix "Meldaren" and suffix "Live" give "Meldaren_Live".
        /// </summary>
        internal static string GetDatabaseName(string databasePrefix, string suffix)
        {
            return databasePrefix + "_" + suffix;
        }

        /// <summary>
        /// When set, ValidateDatabaseContext logs through this instance instead of creating a new
        /// LogHelper.
        /// </summary>
        internal static LogHelper _log = null;
        /// <summary>
        /// A null context is replaced by the default one, whose construction validates it; a
        /// supplied context is validated here. Either path throws on an invalid context before the
        /// configuration object is created from siteID.
        /// </summary>
        internal static CachedSystemConfigurations GetCachedSystemConfigurations(DatabaseContext dbContext, string siteID)
        {

            if (_log == null) new LogHelper();

            if (dbContext == null)
            {
                // Pull from the default database context. This ensures that it is properly validated.
                dbContext = GetDefaultDbContext();
            }
            else
            {
                ValidateDatabaseContext(dbContext);
            }

            return new CachedSystemConfigurations(siteID);
        }
    }
}
