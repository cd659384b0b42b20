using static MeldaRen.Core.Transport.BookingInfo;

namespace MeldaRen.Core.HelperClasses
{
    public class SalesInvoiceStatusHelper
    {
        private int _salesInvoiceId { get; set; }
        private int? _salestatusind { get; set; }
        private int _usedsubref { get; set; }
        private decimal? _total { get; set; }
        private int _waitingListPos { get; set; }
        public SalesInvoiceStatuses SalesInvoiceStatus { get; private set; }
        /// <summary>
        /// The status is computed once here and never recalculated.
        /// </summary>
        public SalesInvoiceStatusHelper(int salesInvoiceId, int? salestatusind, 
            int usedsubref, decimal? total, int waitingListPos)
        {
            _salesInvoiceId = salesInvoiceId;
            _salestatusind = salestatusind;
            _usedsubref = usedsubref;
            _total = total;
            _waitingListPos = waitingListPos;
            SetSalesInvoiceStatuses();
        }

        private void SetSalesInvoiceStatuses()
        {
            // Branches are tested in order and the first match wins, so rearranging them changes
            // results for inputs that satisfy more than one test. Only the subscription branch
            // requires a negative waiting-list position; zero fails both it and the waiting-list
            // branch.
            if (_usedsubref > 0 && (!_total.HasValue || _total.Value == 0M) && _waitingListPos < 0) // no charge for booking - paid by subscription
                SalesInvoiceStatus = SalesInvoiceStatuses.PaidBySubscription;
            else if (_salesInvoiceId > 0 && _salestatusind.HasValue && _salestatusind.Value == 0 && _usedsubref == 0 && _total.HasValue && _total.Value > 0M)  // there is a total amount on a sales invoice - but it has not been paid
                SalesInvoiceStatus = SalesInvoiceStatuses.AmountOutstanding;
            else if (_salesInvoiceId > 0 && _salestatusind.HasValue && _salestatusind.Value == 2 && _usedsubref == 0 && _total.HasValue && _total.Value == 0M)  // A free booking on a sales invoice
                SalesInvoiceStatus = SalesInvoiceStatuses.ZeroPriced;
            else if (_salesInvoiceId > 0 && _salestatusind.HasValue && _salestatusind.Value == 2 && _usedsubref == 0 && _total.HasValue && _total.Value > 0M)  // there is a total amount on a sales invoice - and it has been paid
                SalesInvoiceStatus = SalesInvoiceStatuses.Paid;
            else if (_salesInvoiceId == 0 && !_salestatusind.HasValue && _waitingListPos > 0)  // there is no sales invoice id - and the booking is on the waiting list
                SalesInvoiceStatus = SalesInvoiceStatuses.BookedOnWaitingList;
            else
                SalesInvoiceStatus = SalesInvoiceStatuses.NotSet;
        }
    }
}
