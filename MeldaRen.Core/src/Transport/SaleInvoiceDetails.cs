/*
 * Carries a sales invoice row, with its credited, discounted, paid and refunded amounts and its
 * status and type values from SaleInvoice, plus a request shape for applying a discount to a
 * basket. Both are plain data; totals are stored as given and not recalculated here.
 */
using System;
using System.Xml.Serialization;

using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport
{
    public class SaleInvoiceDetails
    {
        public byte AccountTypeInd { get; set; }
        public decimal AmountCredited { get; set; }
        public decimal AmountDiscounted { get; set; }
        public decimal AmountPaid { get; set; }
        public decimal AmountRefunded { get; set; }
        public int CollatedInvoiceId { get; set; }
        public DateTime DueDate { get; set; }
        public int ExternalAudit { get; set; }
        public int ForMemberId { get; set; }
        public int ID { get; set; }
        public DateTime InvoicePrintedDate { get; set; }
        public string LinkId { get; set; }
        public byte LocationInd { get; set; }
        public int LoyaltyPoints { get; set; }
        public int MemberId { get; set; }
        public string PaymentMethodId { get; set; }
        public int PCID { get; set; }
        public byte ProFormaInd { get; set; }
        public DateTime RaisedDate { get; set; }
        public string Reference { get; set; }
        public string SiteId { get; set; }
        public DateTime StatusDate { get; set; }
        /// <summary>
        /// StatusInd and TypeInd use types nested in SaleInvoice.
        /// </summary>
        public SaleInvoice.StatusInd StatusInd { get; set; }
        public decimal Total { get; set; }
        public SaleInvoice.TypeInd TypeInd { get; set; }
        public string UserId { get; set; }
        public String RowGuid { get; set; }
        public string Information { get; set; }
        public int SaleLinkId { get; set; }
        /// <summary>
        /// Nullable byte, so an unset value is null rather than 0.
        /// </summary>
        public byte? SaleModified { get; set; }
        public decimal CorporateDiscountAmount { get; set; }
        public string RaisedSiteId { get; set; }
        public int DishonourBookingId { get; set; }
        public decimal SubscriptionDiscountAmount { get; set; }
        public string PaymentDescription { get; set; }
        /// <summary>
        /// Uses the type defined under Constants.Subscriptions, the same one SubscriptionDetails
        /// carries.
        /// </summary>
        public Constants.Subscriptions.CollectionInterfaceInd CollectionInterfaceInd { get; set; }
        public int DiscountLinkId { get; set; }

        /// <summary>
        /// Left out of XML serialization, so after an XmlSerializer round trip it comes back false.
        /// </summary>
        [XmlIgnore]
        public bool IsInBasket { get; set; }
        public DataState DataState { get; set; }
    }

    public class ApplyBasketDiscountRequest
    {
        public int SalesInvoiceId { get; set; }
        public int MemberId { get; set; }
        /// <summary>
        /// DiscountAmount and DiscountPercentage travel together; this class does not pick which
        /// one applies.
        /// </summary>
        public decimal DiscountAmount { get; set; }
        public int PcId { get; set; }
        public string SiteId { get; set; }
        public string UserId { get; set; }
        public string PriceLevel { get; set; }
        public decimal DiscountPercentage { get; set; }
        public string TypeOfDiscount { get; set; }
        /// <summary>
        /// Nullable here, although SaleInvoiceDetails.SaleLinkId is a plain int, so null must be
        /// handled when copying between them.
        /// </summary>
        public Nullable<int> SaleLinkId { get; set; }
        public Nullable<int> ReasonCodeId { get; set; }
        public string ProductId { get; set; }
        public Int32 PartyBookingIndicator { get; set; }
    }
}
