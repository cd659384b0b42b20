using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Devices.Barrier;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Business;
using static MeldaRen.Core.Buisness.Product;
using SalesInvoice = MeldaRen.Core.Business.SalesInvoice;
using SalesInvoiceProduct = MeldaRen.Core.Data.DataEntities.SalesInvoiceProduct;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Data access for member sales invoices, their products, receipts, allocations and ticket
    /// layouts.
    /// </summary>
    public interface ISaleInvoicesData : IBaseDataObject
    {
        /// <summary>
        /// Retrieve member pending invoices. Optiona accountTypeInd will specify the type of pending invoice account to return
        /// </summary>
        List<SaleInvoiceDetails> GetMemberInvoices(int memberID, SaleInvoice.StatusInd statusType, int? accountTypeInd = null);

        /// <summary>
        /// Retrieve decription of invoiceId with second Language
        /// </summary>
        /// <returns>Decsriptions</returns>
        Descriptions GetInvoiceDescriptionWithSecondLanguage(int invoiceId);

        /// <summary>
        /// Retrieve invoice item details by reciept ID
        /// </summary>
        DataTable GetMembersInvoiceDetailsBySalesReceiptId(SaleInvoice.SearchType typesToInclude, int salesReceiptId);

        /// <summary>
        /// Retrieve invoice item details by invoice ID
        /// </summary>
        DataTable GetMembersInvoiceDetailsBySalesInvoiceId(SaleInvoice.SearchType typesToInclude, int salesInvoiceId);

        /// <summary>
        /// Gets the sales invoice Id by sale link Id, splits the csv
        /// </summary>
        List<int> GetSalesInvoiceIdBySaleLinkId(string saleLinkIdsCsv);

        /// <summary>
        /// Gets the sales invoice Id by link Id for type. Splits the csv
        /// </summary>
        List<int> GetSalesInvoiceIdByLinkIdForTypeInd(string saleLinkIdsCsv, int typeInd);

        /// <summary>
        /// Retrieve Receipt layout by Pcid
        /// </summary>
        /// <returns>datatable</returns>
        DataTable GetReceiptLayout(int pcId);

        /// <summary>
        /// Retrieve all the receipt layout.
        /// </summary>
        DataTable GetAllReceiptLayout();

        /// <summary>
        /// Get sales invoice by invoice ID
        /// </summary>
        SaleInvoiceDetails Retrieve(int invoiceID);

        /// <summary>
        /// Get sales receipt by sales receipt ID
        /// </summary>
        SalesReceipt GetSalesReceiptByID(int salesReceiptID);

        /// <summary>
        /// Get sales receipts by sales invoice ID
        /// </summary>
        List<SalesReceipt> GetSalesReceiptBySalesInvoiceID(int salesInvoiceID);

        /// <summary>
        /// Get sales invoice products by sales invoice ID
        /// </summary>
        List<SalesInvoiceProduct> GetSalesInvoiceProductsBySalesInvoiceID(int salesInvoiceID);

        /// <summary>
        /// Inserts a new sales invoice product record
        /// </summary>
        bool InsertSalesInvoiceProduct(SalesInvoiceProduct salesInvoiceProduct);

        /// <summary>
        /// Updates an existing sales invoice product record
        /// </summary>
        bool UpdateSalesInvoiceProduct(SalesInvoiceProduct salesInvoiceProduct);

        /// <summary>
        /// Inserts a new sales receipt allocation
        /// </summary>
        bool InsertSalesReceiptAllocation(SalesReceiptsAllocations salesReceiptAllocation);

        /// <summary>
        /// Retrieves the discounts associated with the receipt id provided.
        /// </summary>
        /// <param name="receiptId">Sales Receipt Id</param>
        /// <returns>List of Receipt Discounts for a Receipt ID</returns>
        List<SaleInvoiceDiscount> GetReceiptDiscounts(int receiptId);

        /// <summary>
        /// Retrieve receipt linked to the receipt id
        /// </summary>
        List<int> GetLinkedReceipts(int receiptId);

        /// <summary>
        /// Retrieve ticket print layout
        /// </summary>
        /// <returns>Ticket print layout if any</returns>
        DataTable GetTicketLayout(string layoutId);

        /// <summary>
        /// Builds the values substituted into ticket placeholders; salesInvoiceId and bookingRef
        /// are optional narrowing keys.
        /// </summary>
        TicketPlaceHoldersData GetPlaceHoldersData(int memberId, string productId, int bookingId, bool isMemberAlreadyLoaded = false, int? salesInvoiceId = null, int? bookingRef = null);

        /// <summary>
        /// The booking refs, product ids and booking ids lists are passed side by side for the one
        /// member.
        /// </summary>
        bool UpdateTicketCounter(List<int> bookingRefs, List<string> productIds, int memberId, List<int> bookingIds);

        /// <summary>
        /// Retrieves member id by external audit of sales receipt 
        /// </summary>
        int GetSalesReceiptMemberIdByExternalAudit(int externalAudit);

        /// <summary>
        /// Retrieves group of invoices where member is subBy
        /// </summary>
        /// <param name="invoiceId">sub by invoice Id</param>
        /// <returns>List of Sale Invoice</returns>
        List<SalesInvoice> GetInvoicingAccountInvoices(int invoiceId);

        /// <summary>
        /// Retrieves group of sales invoice products
        /// </summary>
        /// <returns>List of Sales Invoice Products</returns>
        List<Transport.ResultObjects.SaleInvoiceProduct> GetInvoiceProducts(int invoiceID);

        /// <summary>
        /// Retrieves Collection Interface of Sub By on base of sales Invoice ID 
        /// </summary>
        /// <param name="salesInvoiceId">Sale Invoice Id</param>
        /// <returns>Collection Interface in int</returns>
        int GetCollectionInterfaceOfSubBySalesInvoiceId(int salesInvoiceId);

        /// <summary>
        /// Deletes the records null parameter
        /// - sales_invoices
        /// - sales_invoice_products
        /// - sales_invoice_linked_items
        /// - sales_receipts
        /// - sales_invoice_product_members
        /// - sales_receipt_allocations
        /// - sales_receipt_allocations_additional_details
        /// - sales_receipts_additional_details
        /// </summary>
        void DeleteInvoices(int salesInvoiceId);

        /// <summary>
        /// Deletes the records in sales_invoice_product_members null parameter
        /// </summary>
        void DeleteProductMembers(int salesInvoiceId);

        /// <summary>
        /// Deletes an invoice together with the records held in its subsidiary tables.
        /// </summary>
        void DeleteInvoicesAndSubsidiaryTables(int salesInvoiceId);

        /// <summary>
        /// Inserts data to [dbo].[sales_receipts_additional_details]
        /// </summary>
        bool InsertSalesReceiptAdditionalDetails(SalesReceiptsAdditionalDetails salesReceiptsAdditionalDetails);

        /// <summary>
        /// Gets the details of Cashless sales by sales invoice id
        /// </summary>
        CashlessSaleDetail GetCashlessSaleDetailBySalesInvoiceId(int salesInvoiceId);

        /// <summary>
        /// Gets Details of the cashless Top-up by receipt id.
        /// </summary>
        CashlessSaleDetail GetCashlessTopupSaleDetail(int salesReceiptId);

        /// <summary>
        /// Inserts data to [dbo].[sales_receipt_allocations_additional_details]
        /// </summary>
        void InsertSalesReceiptAllocationsAdditionalDetails(string salesInvoiceIdsCsv, int memberId);

        /// <summary>
        /// Gets Sales Invoice Id From Sales Receipt Allocation Additional Details
        /// </summary>
        /// <returns>List of SalesInvocieId</returns>
        List<int> GetSalesInvoiceIdFromSalesReceiptAllocationAdditionalDetails(int salesInvoiceId, int salesReceiptId);

        /// <summary>
        /// Gets the Type Ids of Sales Invoices
        /// </summary>
        List<SalesInvoiceTypeInd> GetTypeInds(string salesInvoiceIds);

        /// <summary>
        /// locationInd defaults to 3 and pcId to 11000 when the caller does not give them; amounts
        /// are decimals, so they are not rounded as floating point would round them.
        /// </summary>
        void InsertSalesInvoice(string subRefID, string nextSalesInvoiceId, int memberid, DateTime selectedDate, string paymentMethodId, decimal amountPaid, decimal totalAmount, string userId, string siteid, int status, byte primaryPays, decimal subDiscount, int locationInd = 3, int pcId = 11000, bool addSalesToBasket = false, int? forMemberId = null, string information = "");

        /// <summary>
        /// The single-invoice product insert takes positional values; the overload below takes one
        /// request object instead.
        /// </summary>
        void InsertSalesInvProduct(int SalesInvoiceId, decimal amount, decimal discount, string priceLevelId, int productCounter, string productId, string timeBandId, string TaxCodeId, decimal taxRate, decimal subDiscount);

        /// <summary>
        /// Inserts a new sales_invoice_products record
        /// </summary>
        /// <param name="salesInvoiceProductRequest">The new sales_invoice_products record</param>
        void InsertSalesInvProduct(SalesInvoiceProductRequest salesInvoiceProductRequest);

        /// <summary>
        /// Check a member sales invoice is "frozen"
        /// </summary>
        bool HasInvoiceBeenFrozen(int salesInvoiceId);
    }

    /// <summary>
    /// Refund operations for receipts, plus lookup of the refund reason codes.
    /// </summary>
    public interface ISaleRefundsData
    {
        /// <summary>
        /// Refunds sales by sales receipt ID
        /// </summary>
        /// <param name="salesReceiptId">SalesReceiptID</param>
        /// <param name="saleDetails">Sale line detail(</param>
        /// <param name="paymentMethodId">Payment method</param>
        /// <param name="pcId">PC ID</param>
        /// <param name="locationInd">Location Ind</param>
        /// <param name="userName">User</param>
        /// <param name="userId">UserID</param>
        /// <param name="siteId">User site</param>
        /// <param name="isDishonoured">Whether to cancel the entity after refund</param>
        /// <returns>An object containing the results of the refund.</returns>
        SaleRefundSummary RefundSales(int salesReceiptId, List<SaleRefundDetail> saleDetails, string paymentMethodId, int pcId, int locationInd, string userName, string userId, string siteId, bool isDishonoured = false, string cancellationComments = null, bool noChargeInd = false, int memberId = 0, string priceLevelId = "STAND", string bookingIds = null, DateTime? cancelledFromDate = null, int reasonCodeId = 0, int subscriptionRef = 0);

        /// <summary>
        /// Returns the reason codes of the given reason code type.
        /// </summary>
        List<ReasonCode> GetAllRefundCode(string reasonCodeType);
    }

    /// <summary>
    /// History, summary, basket and recent-activity queries over a member's sales invoices.
    /// </summary>
    public interface ISalesInvoiceData
    {
        /// <summary>
        /// Retrieves the history of sales invoices for a member.
        /// </summary>
        /// <param name="memberId">Member ID</param>
        /// <param name="accountTypeInd">Account type</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">End date</param>
        /// <param name="includeLinks">Include links or return only sales that aren't linked to another product sale.</param>
        /// <returns>A datatable containing sales invoice details</returns>
        DataTable GetSalesInvoiceHistory(int memberId, SaleInvoice.AccountType? accountTypeInd, DateTime? dateFrom, DateTime? dateTo, bool includeLinks);

        /// <summary>
        /// Retrieves the summary sales invoices for a member
        /// </summary>
        /// <param name="memberId">Member ID</param>
        /// <param name="accountTypeInd">Account type</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">End date</param>
        /// <param name="includeLinks">Include links or return only sales that aren't linked to another product sale.</param>
        /// <returns>A datatable containing a summary of a member's sales invoice</returns>
        DataTable GetSalesInvoiceSummary(int memberId, SaleInvoice.AccountType? accountTypeInd, DateTime? dateFrom, DateTime? dateTo, bool includeLinks);

        /// <summary>
        /// Retrieve recent sales
        /// </summary>
        /// <param name="memberId">Member ID</param>
        /// <param name="rowCount">Row count</param>
        /// <returns>List of RecentProductSales</returns>
        List<RecentProductSales> GetRecentSales(int memberId, int rowCount);

        /// <summary>
        /// Retrieve recent member cashless sales.
        /// </summary>
        /// <param name="memberId">Member ID</param>
        /// <param name="rowCount">Row count</param>
        List<RecentProductSales> GetRecentCashlessSales(int memberId, int rowCount);

        /// <summary>
        /// Retrieve all recent bookings except Party Bookings made by a member
        /// </summary>
        /// <param name="memberId">Member ID</param>
        /// <param name="rowCount">Row count</param>
        /// <returns>List of RecentActivityBookings</returns>
        List<RecentActivityBookings> GetRecentClassBookings(int memberId, int rowCount, string priceLevelId = null);

        /// <summary>
        /// Overload that takes its criteria from a response object instead of separate arguments.
        /// </summary>
        List<RecentActivityBookings> GetRecentClassBookings(GetRecentClassBookingsResponse recentClassBookingsResponse);

        /// <summary>
        /// Retrive a member's basket
        /// </summary>
        /// <param name="memberId">Member ID</param>
        /// <param name="pcId">Pc ID</param>
        /// <returns>List of MemberBasketItems</returns>
        List<MemberBasketItems> GetMemberBasket(int memberId, int pcId);

        /// <summary>
        /// Get member basket and party bookings
        /// </summary>
        List<MemberBasketItems> GetMemberBasketWithPartyBooking(int memberId, int pcId);

        /// <summary>
        /// Validate an array of sales invoice IDs.
        /// The procedure only returns 6 columns which if it did not return anything would mean not all invoice IDs were valid.
        /// </summary>
        /// <param name="salesInvoiceIds">Sales Invoice IDs</param>
        /// <returns>A datatable with 6 columns if there were matching invoices. Otherwise the table would be empty.</returns>
        DataTable ValidateSalesInvoiceIds(int[] salesInvoiceIds);

        /// <summary>
        /// Update Sales Invoice
        /// </summary>
        void UpdateSalesInvoice(int salesInvoiceId, SaleInvoice.StatusInd status, int externalAuditId, decimal amountPaid, string paymentMethodId, string reference, int proFormaInd, decimal total, int locationInd = 0);

        /// <summary>
        /// subReference defaults to 0, and salesInvoiceIds is a string list of ids given alongside
        /// the single salesInvoiceId.
        /// </summary>
        DataSet GetItemsBySalesReceiptId(int salesReceiptId, int salesInvoiceId, string salesInvoiceIds, int subReference = 0);

        /// <summary>
        /// Gets freeze fess invoices of given memberId sorted by descending order.
        ///<example>
        /// dateFrom = 07/01/2016,dateTo =07/01/2018,memberId=50026, provides two invoice as per below order
        /// invoiceDate,netsub_ref,tableName
        /// 23/9/2017 15:45,213364,	subscription_freezes
        ///  19/02/2017 02:30,214847,	subscription_freezes
        /// </example>
        /// </summary>
        /// <param name="dateFrom">Start Date</param>
        /// <param name="dateTo">End Date</param>
        /// <param name="memberId">MemberId</param>
        System.Data.DataTable GetFreezeFeeInvoices(int memberId, System.DateTime dateFrom, System.DateTime dateTo);
    }
}
