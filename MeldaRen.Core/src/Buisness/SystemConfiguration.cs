namespace MeldaRen.Core.Buisness
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using EncryptionManager;
    using MeldaRen.Core.Buisness.BaseObjects;
    using MeldaRen.Core.Constants;
    using MeldaRen.Core.Data;
    using MeldaRen.Core.Transport;

    /// <summary>
    /// Business Logic to handle the Systen Configuration information
    /// </summary>
    public class SystemConfiguration : BaseBusinessObject, ISystemConfiguration
    {
        /// <summary>
        /// These strings are configuration keys passed to the data layer, so they must match the
        /// stored keys exactly.
        /// </summary>
        public const string WEB_RETURN_EMAIL_ADDRESS = "WebReturnEmailAddress";
        public const string SITE_TELEPHONE_NUMBER = "SiteTelephoneNumber";
        public const string DATABASE_NAME = "databasename";
        public const string SITE_ADDRESS = "SiteAddress";
        public const string WEB_PW_UPDATED_EMAIL_TEMPLATE = "WebPWUpdatedEmailTemplate";
        public const string WEB_VALIDATION_TYPE = "WebValidationType";
        public const string WEB_PW_RESET_EMAIL_TEMPLATE = "WebPWResetEmailTemplate";
        public const string WEB_BOOKING_EMAIL_TEMPLATE = "WebBookingEmailTemplate";
        public const string WEB_PAYMENT_EMAIL_TEMPLATE = "WebPaymentEmailTemplate";
        public const string SITE_FAX_NUMBER = "SiteFaxNumber";
        public const string BankAccRefPrefix = "BankAccRefPrefix";
        public const string DatabasePrefix = "DatabasePrefix";
        public const string SiteManagerEMail = "SiteManagerEMail";
        public const string WebBookingsCutOffType = "WebBookingsCutOffType";
        public const string WebBookingsCutOffPeriod = "WebBookingsCutOffPeriod";
        public const string BookingsSwipeGracePeriod = "BookingsSwipeGracePeriod";
        public const string TimeDiffMinutesEastOfDB = "TimeDiffMinutesEastOfDB";
        /// <summary>
        /// Private Member of Systemconfiguration
        /// </summary>
        private string _SystemConfigurationId;

        /// <summary>
        /// Private Member of SiteId
        /// </summary>
        private string _SiteId;

        /// <summary>
        /// Value
        /// </summary>
        private string _value;

        /// <summary>
        /// Gets Or Sets SystemConfigarationData
        /// </summary>
        [XmlIgnore]
        public ISystemConfigurations SystemConfigurationData { get; set; }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemConfiguration" /> class
        /// </summary>
        public SystemConfiguration() : base()
        {
            this.Reset();
        }

        /// <summary>
        /// Initialises a new instance of the SystemConfiguration class
        /// </summary>
        /// <param name="connectionString">ConnectionString</param>
        public SystemConfiguration(string connectionString)
            : base(connectionString)
        {
            this.Reset();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemConfiguration" /> class
        /// </summary>
        /// <param name="systemConfigurationId">SystemConfigurationId</param>
        /// <param name="siteId">SiteId</param>
        public SystemConfiguration(string systemConfigurationId, string siteId)
            : base()
        {
            // The order matters here, because Load reads SystemConfigurationId and SiteId and
            // needs them assigned first.
            this.Reset();
            this.SystemConfigurationId = systemConfigurationId;
            this.SiteId = siteId;
            this.Load();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemConfiguration" /> class
        /// </summary>
        /// <param name="systemConfigurationId">SystemConfigurationId</param>
        /// <param name="siteId">SiteId</param>
        public SystemConfiguration(DatabaseConfigValue systemConfigurationId, string siteId)
            : this(systemConfigurationId.ToString(), siteId)
        {
        }

        /// <summary>
        /// To Initialize System CONfiguration
        /// </summary>
        /// <param name="details">System Configuration Details</param>
        public SystemConfiguration(SystemConfigurationDetails details)
            : base()
        {
            this.Reset();
            // This fills the fields directly from the supplied details without touching the data
            // layer.
            this.SetDetails(details);
        }

        /// <summary>
        /// Initializes a new instance of the SystemConfiguration class
        /// </summary>
        public SystemConfiguration(ISystemConfigurations systemConfigurationData)
            : base()
        {
            this.Reset();
            // The injected data layer replaces the SystemConfigurations that each public method
            // would otherwise create for itself. Load does not use it.
            this.SystemConfigurationData = systemConfigurationData;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets SystemConfigurationId
        /// </summary>
        public string SystemConfigurationId
        {
            get { return this._SystemConfigurationId; }
            set { this._SystemConfigurationId = value; }
        }

        /// <summary>
        /// Gets or sets SiteId
        /// </summary>
        public string SiteId
        {
            get { return this._SiteId; }
            set { this._SiteId = value; }
        }

        /// <summary>
        /// Gets or sets Value
        /// </summary>
        public string Value
        {
            get { return this._value; }
            set { this._value = value; }
        }

        /// <summary>
        /// This exposes the key that GetSitePhoneAndEmail uses in its result dictionary, so callers
        /// can look up the email without the constant.
        /// </summary>
        public string SiteEmailKey
        {
            get
            {
                return SystemConfiguration.SiteManagerEMail;
            }
        }

        /// <summary>
        /// This exposes the key under which GetSitePhoneAndEmail stores the telephone number.
        /// </summary>
        public string SiteTelephoneKey
        {
            get
            {
                return SystemConfiguration.SITE_TELEPHONE_NUMBER;
            }
        }
        #endregion Properties

        /// <summary>
        /// Resetting the objects to default
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Methods to Get next value from the system configuration table
        /// </summary>
        /// <param name="nextItemID"></param>
        /// <param name="siteID"></param>
        /// <param name="autoUpdate"></param>
        /// <returns></returns>
        public string GetNextItemValue(string nextItemID, string siteID, bool autoUpdate)
        {
            SystemConfiguration systemConfiguration = new SystemConfiguration();
            // When no data layer was injected, a new SystemConfigurations is created for this call
            // only. The other methods follow the same fallback.
            ISystemConfigurations systemConfigurationData = this.SystemConfigurationData ?? new Data.SystemConfigurations();

            SystemConfigurationDetails details = systemConfigurationData.RetrieveNextValue(nextItemID, siteID, autoUpdate);

            // The details are copied only when the data layer reports Loaded. Otherwise the fresh
            // instance keeps its default state and the check below yields an empty string.
            if (DataState.Loaded == details.DataState)
            {
                systemConfiguration.SetDetails(details);
            }
            string nextValue = string.Empty;

            if (systemConfiguration != null && DataState.Loaded == systemConfiguration.DataState)
            {
                // Reads the field filled by SetDetails. If the data layer did not report Loaded,
                // the result stays an empty string rather than null.
                nextValue = systemConfiguration._value;
            }
            return nextValue;
        }

        /// <summary>
        /// Gets the Direct Debit  reference for the site Id
        /// </summary>
        /// <returns>Direct Debit Reference</returns>
        public string GetDirectDebitReference(string siteId)
        {
            SystemConfiguration systemConfiguration = new SystemConfiguration();
            ISystemConfigurations systemConfigurationData = this.SystemConfigurationData ?? new Data.SystemConfigurations();

            // The bank account reference prefix is tried first. When it is null or empty, the
            // DatabasePrefix setting for the same site is read instead.
            string bankAccRefPrefix = systemConfigurationData.GetConfigurationValue(BankAccRefPrefix, siteId);

            if (string.IsNullOrEmpty(bankAccRefPrefix))
            {
                bankAccRefPrefix = systemConfigurationData.GetConfigurationValue(DatabasePrefix, siteId);
                if (string.IsNullOrEmpty(siteId))
                {
                    return siteId;
                }
                else
                    return bankAccRefPrefix;
            }
            return bankAccRefPrefix;
        }

        /// <summary>
        /// Gets the Site telephone number and email address from System Configuration
        /// </summary>
        /// <param name="siteId">Site Id</param>
        /// <returns>Site email and Site Tel No</returns>
        public Dictionary<string, string> GetSitePhoneAndEmail(string siteId)
        {
            // Both keys are distinct constants, so Add cannot throw for duplicates. Missing
            // settings are stored with whatever the data layer returned for them.
            Dictionary<string, string> dictSystemConfig = new Dictionary<string, string>();
            string sSiteEMailAddress = GetValueFromConfig(siteId, SiteManagerEMail);
            dictSystemConfig.Add(SiteManagerEMail, sSiteEMailAddress);
            string sSiteTelphoneno = GetValueFromConfig(siteId,SITE_TELEPHONE_NUMBER);
            dictSystemConfig.Add(SITE_TELEPHONE_NUMBER, sSiteTelphoneno);
            return dictSystemConfig;
        }

         /// <summary>
        /// Gets Time difference minutes from East of DB server
        /// </summary>
        /// <param name="siteId">Site Id</param>
        /// <returns>Time diff Eastof db</returns>
        public int GetTimeDiffMinutesEastOfDB(string siteId)
        {
            // Convert.ToInt32 turns a null value into 0 and throws FormatException on text that is
            // not a whole number. For example, "60" gives 60 and "-90" gives -90.
            return Convert.ToInt32(GetValueFromConfig(siteId, TimeDiffMinutesEastOfDB));
        }

        /// <summary>
        /// Gets Bookings Cut Off Type
        /// </summary>
        /// <param name="siteId">Site Id</param>
        /// <returns>Cutoff Types</returns>
        public WebBookingsCutoffTypes GetWebBookingsCutOffType(string siteId)
        {
            // The stored number is cast straight to the enum. A number with no matching member is
            // not rejected and passes through as an undefined enum value.
            return (WebBookingsCutoffTypes)Convert.ToInt32(GetValueFromConfig(siteId, WebBookingsCutOffType));
        }

         /// <summary>
        /// Gets Bookings Cut Off Period
        /// </summary>
        /// <param name="siteId">Site Id</param>
        /// <returns>Cutoff Period</returns>
        public int GetWebBookingsCutOffPeriod(string siteId)
        {
            // The same conversion rules apply as for the time offset: null gives 0 and non-numeric
            // text throws.
            return Convert.ToInt32(GetValueFromConfig(siteId, WebBookingsCutOffPeriod));
        }

         /// <summary>
        /// Gets System COnfiguration Value from Config Table
        /// </summary>
        /// <param name="siteId">Site Id</param>
        /// <param name="key">key for the value</param>
        /// <returns>Value</returns>
        private string GetValueFromConfig(string siteId, string key)
        {
            ISystemConfigurations systemConfigurationData = this.SystemConfigurationData ?? new Data.SystemConfigurations();
            return systemConfigurationData.GetConfigurationValue(key, siteId);
        }

        /// <summary>
        /// Method to retrive System Configuration List based on site Id
        /// </summary>
        /// <param name="siteId">Site Id</param>
        /// <returns>Config Value list</returns>
        public List<SystemConfigurationDetails> GetSystemConfigurationList(string siteId, string configId)
        {
            ISystemConfigurations systemConfigurationData = this.SystemConfigurationData ?? new Data.SystemConfigurations();
            return systemConfigurationData.GetConfigurationList(siteId,configId);
        }

        /// <summary>
        /// Gets the System Config Value for the given parameters
        /// </summary>
        /// <param name="siteId">Site Id</param>
        /// <param name="configIds">Config Value list</param>
        /// <returns>Configuration Values</returns>
        public IList<SystemConfigurationDetails> GetConfigurationValues(string siteId, IList<string> configIds)
        {
            // An empty list is rejected the same way as a null one, so the data layer is never
            // asked for zero ids.
            if (configIds == null || configIds.Count == 0)
                throw new ArgumentNullException("Configuration Ids");
            
            ISystemConfigurations objSystemConfigurations = this.SystemConfigurationData ?? new Data.SystemConfigurations();

            IList<SystemConfigurationDetails> configurationValues = objSystemConfigurations.Retrieve(siteId, configIds);

            return configurationValues;

        }

        /// <summary>
        /// GetVerifoneDevicesForASite
        /// </summary>
        /// <param name="siteId">SiteId</param>
        /// <returns>VerifoneDevice Object</returns>
        public VerifoneDevice GetVerifoneDevice(string siteId)
        {
            ISystemConfigurations objSystemConfigurations = this.SystemConfigurationData ?? new Data.SystemConfigurations();

            VerifoneDevice verifoneDevice = objSystemConfigurations.GetVerifoneDevice(siteId);
            // The PIN is always decrypted, but the supervisor PIN only when it has a value. An
            // empty or null supervisor PIN comes back unchanged, so callers must accept either
            // form.
            verifoneDevice.Pin = Crypto.Decryptor(verifoneDevice.Pin, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
            verifoneDevice.SupervisorPin = string.IsNullOrEmpty(verifoneDevice.SupervisorPin)?verifoneDevice.SupervisorPin:
                                             Crypto.Decryptor(verifoneDevice.SupervisorPin, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
            return verifoneDevice;
        }

        /// <summary>
        /// GetVerifoneDevicesWithPaging
        /// </summary>
        /// <param name="deviceSearchInfo">VerifoneDeviceSearchWithPaging</param>
        /// <returns>Verifone Device List</returns>
        public IList<VerifoneDevice> GetVerifoneDevicesWithPaging(VerifoneDeviceSearchWithPaging deviceSearchInfo)
        {
            ISystemConfigurations objSystemConfigurations = this.SystemConfigurationData ?? new Data.SystemConfigurations();

            IList<VerifoneDevice> verifoneDeviceList = objSystemConfigurations.GetVerifoneDevicesWithPaging(deviceSearchInfo);

            return verifoneDeviceList;
        }

        /// <summary>
        /// GetVerifoneDeviceCount
        /// </summary>
        /// <param name="siteId">Site Id</param>
        /// <returns>Device Count</returns>
        public int GetVerifoneDeviceCount(string siteId)
        {
            ISystemConfigurations objSystemConfigurations = this.SystemConfigurationData ?? new Data.SystemConfigurations();

            int vDiveceCount = objSystemConfigurations.GetVerifoneDeviceCount(siteId);

            return vDiveceCount;
        }

        /// <summary>
        /// AddVerifoneDevice
        /// </summary>
        /// <param name="device">VerifoneDevice Object</param>
        /// <returns>New Device Id</returns>
        public int AddVerifoneDevice(VerifoneDevice device)
        {
            // This changes the caller's object in place. After the call, device.Pin and
            // device.SupervisorPin hold encrypted text, so passing the same instance again would
            // encrypt them twice.
            device.Pin = Crypto.Encryptor(device.Pin, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
            // An empty or null supervisor PIN is stored as it is and never encrypted, which
            // matches how the read path treats it.
            device.SupervisorPin = string.IsNullOrEmpty(device.SupervisorPin)?device.SupervisorPin:Crypto.Encryptor(device.SupervisorPin, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);

            ISystemConfigurations objSystemConfigurations = this.SystemConfigurationData ?? new Data.SystemConfigurations();

            int deviceId = objSystemConfigurations.AddVerifoneDevice(device);

            return deviceId;
        }

        /// <summary>
        /// EditVerifoneDevice
        /// </summary>
        /// <param name="device">VerifoneDevice Object</param>
        public void EditVerifoneDevice(VerifoneDevice device)
        {
            // Unlike the add path, an empty or null PIN is left as it is here, not encrypted. Each
            // PIN is encrypted only when a value is supplied, and the caller's object is changed
            // in place.
            device.Pin = string.IsNullOrEmpty(device.Pin) ? device.Pin : Crypto.Encryptor(device.Pin, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
            device.SupervisorPin = string.IsNullOrEmpty(device.SupervisorPin) ? device.SupervisorPin : Crypto.Encryptor(device.SupervisorPin, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);


            ISystemConfigurations objSystemConfigurations = this.SystemConfigurationData ?? new Data.SystemConfigurations();

            objSystemConfigurations.EditVerifoneDevice(device);
        }

        /// <summary>
        /// DeleteVerifoneDevice
        /// </summary>
        /// <param name="siteId">Site Id</param>
        public void DeleteVerifoneDevice(string siteId)
        {
            ISystemConfigurations objSystemConfigurations = this.SystemConfigurationData ?? new Data.SystemConfigurations();

            objSystemConfigurations.DeleteVerifoneDevice(siteId);
        }


        #region Utility

        /// <summary>
        /// Loads the object from the data layer
        /// </summary>
        private void Load()
        {
            // This always uses a new SystemConfigurations and ignores SystemConfigurationData. The
            // using block disposes it once the single retrieve is done.
            using (Data.SystemConfigurations systemConfigurationData = new Data.SystemConfigurations())
            {
                var details = systemConfigurationData.Retrieve(this.SystemConfigurationId, this.SiteId);
                // When the row is not loaded, the object keeps the id and site id set by the
                // constructor and its value stays unset.
                if (DataState.Loaded == details.DataState)
                {
                    this.SetDetails(details);
                }
            }
        }

        /// <summary>
        /// Sets the Details Object
        /// </summary>
        /// <param name="details">SystemConfiguration Object</param>
        private void SetDetails(SystemConfigurationDetails details)
        {
            this._SystemConfigurationId = details.SystemConfigurationId;
            this._SiteId = details.SiteID;
            this._value = details.Value;
            // Copying the data state is what lets callers such as GetNextItemValue test DataState
            // after SetDetails.
            this._dataState = details.DataState;
        }

        /// <summary>
        /// GetDetails
        /// </summary>
        /// <returns>SystemConfigurationDetails</returns>
        private SystemConfigurationDetails GetDetails()
        {
            // DataState is not copied into the details object, so it carries only the id, site id
            // and value.
            var details = new SystemConfigurationDetails
            {
                SystemConfigurationId = this._SystemConfigurationId,
                SiteID = this._SiteId,
                Value = this._value
            };

            return details;
        }

        #endregion Utility
    }
}
