/*
 * Returns the result of adding a correspondence record; CorrespondenceId is nullable, so it can
 * stay empty when no id is set.
 */
using System;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [DataContract]
    public class CorrespondenceAddResult
    {
        [DataMember]
        public Nullable<int> CorrespondenceId { get; set; }

        [DataMember]
        public SuccessFailureWithMessage SuccessFailureWithMessage { get; set; }
    }
}
