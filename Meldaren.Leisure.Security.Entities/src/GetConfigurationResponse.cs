/*
 * Returns Configuration entries under the Items property of a data contract, holding the list
 * reference the constructor receives.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class GetConfigurationResponse
    {
        [DataMember] public List<Configuration> Items { get; set; }

        public GetConfigurationResponse(List<Configuration> items)
        {
            Items = items;
        }
    }
}
