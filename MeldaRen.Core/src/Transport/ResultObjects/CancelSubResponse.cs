/*
 * Returns the outcome of cancelling a subscription: refund invoice and receipt ids, whether
 * cooling-off or contract periods apply, and a job config id that defaults to 0.
 */
using MeldaRen.Core.Transport.ResultObjects.Base;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class CancelSubResponse : BaseResponseObject
    {
        public int BpmJobConfigId { get; set; } = 0;

        public List<int> RefundSalesInvoiceIds { get; set; }

        public List<int> RefundSalesReceiptIds { get; set; }

        public bool IsInCoolingOffPeriod { get; set; }

        public bool IsInContractPeriod { get; set; }
    }
}
