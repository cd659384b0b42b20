/*
 * Wraps a list of FeatureSet objects in a data contract, and a null list passed in is stored as
 * null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class FeaturesSetResponse
    {
        [DataMember] public List<FeatureSet> FeatureSets { get; set; }

        public FeaturesSetResponse(List<FeatureSet> featureSets)
        {
            FeatureSets = featureSets;
        }
    }
}
