/*
 * Reads a member's billing account and tops it up through the Members data class. A top-up either
 * becomes a plain sales receipt, or, when the caller asks to allocate all outstanding invoices and
 * some are unpaid, pays those invoices in one data-layer call. Both paths build the receipt with
 * GetPopulatedSalesReceipt and return the receipt ID the data layer hands back. Nothing is kept
 * between calls, and each method creates its own Members instance.
 */
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.HelperClasses.Enums;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Members = MeldaRen.Core.Data.Members;

namespace MeldaRen.Core.HelperClasses
{
    public class MemberBillingAccountHelper
    {
        /// <summary>
        /// Returns the first matching row as a MemberAccount, or null when the site holds no
        /// account of that type for the member.
        /// </summary>
        public MemberAccount GetMemberBillingAccount(int memberId, string siteId, AccountTypeEnum accountType)
        {
            Members mem = new Members();
            DataTable dt = mem.GetMemberAccountDetails(memberId, siteId, (int)accountType);

            if (dt.Rows.Count > 0)
                return new MemberAccount(dt.Rows[0]);

            return null;
        }

        public void UpdateMemberBillingAccountSales(int memberId, List<int> salesInvoiceIds, AccountTypeEnum accountType)
        {
            Members mem = new Members();
            int flag = mem.TransferMemberSales(memberId, salesInvoiceIds, accountType);
        }

        public int TopUpMemberBillingAccount(TopUpMemberAccountDetail accountDetails, string siteId, string userId, int locationInd, int pcId, int? salesReceiptId = null)
        {
            int salesReceiptID = -1;
            // The nullable flag must be exactly true; null or false goes to a plain top-up. The
            // optional salesReceiptId is passed on only in the plain top-up paths, not when
            // invoices are allocated.
            if (accountDetails.AllocateAllOutstandingInvoices != null && accountDetails.AllocateAllOutstandingInvoices == true)
            {
                var members = new Members();
                var memberUnpaidSales = members.GetMemberUnpaidSales(accountDetails.MemberId, siteId, 0, (int)accountDetails.AccountType);
                if (memberUnpaidSales.Rows.Count > 0)
                {
                    // Unpaid totals are read as double and converted to decimal for comparison, so
                    // a top-up below the outstanding sum is rejected before any invoice is loaded.
                    var outstandingTotal = memberUnpaidSales.AsEnumerable().Select(p => p.Field<double>("Total")).Sum();
                    if (accountDetails.TopUpAmount < Convert.ToDecimal(outstandingTotal))
                        throw new Exception("Top amount should be equal or greater than total unpaid Sales amount");

                    var salesInvoiceIds = memberUnpaidSales.AsEnumerable().Select(p => p.Field<int>("ID")).ToList();
                    var saleInvoices = new List<Buisness.SaleInvoice>();

                    foreach (int salesInvoiceId in salesInvoiceIds)
                    {
                        var si = new Buisness.SaleInvoice(salesInvoiceId);

                        // An invoice with no reference of its own takes the top-up's reference
                        // before its details are collected.
                        if (string.IsNullOrEmpty(si.Reference))
                            si.Reference = accountDetails.Reference;

                        saleInvoices.Add(si);
                    }

                    var saleInvoiceDetails = new List<SaleInvoiceDetails>();

                    foreach (var saleInvoice in saleInvoices)
                    {
                        saleInvoiceDetails.Add(saleInvoice.GetDetails());
                    }

                    var salesReceipt = GetPopulatedSalesReceipt(accountDetails, siteId, userId, locationInd, pcId);
                    // Example: with 40 outstanding, a top-up of 50 sets StatusInd to 1 and a
                    // top-up of 40 sets it to 2; a top-up of 30 has already thrown above. Any
                    // other case leaves StatusInd at its default.
                    if (accountDetails.TopUpAmount > Convert.ToDecimal(outstandingTotal))
                    {
                        salesReceipt.StatusInd = 1;
                    }
                    else if (accountDetails.TopUpAmount == Convert.ToDecimal(outstandingTotal))
                    {
                        salesReceipt.StatusInd = 2;
                    }

                    // The online auth ID is read with autoUpdate false, and the receipt TypeInd
                    // comes from the unpaid invoices rather than the 0 set when the receipt is
                    // built.
                    salesReceiptID = members.TopUpMemberBillingAccountWithAutomaticAllocation(salesReceipt, saleInvoiceDetails,
                                        Core.Constants.SaleInvoice.StatusInd.Paid, GetNextOnlineAuthIDInternal(siteId, false), GetTypeIndForSalesReceipt(memberUnpaidSales),
                                        out decimal amntPerSaleInvoice, pcId);
                }
                else if (memberUnpaidSales.Rows.Count == 0)
                {
                    salesReceiptID = TopUp(accountDetails, siteId, userId, locationInd, pcId, salesReceiptId);
                }
            }
            else
            {
                salesReceiptID = TopUp(accountDetails, siteId, userId, locationInd, pcId, salesReceiptId);
            }

            return salesReceiptID;
        }

        private byte? GetTypeIndForSalesReceipt(DataTable memberUnpaidSales)
        {
            // Picks the smallest TypeInd among the unpaid rows, so values 3, 1 and 2 give 1; an
            // empty table gives 0.
            var typeIndList = memberUnpaidSales.AsEnumerable().Select(p => p.Field<byte>("TypeInd")).ToList();
            if (typeIndList != null && typeIndList.Count > 0)
                return typeIndList.OrderBy(o => o).First();
            return (byte)0;
        }

        private int TopUp(TopUpMemberAccountDetail accountDetails, string siteID, string userId, int locationInd, int pcId,
            int? salesReceiptId = null)
        {
            int salesReceiptID = -1;

            try
            {
                var salesReceipt = GetPopulatedSalesReceipt(accountDetails, siteID, userId, locationInd, pcId);

                Members mem = new Members();
                salesReceiptID = mem.TopUpMemberBillingAccount(salesReceipt, salesReceiptId);
            }
            catch
            {
                // Rethrows unchanged, so the caller sees the original exception and stack trace.
                throw;
            }

            return salesReceiptID;
        }

        private SalesReceipt GetPopulatedSalesReceipt(TopUpMemberAccountDetail accountDetails,
            string siteID, string userId, int locationInd, int pcId)
        {
            SalesReceipt salesReceipt = new SalesReceipt();

            salesReceipt.MemberID = accountDetails.MemberId;
            salesReceipt.Amount = accountDetails.TopUpAmount;
            salesReceipt.UserID = userId;
            salesReceipt.SiteID = siteID;
            salesReceipt.PaymentMethodID = accountDetails.PaymentMethodId;
            // Only the fields shared by both top-up paths are filled here; StatusInd is left for
            // the allocation path to set.
            salesReceipt.TypeInd = 0;
            salesReceipt.LocationInd = locationInd;
            salesReceipt.PCID = pcId;
            salesReceipt.AccountTypeInd = (int)accountDetails.AccountType;
            salesReceipt.Reference = accountDetails.Reference;

            return salesReceipt;
        }

        private int GetNextOnlineAuthIDInternal(string paymentSiteID, bool autoUpdate)
        {
            Buisness.SystemConfiguration sysConfigBu = new Buisness.SystemConfiguration();
            // Reads the site's NextOnlineAuthID setting and converts it to int; autoUpdate is
            // passed straight through to the configuration lookup.
            int onlineAuthID = Convert.ToInt32(sysConfigBu.GetNextItemValue("NextOnlineAuthID", paymentSiteID, autoUpdate));

            return onlineAuthID;
        }
    }
}
