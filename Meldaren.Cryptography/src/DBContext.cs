/*
 * Builds SQL Server connection strings from a server, a database name and either encrypted stored
 * credentials or Windows integrated security. Settings live in static fields, so every instance
 * and call shares them, and they must be set before GetConnectionString is called. The constructor
 * that takes a name writes the same static application name.
 */
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace Meldaren.Cryptography
{
    public sealed class DBContext
    {
        private static string _ApplicationNameForSupport = string.Empty;
        private static bool _UseTrustedSecurity = false;
        /// <summary>
        /// Crypto.Decryptor reads the stored password with this algorithm, so it must match the
        /// algorithm the password was encrypted with.
        /// </summary>
        private static CryptoAlgorithmTypeEnum _AlgorithmType = MeldaRen.Cryptography.LoyaltyLink.Cryptography.CryptoAlgorithmTypeEnum.Rijndael_SHA1_128;

        #region Properties

        public static string ApplicationNameForSupport
        {
            get { return _ApplicationNameForSupport; }
            set { _ApplicationNameForSupport = value; }
        }

        public static bool UseTrustedSecurity
        {
            get { return _UseTrustedSecurity; }
            set { _UseTrustedSecurity = value; }
        }

        public static CryptoAlgorithmTypeEnum AlgorithmType
        {
            get { return _AlgorithmType; }
            set { _AlgorithmType = value; }
        }
        #endregion

        public DBContext()
        {
        }

        public DBContext(string applicationNameForSupport)
        {
            ApplicationNameForSupport = applicationNameForSupport;
        }

        public static string GetConnectionString(string dbPrefix, string dbName, string serverName, string userId, string password)
        {
            return GenerateConnectionString(dbPrefix, dbName, serverName, userId, password).ConnectionString;
        }

        private static SqlConnectionStringBuilder GenerateConnectionString(string dbPrefix, string dbName, string serverName, string userId, string password)
        {
            // The password arrives encrypted and is decrypted only when both values are present.
            // If either is missing, only trusted security lets the call go on, and then the
            // credentials are not used.
            if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(password))
            {
                password = Crypto.Decryptor(password, AlgorithmType);
            }
            else if (!_UseTrustedSecurity)
            {
                throw new Exception("UserID and Password must not be empty");
            }

            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();

            // Keeps the password out of the connection's ConnectionString once the connection is
            // open.
            sqlBuilder.PersistSecurityInfo = false;
            sqlBuilder.DataSource = serverName;
            sqlBuilder.ConnectTimeout = 15;

            if (_UseTrustedSecurity)
            {
                sqlBuilder.IntegratedSecurity = true;
            }
            else
            {
                sqlBuilder.UserID = userId;
                sqlBuilder.Password = password;
            }
            sqlBuilder.Enlist = true;

            if (!string.IsNullOrEmpty(ApplicationNameForSupport))
            {
                sqlBuilder.ApplicationName = ApplicationNameForSupport;
            }

            // Names without an underscore get the prefix: prefix "Shop" and name "Orders" give
            // "Shop_Orders", while "Shop_Orders" stays as it is. A null name throws here.
            if (!dbName.Contains("_"))
            {
                dbName = string.Format("{0}_{1}", dbPrefix, dbName);
            }

            sqlBuilder.InitialCatalog = dbName;
            
            return sqlBuilder;
        }
    }
}
