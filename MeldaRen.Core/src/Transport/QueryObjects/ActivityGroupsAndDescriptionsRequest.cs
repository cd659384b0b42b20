/*
 * Carries the filters for a lookup of activity groups and descriptions by site, description,
 * location, booking period and price level.
 */
namespace MeldaRen.Core.Transport.QueryObjects
{
    public class ActivityGroupsAndDescriptionsRequest
    {
        public string SiteID { get; set; }
        public string ActivityDescription { get; set; }
        public string Location { get; set; }
        public int AdvanceBookingPeriod { get; set; }
        public string PriceLevelId { get; set; }
        /// <summary>
        /// Unless a caller sets them, IsInfringed is true, BookAllSlotsInd 0, ActivityType 1 and
        /// ReturnPartyBookings false.
        /// </summary>
        public bool IsInfringed { get; set; } = true;
        public int BookAllSlotsInd { get; set; } = 0;
        public int ActivityType { get; set; } = 1;
        public bool ReturnPartyBookings { get; set; } = false;
    }
}
