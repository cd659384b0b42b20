/*
 * Data contract holding one integer FeatureSetID, left at 0 by the constructor.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class SaveFeatureSetResponse
    {
        [DataMember] public int FeatureSetID { get; set; }

        public SaveFeatureSetResponse()
        { }
    }
}
