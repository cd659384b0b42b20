/*
 * Carries a subscription's cancellation data: the notice period, start, end, creation and
 * renewal-stop dates, the earliest end date, the auto-renew flag and the payment status. The dates
 * are nullable, so an absent date stays null instead of becoming DateTime.MinValue.
 */
using System;
using MeldaRen.Core.Buisness;

namespace MeldaRen.Core.Transport
{
    public class CancellationSubscriptionDetails
    {
        public NoticePeriod CancellationNoticePeriod { get; set; }
        public DateTime? EarliestEndDate { get; set; }
        public int StartDay { get; set; }
        public int Duration { get; set; }
        public NoticeDurationType DurationType { get; set; }
        public DateTime? StartDate { get; set; }
        public string PaymentStatus { get; set; }
        public DateTime? CreationDate { get; set; }
        public DateTime? RenewalStopDate { get; set; }
        public string SubTypeDescription { get; set; }
        public string SubTypeID { get; set; }
        public bool AutoRenewInd { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
