/*
 * Wraps a SaleInvoiceDetails with two settable values, a fully-paid flag and the remaining amount
 * to pay, which the constructor leaves at false and 0.
 */
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
   public class SalesInvoiceDetailsExtended
    {
       public SaleInvoiceDetails SalesInvoiceDetails { get; set; }

       public bool IsPaidCompletely { get; set; }

       public decimal RemainingTotalToPay { get; set; }

       public SalesInvoiceDetailsExtended(SaleInvoiceDetails saleInvoiceDetails)
       {
           SalesInvoiceDetails = saleInvoiceDetails;
       }
    }
}
