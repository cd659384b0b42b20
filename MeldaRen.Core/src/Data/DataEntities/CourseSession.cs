/*
 * Holds one scheduled session with non-nullable ints and dates, so an unset StartDateTime or
 * EndDateTime reads as DateTime.MinValue and unset counts read as zero.
 */
using System;

namespace MeldaRen.Core.Data.DataEntities
{
    public class CourseSession
    {
        public int Id { get; set; }

        public int PCID { get; set; }

        public string ActivityId { get; set; }

        public int MinBookees { get; set; }

        public int MaxBookees { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public string BookingDisplayName { get; set; }

        public string Comments { get; set; }

        public string UserId { get; set; }

        public int MergedSlotCount { get; set; }
    }
}
