/*
 * Carries a list of Feature objects in a data contract, set through the constructor but still
 * publicly settable afterwards.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class FeatureResponse
    {
        [DataMember] public List<Feature> Features { get; set; }

        public FeatureResponse(List<Feature> features)
        {
            Features = features;
        }
    }
}
