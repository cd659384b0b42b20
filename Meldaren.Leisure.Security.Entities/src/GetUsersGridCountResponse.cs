/*
 * Data contract holding one integer Count, which stays 0 until a caller sets it.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class GetUsersGridCountResponse
    {
        [DataMember]  public int Count { get; set; }

        public GetUsersGridCountResponse()
        {}
    }
}
