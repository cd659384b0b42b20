/*
 * Holds the result of a booking cancellation, with an ErrorMessage for failures and member,
 * activity, site and comment details. It also defines a record of one member's course session with
 * its invoice id, booking id, start time and a split-payment flag.
 */
using MeldaRen.Core.Errors;
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class BookingCancelled
    {
        public bool SuccessfullyCancelled { get; set; }
        public int CancellationRefNo { get; set; }
        public ErrorMessage ErrMessage { get; set; }
        public int MemberId { get; set; }
        public string MemberName { get; set; }
        public DateTime CancelDateTime { get; set; }
        public string Activity { get; set; }
        public string Location { get; set; }
        public string SiteName { get; set; }
        public string CancellationComments { get; set; }

        /// <summary>
        /// Stays zero unless a caller assigns a new booking id.
        /// </summary>
        public int NewBoookingId { get; set; }
        public string ActivityDescription { get; set; }
        public string SessionNo { get; set; }
        public string ActivityType { get; set; }
    }

    public class MemberCourseSessions
    {
        public int SalesInvoiceId { get; set; }
        public int BookingId { get; set; }
        public string ActivtyId { get; set; }
        public string SessionNo { get; set; }
        public DateTime StartDateTime { get; set; }
        public bool IsPaymentSplit { get; set; }
    }
}
