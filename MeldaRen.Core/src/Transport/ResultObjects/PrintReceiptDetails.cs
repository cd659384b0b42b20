/*
 * Groups the payments on a receipt with the sales invoices they settle, for printing.
 */
using System.Collections.Generic;
using MeldaRen.Core.Business;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class PrintReceiptDetails
    {
        public List<SaleReceiptPaymentDetails> Payments { get; set; }
        public List<SalesInvoice> Invoices { get; set; }
    }
}
