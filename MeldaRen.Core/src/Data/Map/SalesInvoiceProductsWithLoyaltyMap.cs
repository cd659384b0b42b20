/*
 * Converts sales invoice product rows, including their loyalty columns, into
 * SalesInvoiceProductWithLoyalty objects; the class has no access modifier, so it is internal to
 * its assembly. Map(DataTable) feeds each row to Map(DataRow) and returns the results in table
 * order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.DataEntities;

namespace MeldaRen.Core.Data.Map
{
    class SalesInvoiceProductsWithLoyaltyMap
    {
        public static SalesInvoiceProductWithLoyalty Map(DataRow row)
        {
            // The static fields share names with the entity's properties, but inside this class a
            // bare name such as Amount resolves to the column-name string field, so row[Amount]
            // reads the "Amount" column.
            var product = new SalesInvoiceProductWithLoyalty();

            product.Amount = Convert.ToDecimal(row[Amount]);
            product.AmountOverLoyaltyPointThreshold = Convert.ToDecimal(row[AmountOverLoyaltyPointThreshold]);
            // Convert.ToBoolean turns a numeric indicator into true for any nonzero value, e.g. 1
            // gives true and 0 gives false; a DBNull value throws.
            product.AwardLoyaltyPoints = Convert.ToBoolean(row[AwardLoyaltyInd]);
            product.LoyaltyPoints = Convert.ToInt32(row[LoyaltyPoints]);
            product.PriceLevelId = row[PriceLevelID].ToString();
            product.ProductDesc = row[ProductDescription].ToString();
            product.ProductId = row[ProductID].ToString();
            product.ProductSecondLanguageDesc = row[ProductSecondLangDescription].ToString();
            product.Quantity = Convert.ToInt32(row[Quantity]);
            product.ResourceInd = Convert.ToInt32(row[ResourceInd]);
            product.SalesInvoiceId = Convert.ToInt32(row[SalesInvoiceID]);
            product.TimeBandId = row[TimebandID].ToString();
            product.Total = Convert.ToDecimal(row[Total]);

            return product;
        }

        public static List<SalesInvoiceProductWithLoyalty> Map(DataTable table)
        {
            var productList = new List<SalesInvoiceProductWithLoyalty>();
            // A null table gives an empty list; otherwise there is one entry per row.
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    productList.Add(Map(row));
                }
            }
            return productList;
        }

        /// <summary>SalesInvoiceID, ProductID, ProductDescription, ResourceInd, PriceLevelID, TimebandID,
        /// Amount, Quantity, Total, ProductSecondLangDescription, AwardLoyaltyInd, LoyaltyPoints</summary>
        public static string SalesInvoiceID = "SalesInvoiceID";
        public static string ProductID = "ProductID";
        public static string ProductDescription = "ProductDescription";
        public static string ResourceInd = "ResourceInd";
        public static string PriceLevelID = "PriceLevelID";
        public static string TimebandID = "TimebandID";
        public static string Amount = "Amount";
        public static string Quantity = "Quantity";
        public static string Total = "Total";
        public static string ProductSecondLangDescription = "ProductSecondLangDescription";
        public static string AwardLoyaltyInd = "AwardLoyaltyInd";
        public static string LoyaltyPoints = "LoyaltyPoints";
        /// <summary>
        /// Read by Map(DataRow) alongside the columns listed above, so the source query must return
        /// this column too.
        /// </summary>
        public static string AmountOverLoyaltyPointThreshold = "AmountOverLoyaltyPointThreshold";
    }
}
