/*
 * Describes one booking linked to a sales invoice: booking id, activity, when it was booked, and
 * its start and end times.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class CashlessBooking
    {
        public int SalesInvoiceId { get; set; }
        public int BookingId { get; set; }
        public DateTime BookedDateTime { get; set; }
        public DateTime StartDateTime { get; set; }
        public string ActivityId { get; set; }
        public string ActivityDesc { get; set; }
        public DateTime BookingEndDateTime { get; set; }
    }   
}
