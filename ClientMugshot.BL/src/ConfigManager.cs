/*
 * Reads and writes the capture settings kept in the executable's own config file, through its
 * appSettings section, and holds them in a MugshotConfig. Configure must run first: it opens the
 * file into _config, which every GetAppSetting and SetAppSetting call uses, and builds a fresh
 * MugshotConfig. SaveSettings writes that object back. Both paths switch on SaveLocation, so only
 * the chosen provider's keys are read or written. Credential keys go through Crypto.Decryptor when
 * loading and Crypto.Encryptor when saving. Exceptions in either entry point are caught and passed
 * to ErrorHandler.LogError.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using MeldaRen.Core.LoyaltyLink.Cryptography;

namespace ClientMugshot.BL
{
    public class ConfigManager
    {
        #region configName, constants

        private const string JPEG_QUALITY = "JpegQuality";
        private const string PATH = "Path";
        private const string VIDEO_FORMAT = "VideoFormat";
        private const string VIDEO_INPUT = "VideoInput";
        private const string DEVICE = "Device";
        /// <summary>
        /// The value under this key is the integer of a SaveLocation member; SaveSettings writes it
        /// and Configure parses it back.
        /// </summary>
        private const string DEFAULT_PROVIDER = "defaultImagePersistenceProvider";

        private const string DBNAME = "databasename";
        private const string DATASOURCE = "datasource";
        private const string DBUSER = "dbUser";
        private const string DBPASSWORD = "dbPassword";

        private const string MWSSERVICEURL = "mwsserviceurl";
        private const string MWSUSERNAME = "mwsuserid";
        private const string MWSPASSWORD = "mwspassword";
        private const string MWSAPPLICATIONID = "mwsapplicationid";

        public const int DEFAULT_JPEG_QUALITY = 90;
        /// <summary>
        /// Used when the Path setting is missing or empty.
        /// </summary>
        public const string DEFAULT_FILE_PATH = @"C:\Temp";
        public const string DEFAULT_FILE_EXTENSION = ".jpg";
        public const string DEFAULT_VIDEO_FORMAT = "RGB24 (320x240)";       
        
        #endregion

        public string GetDefaultExtension()
        {
            return DEFAULT_FILE_EXTENSION;
        }

        /// <summary>
        /// Stays null until Configure runs. SaveSettings dereferences it through SetAppSetting, so
        /// calling SaveSettings first ends in its catch block.
        /// </summary>
        private System.Configuration.Configuration _config;
        /// <summary>
        /// Replaced by a new instance on each Configure call. SaveSettings writes out whatever this
        /// object holds at that moment.
        /// </summary>
        public MugshotConfig MugshotConfig { get; set; }

        public void Configure()
        {
            try
            {
                _config = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
                MugshotConfig = new MugshotConfig();
                MugshotConfig.Device = GetAppSetting(DEVICE);
                // A missing key gives null, and TryParse then leaves 0, which casts to
                // SaveLocation.File. For example, "2" gives MWS, while "7" parses but names no
                // member, so no provider keys are loaded.
                var saveLocationInt = 0;
                var tmpSaveLocation = GetAppSetting(DEFAULT_PROVIDER);
                int.TryParse(tmpSaveLocation, out saveLocationInt);

                MugshotConfig.SaveLocation = (SaveLocation)saveLocationInt;
                MugshotConfig.VideoFormat = GetAppSetting(VIDEO_FORMAT);
                MugshotConfig.VideoInput = GetAppSetting(VIDEO_INPUT);
                
                // Must come after SaveLocation is assigned, because the switch inside chooses its
                // keys by that value.
                LoadProviderSpecificConfigs(MugshotConfig);

            }
            catch (Exception ex)
            {
                var errorHandler = new ErrorHandler();
                errorHandler.LogError("Unable to load your configuration", ex, true);
            }
        }

        public void LoadProviderSpecificConfigs(MugshotConfig mugshotConfig)
        {
            // The WCF case reaches an empty method, so it loads nothing beyond the common
            // settings.
            switch (mugshotConfig.SaveLocation)
            {
                case SaveLocation.File:
                    PoplateFileSettings(mugshotConfig);
                    break;
                case SaveLocation.Database:
                    PopulateDbSettings(mugshotConfig);
                    break;
                case SaveLocation.MWS:
                    PopulateMwsSettings(mugshotConfig);
                    break;
                case SaveLocation.WCF:
                    PopulateWCFSettings(mugshotConfig);
                    break;
            }
        }

        private void PoplateFileSettings(MugshotConfig mugshotConfig)
        {
            MugshotConfig.Path = GetAppSetting(PATH);
            // Both an absent key (null) and an empty value fall back to DEFAULT_FILE_PATH.
            if (string.IsNullOrEmpty(MugshotConfig.Path))
            {
                MugshotConfig.Path = DEFAULT_FILE_PATH;
            }
        }

        private void PopulateDbSettings(MugshotConfig mugshotConfig)
        {
            mugshotConfig.DatabaseName = GetAppSetting(DBNAME);
            mugshotConfig.ServerName = GetAppSetting(DATASOURCE);
            var encryptedDbUserId = GetAppSetting(DBUSER);
            
            // Decryption runs only on a non-empty value. Otherwise DbUserId is left as it was on
            // the freshly created MugshotConfig.
            if (!string.IsNullOrEmpty(encryptedDbUserId))
            {
                mugshotConfig.DbUserId = Crypto.Decryptor(encryptedDbUserId, CryptoAlgorithmTypeEnum.Tripple);
            }

            var encryptedDbPassword = GetAppSetting(DBPASSWORD);
            
            if (!string.IsNullOrEmpty(encryptedDbPassword))
            {
                mugshotConfig.DbPassword = Crypto.Decryptor(encryptedDbPassword, CryptoAlgorithmTypeEnum.Tripple);
            }
        }

        private void PopulateWCFSettings(MugshotConfig mugshotConfig)
        {
        }

        private void PopulateMwsSettings(MugshotConfig mugshotConfig)
        {
            mugshotConfig.MwsUrl = GetAppSetting(MWSSERVICEURL);
            mugshotConfig.MwsAppName = GetAppSetting(MWSAPPLICATIONID);
            var encryptedMwsUserId = GetAppSetting(MWSUSERNAME);

            // As with the database keys, empty or missing credentials are not passed to the
            // decryptor.
            if (!string.IsNullOrEmpty(encryptedMwsUserId))
            {
                mugshotConfig.MwsUserId = Crypto.Decryptor(encryptedMwsUserId, CryptoAlgorithmTypeEnum.Tripple);
            }

            var encryptedMwsPassword = GetAppSetting(MWSPASSWORD);

            if (!string.IsNullOrEmpty(encryptedMwsPassword))
            {
                mugshotConfig.MwsPassword = Crypto.Decryptor(encryptedMwsPassword, CryptoAlgorithmTypeEnum.Tripple);
            }
        }

        /// <summary>
        /// Returns null for an absent key rather than throwing. Callers cope with that through
        /// IsNullOrEmpty or TryParse.
        /// </summary>
        private string GetAppSetting(string key)
        {
            KeyValueConfigurationElement element = _config.AppSettings.Settings[key];

            if (element != null)
            {
                return element.Value;
            }

            return null;
        }

        /// <summary>
        /// Falls back to defaultValue when the key is missing, the value is empty, or the value is
        /// not an integer.
        /// </summary>
        private int GetAppSettingInt(string key, int defaultValue)
        {
            var result = defaultValue;

            var stringValue = GetAppSetting(key);

            if (!string.IsNullOrEmpty(stringValue))
            {
                // On failure TryParse sets result to 0, so the default has to be assigned again.
                // For example, "abc" yields defaultValue rather than 0.
                if (!int.TryParse(stringValue, out result))
                {
                    result = defaultValue;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the key when it is absent and overwrites it otherwise. The change lives only in
        /// _config until Save is called.
        /// </summary>
        private void SetAppSetting(string key, string value)
        {
            KeyValueConfigurationElement element = _config.AppSettings.Settings[key];
            
            if (element == null)
            {
                _config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                element.Value = value;
            }
        }

        public void SaveSettings()
        {
            try
            {
                SetAppSetting(DEVICE, MugshotConfig.Device);
                SetAppSetting(VIDEO_FORMAT, MugshotConfig.VideoFormat);
                SetAppSetting(VIDEO_INPUT, MugshotConfig.VideoInput);

                // Stored as the enum's integer in text, e.g. MWS becomes "2", so that Configure's
                // int.TryParse and cast restore the same member.
                SetAppSetting(DEFAULT_PROVIDER, Convert.ToString((int)MugshotConfig.SaveLocation));
                SaveProviderSpecificSettings(MugshotConfig);

                // Runs last so all staged values reach the file together. If any earlier step
                // throws, nothing is saved.
                _config.Save();
            }
            catch (Exception ex)
            {
                var errorHandler = new ErrorHandler();
                errorHandler.LogError("Unable to save your configuration", ex, true);
            }
        }

        private void SaveProviderSpecificSettings(MugshotConfig mugshotConfig)
        {
            // Only the selected provider's keys are written. Keys already stored for other
            // providers stay in the file unchanged.
            switch (mugshotConfig.SaveLocation)
            {
                case SaveLocation.Database:
                    PersistDbConfigs(mugshotConfig);
                    break;

                case SaveLocation.File:
                    PersistFileConfigs(mugshotConfig);
                    break;

                case SaveLocation.MWS:
                    PersistMwsConfigs(mugshotConfig);
                    break;

                case SaveLocation.WCF:
                    PersistWcfConfigs(mugshotConfig);
                    break;
            }
        }

        private void PersistDbConfigs(MugshotConfig mugshotConfig)
        {
            SetAppSetting(DBNAME, MugshotConfig.DatabaseName);
            SetAppSetting(DATASOURCE, MugshotConfig.ServerName);
            // Stored through Crypto.Encryptor so that PopulateDbSettings, which decrypts with the
            // same Tripple type, gets the value back.
            SetAppSetting(DBUSER, Crypto.Encryptor(MugshotConfig.DbUserId, CryptoAlgorithmTypeEnum.Tripple));
            SetAppSetting(DBPASSWORD, Crypto.Encryptor(MugshotConfig.DbPassword, CryptoAlgorithmTypeEnum.Tripple));
        }

        private void PersistFileConfigs(MugshotConfig mugshotConfig)
        {
            SetAppSetting(PATH, MugshotConfig.Path);
        }

        private void PersistMwsConfigs(MugshotConfig mugshotConfig)
        {
            SetAppSetting(MWSSERVICEURL, MugshotConfig.MwsUrl);
            SetAppSetting(MWSAPPLICATIONID, MugshotConfig.MwsAppName);
            // Paired with the decryption in PopulateMwsSettings, using the same algorithm type.
            SetAppSetting(MWSUSERNAME, Crypto.Encryptor(MugshotConfig.MwsUserId, CryptoAlgorithmTypeEnum.Tripple));
            SetAppSetting(MWSPASSWORD, Crypto.Encryptor(MugshotConfig.MwsPassword, CryptoAlgorithmTypeEnum.Tripple));
        }

        private void PersistWcfConfigs(MugshotConfig mugshotConfig)
        {
        }
    }

}
