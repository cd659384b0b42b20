/*
 * Pairs a site id with the ids of the activities available there.
 */
using System.Collections.Generic;
using MeldaRen.Core.Constants.Activity;
using MeldaRen.Core.Transport.ResultObjects.Base;



namespace MeldaRen.Core.Transport.ResultObjects
{
    public sealed class SiteActivities
    {
        public string SiteID { get; set; }
        public List<string> ActivityIds { get; set; }
    }
}
