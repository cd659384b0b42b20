/*
 * Converts invoice line rows that carry product, tax, cost-centre and department details into
 * SalesInvoicesForPOSReading entities; Map(DataTable) calls Map(DataRow) for each row in table
 * order.
 */
using System.Data;

namespace MeldaRen.Core.Data.Map
{
    public class SalesInvoicesForPOSReadingMap
    {
        /// <summary>
        /// Private column names. The description column is spelled "CostCenterDescription" while
        /// the ID column is "CostCentreID", and each must exist under that spelling, or the indexer
        /// throws ArgumentException.
        /// </summary>
        private static string STATUSIND = "StatusInd";
        private static string STATUSDATE = "StatusDate";
        private static string CREDITNOTEID = "CreditNoteID";
        private static string AMOUNT = "Amount";
        private static string QUANTITY = "Quantity";
        private static string SALESINVOICEID = "SalesInvoiceID";
        private static string PRODUCTID = "ProductID";
        private static string PRODUCTDESCRIPTION = "ProductDescription";
        private static string TAXCODEID = "TaxCodeID";
        private static string TAXRATE = "TaxRate";
        private static string COSTCENTREID = "CostCentreID";
        private static string COSTCENTERDESCRIPTION = "CostCenterDescription";
        private static string DEPARTMENTID = "DepartmentID";
        private static string DEPARTMENTDESCRIPTION = "DepartmentDescription";
        private static string ACCOUNTTYPEIND = "AccountTypeInd";



        /// <summary>
        /// Cells go to Convert as raw objects. CreditNoteID is the only nullable field and becomes
        /// null on DBNull. A DBNull in any other numeric or date column throws
        /// InvalidCastException, while the fields built with Convert.ToString become empty strings.
        /// </summary>
        public static DataEntities.SalesInvoicesForPOSReading Map(DataRow row)
        {

            // TaxCodeID, ProductID, CostCentreID and DepartmentID are kept as strings, so any
            // leading zeros in the codes are preserved.
            var salesInvoice = new DataEntities.SalesInvoicesForPOSReading
            {
                AccountTypeInd = System.Convert.ToInt32(row[ACCOUNTTYPEIND]),
                Amount = System.Convert.ToDecimal(row[AMOUNT]),
                CostCentreDesc = System.Convert.ToString(row[COSTCENTERDESCRIPTION]),
                CostCentreId = System.Convert.ToString(row[COSTCENTREID]),
                CreditNoteID = row[CREDITNOTEID] != System.DBNull.Value?System.Convert.ToInt32(row[CREDITNOTEID]):(int?)null,
                DeparmentDesc = System.Convert.ToString(row[DEPARTMENTDESCRIPTION]),
                DepartmentId = System.Convert.ToString(row[DEPARTMENTID]),
                ProductDesc = System.Convert.ToString(row[PRODUCTDESCRIPTION]),
                ProductId = System.Convert.ToString(row[PRODUCTID]),
                Quantity =System.Convert.ToInt32(row[QUANTITY]),
                SalesInvoiceID = System.Convert.ToInt32(row[SALESINVOICEID]),
                StatusDate = System.Convert.ToDateTime(row[STATUSDATE]),
                StatusInd = System.Convert.ToInt32(row[STATUSIND]),
                TaxCodeId = System.Convert.ToString(row[TAXCODEID]),
                TaxRate = System.Convert.ToDecimal(row[TAXRATE])

            };
            return salesInvoice;
        }
        
        /// <summary>
        /// An empty table gives an empty list; an exception from any row ends the call without a
        /// result.
        /// </summary>
        public static System.Collections.Generic.List<DataEntities.SalesInvoicesForPOSReading> Map(DataTable table)
        {
            var salesInvoices = new System.Collections.Generic.List<DataEntities.SalesInvoicesForPOSReading>();

            foreach (DataRow row in table.Rows)
            {
                salesInvoices.Add(Map(row));
            }

            return salesInvoices;
        }
    }
}
