/*
 * Defines the XML-serialized configuration model and the static loaders that read it from disk.
 * appConfig.LoadDetails and SaveDetails read and write the main configuration in the Configuration
 * folder under the application base directory. LoadStoredProcedures and LoadTemplateMember read
 * from App_Data instead. The nested types mirror the XML shape through serializer attributes, so
 * renaming a property or changing an attribute changes which XML is accepted. login keeps the
 * password exactly as stored and decrypts it on read only when encryptedPassword is true. The
 * remaining classes are plain settings holders with defaults.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace MeldaRen.Core.LoyaltyLink.Configuration
{
    /// <summary>
    /// Root type of the main configuration file. XmlRoot fixes the root element's namespace, so a
    /// file whose root is in a different namespace makes Deserialize throw instead of loading.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://service.example/memberwebservice/", IsNullable = false)]
    public class appConfig : MeldaRen.Core.LoyaltyLink.Configuration.ITemplateService
    {
        /// <summary>
        /// Relative folder that is joined to the base directory. The trailing slash lets a bare
        /// file name be appended directly, for example "app.xml" becomes "Configuration/app.xml".
        /// </summary>
        private const string FOLDER_NAME = "Configuration/";

        /// <summary>
        /// Backing fields for the serialized properties below. Any element missing from the XML
        /// leaves its bool false and its reference null.
        /// </summary>
        private string _webuserid;
        private string _ddappid;
        private bool _dbIsSingleDatabase;
        private authentication _auth;
        private login[] _logins;
        private IP[] _allowedIPs;
        private SQLlogin _SQLlogin;
        private string _applicationId;
        private bool _useConfigCache;


        public static bool ConfigExists(string filename)
        {
            // Uses the same path rule as LoadDetails and SaveDetails, based on the application
            // base directory rather than the working directory. A true result means the file is
            // there, though LoadDetails can still fail on its contents.
            string filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FOLDER_NAME + filename);
            return File.Exists(filePath);
        }

        /// <summary>
        /// Load the definitions
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static appConfig LoadDetails(string filename)
        {
            // Declared outside the try block so that the finally block can close the stream even
            // when the serializer or the reader throws.
            System.IO.FileStream ofstream = null;
            appConfig container = null;
            try
            {
                // Create a new XmlSerializer instance with the type of the 
                // configuration class
                XmlSerializer SerializerObj = new XmlSerializer(typeof(appConfig));
                // Create the underlying stream
                ofstream = new FileStream(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FOLDER_NAME + filename), FileMode.Open, FileAccess.Read, FileShare.Read);

                // XmlReader.Create with default settings prohibits DTD processing, so a
                // configuration file containing a DOCTYPE fails here with an XmlException.
                XmlReader reader = XmlReader.Create(ofstream);

                // deserialize    
                container = (appConfig)SerializerObj.Deserialize(reader);

            }
            catch (Exception ex)
            {
                // Every failure, from a missing file to malformed XML, reaches the caller as a
                // plain System.Exception. It carries the original message and the original's
                // InnerException, so callers cannot tell failures apart by exception type.
                throw new System.Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // Runs on both success and failure and releases the file. FileShare.Read lets
                // other readers open the same file while it is being read.
                if (ofstream != null)
                    ofstream.Close();
            }
            // Reached only after Deserialize has completed without throwing; every failure leaves
            // through the catch block instead.
            return container;
        }

        /// <summary>
        /// Same open, read and rethrow steps as LoadDetails, but for the storedProcedures root
        /// type, read from App_Data rather than the Configuration folder.
        /// </summary>
        public static storedProcedures LoadStoredProcedures(string filename)
        {
            System.IO.FileStream ofstream = null;
            storedProcedures container = null;
            try
            {
                // Create a new XmlSerializer instance with the type of the 
                // stored procedures class
                XmlSerializer SerializerObj = new XmlSerializer(typeof(storedProcedures));
                // Create the underlying stream
                ofstream = new FileStream(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data/" + filename), FileMode.Open, FileAccess.Read, FileShare.Read);

                // The default reader settings apply here too, so a DOCTYPE in the
                // stored-procedures file makes deserialization fail.
                XmlReader reader = XmlReader.Create(ofstream);

                // deserialize    
                container = (storedProcedures)SerializerObj.Deserialize(reader);

            }
            catch (Exception ex)
            {
                // As in LoadDetails, the caller receives a plain Exception with the original
                // message and the original's InnerException.
                throw new System.Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                if (ofstream != null)
                    ofstream.Close();
            }
            return container;
        }

        /// <summary>
        /// Instance entry point that forwards to the static loader. It ignores every setting held
        /// by this appConfig instance.
        /// </summary>
        public MeldaRen.Core.LoyaltyLink.BusinessObjects.Member LoadMemberByTemplateFile(string filename)
        {
            return LoadTemplateMember(filename);
        }

        /// <summary>
        /// Deserializes a Member from a template file in App_Data, using the same open, read, close
        /// and rethrow steps as LoadStoredProcedures.
        /// </summary>
        public static MeldaRen.Core.LoyaltyLink.BusinessObjects.Member LoadTemplateMember(string filename)
        {
            System.IO.FileStream ofstream = null;
            MeldaRen.Core.LoyaltyLink.BusinessObjects.Member container = null;
            try
            {
                // Create a new XmlSerializer instance with the type of the 
                // member class
                XmlSerializer SerializerObj = new XmlSerializer(typeof(MeldaRen.Core.LoyaltyLink.BusinessObjects.Member));
                // Create the underlying stream
                ofstream = new FileStream(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data/" + filename), FileMode.Open, FileAccess.Read, FileShare.Read);

                XmlReader reader = XmlReader.Create(ofstream);

                // deserialize    
                container = (MeldaRen.Core.LoyaltyLink.BusinessObjects.Member)SerializerObj.Deserialize(reader);

            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // The stream is closed whether deserialization succeeded or threw.
                if (ofstream != null)
                    ofstream.Close();
            }
            return container;
        }

        /// <summary>
        /// Save the details
        /// </summary>
        /// <param name="filename"></param>
        public void SaveDetails(string filename)
        {
            // FileMode.Truncate needs the file to exist already, so SaveDetails overwrites an
            // existing config but never creates one. A missing file surfaces as the rethrown
            // Exception. FileShare.None keeps other readers and writers out until the stream
            // closes.
            FileStream ofstream = null;
            try
            {
                //Serialize object to a file  
                System.Xml.Serialization.XmlSerializer s = new XmlSerializer(typeof(appConfig));
                //Create the underlying stream 
                ofstream = new System.IO.FileStream(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FOLDER_NAME + filename), System.IO.FileMode.Truncate, System.IO.FileAccess.Write, System.IO.FileShare.None);
                //serialize  
                s.Serialize(ofstream, this);
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // Closing the stream here also flushes what the serializer wrote. Without it, the
                // truncated file could be left incomplete.
                if (ofstream != null) ofstream.Close();
            }
        }

        /// <summary>
        /// Authentication - Indipendent LOGIN and IP Verification
        /// </summary>
        public authentication authentication
        {
            // This property has no XmlElement attribute, so it maps to a child element named
            // authentication that holds the three flag attributes.
            get { return _auth; }
            set { _auth = value; }
        }

        /// <summary>
        /// ASP.NET Web User ID tblUsers.tblUsers_PK
        /// </summary>
        [System.Xml.Serialization.XmlElement("WEBUSERID", typeof(String))]
        public string WebUserId
        {
            // The serializer reads and writes this value through the WEBUSERID element, in
            // capitals, not through an element named after the property.
            get { return _webuserid; }
            set { _webuserid = value; }
        }
        /// <summary>
        /// DD Application ID
        /// </summary>
        [System.Xml.Serialization.XmlElement("DDAPPID", typeof(String))]
        public string DdAppId
        {
            // Mapped to the DDAPPID element, so the element name in the file must match that
            // spelling and case exactly.
            get { return _ddappid; }
            set { _ddappid = value; }
        }
        /// <summary>
        /// user variable 
        /// </summary>
        [System.Xml.Serialization.XmlElement("applicationid", typeof(String))]
        public string ApplicationId
        {
            // Mapped to a lowercase applicationid element, which differs in case from the property
            // name.
            get { return _applicationId; }
            set { _applicationId = value; }
        }

        /// <summary>
        /// list of logins allowed to connect to the webservice.
        /// </summary>
        [System.Xml.Serialization.XmlElement("useLogin", typeof(login[]))]
        public login[] useLogin
        {
            get { return _logins; }
            set { _logins = value; }
        }

        /// <summary>
        /// list of IPs allowed to connect to the webservice.
        /// </summary>
        [System.Xml.Serialization.XmlElement("allowedIP", typeof(IP[]))]
        public IP[] allowedIP
        {
            get { return _allowedIPs; }
            set { _allowedIPs = value; }
        }
        /// <summary>
        /// standard setting for sql connection.
        /// </summary>
        public SQLlogin SQLlogin
        {
            // Serialized as an element named SQLlogin. It carries the inherited login attributes
            // along with the server, database and timeout settings.
            get { return _SQLlogin; }
            set { _SQLlogin = value; }
        }


        /// <summary>
        /// indicator to use config caching
        /// </summary>
        [System.Xml.Serialization.XmlElement("useConfigCache", typeof(bool))]
        public bool UseConfigCache
        {
            // Read from a useConfigCache element, and false when that element is absent.
            get { return _useConfigCache; }
            set { _useConfigCache = value; }
        }

        /// <summary>
        /// indicator to use in dedicated single databases
        /// </summary>
        [System.Xml.Serialization.XmlElement("dbIsSingleDatabase", typeof(bool))]
        public bool IsSingleDatabase
        {
            // Read from a dbIsSingleDatabase element rather than one named after the property, and
            // false when absent.
            get { return _dbIsSingleDatabase; }
            set { _dbIsSingleDatabase = value; }
        }
    }


    /// <summary>
    /// Root type of the stored-procedures file, declared in the same XML namespace as appConfig.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://service.example/memberwebservice/", IsNullable = false)]
    public class storedProcedures
    {
        /// <summary>
        /// Null until deserialization assigns the list of entries.
        /// </summary>
        storedProcedure[] _storedProcedures = null;

        [System.Xml.Serialization.XmlElement("Array", typeof(storedProcedure[]))]
        public storedProcedure[] storedProcedure
        {
            get
            {
                return this._storedProcedures;
            }
            set
            {
                this._storedProcedures = value;
            }
        }
    }

    [Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class storedProcedure
    {
        string _name = string.Empty;
        /// <summary>
        /// Defaults to true, so an entry without a dropExisting attribute reads as true, while the
        /// other fields default to empty strings.
        /// </summary>
        bool _dropExisting = true;
        string _database = string.Empty;
        string _value = string.Empty;

        [XmlAttribute()]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlAttribute()]
        public string database
        {
            get { return _database; }
            set { _database = value; }
        }

        [XmlAttribute()]
        public bool dropExisting
        {
            get { return _dropExisting; }
            set { _dropExisting = value; }
        }

        /// <summary>
        /// XmlText maps the element's text content to Value, while name, database and dropExisting
        /// come from attributes on the same element.
        /// </summary>
        [XmlText()]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

    }

    [Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class authentication
    {
        /// <summary>
        /// Each flag reads false when its attribute is missing from the authentication element.
        /// </summary>
        bool _useLogin;
        bool _allowedIP;
        bool _validateAllUsers;

        /// <summary>
        /// Activate or Deactivate Just IPs connections
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public bool useLogin
        {
            get { return _useLogin; }
            set { _useLogin = value; }
        }
        /// <summary>
        /// Activate or Deactivate Independent IP Verification
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public bool allowedIP
        {
            get { return _allowedIP; }
            set { _allowedIP = value; }
        }
        /// <summary>
        /// Activate or Deactivate Independent validation of logins
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public bool validateAllUsers
        {
            get { return _validateAllUsers; }
            set { _validateAllUsers = value; }
        }
        
    }

    /// <summary>
    /// Extends login with a server name, a name-to-database map, timeouts and an encrypted flag.
    /// This encrypted attribute is separate from the inherited encryptedPassword. Only
    /// encryptedPassword controls decryption in the password getter.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class SQLlogin : login
    {
        string _serverName;
        string _databasePrefix;
        database[] _databases;
        /// <summary>
        /// Null when the timeouts element is absent. The 15 and 30 defaults in timeoutsClass take
        /// effect only once an instance exists.
        /// </summary>
        timeoutsClass _timeouts;
        bool _encrypted;

        /// <summary>
        /// allow the connection timeouts to be overridden.
        /// </summary>
        public timeoutsClass timeouts
        {
            get{return _timeouts;}
            set { _timeouts = value; }
        }

        public string serverName
        {
            get { return _serverName; }
            set { _serverName = value; }
        }

        /// <summary>
        /// Read from a databases wrapper element holding one database child per entry.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("databases")]
        [System.Xml.Serialization.XmlArrayItemAttribute("database", typeof(database))]
        public database[] databases
        {
            get
            {
                return this._databases;
            }
            set
            {
                this._databases = value;
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name that returns the first match's Value. With
        /// entries named Main holding X and Archive holding Y, the suffix "Archive" returns Y. A
        /// null or empty databases array, or no match, returns string.Empty, and duplicate names
        /// resolve to the earlier entry.
        /// </summary>
        public string GetDataBaseName(string databaseSuffix)
        {
            if (databases != null)
            {
                if (databases.Length > 0)
                {
                    foreach (database db in databases)
                    {
                        if (db.name == databaseSuffix)
                        {
                            return db.Value;
                        }
                    }
                }
            }
            return string.Empty;

        }

        public string databasePrefix
        {
            get { return _databasePrefix; }
            set { _databasePrefix = value; }
        }

        /// <summary>
        /// indicator to use encrypted database password
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public bool encrypted
        {
            // Read from an encrypted attribute on the SQLlogin element, and false when absent.
            get { return _encrypted; }
            set { _encrypted = value; }
        }

    }

    [Serializable]
    public class timeoutsClass
    {
        /// <summary>
        /// Default values that are kept when the timeouts element lacks the matching attribute.
        /// </summary>
        int _sqlConnection = 15;
        int _sqlCommand = 30;

        /// <summary>
        /// override the connection timeout in the connection string
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public int sqlConnection
        {
            get { return _sqlConnection; }
            set { _sqlConnection = value; }
        }

        /// <summary>
        /// default is 30.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public int sqlCommand
        {
            get { return _sqlCommand; }
            set { _sqlCommand = value; }
        }

    }

    [Serializable]
    public class database
    {
        /// <summary>
        /// An element such as database name="Main" with text X yields name Main and Value X, which
        /// GetDataBaseName returns for "Main".
        /// </summary>
        string _name = string.Empty;
        string _value = string.Empty;

        [XmlAttribute()]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        [XmlText()]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }

    /// <summary>
    /// Base login record, serialized entirely as attributes. The password travels in its stored
    /// form, and encryptedPassword tells the getter whether to decrypt it.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class login
    {
        string _username;
        string _password;
        bool _encryptedPassword;
        string _plus2UserId;
		string _appType;

        [System.Xml.Serialization.XmlAttribute()]
        public string username
        {
            get { return _username; }
            set { _username = value; }
        }

        /// <summary>
        /// Kept out of the XML so the serializer never writes the decrypted text. File reads and
        /// writes go through passwordStored instead.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public string password
        {
            get
            {
                // When encryptedPassword is true, each read decrypts the stored text through
                // CryptoHelper.DecryptText. A null or empty value is returned as is, without
                // calling the decryptor.
                if (_encryptedPassword)
                {
                    // Do not encrypt or decrypt an empty string
                    if (string.IsNullOrEmpty(_password))
                        return _password;
                    else
                        return MeldaRen.Core.LoyaltyLink.Cryptography.CryptoHelper.DecryptText(_password);
                }
                return _password;
            }
            // The setter stores the value unchanged. While encryptedPassword is true it must be
            // given text that is already encrypted, or the getter will try to decrypt plain text.
            set { _password = value; }
        }

        /// <summary>
        /// Stored form of the password as read from and written to the file, without decryption.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("password")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string passwordStored
        {
            // Maps the XML password attribute directly to the field, so loading and saving
            // round-trip the stored text with no encryption or decryption.
            get { return _password; }
            set { _password = value; }
        }

        [System.Xml.Serialization.XmlAttribute()]
        public bool encryptedPassword
        {
            // False when the attribute is absent, in which case password returns the stored text
            // as is.
            get { return _encryptedPassword; }
            set { _encryptedPassword = value; }
        }

        [System.Xml.Serialization.XmlAttribute()]
        public string plus2UserId
        {
            get { return _plus2UserId; }
            set { _plus2UserId = value; }
        }

        [System.Xml.Serialization.XmlAttribute()]
        public string appType
        {
            get { return _appType; }
            set { _appType = value; }
        }
        
    }

    [Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class IP
    {
        string _address;

        /// <summary>
        /// XmlText puts each address in the element's text content rather than in an attribute.
        /// </summary>
        [System.Xml.Serialization.XmlText()]
        public string address
        {
            get { return _address; }
            set { _address = value; }
        }
    }

    /// <summary>
    /// Max length validations
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class MaxLength
    {
        /// <summary>
        /// Length limits for individual member fields, each an int that stays 0 until set. Every
        /// property here is a plain pass-through to its field.
        /// </summary>
        int _cardID;
        int _firstNames;
        int _lastName;
        int _priceLevelID;
        int _salutation;
        int _titleID;
        int _siteID;
        int _statusID;
        int _homeCountry;
        int _homeEmail;
        int _homeFax;
        int _homeLocality;
        int _homePostcode;
        int _homeproperty;
        int _homeRegion;
        int _homeStreet;
        int _homeTelephone;
        int _homeTelephoneTAPI;
        int _homeTown;
        int _inheritHomeAddress;
        int _mobileTelephone;
        int _mobileTelephoneTAPI;
        int _inheritWorkAddress;
        int _workCompany;
        int _workCountry;
        int _workDepartment;
        int _workEmail;
        int _workFax;
        int _workJobTitle;
        int _workLocality;
        int _workPostcode;
        int _workProperty;
        int _workRegion;
        int _workStreet;
        int _workTelephone;
        int _workTelephoneExtension;
        int _workTelephoneTAPI;
        int _workTown;
        int _inheritCCWorkAddress;
        int _loginID;
        int _password;
        int _userID;
        int _preferredLockerID;

        /// <summary>
        /// Each public property serializes as a child element named exactly as the property, with
        /// the same case, for example cardID.
        /// </summary>
        public int cardID
        {
            get { return _cardID; }
            set { _cardID = value; }
        }
        public int firstNames
        {
            get { return _firstNames; }
            set { _firstNames = value; }
        }
        public int lastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }
        public int priceLevelID
        {
            get { return _priceLevelID; }
            set { _priceLevelID = value; }
        }
        public int salutation
        {
            get { return _salutation; }
            set { _salutation = value; }
        }
        public int titleID
        {
            get { return _titleID; }
            set { _titleID = value; }
        }
        public int siteID
        {
            get { return _siteID; }
            set { _siteID = value; }
        }
        
        public int statusID
        {
            get { return _statusID; }
            set { _statusID = value; }
        }
        public int homeCountry
        {
            get { return _homeCountry; }
            set { _homeCountry = value; }
        }
        public int homeEmail
        {
            get { return _homeEmail; }
            set { _homeEmail = value; }
        }
        public int homeFax
        {
            get { return _homeFax; }
            set { _homeFax = value; }
        }
        public int homeLocality
        {
            get { return _homeLocality; }
            set { _homeLocality = value; }
        }
        public int homePostcode
        {
            get { return _homePostcode; }
            set { _homePostcode = value; }
        }
        public int homeproperty
        {
            get { return _homeproperty; }
            set { _homeproperty = value; }
        }
        public int homeRegion
        {
            get { return _homeRegion; }
            set { _homeRegion = value; }
        }
        public int homeStreet
        {
            get { return _homeStreet; }
            set { _homeStreet = value; }
        }
        public int homeTelephone
        {
            get { return _homeTelephone; }
            set { _homeTelephone = value; }
        }
        public int homeTelephoneTAPI
        {
            get { return _homeTelephoneTAPI; }
            set { _homeTelephoneTAPI = value; }
        }
        public int homeTown
        {
            get { return _homeTown; }
            set { _homeTown = value; }
        }
        public int inheritHomeAddress
        {
            get { return _inheritHomeAddress; }
            set { _inheritHomeAddress = value; }
        }
        public int mobileTelephone
        {
            get { return _mobileTelephone; }
            set { _mobileTelephone = value; }
        }
        public int mobileTelephoneTAPI
        {
            get { return _mobileTelephoneTAPI; }
            set { _mobileTelephoneTAPI = value; }
        }
        public int inheritWorkAddress
        {
            get { return _inheritWorkAddress; }
            set { _inheritWorkAddress = value; }
        }
        public int workCompany
        {
            get { return _workCompany; }
            set { _workCompany = value; }
        }
        public int workCountry
        {
            get { return _workCountry; }
            set { _workCountry = value; }
        }
        public int workDepartment
        {
            get { return _workDepartment; }
            set { _workDepartment = value; }
        }
        public int workEmail
        {
            get { return _workEmail; }
            set { _workEmail = value; }
        }
        public int workFax
        {
            get { return _workFax; }
            set { _workFax = value; }
        }
        public int workJobTitle
        {
            get { return _workJobTitle; }
            set { _workJobTitle = value; }
        }
        public int workLocality
        {
            get { return _workLocality; }
            set { _workLocality = value; }
        }
        public int workPostcode
        {
            get { return _workPostcode; }
            set { _workPostcode = value; }
        }
        public int workProperty
        {
            get { return _workProperty; }
            set { _workProperty = value; }
        }
        public int workRegion
        {
            get { return _workRegion; }
            set { _workRegion = value; }
        }
        public int workStreet
        {
            get { return _workStreet; }
            set { _workStreet = value; }
        }
        public int workTelephone
        {
            get { return _workTelephone; }
            set { _workTelephone = value; }
        }
        public int workTelephoneExtension
        {
            get { return _workTelephoneExtension; }
            set { _workTelephoneExtension = value; }
        }
        public int workTelephoneTAPI
        {
            get { return _workTelephoneTAPI; }
            set { _workTelephoneTAPI = value; }
        }
        public int workTown
        {
            get { return _workTown; }
            set { _workTown = value; }
        }
        public int inheritCCWorkAddress
        {
            get { return _inheritCCWorkAddress; }
            set { _inheritCCWorkAddress = value; }
        }
        public int loginID
        {
            get { return _loginID; }
            set { _loginID = value; }
        }
        public int password
        {
            get { return _password; }
            set { _password = value; }
        }
        public int userID
        {
            get { return _userID; }
            set { _userID = value; }
        }
        public int preferredLockerID
        {
            get { return _preferredLockerID; }
            set { _preferredLockerID = value; }
        }
    }

    /// <summary>
    /// Exception for Max Length
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class LengthException
    {
        /// <summary>
        /// XmlText on an enum means the element's text must match one of LengthExceptionType's
        /// serialized names. Any other text makes Deserialize throw.
        /// </summary>
        LengthExceptionType _mode;
        /// <summary>
        /// Use an Error or a Warning in the exception
        /// That is for where there's an exception, should that exception 
        /// raise an error or a warning through the WebService
        /// </summary>
        [System.Xml.Serialization.XmlText()]
        public LengthExceptionType mode
        {
            get { return _mode; }
            set { _mode = value; }
        }
    }

    /// <summary>
    /// Only eventID, siteID and userID are read from or written to XML. detail, eDateTime, memberID
    /// and milliseconds are XmlIgnore and exist only in memory.
    /// </summary>
    public class EventLog
    {
        string _detail;
        DateTime _eDateTime;
        Int16 _eventID;
        Int32 _memberID;
        int _milliseconds;
        string _siteID;
        int _userID;

        [System.Xml.Serialization.XmlIgnore]
        public string detail
        {
            get{return _detail;}
            set{_detail = value;}
        }
        [System.Xml.Serialization.XmlIgnore]
        public DateTime eDateTime
        {
            get { return _eDateTime; }
            set { _eDateTime = value; }
        }

        public Int16 eventID
        {
            get { return _eventID; }
            set { _eventID = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int memberID
        {
            get { return _memberID; }
            set { _memberID = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int milliseconds
        {
            get { return _milliseconds; }
            set { _milliseconds = value; }
        }

        public string siteID
        {
            get { return _siteID; }
            set { _siteID = value; }
        }
        public int userID
        {
            get { return _userID; }
            set { _userID = value; }
        }
    }

    /// <summary>
    /// Adds a hotlistCard flag to the inherited memberRecordAccess flags. With the base classes
    /// this makes ten boolean attributes on one element, all false by default.
    /// </summary>
    public class MemberEditRecordAccess : memberRecordAccess
    {
        bool _hotlistCard = false;

        [XmlAttribute("hotlistCard")]
        public bool hotlistCard
        {
            get { return _hotlistCard; }
            set { _hotlistCard = value; }
        }
    }

    /// <summary>
    /// Four boolean attributes, each false unless the XML sets it. memberRecordAccess and
    /// MemberEditRecordAccess extend this class.
    /// </summary>
    [Serializable]
    public class memberRecordCreateRequiredParts
    {
        bool _homeContactDetails = false;
        bool _workContactDetails = false;
        bool _otherDetails = false;
        bool _userFields = false;

        /// <summary>
        /// Home Address Dependencies
        /// Phones
        /// Email
        /// Web
        /// Fax
        /// </summary>
        [XmlAttribute("homeContactDetails")]
        public bool homeContactDetails
        {
            get { return _homeContactDetails; }
            set { _homeContactDetails = value; }
        }

        /// <summary>
        /// Work Address Dependencies
        /// Phones
        /// Email
        /// Web
        /// Fax
        /// </summary>
        [XmlAttribute("workContactDetails")]
        public bool workContactDetails
        {
            get { return _workContactDetails; }
            set { _workContactDetails = value; }
        }
        /// <summary>
        ///  Other Details Dependencies
        /// "Notes", 
        /// </summary>
        [XmlAttribute("otherDetails")]
        public bool otherDetails
        {
            get { return _otherDetails; }
            set { _otherDetails = value; }
        }

        /// <summary>
        /// User FieldID dependancies
        /// "User1", "User2", "User3", "User4"
        /// </summary>
        [XmlAttribute("userFields")]
        public bool userFields
        {
            get { return _userFields; }
            set { _userFields = value; }
        }
    }
    /// <summary>
    /// Inherited properties serialize on the same element as these, so one element carries the four
    /// inherited flags and these five.
    /// </summary>
    [Serializable]
    public class memberRecordAccess : memberRecordCreateRequiredParts
    {
        /// <summary>
        /// Reads false when the main attribute is absent, like every other flag in this class.
        /// </summary>
        bool _main = false;
        /// <summary>
        /// Corp Dependencies for CorporateAccount, CorporateDistrict, CompanyGroup, CompanyReferenceBusiness
        /// </summary>
        bool _corporateDetails = false;
        /// <summary>
        /// Connect Dependencies for LastKioskId and  KioskPostcode 
        /// </summary>
        bool _connectAndKioskDetails = false;
        /// <summary>
        /// History_Access Dependencies for ActivitiesLog, ActivitiesUnreviewed
        /// </summary>
        bool _history = false;
        /// <summary>
        /// MembersPreferences_Access Dependencies for GymSessionsPerWeek, ActivityIDs
        /// </summary>
        bool _membersPreferences = false;

        [XmlAttribute("main")]
        public bool main
        {
            get { return _main; }
            set { _main = value; }
        }
        [XmlAttribute("corporateDetails")]
        public bool corporateDetails
        {
            get { return _corporateDetails; }
            set { _corporateDetails = value; }
        }
        [XmlAttribute("connectAndKioskDetails")]
        public bool connectAndKioskDetails
        {
            get { return _connectAndKioskDetails; }
            set { _connectAndKioskDetails = value; }
        }

        [XmlAttribute("history")]
        public bool history
        {
            get { return _history; }
            set { _history = value; }
        }
        [XmlAttribute("membersPreferences")]
        public bool membersPreferences
        {
            get { return _membersPreferences; }
            set { _membersPreferences = value; }
        }
    }

    /// <summary>
    /// Name and value pair: an element with Name="a" and text b yields Name a and Value b. Both
    /// stay empty strings when they are absent.
    /// </summary>
    [Serializable]
    public class Setting
    {
        string _name = string.Empty;
        string _value = string.Empty;

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlText]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }

    /// <summary>
    /// AppName is an attribute, while the other three properties are child elements. The ID lists
    /// are kept as raw strings and are not parsed here.
    /// </summary>
    [Serializable]
    public class BookableActivities
    {
        /// <summary>
        /// Only AppName starts as an empty string. The two ID lists and AreaId stay null when their
        /// elements are missing.
        /// </summary>
        string _appName = string.Empty;
        string _bookableActivityGroupIds;
        string _bookableActivityIds;
        string _areaId;

        [XmlAttribute("AppName")]
        public string AppName
        {
            get { return _appName; }
            set { _appName = value; }
        }
        public string BookableActivityGroupIds
        {
            get { return _bookableActivityGroupIds; }
            set { _bookableActivityGroupIds = value; }
        }
        public string BookableActivityIds
        {
            get { return _bookableActivityIds; }
            set { _bookableActivityIds = value; }
        }

        public string AreaId
        {
            get { return _areaId; }
            set { _areaId = value; }
        }
    }
}
