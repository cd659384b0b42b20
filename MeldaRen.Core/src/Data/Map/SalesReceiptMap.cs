/*
 * Turns ADO.NET DataRow and DataTable results into SalesReceipt objects, reading each column by
 * the name held in the static string fields. The table overload calls the row overload once per
 * row, so both share the same conversion rules.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core;

namespace MeldaRen.Core.Data.Map
{
    public static class SalesReceiptMap
    {
        /// <summary>
        /// Each field holds a column name used as the DataRow indexer key; a row that lacks one of
        /// these columns makes the indexer throw ArgumentException.
        /// </summary>
        public static string ACCOUNTTYPEIND = @"AccountTypeInd";
        public static string AMOUNT = @"Amount";
        public static string ARCHIVINGMEMBERID = @"ArchivingMemberId";
        public static string EXTERNALAUDIT = @"ExternalAudit";
        public static string ID = @"ID";
        public static string LINKID = @"LinkID";
        public static string LOCATIONIND = @"LocationInd";
        public static string MEMBERID = @"MemberID";
        public static string PAYMENTMETHODID = @"PaymentMethodID";
        public static string PAYMENTMETHODDESC = @"PaymentMethodDescription";
        public static string PCID = @"PCID";
        public static string PROCESSEDDATE = @"ProcessedDate";
        public static string RECEIVEDDATE = @"ReceivedDate";
        public static string REFERENCE = @"Reference";
        public static string SITEID = @"SiteID";
        public static string SPLITDATE = @"SplitDate";
        public static string STATUSIND = @"StatusInd";
        public static string TYPEIND = @"TypeInd";
        public static string USERID = @"UserID";
        public static string ROWGUID = @"rowguid";

        public static SalesReceipt Map(DataRow row)
        {
            // Every value passes through ToString and then Convert, so a DBNull in any numeric,
            // date or rowguid column other than ArchivingMemberId, LinkID and SplitDate becomes an
            // empty string and throws FormatException. For example, a null Amount fails, while a
            // null LinkID becomes 0 and a null SplitDate becomes null. Dates pass through their
            // current-culture text, which carries no fractions of a second.
            var obj = new SalesReceipt
            {
                AccountTypeInd = Convert.ToInt32(row[ACCOUNTTYPEIND].ToString()),
                Amount = Convert.ToDecimal(row[AMOUNT].ToString()),
                ArchivingMemberId = row[ARCHIVINGMEMBERID] == DBNull.Value ? 0 : Convert.ToInt32(row[ARCHIVINGMEMBERID].ToString()),
                ExternalAudit = Convert.ToInt32(row[EXTERNALAUDIT].ToString()),
                ID = Convert.ToInt32(row[ID].ToString()),
                LinkID = row[LINKID] == DBNull.Value ? 0 : Convert.ToInt32(row[LINKID].ToString()),
                LocationInd = Convert.ToInt32(row[LOCATIONIND].ToString()),
                MemberID = Convert.ToInt32(row[MEMBERID].ToString()),
                PaymentMethodID = row[PAYMENTMETHODID].ToString(),
                PaymentMethodDescription = row[PAYMENTMETHODDESC].ToString(),
                PCID = Convert.ToInt32(row[PCID].ToString()),
                ProcessedDate = Convert.ToDateTime(row[PROCESSEDDATE].ToString()),
                ReceivedDate = Convert.ToDateTime(row[RECEIVEDDATE].ToString()),
                Reference = row[REFERENCE].ToString(),
                rowguid = new Guid(row[ROWGUID].ToString()),
                SiteID = row[SITEID].ToString(),
                SplitDate = row[SPLITDATE] != DBNull.Value ? Convert.ToDateTime(row[SPLITDATE].ToString()) : new DateTime?(),
                StatusInd = Convert.ToInt32(row[STATUSIND].ToString()),
                TypeInd = Convert.ToInt32(row[TYPEIND].ToString()),
                UserID = row[USERID].ToString()
            };
            return obj;
        }

        public static List<SalesReceipt> Map(DataTable table)
        {
            var list = new List<SalesReceipt>();
            // Rows are mapped in table order and an empty table yields an empty list. A row that
            // fails conversion throws, so no partial list is returned.
            foreach(DataRow row in table.Rows)
            {
                list.Add(Map(row));
            }
            return list;
        }
    }
}
