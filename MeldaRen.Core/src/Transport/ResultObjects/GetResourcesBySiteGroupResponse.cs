/*
 * Response returning a list of site groups; unlike its sibling responses it is not sealed, so it
 * can be subclassed.
 */
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class GetResourcesBySiteGroupResponse : BaseResponseObject
    {
        public List<SiteGroup> SiteGroups { get; set; }
    }
}
