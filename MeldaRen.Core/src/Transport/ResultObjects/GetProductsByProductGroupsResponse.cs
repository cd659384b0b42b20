/*
 * Sealed response returning a list of resource product groups, beside the members inherited from
 * BaseResponseObject.
 */
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public sealed class GetProductsByProductGroupsResponse : BaseResponseObject
    {
        public List<ResourceProductGroup> ProductGroups { get; set; }
    }
}
