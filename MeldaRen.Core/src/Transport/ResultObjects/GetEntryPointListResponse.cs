/*
 * Data contract response that lists entry point details.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [DataContract]
    public class GetEntryPointListResponse : BaseResponseObject
    {
        [DataMember]
        public List<EntryPointDetail> EntryPointList { get; set; }

        /// <summary>
        /// One constructor calls the parameterless base constructor and the other passes the
        /// outcome message to BaseResponseObject; both leave EntryPointList null.
        /// </summary>
        public GetEntryPointListResponse() : base()
        {
        }

        public GetEntryPointListResponse(SuccessFailureWithMessage message) : base(message)
        {
        }
    }
}
