/*
 * Records how much of a sales receipt was allocated to an invoice and when, plus the top-up's
 * total, description, unpaid amount and type.
 */
using MeldaRen.Core.Constants.SaleInvoice;
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class CashlessSalesReceiptAllocation
    {
        public int SalesInvoiceId { get; set; }
        public int SalesReceiptId { get; set; }
        public decimal AmountAllocated { get; set; }
        public DateTime DateAllocated { get; set; }
        public decimal TopupTotal { get; set; }
        public string TopupDescription { get; set; }
        public decimal TopupUnpaidAmount { get; set; }
        public TypeInd TopupTypeInd { get; set; }
    }
}
