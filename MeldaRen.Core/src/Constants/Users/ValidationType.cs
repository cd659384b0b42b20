/*
 * Whether a user credential arrives as a plain or encrypted password.
 */
using System.Xml.Serialization;

namespace MeldaRen.Core.Constants.Users
{
    [XmlType("ValidationType", Namespace = "MeldaRen.Core.Constants.Users")]
    public enum ValidationType : byte
    {
        Password = 0,

        EncryptedPassword
    }
}
