/*
 * Holds daily booking limits, with a global count and limit plus a daily limit for each activity,
 * tagged with an application id.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport
{
    public class BookingRestrictionsActivityModel
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public int DailyBookings { get; set; }
    }

    public class BookingRestrictionsModel
    {
        public int GlobalBookingsToday { get; set; }
        public int GlobalDailyBookings { get; set; }
        /// <summary>
        /// Restrictions is not initialised and stays null until a list is assigned.
        /// </summary>
        public List<BookingRestrictionsActivityModel> Restrictions { get; set; }
        public string AppId { get; set; }
    }
}
