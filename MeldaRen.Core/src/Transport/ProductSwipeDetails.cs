/*
 * Records one product swipe: the date its sales invoice was raised, the invoice id, the member and
 * the product.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class ProductSwipeDetails
    {
        public DateTime RaisedDate { get; set; }
        public int SalesInvoiceId { get; set; }
        public int MemberId { get; set; }
        public string ProductId { get; set; }
    }
}
