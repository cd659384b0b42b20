/*
 * Adds a sales invoice's ID, status and total and a sales receipt ID to a booking product,
 * serialized under its own XML root name.
 */
using System.Xml.Serialization;
using static MeldaRen.Core.Transport.BookingInfo;

namespace MeldaRen.Core.Business
{
    [XmlRoot("BookingProductWithSalesDetails", Namespace = "MeldaRen.Core.Buisness")]
    public class BookingProductWithSalesDetails : BookingProduct
    {
        public int SalesInvoiceId { get; set; }
        /// <summary>
        /// SalesInvoiceStatuses is reachable unqualified through the static import of
        /// Transport.BookingInfo.
        /// </summary>
        public SalesInvoiceStatuses SalesInvoiceStatus { get; set; }
        public decimal SalesInvoiceTotal { get; set; }
        public int SalesReceiptId { get; set; }
    }
}
