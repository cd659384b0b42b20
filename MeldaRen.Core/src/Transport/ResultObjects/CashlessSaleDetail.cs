/*
 * Gathers everything about one cashless sale: the sales invoice header with its amounts, dates,
 * status and sites, an optional top-up receipt, and lists of invoice products, receipt allocations
 * and bookings. The constructor creates the three lists empty, so callers can add to them or loop
 * over them at once. The top-up details stay null until assigned. CashlessSalesInvoiceProduct,
 * CashlessSalesReceiptAllocation, CashlessBooking and CashlessTopupSaleDetails fill those members.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.SaleInvoice;
using MeldaRen.Core.Constants.Subscriptions;
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class CashlessSaleDetail
    {
        public decimal SalesInvoiceProductTotal { get; set; }
        public int SalesInvoiceId { get; set; }
        /// <summary>
        /// Nullable dates here and below let an invoice lack a raised, status, due or printed date.
        /// </summary>
        public DateTime? SaleInvoiceRaisedDate { get; set; }
        public string Summary { get; set; }
        public string SalesInvoiceUserId { get; set; }
        public string SalesInvoiceUserDesc { get; set; }
        public DateTime? SalesInvoiceStatusDate { get; set; }
        /// <summary>
        /// Status and type come from shared enums, while ProFormaInd and AccountTypeInd below stay
        /// plain ints.
        /// </summary>
        public StatusInd SalesInvoiceStatusInd { get; set; }
        public decimal SalesInvoiceTotal { get; set; }
        public int PCID { get; set; }
        public DateTime? SalesInvoiceDueDate { get; set; }
        public string SalesInvoicePaymentMethodId { get; set; }
        public string SalesInvoicePaymentMethodDesc { get; set; }
        public TypeInd SalesInvoiceTypeInd { get; set; }
        public string SalesInvoiceReference { get; set; }
        public int SalesInvoiceProFormaInd { get; set; }
        public int SalesInvoiceMemberId { get; set; }
        public int SalesInvoiceForMemberId { get; set; }
        public int SalesInvoiceAccountTypeInd { get; set; }
        public int SalesInvoiceLoyaltyPoints { get; set; }
        public DateTime? SalesInvoicePrintedDate { get; set; }
        public bool IsSalesInvoicePrinted { get; set; }
        public int SalesInvoiceExternalAudit { get; set; }
        public string SalesInvoiceSiteId { get; set; }
        public string SalesInvoiceSiteDesc { get; set; }
        public string SalesInvoiceRaisedSiteId { get; set; }
        public string SalesInvoiceRaisedSiteDesc { get; set; }
        public string SalesInvoiceInformation { get; set; }
        /// <summary>
        /// Amount fields are plain decimals set by whoever fills the object; nothing here computes
        /// one from another.
        /// </summary>
        public decimal SalesInvoiceAmountPaid { get; set; }
        public decimal NetTotal { get; set; }
        public decimal Tax { get; set; }
        public decimal SalesInvoiceAmountDiscounted { get; set; }
        public decimal SalesInvoiceAmountRefunded { get; set; }
        public decimal SalesInvoiceCorporateDiscountAmount { get; set; }
        public decimal SalesInvoiceAmountCredited { get; set; }
        public decimal TotalUnpaid { get; set; }
        /// <summary>
        /// Null unless assigned, since the constructor does not create it.
        /// </summary>
        public CashlessTopupSaleDetails CashlessTopupSaleDetails { get; set; }
        public CollectionInterfaceInd SalesInvoiceCollectionInterfaceInd { get; set; }
        public List<CashlessSalesInvoiceProduct> CashlessSalesInvoiceProductList { get; set; }
        public List<CashlessSalesReceiptAllocation> CashlessSalesReceiptAllocationList { get; set; }
        public List<CashlessBooking> CashlessBookingList { get; set; }

        /// <summary>
        /// Only the three lists are created; every other member keeps its default, such as 0 or
        /// null.
        /// </summary>
        public CashlessSaleDetail()
        {
            this.CashlessBookingList = new List<CashlessBooking>();
            this.CashlessSalesInvoiceProductList = new List<CashlessSalesInvoiceProduct>();
            this.CashlessSalesReceiptAllocationList = new List<CashlessSalesReceiptAllocation>();
        }
    }
}
