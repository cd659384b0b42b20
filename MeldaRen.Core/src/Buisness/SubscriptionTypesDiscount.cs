namespace MeldaRen.Core.Buisness
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Data;

    using MeldaRen.Core.Data;
    using MeldaRen.Core.Errors;
    using MeldaRen.Core.Interfaces;
    using MeldaRen.Core.Transport;

    #endregion

    /// <summary>
    /// Provides Buisness/Validation methods for common operations on Subscription Types Discount Table
    /// </summary>
    public class SubscriptionTypesDiscount : ISubscriptionTypesDiscount
    {
        /// <summary>
        /// Connection string 
        /// </summary>
        string _connectionString;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public SubscriptionTypesDiscount()
        {
        }
        
        /// <summary>
        /// Overloaded Constructor
        /// </summary>
        public SubscriptionTypesDiscount(string connectionString)
        {
            // Only this constructor sets the connection string; the default constructor leaves it
            // null.
            _connectionString = connectionString;
        }
        
        /// <summary>
        /// Create Subscription Types Discount
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public int CreateSubscriptionTypesDiscount(MeldaRen.Core.Transport.SubscriptionTypesDiscount instance)
        {
            // Returns whatever int the data layer gives back for the created row.
            return GetSubTypeDiscountInstance().CreateSubscriptionTypesDiscount(instance);
        }

        /// <summary>
        /// Update Subscription Types Discount
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public bool UpdateSubscriptionTypesDiscount(MeldaRen.Core.Transport.SubscriptionTypesDiscount instance)
        {
            return GetSubTypeDiscountInstance().UpdateSubscriptionTypesDiscount(instance);
        }

        /// <summary>
        /// Delete Subscription Types Discount
        /// </summary>
        /// <param name="subTypeDiscountId"></param>
        /// <returns></returns>
        public bool DeleteSubscriptionTypesDiscount(int subTypeDiscountId)
        {
            return GetSubTypeDiscountInstance().DeleteSubscriptionTypesDiscount(subTypeDiscountId);
        }

        /// <summary>
        /// Gets SubscriptionTypesDiscounts matching the supplied criteria
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns></returns>
        public List<MeldaRen.Core.Transport.SubscriptionTypesDiscount> GetSubscriptionTypesDiscounts(MeldaRen.Core.Transport.SubscriptionTypesDiscount criteria)
        {
            return GetSubTypeDiscountInstance().GetSubscriptionTypesDiscounts(criteria);
        }
        
        /// <summary>
        /// Gets SubscriptionType with paging
        /// </summary>
        /// <param name="subTypeId"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortBy"></param>
        /// <param name="sortOrder"></param>
        /// <param name="matchExact"></param>
        /// <returns></returns>
        public List<MeldaRen.Core.Transport.SubscriptionTypesDiscount> GetSubsTypeDiscountsWithPaging(string subTypeId, int pageNumber, int pageSize, int sortBy, int sortOrder, bool matchExact)
        {
            // Paging and sort values go to the data layer unchecked, so their ranges and meaning
            // are set there.
            return GetSubTypeDiscountInstance().GetSubsTypeDiscountsWithPaging(subTypeId, pageNumber, pageSize, sortBy, sortOrder, matchExact);
        }
        
        /// <summary>
        /// Gets count of Subscription type
        /// </summary>
        /// <param name="subTypeId"></param>
        /// <param name="matchExact"></param>
        /// <returns></returns>
        public int GetSubsTypeDiscountsCount(string subTypeId, bool matchExact)
        {
            // Takes the same subTypeId and matchExact as the paged query, so the count and the
            // pages stay in step.
            return GetSubTypeDiscountInstance().GetSubsTypeDiscountsCount(subTypeId, matchExact);
        }

        /// <summary>
        /// Sets active status of a Subscription type
        /// </summary>
        /// <param name="subTypeDiscountId"></param>
        /// <param name="isActive"></param>
        /// <returns></returns>
        public bool SetStatusOfSubscriptionTypeDiscount(int subTypeDiscountId, bool isActive)
        {
            return GetSubTypeDiscountInstance().SetStatusOfSubscriptionTypeDiscount(subTypeDiscountId, isActive);
        }
        
        /// <summary>
        /// Get type DataTable of Subscription types Discounts
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns></returns>
        public DataTable GetSubscriptionTypesDiscountsTable(MeldaRen.Core.Transport.SubscriptionTypesDiscount criteria)
        {
            // Same criteria as GetSubscriptionTypesDiscounts, but returns a DataTable instead of
            // transport objects.
            return GetSubTypeDiscountInstance().GetSubscriptionTypesDiscountsTable(criteria);
        }
        
        /// <summary>
        /// Private method to Get instance of SubscriptionTypesDiscountDataAccess based on connection string
        /// </summary>
        /// <returns></returns>
        private SubscriptionTypesDiscountDataAccess GetSubTypeDiscountInstance()
        {
            // A null or empty connection string both fall back to the default data access; any
            // other value is passed on as is.
            if (string.IsNullOrEmpty(_connectionString))
            {
                // A new data access object is created for every call; nothing is cached, unlike
                // the other business classes.
                return new SubscriptionTypesDiscountDataAccess();
            }
            else
                return new SubscriptionTypesDiscountDataAccess(_connectionString);
        }

        /// <summary>
        /// Gets One off products 
        /// </summary>
        /// <param name="subTypeId"></param>
        /// <returns></returns>
        public List<SubscriptionOneOffProducts> GetSubscriptionOneOffProducts(string subTypeId)
        {
            return GetSubTypeDiscountInstance().GetSubscriptionOneOffProducts(subTypeId);
        }

        /// <summary>
        /// Gets Product Subscription TypesDiscounts
        /// </summary>
        /// <param name="subTypeDiscountId"></param>
        /// <returns></returns>
        public List<ProductSubscriptionTypesDiscount> GetProductSubscriptionTypesDiscounts(int subTypeDiscountId)
        {
            return GetSubTypeDiscountInstance().GetProductSubscriptionTypesDiscounts(subTypeDiscountId);
        }

        /// <summary>
        /// Gets Subscription TypesDiscounts for a particular product
        /// </summary>
        /// <param name="subTypeDiscountId"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        public ProductSubscriptionTypesDiscount GetSubscriptionTypesDiscountsForProduct(int subTypeDiscountId, string productId)
        {
            return GetSubTypeDiscountInstance().GetSubscriptionTypesDiscountsForProduct(subTypeDiscountId, productId);
        }

        /// <summary>
        /// Saves Product Subscription Types Discounts
        /// </summary>
        /// <param name="productDiscount"></param>
        /// <returns></returns>
        public bool SaveProductSubscriptionTypeDiscount(ProductSubscriptionTypesDiscount productDiscount)
        {
            // Each call opens a fresh data access instance, so two calls in a row do not share a
            // connection or a transaction.
            return GetSubTypeDiscountInstance().SaveProductSubscriptionTypeDiscount(productDiscount);
        }
        
        /// <summary>
        /// Deletes all Product Subscription Types Discounts
        /// </summary>
        /// <param name="subTypeDiscountId"></param>
        /// <returns></returns>
        public bool DeleteAllProductSubscriptionTypeDiscounts(int subTypeDiscountId)
        {
            // Removes every product discount under subTypeDiscountId in one call, not a single
            // product row.
            return GetSubTypeDiscountInstance().DeleteAllProductSubscriptionTypeDiscounts(subTypeDiscountId);
        }
    }
}
