using System.Web.Services.Protocols;

namespace MeldaRen.Core.LoyaltyLink.Security
{
    /// <summary>
    /// A SOAP Header that is used to log on to web services
    /// </summary>
    public class AuthHeader : SoapHeader, IAuthHeader
    {
        private string _username;

        /// <summary>
        /// Public read/write properties are serialized as elements of the SOAP header, so renaming
        /// one changes the message format.
        /// </summary>
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        private string _password;

        /// <summary>
        /// Stored as given; null or empty values are not rejected here.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        private string _appName;

        public string AppName
        {
            get { return _appName; }
            set { _appName = value; }
        }

    }
}
