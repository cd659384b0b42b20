/*
 * Converts sales invoice line rows into SalesInvoiceProduct entities, with Map(DataTable) calling
 * Map(DataRow) once per row in table order. Each cell is first turned into text and then parsed,
 * so numbers are read under the current culture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Data.Map;

namespace MeldaRen.Core.Data.Map
{
    public static class SalesInvoiceProductMap
    {

        #region Field Names

        /// <summary>
        /// Column names used as row indexers; each must exist in the source table, or the indexer
        /// throws ArgumentException.
        /// </summary>
        public static string AMOUNT = "Amount";
        public static string AMOUNTDISCOUNTED = "AmountDiscounted";
        public static string CORPORATEDISCOUNTAMOUNT = "CorporateDiscountAmount";
        public static string CREDITNOTEID = "CreditNoteID";
        public static string PRICELEVELID = "PriceLevelID";
        public static string PRODUCTCOUNTER = "ProductCounter";
        public static string PRODUCTID = "ProductID";
        public static string QUANTITY = "Quantity";
        public static string REFUNDID = "RefundID";
        public static string SALESINVOICEID = "SalesInvoiceID";
        public static string SUBSCRIPTIONDISCOUNTAMOUNT = "SubscriptionDiscountAmount";
        public static string TAXCODEID = "TaxCodeID";
        public static string TAXRATE = "TaxRate";
        public static string TIMEBANDID = "TimeBandID";
        public static string ROWGUID = "rowguid";
        #endregion


        /// <summary>
        /// CreditNoteID and RefundID become 0 when DBNull. Any other numeric cell that is DBNull
        /// turns into empty text, which Convert rejects with FormatException. Text columns such as
        /// PriceLevelID, ProductID, TaxCodeID and TimeBandID simply become empty strings.
        /// </summary>
        public static SalesInvoiceProduct Map(DataRow row)
        {

            // Quantity and TaxRate are decimals, so fractional values like 1.5 survive the
            // conversion. rowguid is parsed from its text form with the Guid string constructor,
            // and empty text throws FormatException.
            var salesInvoiceProduct = new SalesInvoiceProduct
            {
                Amount = Convert.ToDecimal(row[AMOUNT].ToString()),
                AmountDiscounted = Convert.ToDecimal(row[AMOUNTDISCOUNTED].ToString()),
                CorporateDiscountAmount = Convert.ToDecimal(row[CORPORATEDISCOUNTAMOUNT].ToString()),
                CreditNoteID = row[CREDITNOTEID] == DBNull.Value ? 0 : Convert.ToInt32(row[CREDITNOTEID].ToString()),
                PriceLevelID = row[PRICELEVELID].ToString(),
                ProductCounter = Convert.ToInt32(row[PRODUCTCOUNTER].ToString()),
                ProductID = row[PRODUCTID].ToString(),
                Quantity = Convert.ToDecimal(row[QUANTITY].ToString()),
                RefundID = row[REFUNDID] == DBNull.Value ? 0 : Convert.ToInt32(row[REFUNDID].ToString()),
                rowguid = new Guid(row[ROWGUID].ToString()),
                SalesInvoiceID = Convert.ToInt32(row[SALESINVOICEID].ToString()),
                SubscriptionDiscountAmount = Convert.ToDecimal(row[SUBSCRIPTIONDISCOUNTAMOUNT].ToString()),
                TaxCodeID = row[TAXCODEID].ToString(),
                TaxRate = Convert.ToDecimal(row[TAXRATE].ToString()),
                TimeBandID = row[TIMEBANDID].ToString()
            };

            return salesInvoiceProduct;
        }

        /// <summary>
        /// A failing row aborts the whole call; an empty table returns an empty list.
        /// </summary>
        public static List<SalesInvoiceProduct> Map(DataTable table)
        {
            var saleInvoiceProducts = new List<SalesInvoiceProduct>();

            foreach (DataRow row in table.Rows)
            {
                saleInvoiceProducts.Add(Map(row));
            }

            return saleInvoiceProducts;
        }
    }
}
