using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services.Protocols;
using System.Configuration;
using System.Xml.Linq;
using System.Collections.Specialized;
using System.Management;
using MeldaRen.Core.LoyaltyLink.Cryptography;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.LoyaltyLink.Security
{
    public class Auth : IAuth
    {
        private MeldaRen.Core.LoyaltyLink.Configuration.appConfig _config;

        /// <summary>
        /// Create an Auth object which is used for authorising incoming requests from a client application
        /// </summary>
        public Auth()
        {
            _config = MeldaRen.Core.LoyaltyLink.Configuration.appConfig.LoadDetails("MWSConfig.config");
        }

        /// <summary>
        /// Create an Auth object which is used for authorising external services incoming requests 
        /// </summary>
        /// <param name="config"></param>
        public Auth(MeldaRen.Core.LoyaltyLink.Configuration.appConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Config object with the 
        /// allowed username, password and IP configurations that has been check against
        /// </summary>
        public MeldaRen.Core.LoyaltyLink.Configuration.appConfig Config
        {
            get { return _config; }
            set { _config = value; }
        }

        /// <summary>
        /// This method authenticated a MWS client when using service external to MWS 
        /// </summary>
        /// <param name="details">The current HTTPContext</param>
        /// <param name="authentication">The client authentication scheme</param>
        /// <param name="localhostOnly">Whether connection should only be allowed from localhost</param>
        public void Authenticate(HttpContext details, AuthHeader authentication, bool localhostOnly)
        {
            // the caller's IP is only checked when we have the details and whitelist validation applies
            if (details != null && ApplyWhitelistValidation(_config.ApplicationId))
            {
                AuthenticateIP(details.Request.ServerVariables, authentication);
            }

            if (_config.authentication.useLogin)
            {
                AuthenticateUsernamePassword(authentication);
            }

            if (localhostOnly)
            {
                AuthenticateLocalhost(details.Request.ServerVariables);
            }
        }

        /// <summary>
        /// Validates the IP of the caller and checks if the web service call is from within the local network.
        /// </summary>
        /// <param name="details">Contains information about the current request</param>
        public void Authenticate(HttpContext details)
        {

            if (_config.authentication.allowedIP)
            {

                AuthenticateIP(details.Request.ServerVariables);
            }


            AuthenticateLocalhost(details.Request.ServerVariables);
        }

        /// <summary>
        /// Authenticates the user using the should username, password and appName provided.
        /// </summary>
        /// <param name="Authentication"></param>
        public void AuthenticateUsernamePassword(AuthHeader Authentication)
        {
            if (Authentication != null)  // If the client has provided some authentication details
            {
                bool isValidUsername = false;

                for (int i = 0; i < _config.useLogin.Length; i++)
                {
                    if (System.String.Compare(Authentication.Username, _config.useLogin[i].username) == 0 && _config.useLogin[i].username != null)
                        if (System.String.Compare(Authentication.Password, _config.useLogin[i].password) == 0 && _config.useLogin[i].password != null)
                        {
                            if (String.IsNullOrEmpty(Authentication.AppName))
                                throw new ArgumentException("The AppName cannot be empty.");
                            isValidUsername = true;
                            break;
                        }
                }

                if (!isValidUsername)
                {
                    throw new ArgumentException("The username and password is not allowed.");
                }
            }
            else  // Otherwise throw an error to indicate no authentication was provided
            {
                throw new ArgumentNullException("AuthHeader", "The AuthHeader cannot be null, please specify an AuthHeader");
            }
        }

        /// <summary>
        /// Checks if the calling client's IP is on the whitelist.
        /// </summary>
        /// <param name="serverVariables"></param>
        public void AuthenticateIP(NameValueCollection serverVariables, AuthHeader authentication = null)
        {
            bool isValidIP = false;
            
            if (authentication != null)
            {
                bool isRestrictedUser = IsRestrictedUser(authentication.Username, _config.ApplicationId);
                if (!_config.authentication.validateAllUsers && isRestrictedUser)
                    return;
            }
            
            for (int i = 0; i < _config.allowedIP.Length; i++)
            {
                string remoteIP = serverVariables["REMOTE_HOST"];

                //Extended Check
                if (authentication != null)
                {
                    string decryptedAddress = MeldaRen.Core.LoyaltyLink.Cryptography.Crypto.Decryptor(_config.allowedIP[i].address, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
                    if (decryptedAddress.EndsWith(".*"))
                    {
                        decryptedAddress = decryptedAddress.Remove(decryptedAddress.LastIndexOf('.'));
                        remoteIP = remoteIP.Remove(remoteIP.LastIndexOf('.'));
                    }

                    if (decryptedAddress.StartsWith("*"))
                    {
                        string govkey = decryptedAddress.Substring(2, decryptedAddress.Length - 2);
                        if (String.Compare(remoteIP, govkey, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            isValidIP = true;
                            break;
                        }
                    }
                    else
                    {
                        string remoteUser_IP = string.Format("{0}|{1}", authentication.Username, remoteIP);
                        if (String.Compare(remoteUser_IP, decryptedAddress, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            isValidIP = true;
                            break;
                        }
                    }
                }
                else
                {
                    if (String.Compare(remoteIP, _config.allowedIP[i].address, StringComparison.OrdinalIgnoreCase) == 0 && _config.allowedIP[i].address != null)
                    {
                        isValidIP = true;
                        break;
                    }
                }
            }

            if (!isValidIP)
            {
                throw new ArgumentException("The remote host IP is not allowed.");
            }
        }

        /// <summary>
        /// Checks if the calling client's IP is on the local host.
        /// </summary>
        /// <param name="serverVariables"></param>
        public void AuthenticateLocalhost(NameValueCollection serverVariables)
        {
            if (serverVariables["REMOTE_HOST"] != serverVariables["LOCAL_ADDR"])
            {
                throw new ArgumentException("The remote host IP is not the local address IP");
            }
        }

        /// <summary>
        /// Checks if the web service call is from within the local network.
        /// </summary>
        public bool IsLocalHost(NameValueCollection serverVariables)
        {
            bool isValidIP = true;

            if (serverVariables["REMOTE_HOST"] != serverVariables["LOCAL_ADDR"])
            {
                isValidIP = false;
            }

            return isValidIP;
        }

        public void DecryptSQLuser(bool isUsernameEncrypted = false)
        {
            if (_config.SQLlogin.encrypted)
            {
                try
                {
                    if (isUsernameEncrypted)
                        _config.SQLlogin.username = Crypto.Decryptor(_config.SQLlogin.username, 
                                                                     CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);

                    _config.SQLlogin.password = Crypto.Decryptor(_config.SQLlogin.password,
                                                                    CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);

                    _config.SQLlogin.encrypted = false;
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message, e.InnerException);
                }
            }
        }

        private bool ApplyWhitelistValidation(string applicationId)
        {
            if (!string.IsNullOrEmpty(applicationId))
            {
                AppConfigHelper appConfigHelper = new AppConfigHelper();
                string whitelistAppSetting = appConfigHelper.GetWebConfigValue("ApplyWhitelistInMWS", "MWSWhitelistSettings", applicationId);                

                if (!string.IsNullOrEmpty(whitelistAppSetting))
                {
                    bool whitelistSetting;
                    bool.TryParse(whitelistAppSetting, out whitelistSetting);

                    return whitelistSetting;
                }                
            }
            return true; // Default ApplyWhitelistInMWS setting should be set to true
        }

        private bool IsRestrictedUser(string userName, string applicationId)
        {
            if (!string.IsNullOrEmpty(applicationId))
            {
                AppConfigHelper appConfigHelper = new AppConfigHelper();
                string restrictedUsers = appConfigHelper.GetWebConfigValue("RestrictedUserList", "UserLogins", applicationId);

                if (string.IsNullOrEmpty(restrictedUsers) || string.IsNullOrEmpty(userName))
                    return false;

                string[] restrictedUserNames = restrictedUsers.Split(new[] { ',', ';', '|', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                if (restrictedUserNames.Any(restrictedUser => string.Equals(restrictedUser.Trim(), userName.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return true;
            }
            return false;
        }
    }
}
