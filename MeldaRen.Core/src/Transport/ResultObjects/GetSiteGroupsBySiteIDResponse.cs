/*
 * Sealed response returning a list of sites, beside the members inherited from BaseResponseObject.
 */
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public sealed class GetSiteGroupsBySiteIDResponse : BaseResponseObject
    {
        public List<Site> Sites { get; set; }
    }
}
