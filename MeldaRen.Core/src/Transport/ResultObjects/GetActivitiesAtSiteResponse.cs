/*
 * Returns, for each site, the ids of the activities held there.
 */
using System.Collections.Generic;
using MeldaRen.Core.Transport.ResultObjects.Base;



namespace MeldaRen.Core.Transport.ResultObjects
{
    public sealed class GetActivitiesAtSiteResponse : BaseResponseObject
    {
        public List<SiteActivities> ActivitiesAtSite { get; set; }
    }
}
