/*
 * Wraps a list of Application objects in a data contract so that one reply can return every
 * application, stored as the constructor receives it.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class AllApplicationsResponse
    {
        [DataMember] public List<Application> Applications { get; set; }

        public AllApplicationsResponse(List<Application> applications)
        {
            Applications = applications;
        }
    }
}
