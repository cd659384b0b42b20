/*
 * Holds one row that links a site to an activity and its activity group.
 */
namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class ActivitiesAtSite
    {
        public string SiteID { get; set; }

        public string ActivityID { get; set; }

        public string ActivityGroupID { get; set; }
    }
}
