/*
 * Byte result codes for a user check, XML-serialized; no member takes value 2.
 */
using System.Xml.Serialization;

namespace MeldaRen.Core.Constants.Users
{
    [XmlType("Status", Namespace = "MeldaRen.Core.Constants.Users")]
    public enum Status : byte
    {
        Success = 0,

        AccountLocked = 1,

        Failure = 3,

        MultipleMatch = 4,

        Inactive = 5
    };
}
