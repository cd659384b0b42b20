/*
 * Data contract holding one integer FeatureID, left at 0 by the constructor.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class SaveFeatureResponse
    {
        [DataMember] public int FeatureID { get; set; }

        public SaveFeatureResponse()
        { }
    }
}
