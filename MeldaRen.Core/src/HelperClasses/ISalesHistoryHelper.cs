/*
 * Declares read queries over a member's sales: invoice history and summary, recent product,
 * cashless and class-booking activity, basket contents, refund items for a receipt, and freeze fee
 * invoices. Most take a member id plus filters such as account type, dates, site, entry point or
 * row count.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.HelperClasses
{
    public interface ISalesHistoryHelper
    {
        /// <summary>
        /// The account type and both dates are nullable, so any of them can be left unset;
        /// GetSalesSummary takes the same filter set.
        /// </summary>
        List<SalesInvoiceForHistory> GetSalesHistory(int memberId, SaleInvoice.AccountType? accountTypeInd, DateTime? dateFrom, DateTime? dateTo, bool includeLinks);

        SalesInvoiceSummary GetSalesSummary(int memberId, SaleInvoice.AccountType? accountTypeInd, DateTime? dateFrom, DateTime? dateTo, bool includeLinks);

        /// <summary>
        /// The priced recent-sales queries take an entry point, site, facing type and basket flag,
        /// while the WithoutPrice variants take only the member and a row count.
        /// </summary>
        List<RecentProductSales> GetRecentSales(int memberId, string entryPointId, string siteID, int rowCount, ApplicationFacingType facingType, bool infringeOnUnpaidSalesInBasket);

        List<RecentProductSales> GetRecentCashlessSales(int memberId, string entryPointId, string siteID, int rowCount, ApplicationFacingType facingType, bool infringeOnUnpaidSalesInBasket);

        List<RecentProductSales> GetRecentProductsWithoutPrice(int memberId, int rowCount);

        List<RecentProductSales> GetRecentCashlessProductsWithoutPrice(int memberId, int rowCount);

        List<RecentActivityBookings> GetRecentClassBookings(int memberId, int rowCount, string siteId, string entryPointId, ApplicationFacingType facingType, bool infringeOnUnpaidSalesInBasket);

        /// <summary>
        /// This overload takes a response object in place of separate filter arguments.
        /// </summary>
        List<RecentActivityBookings> GetRecentClassBookings(GetRecentClassBookingsResponse getRecentClassBookingsResponse);

        List<MemberBasketItems> GetMemberBasket(int memberId, int pcId, int partyBookingIndicator = 0);

        /// <summary>
        /// The invoice id list and sub reference are optional and follow the receipt and invoice
        /// ids.
        /// </summary>
        SaleRefund GetItemsBySalesReceiptId(int salesReceiptId, int salesInvoiceId, string salesInvoiceIds = "", int subReference = 0);

        /// <summary>
        /// Unlike the history query, both dates are required here.
        /// </summary>
        List<SalesInvoiceForHistory> GetFreezeFeeInvoices(int memberId, DateTime dateFrom, DateTime dateTo);
    }
}
