/*
 * Converts sales invoice rows into SalesInvoice entities, reading every column in the field-name
 * region. Map(DataRow) converts cells directly from their stored objects, except rowguid, which is
 * parsed from text. Map(DataTable) runs it over each row in table order. Only three integer
 * columns tolerate DBNull; every other numeric or date column must hold a value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Data.Map;

namespace MeldaRen.Core.Data.Map
{
    public static class SalesInvoiceMap
    {

        #region Field names
        /// <summary>
        /// Column names used as row indexers; any missing column makes the DataRow indexer throw
        /// ArgumentException. "rowguid" is the only lowercase name and maps to the rowguid
        /// property.
        /// </summary>
        public static string ACCOUNTTYPEIND = "AccountTypeInd";
        public static string AMOUNTCREDITED = "AmountCredited";
        public static string AMOUNTDISCOUNTED = "AmountDiscounted";
        public static string AMOUNTPAID = "AmountPaid";
        public static string AMOUNTREFUNDED = "AmountRefunded";
        public static string ARCHIVINGMEMBERID = "ArchivingMemberId";
        public static string COLLATEDINVOICEID = "CollatedInvoiceID";
        public static string CORPORATEDISCOUNTAMOUNT = "CorporateDiscountAmount";
        public static string DISHONOURBOOKINGID = "DishonourBookingID";
        public static string DUEDATE = "DueDate";
        public static string EXTERNALAUDIT = "ExternalAudit";
        public static string FORMEMBERID = "ForMemberID";
        public static string ID = "ID";
        public static string INFORMATION = "Information";
        public static string INVOICEPRINTEDDATE = "InvoicePrintedDate";
        public static string LINKID = "LinkID";
        public static string LOCATIONIND = "LocationInd";
        public static string LOYALTYPOINTS = "LoyaltyPoints";
        public static string MEMBERID = "MemberID";
        public static string PAYMENTMETHODID = "PaymentMethodID";
        public static string PCID = "PCID";
        public static string PROFORMAIND = "ProFormaInd";
        public static string RAISEDDATE = "RaisedDate";
        public static string RAISEDSITEID = "RaisedSiteID";
        public static string REFERENCE = "Reference";
        public static string SALELINKID = "SaleLinkID";
        public static string SALEMODIFIED = "SaleModified";
        public static string SITEID = "SiteID";
        public static string STATUSDATE = "StatusDate";
        public static string STATUSIND = "StatusInd";
        public static string SUBSCRIPTIONDISCOUNTAMOUNT = "SubscriptionDiscountAmount";
        public static string TOTAL = "Total";
        public static string TYPEIND = "TypeInd";
        public static string USERID = "UserID";
        public static string ROWGUID = "rowguid";
        #endregion
        /// <summary>
        /// ArchivingMemberId, DishonourBookingID and SaleModified map DBNull to 0. The other
        /// Convert.ToInt32, Convert.ToDecimal and Convert.ToDateTime calls receive the raw cell, so
        /// a DBNull there throws InvalidCastException, while a cell stored as text, such as "42",
        /// is parsed. Information, LinkID, PaymentMethodID, RaisedSiteID, Reference, SiteID and
        /// UserID use ToString, so a null cell becomes an empty string.
        /// </summary>
        public static SalesInvoice Map(DataRow row)
        {

            // rowguid is rebuilt from the cell's text with the Guid string constructor. A Guid
            // cell round-trips through its standard text form, while a null cell gives empty text,
            // which throws FormatException.
            var saleInvoice = new SalesInvoice
            {
                AccountTypeInd = Convert.ToInt32(row[ACCOUNTTYPEIND]),
                AmountCredited = Convert.ToDecimal(row[AMOUNTCREDITED]),
                AmountDiscounted = Convert.ToDecimal(row[AMOUNTDISCOUNTED]),
                AmountPaid = Convert.ToDecimal(row[AMOUNTPAID]),
                AmountRefunded = Convert.ToDecimal(row[AMOUNTREFUNDED]),
                ArchivingMemberId = row[ARCHIVINGMEMBERID] == DBNull.Value ? 0 : Convert.ToInt32(row[ARCHIVINGMEMBERID]),
                CollatedInvoiceID = Convert.ToInt32(row[COLLATEDINVOICEID]),
                CorporateDiscountAmount = Convert.ToDecimal(row[CORPORATEDISCOUNTAMOUNT]),
                DishonourBookingID = row[DISHONOURBOOKINGID] == DBNull.Value ? 0 : Convert.ToInt32(row[DISHONOURBOOKINGID]),
                DueDate = Convert.ToDateTime(row[DUEDATE]),
                ExternalAudit = Convert.ToInt32(row[EXTERNALAUDIT]),
                ForMemberID = Convert.ToInt32(row[FORMEMBERID]),
                ID = Convert.ToInt32(row[ID]),
                Information = row[INFORMATION].ToString(),
                InvoicePrintedDate = Convert.ToDateTime(row[INVOICEPRINTEDDATE]),
                LinkID = row[LINKID].ToString(),
                LocationInd = Convert.ToInt32(row[LOCATIONIND]),
                LoyaltyPoints = Convert.ToInt32(row[LOYALTYPOINTS]),
                MemberID = Convert.ToInt32(row[MEMBERID]),
                PaymentMethodID = row[PAYMENTMETHODID].ToString(),
                PCID = Convert.ToInt32(row[PCID]),
                ProFormaInd = Convert.ToInt32(row[PROFORMAIND]),
                RaisedDate = Convert.ToDateTime(row[RAISEDDATE]),
                RaisedSiteID = row[RAISEDSITEID].ToString(),
                Reference = row[REFERENCE].ToString(),
                rowguid = new Guid(row[ROWGUID].ToString()),
                SaleLinkID = Convert.ToInt32(row[SALELINKID]),
                SaleModified = row[SALEMODIFIED] == DBNull.Value ? 0 : Convert.ToInt32(row[SALEMODIFIED]),
                SiteID = row[SITEID].ToString(),
                StatusDate = Convert.ToDateTime(row[STATUSDATE]),
                StatusInd = Convert.ToInt32(row[STATUSIND]),
                SubscriptionDiscountAmount = Convert.ToDecimal(row[SUBSCRIPTIONDISCOUNTAMOUNT]),
                Total = Convert.ToDecimal(row[TOTAL]),
                TypeInd = Convert.ToInt32(row[TYPEIND]),
                UserID = row[USERID].ToString()
            };

            return saleInvoice;
        }

        /// <summary>
        /// An empty table yields an empty list. The list is returned only after the loop, so a row
        /// that fails aborts the call and no partial result is returned.
        /// </summary>
        public static List<SalesInvoice> Map(DataTable table)
        {
            var saleInvoices = new List<SalesInvoice>();

            foreach (DataRow row in table.Rows)
            {
                saleInvoices.Add(Map(row));
            }

            return saleInvoices;
        }
    }
}
