/*
 * Builds the priced list of dishonour products for an activity from the rows of its dishonour
 * table. PopulateProductList reads the product ID, quantity and type from each row. It then asks
 * Product.GetProductDetailsOnOverride for the product details at the given price level, booking
 * time, member and site. The list is all or nothing: any row that fails conversion or lookup makes
 * the method return an empty list.
 */
namespace MeldaRen.Core.Buisness
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using MeldaRen.Core.Errors;

    /// <summary>
    /// Class structure to hold an activity dishonour product
    /// </summary>
    public class DishonourProduct
    {
        #region Enumerations

        /// <summary>
        /// Cast from the DishonourTypeInd column. None is the default for an object that has not
        /// been populated, and Dishonour.ChargePrice skips only NoShow.
        /// </summary>
        public enum DishonourProductTypes
        {
            None = -1,
            Cancellation = 0,
            NoShow = 1
        }

        #endregion

        #region Private Members

        string _productID = string.Empty;
        int _quantity = 0;
        DishonourProductTypes _type = DishonourProductTypes.None;
        /// <summary>
        /// Stays null until PopulateProductList fills it, so ProductDetails is null on an object
        /// created directly.
        /// </summary>
        Product _productDetails = null;

        #endregion

        #region Public Properties

        public string ProductID
        {
            get { return _productID; }
        }

        public int Quantity
        {
            get { return _quantity; }
        }

        public DishonourProductTypes Type
        {
            get { return _type; }
        }

        public Product ProductDetails
        {
            get { return _productDetails; }
        }

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public DishonourProduct()
        {
        }
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Method to populate the list of products using the datatable returned from quering the activity
        /// </summary>
        /// <param name="dishonourTable"></param>
        /// <returns></returns>
        public List<DishonourProduct> PopulateProductList(DataTable dishonourTable, string priceLevelId, DateTime bookingStartDateTime, int memberId, string siteId)
        {
            // A null table, a table with no rows, or an empty priceLevelId each give an empty
            // list, and nothing is logged.
            List<DishonourProduct> productList = new List<DishonourProduct>();

            if (dishonourTable == null)
            {
                return productList;
            }

            if (dishonourTable.Rows.Count <= 0)
            {
                return productList;
            }

            if (string.IsNullOrEmpty(priceLevelId))
            {
                return productList;
            }

            // Construct a product list
            foreach (DataRow row in dishonourTable.Rows)
            {
                DishonourProduct dishonourProduct = new DishonourProduct();
                dishonourProduct._productID = Convert.ToString(row["ProductID"]);

                // A DBNull or non-numeric Quantity or DishonourTypeInd is logged, and every
                // product built so far is discarded.
                try
                {
                    dishonourProduct._quantity = Convert.ToInt32(row["Quantity"]);
                    dishonourProduct._type = (DishonourProductTypes)Convert.ToInt32(row["DishonourTypeInd"]);
                }
                catch (InvalidCastException ex)
                {
                    AppException.LogError("Error in PopulateProductList", ex);
                    return new List<DishonourProduct>();
                }
                catch (FormatException ex)
                {
                    AppException.LogError("Error in PopulateProductList", ex);
                    return new List<DishonourProduct>();
                }

                Product activityDishProducts = new Product();
                // Quantity is passed to the lookup along with the booking details. A result with
                // an empty ProductID counts as a failed lookup.
                dishonourProduct._productDetails = activityDishProducts.GetProductDetailsOnOverride(dishonourProduct._productID,
                    dishonourProduct._quantity, priceLevelId, bookingStartDateTime, memberId, siteId);
                if (string.IsNullOrEmpty(dishonourProduct._productDetails.ProductID))
                {
                    // It will appear that it failed so return an empty list
                    return new List<DishonourProduct>();
                }

                productList.Add(dishonourProduct);
            }

            return productList;
        }

        #endregion
    }
}
