/*
 * Describes the sales receipt behind a cashless top-up: amount, payment method, reference, status,
 * user, site, PC and dates, with the amount still unallocated and whether its date was split.
 */
using MeldaRen.Core.Constants.SaleInvoice;
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class CashlessTopupSaleDetails
    {
        public int SalesReceiptId { get; set; }
        public decimal SalesReceiptAmount { get; set; }
        public string SalesReceiptPaymentMethodId { get; set; }
        public string SalesReceiptPaymentMethodDesc { get; set; }
        public string SalesReceiptReference { get; set; }
        public SalesReceiptStatus SalesReceiptStatusInd { get; set; }
        public string SalesReceiptUserId { get; set; }
        public int SalesReceiptExternalAudit { get; set; }
        public int SalesReceiptLinkId { get; set; }
        /// <summary>
        /// Nullable dates let a receipt have no split date or no received date.
        /// </summary>
        public DateTime? SalesReceiptSplitDate { get; set; }
        public int SalesReceiptAccountTypeInd { get; set; }
        public DateTime? SalesReceiptReceivedDate { get; set; }
        public int SalesReceiptPCId { get; set; }
        public string SalesReceiptSiteId { get; set; }
        public string SalesReceiptSiteDesc { get; set; }
        public string SalesReceiptUserDesc { get; set; }
        /// <summary>
        /// Stored as given; nothing here derives it from the receipt amount.
        /// </summary>
        public decimal UnAllocated { get; set; }
        public bool IsDateSplitted { get; set; }
    }
}
