/*
 * Runs GCUSP_GetAttendanceByProductsGroup for a ProductSaleCriteria and turns the returned table
 * into ProductSaleDetails objects, one per row. GetAttendanceByProductsGroup flattens the
 * criteria's lists into comma-separated strings and sends them, with the dates and the non-member
 * flag, as sized parameters. ConvertToProductSaleDetailsList then maps the columns by name.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// class used for fetching the data by product
    /// </summary>
    internal class ProductSales : BaseObjects.BaseDataObject
    {
    
        /// <summary>
        /// method for accessing records from the base.
        /// </summary>
        /// <param name="productSaleCriteria"></param>
        /// <returns></returns>
        public List<ProductSaleDetails> GetAttendanceByProductsGroup(ProductSaleCriteria productSaleCriteria)
        {
            SetInputParameter("StartDate", SqlDbType.DateTime, 8, productSaleCriteria.StartDateTime);
            SetInputParameter("EndDate", SqlDbType.DateTime, 8, productSaleCriteria.EndDateTime);
            // A null excluded-department list becomes a one-element array holding "", which joins
            // to an empty string, and ["D1","D2"] joins to "D1,D2". The product group and site
            // lists have no such guard and must not be null.
            SetInputParameter("ListOfExcludedDepartmentIds", SqlDbType.NVarChar, 4000, string.Join(",", productSaleCriteria.ListOfExcludedDepartmentIds==null?new[] {""}: productSaleCriteria.ListOfExcludedDepartmentIds.ToArray()));
            SetInputParameter("ListOfIncludedProductRecipeIds", SqlDbType.NVarChar, 4000, string.Join(",", productSaleCriteria.ListOfProductGroups.ToArray()));
            SetInputParameter("ListOfIncludedSiteIds", SqlDbType.NVarChar, 4000, string.Join(",", productSaleCriteria.ListOfSiteIds.ToArray()));
            SetInputParameter("UserFieldDescription", SqlDbType.NVarChar, 25, productSaleCriteria.UserfieldDescription ?? string.Empty);
            // The flag is sent as -1 for true and 0 for false.
            SetInputParameter("IncludeNonMember", SqlDbType.Int, 4, productSaleCriteria.IncludeNonMember ? -1 : 0);
            using (DataTable dataTable = ExecuteDataTable("GCUSP_GetAttendanceByProductsGroup", CommandType.StoredProcedure))
            {
                // Returns null rather than an empty list when ExecuteDataTable gives no table. The
                // using block disposes the table once the rows have been copied into the list.
                if (dataTable == null) return null;
                return ConvertToProductSaleDetailsList(dataTable);
            }
        }

        private List<ProductSaleDetails> ConvertToProductSaleDetailsList(DataTable dataTable)
        {
            // USERFIELDVALUE is the only column mapped with a DBNull check, where DBNull becomes
            // null. A DBNull MEMBERID or SALEDATE throws InvalidCastException, and DBNull string
            // columns become "".
            return dataTable.Rows.Cast<DataRow>().Select(row => new ProductSaleDetails
            {
                MemberID = System.Convert.ToInt32(row["MEMBERID"]),
                UserfieldValue = row.IsNull("USERFIELDVALUE") ? null : System.Convert.ToString(row["USERFIELDVALUE"]),
                SaleRaisedDate = System.Convert.ToDateTime(row["SALEDATE"]),
                RaisedSiteId = System.Convert.ToString(row["SITE"]),
                ProductDescription = System.Convert.ToString(row["PRODUCTDESC"]),
                ProductId = System.Convert.ToString(row["PRODUCTID"]),
                ProductGroupDescription = System.Convert.ToString(row["PRODUCTGROUPDESC"]),
                ProductGroupId = System.Convert.ToString(row["PRODUCTGROUPID"])
            }).ToList();
        }
    }
}
