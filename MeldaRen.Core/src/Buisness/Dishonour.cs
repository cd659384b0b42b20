/*
 * Holds the late-cancellation and no-show settings for an activity and totals the charge they
 * carry. PopulateActivityDishonourSettings reads the activity's dishonour rows from the booking
 * data layer and takes the header values from the first row. It then hands the whole table to
 * DishonourProduct.PopulateProductList, which turns every row into a priced product. ChargePrice
 * sums the prices of those products, leaving out no-show entries. Most fields can be set only by
 * the populate method, which builds and returns a new object rather than filling the one it is
 * called on.
 */
namespace MeldaRen.Core.Buisness
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using MeldaRen.Core.Data;
    using MeldaRen.Core.Errors;

    /// <summary>
    /// Class structure for Dishonour settings on an activity
    /// </summary>
    public class Dishonour
    {
        #region Enumerations

        /// <summary>
        /// Values are cast straight from the DishonourActionInd column, so the stored integer must
        /// match these numbers. An unlisted integer is kept as an unnamed enum value, not rejected.
        /// </summary>
        public enum DishonourActions
        {
            Error = -1,
            NoAction = 0,
            Report = 1,
            ReportAndCharge = 2
        }

        /// <summary>
        /// Cast from the DisplayReferenceInd column in the same way as DishonourActions.
        /// </summary>
        public enum DishonourDisplayTypes
        {
            None = 0,
            LateCancellations = 1,
            All = 2
        }

        #endregion

        #region Private Members

        string _id = string.Empty;
        string _description = string.Empty;
        DishonourActions _action = DishonourActions.NoAction;
        DishonourDisplayTypes _displayType = DishonourDisplayTypes.None;
        int _cancellationPeriod = 0;
        bool _dishonourWhenRebooked = false;
        /// <summary>
        /// Starts empty, so ChargePrice on an unpopulated object is 0.
        /// </summary>
        List<DishonourProduct> _products = new List<DishonourProduct>();

        #endregion

        #region Public Properties

        public string ID
        {
            get { return _id; }
        }

        public string Description
        {
            get { return _description; }
        }

        public DishonourActions Action
        {
            get { return _action; }
            internal set { _action = value; }
        }

        public DishonourDisplayTypes DisplayType
        {
            get { return _displayType; }
            internal set { _displayType = value; }
        }

        public int CancellationPeriod
        {
            get { return _cancellationPeriod; }
            internal set { _cancellationPeriod = value; }
        }

        public bool DishonourWhenRebooked
        {
            get { return _dishonourWhenRebooked; }
        }

        /// <summary>
        /// Returns the stored list itself, so changes made through it alter what ChargePrice
        /// totals.
        /// </summary>
        public List<DishonourProduct> Products
        {
            get { return _products; }
        }

        public decimal ChargePrice
        {
            get 
            {
                decimal value = 0.0M;

                // Adds the price of each product whose type is not NoShow, so Cancellation and
                // None entries both count. For example, a Cancellation product at 5.00 plus a
                // NoShow product at 3.00 gives 5.00.
                for(int i = 0; i < _products.Count; ++i)
                {
                    if (DishonourProduct.DishonourProductTypes.NoShow == _products[i].Type)
                    {
                        continue;
                    }

                    value += (decimal)_products[i].ProductDetails.Price;
                }

                return value;
            }
        }

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public Dishonour()
        {
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Method to query and construct a Dishonour object
        /// </summary>
        /// <param name="activityId">ID of the activity that we would like to find the settings for</param>
        /// <returns>Dishonour object</returns>
        public Dishonour PopulateActivityDishonourSettings(string activityId, DateTime bookingStartDateTime, int memberId, string priceLevelId, string siteId)
        {
            // The object this is called on is not changed; callers must use the returned
            // Dishonour. The result is null when the activity has no rows or a header value cannot
            // be converted.
            MeldaRen.Core.Data.Bookings bookingData = new MeldaRen.Core.Data.Bookings();
            DataTable dishonourTable = bookingData.GetDishonourDetails(activityId);

            // We can't do anything if this is null
            if ((dishonourTable == null) || (dishonourTable.Rows.Count <= 0))
            {
                return null;
            }

            Dishonour dishonour = new Dishonour();
            // Header values come from row 0 only. The same table also supplies one product per
            // row, so every row is expected to repeat these columns.
            dishonour._id = Convert.ToString(dishonourTable.Rows[0]["ID"]);
            dishonour._description = Convert.ToString(dishonourTable.Rows[0]["Description"]);
            
            // Convert.ToInt32 throws InvalidCastException for a DBNull column and FormatException
            // for non-numeric text. Either error is logged, and the whole result becomes null.
            try
            {
                dishonour._cancellationPeriod = Convert.ToInt32(dishonourTable.Rows[0]["LateCancelPeriod"]);
                dishonour._action = (DishonourActions)Convert.ToInt32(dishonourTable.Rows[0]["DishonourActionInd"]);
                // Only 1 means true; 0 or any other number means false.
                dishonour._dishonourWhenRebooked = (Convert.ToInt32(dishonourTable.Rows[0]["DishonourIfRebookedInd"]) == 1);
                dishonour._displayType = (DishonourDisplayTypes)Convert.ToInt32(dishonourTable.Rows[0]["DisplayReferenceInd"]);
            }
            catch(InvalidCastException ex)
            {
                AppException.LogError("Error in PopulateActivityDishonourSettings", ex);
                return null;
            }
            catch(FormatException ex)
            {
                AppException.LogError("Error in PopulateActivityDishonourSettings", ex);
                return null;
            }

            // Now add the sub items in the Activity Dishonour Products table
            DishonourProduct products = new DishonourProduct();
            // If the products cannot all be loaded, or priceLevelId is empty, this list is empty.
            // The Dishonour is still returned in that case, with a ChargePrice of 0.
            dishonour._products = products.PopulateProductList(dishonourTable, priceLevelId, bookingStartDateTime, memberId, siteId);
            return dishonour;
        }

        #endregion
    }
}
