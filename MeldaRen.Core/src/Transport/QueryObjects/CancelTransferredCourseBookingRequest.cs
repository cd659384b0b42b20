/*
 * Carries the inputs for cancelling a course booking after a transfer: booking references, the
 * invoices to handle, refund, receipt and payment method, and the acting user and PC.
 */
using MeldaRen.Core.Constants.SaleInvoice;
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class CancelTransferredCourseBookingRequest
    {
        public int BookingRef { get; set; }
        public int MemberId { get; set; }
        public int BookingId { get; set; }
        public bool ReturnUsage { get; set; }
        /// <summary>
        /// Not initialised, so it is null until set.
        /// </summary>
        public List<int> SaleInvoices { get; set; }
        public int PcId { get; set; }
        public string UserId { get; set; }
        public bool UseFinancials { get; set; }
        public string SiteIdForLogging { get; set; }
        /// <summary>
        /// Every property from here on has an explicit default: null for the nullable and reference
        /// ones, false for DeleteInvoices, 0 for ReceiptId and StatusInd.Unpaid for StatusInd.
        /// </summary>
        public int? RefundId { get; set; } = null;
        public DateTime? BookingCancelFrom { get; set; } = null;
        public string BookingIds { get; set; } = null;
        public bool DeleteInvoices { get; set; } = false;
        public byte? ChargeProductsOnceInd { get; set; } = null;
        public string ActivityId { get; set; } = null;
        public StatusInd StatusInd { get; set; } = StatusInd.Unpaid;
        public int ReceiptId { get; set; } = 0;
        public string PaymentMethodId { get; set; } = null;
        public List<int> NewSaleInvoices { get; set; } = null;
        public byte? ProduceOneInvoiceInd { get; set; } = null;
        public List<int> CreditNoteInvoices { get; set; } = null;
    }
}
