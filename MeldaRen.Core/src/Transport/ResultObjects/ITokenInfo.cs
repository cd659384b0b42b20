/*
 * Creates a token from a last name, member id and validity minutes, exposing its value read-only.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public interface ITokenInfo
    {
        bool CreateToken(string memberLastName, int memberId, int validityMins);
        string TokenValue { get; }
    }
}
