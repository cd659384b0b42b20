/*
 * Data contract pairing a CorrespondenceDetail with a SiteId. It has no validation of its own.
 */
using System.Runtime.Serialization;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Transport.QueryObjects
{
    [DataContract]
    public class AddCorrespondenceRequest
    {

        [DataMember]
        public CorrespondenceDetail CorrespondenceDetail { get; set; }
        [DataMember]
        public string SiteId { get; set; }

    }
}
