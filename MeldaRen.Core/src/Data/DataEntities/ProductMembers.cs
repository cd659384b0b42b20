/*
 * Links a sales invoice to one product line, with its site, price level, time band and the date
 * the sale was raised.
 */
using System;

namespace MeldaRen.Core.Data.DataEntities
{
    public class ProductMembers
    {
        public int SalesInvoiceId { get; set; }

        public string SiteId { get; set; }

        public string ProductId { get; set; }

        public int ProductReference { get; set; }

        public string PriceLevelId { get; set; }

        public string TimeBandId { get; set; }

        public DateTime SalesRaisedDate { get; set; }
    }
}
