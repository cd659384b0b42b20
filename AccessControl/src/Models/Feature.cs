/*
 * Names one permitted feature and the feature set it belongs to.
 */
using System;

namespace AccessControl.Models
{
    public class Feature
    {
        public String FeatureName { get; set; }
        public String FeatureSetName { get; set; }
    }
}
