/*
 * Holds one product line attached to a sales receipt, linking the receipt and invoice ids with the
 * product, price level, time band, quantity and refund id.
 */
using System;

namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class SalesReceiptsAdditionalDetails
    {
        public decimal Amount { get; set; }

        public string PriceLevelID { get; set; }

        public int ProductCounter { get; set; }

        public string ProductID { get; set; }

        public decimal Quantity { get; set; }

        public int RefundID { get; set; }

        public int SalesInvoiceID { get; set; }

        public int SalesReceiptID { get; set; }

        public string TimeBandID { get; set; }

        public Guid rowguid { get; set; }
    }
}
