/*
 * Holds token, plain-text token, username and password as public string fields, with no behavior.
 */
using System.Web;

namespace AccessControl.Core
{
    class AuthenticationDetails
    {
        public string token;
        public string plainTextToken;
        public string username;
        public string password;
    }
}
