/*
 * Holds string keys for an authentication token, user name and password.
 */
namespace AccessControl.Constants
{
    public class AuthenticationConstants
    {
        public const string AUTHENTICATIONTOKEN = "AuthenticationToken";
        public const string USERNAME = "UserName";
        public const string PASSWORD = "Password";
    }
}
