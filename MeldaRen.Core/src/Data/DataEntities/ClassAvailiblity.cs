/*
 * Carries the availability figures for one class slot and is nested inside Course through its
 * ClassAvailability property. Every value-type member is nullable, so an absent value stays null
 * instead of becoming zero.
 */
using System;
using System.ComponentModel;

namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class ClassAvailiblity
    {
        public string ActivityID { get; set; }
        public string Description { get; set; }
        public int? MemberBooked { get; set; }
        public int? ID { get; set; }

        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public int? Type { get; set; }
        public int? MaxBookees { get; set; }
        public int? BMPartySize { get; set; }

        public int? ForwardBookingPeriod { get; set; }
        /// <summary>
        /// WaitingListInd is a bool? here, while BookingMemberWaitingListInd and
        /// MaxBookingMemberWaitingListInd below are int? values.
        /// </summary>
        public bool? WaitingListInd { get; set; }
        public string ActivitySecondLanguageDescription { get; set; }
        public int? BookingMemberWaitingListInd { get; set; }

        public int? MaxBookingMemberWaitingListInd { get; set; }
        public int? WaitingListCount { get; set; }
        public string PriceLevelIdUsed { get; set; }
    }
}
