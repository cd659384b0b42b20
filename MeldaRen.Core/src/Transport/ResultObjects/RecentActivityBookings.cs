/*
 * Summarises a member's recent booking of an activity: when it starts, when it was booked,
 * sessions left, the forward booking period and the party indicator.
 */
using System;
using MeldaRen.Core.Constants.Activity;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class RecentActivityBookings
    {
        public string ActivityDescription { get; set; }

        public string ActivityId { get; set; }

        public DateTime StartDateTime { get; set; }

        public int RemainingSessionCount { get; set; }

        public ActivityType ActType { get; set; }

        public DateTime BookedDateTime { get; set; }

        public int ForwardBookingPeriod { get; set; }

        /// <summary>
        /// PartyBookingIndicator is an int, not a bool.
        /// </summary>
        public int PartyBookingIndicator { get; set; }
    }
}
