/*
 * Converts DataRow and DataTable results into SalesReceiptsAllocations objects, reading columns by
 * the names in its static fields. The table overload maps each row through the row overload.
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
    public static class SalesReceiptsAllocationsMap
    {
        public static string AMOUNTALLOCATED = @"AmountAllocated";
        public static string DATEALLOCATED = @"DateAllocated";
        public static string PCID = @"PCID";
        public static string SALESINVOICEID = @"SalesInvoiceID";
        public static string SALESRECEIPTID = @"SalesReceiptID";
        public static string USERID = @"UserID";
        public static string ROWGUID = @"rowguid";

        public static SalesReceiptsAllocations Map(DataRow row)
        {

            // No column is checked for DBNull, so a null in any numeric, date or rowguid column
            // becomes an empty string and throws FormatException.
            var obj = new SalesReceiptsAllocations
            {
                AmountAllocated = Convert.ToDecimal(row[AMOUNTALLOCATED].ToString()),
                DateAllocated = Convert.ToDateTime(row[DATEALLOCATED].ToString()),
                PCID = Convert.ToInt32(row[PCID].ToString()),
                rowguid = new Guid(row[ROWGUID].ToString()),
                SalesInvoiceID = Convert.ToInt32(row[SALESINVOICEID].ToString()),
                SalesReceiptID = Convert.ToInt32(row[SALESRECEIPTID].ToString()),
                UserID = row[USERID].ToString()
            };
            return obj;
        }

        public static List<SalesReceiptsAllocations> Map(DataTable table)
        {

            var list = new List<SalesReceiptsAllocations>();
            // The list keeps table order, and an empty table gives an empty list. One failing row
            // throws before any list is returned.
            foreach(DataRow row in table.Rows)
            {
                list.Add(Map(row));
            }
            return list;
        }
    }
}
