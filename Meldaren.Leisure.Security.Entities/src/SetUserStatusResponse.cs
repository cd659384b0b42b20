/*
 * Empty data contract with no DataMember properties, so it carries no serialized fields.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class SetUserStatusResponse
    {
        public SetUserStatusResponse()
        { }
    }
}
