/*
 * Carries a username, password and application name, each a readable and writable string.
 */
using System.Web.Services.Protocols;

namespace MeldaRen.Core.LoyaltyLink.Security
{
    public interface IAuthHeader
    {
        string Username { get; set; }

        string Password { get; set; }

        string AppName { get; set; }
    }
}
