/*
 * How a user is identified, as a byte serialized to XML under this namespace.
 */
using System.Xml.Serialization;

namespace MeldaRen.Core.Constants.Users
{
    [XmlType("IdentificationType", Namespace = "MeldaRen.Core.Constants.Users")]
    public enum IdentificationType : byte
    {
        ID,

        CardID,

        EmailAddress,

        Name
    };
}
