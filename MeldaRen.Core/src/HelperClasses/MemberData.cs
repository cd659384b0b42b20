/*
 * A data-contract enum with a single member, marked EnumMember for serialization.
 */
using System.Runtime.Serialization;

namespace MeldaRen.Core.HelperClasses
{
    [DataContract]
    public enum MemberData
    {
        [EnumMember]
        MemberData,
    }
}
