namespace MeldaRen.Core.Data.DataEntities
{
    /// <summary>
    /// One row of a site's activity list, which may be either an activity or an activity group.
    /// </summary>
    public class ActivityBySiteID
    {
        public string ID { get; set; }

        /// <summary>
        /// Ind to identify if this is an activity or an activity group.
        /// </summary>
        public bool IsActivity { get; set; }

        /// <summary>
        /// Contains Activity group description helpful for Presentation layer.
        /// </summary>
        public string ActivityGroupDescription { get; set; }

        public string Description { get; set; }

        public string ActivityGroupID { get; set; }

        public int ForwardBookingPeriod { get; set; }

        /// <summary>
        /// The colour is kept as a string here, while Course holds it as an int.
        /// </summary>
        public string BackColor { get; set; }
    }
}
