/*
 * Empty data contract with no DataMember properties, so it serializes no fields.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class DeleteUserResponse
    {
        public DeleteUserResponse()
        { }
    }
}
