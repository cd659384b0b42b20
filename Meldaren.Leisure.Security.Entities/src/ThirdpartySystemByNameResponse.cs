/*
 * Extends BaseResponse with one ThirdPartySystem, stored as passed to the constructor, and there
 * is no parameterless constructor.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class ThirdPartySystemByNameResponse : BaseResponse
    {
        [DataMember] public ThirdPartySystem System { get; set; }

        public ThirdPartySystemByNameResponse( ThirdPartySystem system )
        {
            System = system;
        }
    }
}
