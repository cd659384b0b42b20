/*
 * Records one amount of a sales receipt allocated to a sales invoice, with the date, the user and
 * the PCID.
 */
using System;

namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class SalesReceiptsAllocations
    {
        public decimal AmountAllocated { get; set; }

        public DateTime DateAllocated { get; set; }

        public int PCID { get; set; }

        public int SalesInvoiceID { get; set; }

        public int SalesReceiptID { get; set; }

        public string UserID { get; set; }

        public Guid rowguid { get; set; }
    }
}
