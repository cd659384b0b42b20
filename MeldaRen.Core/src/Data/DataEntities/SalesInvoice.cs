/*
 * Holds one sales invoice row: its amounts, discounts, dates, status and type indicators, and the
 * ids of its member, site and linked records. Every value type is non-nullable, so a missing date
 * reads as DateTime.MinValue and a missing id or amount reads as zero.
 */
using System;
using System.Xml.Serialization;

namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class SalesInvoice
    {
        public int AccountTypeInd { get; set; }

        public decimal AmountCredited { get; set; }

        public decimal AmountDiscounted { get; set; }

        public decimal AmountPaid { get; set; }

        public decimal AmountRefunded { get; set; }

        public int ArchivingMemberId { get; set; }

        public int CollatedInvoiceID { get; set; }

        /// <summary>
        /// CorporateDiscountAmount and SubscriptionDiscountAmount are kept apart from
        /// AmountDiscounted, so each kind of discount can be read on its own.
        /// </summary>
        public decimal CorporateDiscountAmount { get; set; }

        public int DishonourBookingID { get; set; }

        /// <summary>
        /// DueDate is not nullable, so an invoice with no due date holds DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime DueDate { get; set; }

        public int ExternalAudit { get; set; }

        public int ForMemberID { get; set; }

        /// <summary>
        /// Invocie Id
        /// </summary>
        public int ID { get; set; }

        public string Information { get; set; }

        /// <summary>
        /// InvoicePrintedDate likewise reads as DateTime.MinValue when no date was set.
        /// </summary>
        public DateTime InvoicePrintedDate { get; set; }

        public string LinkID { get; set; }

        public int LocationInd { get; set; }

        public int LoyaltyPoints { get; set; }

        public int MemberID { get; set; }

        public string PaymentMethodID { get; set; }

        public int PCID { get; set; }

        public int ProFormaInd { get; set; }

        public DateTime RaisedDate { get; set; }

        public string RaisedSiteID { get; set; }

        public string Reference { get; set; }

        public int SaleLinkID { get; set; }

        public int SaleModified { get; set; }

        public string SiteID { get; set; }

        public DateTime StatusDate { get; set; }

        /// <summary>
        /// Paid, part paid, issued, cancelled, credited
        /// </summary>
        public int StatusInd { get; set; }

        public decimal SubscriptionDiscountAmount { get; set; }

        public decimal Total { get; set; }

        /// <summary>
        /// Pro forma, invoice, credit note
        /// </summary>
        public int TypeInd { get; set; }

        public string UserID { get; set; }

        public Guid rowguid { get; set; }
    }
}
