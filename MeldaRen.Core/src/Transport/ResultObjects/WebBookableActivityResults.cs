/*
 * Lists one web-bookable activity with its group and site, a duration, web comments, whether it
 * takes party bookings, and its minimum and maximum bookees.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class WebBookableActivityResults
    {
        public string ActivityGroupId { get; set; }

        public string ActivityGroupDescription { get; set; }

        public string SiteId { get; set; }

        public string SiteDescription { get; set; }

        public string ActivityId { get; set; }

        public string ActivityDescription { get; set; }

        /// <summary>
        /// ActivityDuration is a plain int, and its unit is not stated here.
        /// </summary>
        public int ActivityDuration { get; set; }

        public string ActivityWebComments { get; set; }

        public bool PartyBooking { get; set; }

        /// <summary>
        /// MinBookees and MaxBookees bound the number of bookees.
        /// </summary>
        public int MinBookees { get; set; }

        public int MaxBookees { get; set; }
    }
}
