/*
 * Checks an attendance-by-product-group request before handing it unchanged to the data-layer
 * ProductSales class.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.HelperClasses
{
    public class ProductSales
    {
        /// <summary>
        /// To get the attendance by products group (60001)
        /// </summary>
        /// <param name="productSaleCriteria"></param>

        public List<ProductSaleDetails> GetAttendanceByProductsGroup(ProductSaleCriteria productSaleCriteria)
        {
            List<ProductSaleDetails> attendances = new List<ProductSaleDetails>();
            // Null or empty site or product-group lists return an empty list without reaching the
            // data layer. These checks run before the date checks, so a request with no sites and
            // no dates returns empty instead of throwing.
            if (productSaleCriteria.ListOfSiteIds == null || productSaleCriteria.ListOfProductGroups == null)
                return attendances;

            if (productSaleCriteria.ListOfSiteIds.Count == 0 || productSaleCriteria.ListOfProductGroups.Count == 0)
                return attendances;
            // A missing date throws ArgumentNullException naming that property. The order of start
            // and end is not compared here.
            if (productSaleCriteria.StartDateTime == null)
                throw new ArgumentNullException("StartDateTime");
            if (productSaleCriteria.EndDateTime == null)
                throw new ArgumentNullException("EndDateTime");


            MeldaRen.Core.Data.ProductSales p = new MeldaRen.Core.Data.ProductSales();
            return p.GetAttendanceByProductsGroup(productSaleCriteria);

        }
    }
}
