/*
 * Bundles what a member is notified about: upcoming bookings, unpaid sales and messages. Each is a
 * list that stays null until assigned. UpcomingBooking holds one booking's times, status,
 * location, total and party details, with flags for whether it is an activity, a course or a
 * class.
 */
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport
{
    public class MemberNotificationDetails
    {
        public List<UpcomingBooking> UpcomingBookings { get; set; }

        public List<UnpaidSale> UnpaidSales { get; set; }

        public List<MemberMessage> MemberMessages { get; set; }
    }

    public class UpcomingBooking
    {
        public int BookingId { get; set; }

        public string ActivityId { get; set; }

        public string ActivityDescription { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public int WaitingListInd { get; set; }

        public int BookingRef { get; set; }

        public int SalesInvoiceId { get; set; }

        public string Status { get; set; }

        public string Location { get; set; }

        public decimal Total { get; set; }
        public int Duration { get; set; }

        /// <summary>
        /// These three flags are separate booleans, so nothing here stops more than one from being
        /// true.
        /// </summary>
        public bool IsActivity { get; set; }
        public bool IsCourse { get; set; }
        public bool IsClass { get; set; }

        public int PartyBookingIndicator { get; set; }

        public int PartySize { get; set; }
    }
}
