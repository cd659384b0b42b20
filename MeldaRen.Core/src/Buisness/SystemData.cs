/*
 * Fetches a list of system data strings through a data-layer SystemData object and joins them into
 * one '~'-separated string, optionally encrypting each entry first. GetSystemDataData supplies
 * that object, creating it on first use from the constructor's connection settings, or with the
 * default constructor when no server name was set.
 */
using System.Collections.Generic;
using System.Text;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.LoyaltyLink.Cryptography;


namespace MeldaRen.Core.Buisness
{
    public class SystemData : ISystemData, IBaseDataObject
    {
        #region Fields
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;

        /// <summary>
        /// Cached data object; once it is set, GetSystemDataData returns it and ignores the
        /// connection settings.
        /// </summary>
        internal MeldaRen.Core.Data.ISystemData SystemDataData;

        public string DbName
        {
            get { return _dbName; }
        }

        public string ServerName
        {
            get
            {
                return _serverName;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public SystemData()
        {
        }

        /// <summary>
        /// SystemData constructor which takes speicified database and server names
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        public SystemData(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        #endregion
        public MeldaRen.Core.Data.ISystemData GetSystemDataData()
        {
            if (SystemDataData == null)
            {
                // A null or empty server name selects the default data constructor; otherwise all
                // six settings are passed.
                if (string.IsNullOrEmpty(_serverName))
                {
                    SystemDataData = new MeldaRen.Core.Data.SystemData();
                }
                else
                {
                    SystemDataData = new MeldaRen.Core.Data.SystemData(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }

            return SystemDataData;
        }

        /// <summary>
        /// This method gets system data from the DB, optionally encrypts each entry
        /// and returns the entries joined by '~'.
        /// </summary>
        public string GetSystemData(bool encryptData)
        {
            // Uses output type 1.
            return GetSystemData(encryptData, 1);
        }

        public string GetSystemData(bool encryptData, int outputType)
        {
            MeldaRen.Core.Data.ISystemData systemData = GetSystemDataData();

            StringBuilder stringResult = new StringBuilder();
            List<string> resultList = systemData.GetSystemData(outputType);

            if (resultList != null)
            {
                foreach (string result in resultList)
                {
                    if (encryptData)
                    {
                        string tempResult = Encrypt(result);
                        stringResult.Append(tempResult);
                    }
                    else
                    {
                        stringResult.Append(result);
                    }

                    // The separator follows every entry, including an empty one, and the final one
                    // is removed below.
                    stringResult.Append("~");
                }
            }

            // Example: entries "a" and "" build "a~~", trimmed to "a~"; a null or empty list, or a
            // single empty entry, gives an empty string.
            if (stringResult.Length > 0)
            {
              stringResult.Remove(stringResult.Length -1, 1);
            }

            return stringResult.ToString();
        }

        private string Encrypt(string result)
        {
            // Each entry is encrypted on its own with the Rijndael_SHA1_128 setting before it is
            // joined.
            return Crypto.Encryptor(result, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
        }
    }
}
