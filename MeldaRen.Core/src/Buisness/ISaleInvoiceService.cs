/*
 * Declares a sale invoice payment service that can settle a list of invoices for a member, list an
 * invoice's products, and carry an integer ID between calls.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;


namespace MeldaRen.Core.Buisness
{
    public interface ISaleInvoiceService
    {

        /// <summary>
        /// Marked obsolete, so calls still compile but raise a warning that points to the overload
        /// which also takes a PC id.
        /// </summary>
        [Obsolete("Please use method overload which accepts PCID parameter")]
        bool PayInvoices(List<SaleInvoice> invoicesToPay, int memberId, string paymentMethod, string siteId, string userId, int externalAuditId);
        [Obsolete("Please use method overload which accepts PCID parameter")]
        bool PayInvoices(List<SaleInvoice> invoicesToPay, int memberId, string paymentMethod, string siteId, string userId, int externalAuditId, string reference);
        bool PayInvoices(List<SaleInvoice> invoicesToPay, int memberId, string paymentMethod, string siteId, string userId, int externalAuditId, string reference, int pcId);

        List<MeldaRen.Core.Transport.ResultObjects.SaleInvoiceProduct> GetInvoiceProducts(int invoiceId);
        /// <summary>
        /// Unlike PayInvoices, this returns an int rather than a bool and also reports the amount
        /// paid through the totalPaid out parameter.
        /// </summary>
        int PayInvoicesWithSingleReceipt(List<SaleInvoice> invoicesToPay, int memberId, string paymentMethod, string siteId, string userId, int externalAuditId, string reference, int pcid, out decimal totalPaid);


        int ID { get; set; }

    }
}
