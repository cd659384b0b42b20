using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport.QueryObjects
{
    /// <summary>
    /// Holds the request to call method to get last user activity date to be used to determine if a lead should be reassigned.
    /// </summary>
    [DataContract]
    public class GetMwsUserLastActivityDateRequest
    {
    }
}
