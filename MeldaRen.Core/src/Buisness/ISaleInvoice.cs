using System;
using System.Collections.Generic;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Sale invoice record with its payment operations.
    /// </summary>
    public interface ISaleInvoice
    {
        /// <summary>
        /// Money fields are decimal so that totals keep exact amounts.
        /// </summary>
        decimal AmountRefunded { get; set; }

        int CollatedInvoiceId { get; set; }

        System.DateTime DueDate { get; set; }

        int ExternalAudit { get; set; }

        int ForMemberId { get; set; }

        int ID { get; set; }

        System.DateTime InvoicePrintedDate { get; set; }

        string LinkId { get; set; }

        byte LocationInd { get; set; }

        int LoyaltyPoints { get; set; }

        int MemberId { get; set; }

        string PaymentMethodId { get; set; }

        int PCID { get; set; }

        byte ProFormaInd { get; set; }

        System.DateTime RaisedDate { get; set; }

        string Reference { get; set; }

        string SiteId { get; set; }

        System.DateTime StatusDate { get; set; }

        MeldaRen.Core.Constants.SaleInvoice.StatusInd StatusInd { get; set; }

        decimal Total { get; set; }

        MeldaRen.Core.Constants.SaleInvoice.TypeInd TypeInd { get; set; }

        string UserId { get; set; }

        string RowGuid { get; set; }

        string Information { get; set; }

        int SaleLinkId { get; set; }

        byte SaleModified { get; set; }

        decimal CorporateDiscountAmount { get; set; }

        string RaisedSiteId { get; set; }

        int DishonourBookingId { get; set; }

        decimal SubscriptionDiscountAmount { get; set; }

        MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd CollectioninterfaceInd { get; set; }

        string PayementMethodDescription { get; set; }

        string SaleDescription { get; set; }

        string SaleSecondLanguageDescription { get; set; }

        void Reset();
        /// <summary>
        /// The older overloads are marked Obsolete, so using them only raises compiler warnings.
        /// New code passes pcId.
        /// </summary>
        [Obsolete("Please use method overload which accepts PCID parameter")]
        bool PayInvoices(List<SaleInvoice> invoicesToPay, int memberId, string paymentMethod, string siteId, string userId, int externalAuditId);
        [Obsolete("Please use method overload which accepts PCID parameter")]
        bool PayInvoices(List<SaleInvoice> invoicesToPay, int memberId, string paymentMethod, string siteId, string userId, int externalAuditId, string reference);
        /// <summary>
        /// Pay one or more invoices for a member
        /// </summary>
        /// <param name="invoicesToPay">List of invoices to pay</param>
        /// <param name="memberId">Memeber ID</param>
        /// <param name="paymentMethod">How payment was made (cash, cheque, card)</param>
        /// <param name="siteId">Site of sale payment</param>
        /// <param name="userId">User making the payment</param>
        /// <param name="externalAuditId">External Audit Id (i.e. card number used, cheque no)</param>
        bool PayInvoices(List<SaleInvoice> invoicesToPay, int memberId, string paymentMethod, string siteId, string userId, int externalAuditId, string reference, int pcId);
        /// <summary>
        /// gets description of invoice by invoice id
        /// </summary>
        string GetInvoiceDescription(int invoiceId);
        /// <summary>
        /// Gets invoice description and second description based on language enabled ind)
        /// </summary>
        /// <returns>Descriptions</returns>
        MeldaRen.Core.Transport.ResultObjects.Descriptions GetInvoiceDescriptionWithSecondLanguage(int invoiceId);
        /// <summary>
        /// GetInvoicesProducts is the batch form that takes a list of invoice ids.
        /// </summary>
        List<MeldaRen.Core.Transport.ResultObjects.SaleInvoiceProduct> GetInvoiceProducts(int invoiceId);
        List<MeldaRen.Core.Transport.ResultObjects.SaleInvoiceProduct> GetInvoicesProducts(List<Int32> invoiceIds);
        /// <summary>
        /// Void acts on the invoice currently loaded, as Retrieve loads one by id.
        /// </summary>
        bool Void();
        /// <summary>
        /// method to load an invoice
        /// </summary>
        bool Retrieve(int invoiceId);
    }
}
