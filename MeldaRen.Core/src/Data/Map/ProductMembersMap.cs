/*
 * Builds ProductMembers objects from DataRows by column name, with Map(DataTable) looping over the
 * rows and calling Map(DataRow) for each one.
 */
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.DataEntities;

namespace MeldaRen.Core.Data.Map
{
    public class ProductMembersMap  
    {
        public static ProductMembers Map(DataRow dr)
        {
            //PriceLevelId, ProductId, ProductReference, SalesInvoiceId, SalesRaisedDate, SiteId, TimeBandId 
            ProductMembers product = new ProductMembers();
            product.PriceLevelId = dr[PRICELEVELID].ToString();
            product.ProductId = dr[PRODUCTID].ToString();
            // ProductReference, SalesInvoiceId and SalesRaisedDate go through Convert, which
            // throws InvalidCastException on DBNull; the string columns become empty strings
            // instead.
            product.ProductReference= System.Convert.ToInt32(dr[PRODUCTREFERENCE]);
            product.SalesInvoiceId = System.Convert.ToInt32(dr[SALESINVOICEID]);
            product.SalesRaisedDate = System.Convert.ToDateTime(dr[SALESRAISEDDATE]);
            product.SiteId = dr[SITEID].ToString();
            product.TimeBandId = dr[TIMEBANDID].ToString();

            return product;
        }

        public static List<ProductMembers> Map(DataTable dt)
        {
            var productList = new List<ProductMembers>();

            // A null table yields an empty list rather than an exception, so a missing result can
            // be passed straight through.
            if (dt != null && dt.Rows != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    productList.Add(Map(dr));
                }
            }
            return productList;
        }

        /// <summary>
        /// Column names looked up in each row; a name absent from the table makes the row indexer
        /// throw ArgumentException.
        /// </summary>
        public static string PRICELEVELID = "PriceLevelId";
        public static string PRODUCTID = "ProductId";
        public static string PRODUCTREFERENCE = "ProductReference";
        public static string SALESINVOICEID = "SalesInvoiceId";
        public static string SALESRAISEDDATE = "SalesRaisedDate";
        public static string SITEID = "SiteId";
        public static string TIMEBANDID = "TimeBandId";
    }
}
