/*
 * Checks a login from site, identification and validation strings, or from a single token.
 */
namespace MeldaRen.Core.Interfaces
{
    public interface IloginService
    {
        ILoginInfo CheckLogin(string siteId, string identification, string validation);

        ILoginInfo CheckLoginWithToken(string token);
    }
}
