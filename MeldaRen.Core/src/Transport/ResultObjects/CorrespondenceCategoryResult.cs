/*
 * Wraps the root correspondence category group, whose nested Groups and Categories arrays hold the
 * whole tree.
 */
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [DataContract]
    public class CorrespondenceCategoryResult
    {
        #region Properties
        [DataMember]
        public CorrespondenceCategoryGroup CorrespondenceCategoryGroupResult { get; set; }
        #endregion
    }
}
