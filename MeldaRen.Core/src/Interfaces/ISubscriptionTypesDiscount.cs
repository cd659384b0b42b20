/*
 * Declares the data operations for subscription type discounts: create, update and delete;
 * filtered queries returned as a list or as a DataTable; a paged search with a matching count;
 * switching a discount active or inactive; and reading, saving and clearing the per-product
 * discount rows linked to one discount. It also lists the one-off products that can be discounted
 * for a subscription type.
 */
using System.Collections.Generic;

using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Interfaces
{
    public interface ISubscriptionTypesDiscount
    {
    
        int CreateSubscriptionTypesDiscount(SubscriptionTypesDiscount instance);
        bool UpdateSubscriptionTypesDiscount(SubscriptionTypesDiscount instance);
        bool DeleteSubscriptionTypesDiscount(int subTypeDiscountId);

        List<SubscriptionTypesDiscount> GetSubscriptionTypesDiscounts(SubscriptionTypesDiscount criteria);
        System.Data.DataTable GetSubscriptionTypesDiscountsTable(SubscriptionTypesDiscount criteria);

        /// <summary>
        /// Takes the same subTypeId and matchExact filter as GetSubsTypeDiscountsCount, so a caller
        /// can pair one page with the total count, e.g. 45 rows at pageSize 20 give 3 pages.
        /// </summary>
        List<SubscriptionTypesDiscount> GetSubsTypeDiscountsWithPaging(string subTypeId, 
                                                                        int pageNumber, 
                                                                        int pageSize,
                                                                        int sortBy, 
                                                                        int sortOrder,
                                                                        bool matchExact);

        int GetSubsTypeDiscountsCount(string subTypeId,
                                       bool matchExact);

        bool SetStatusOfSubscriptionTypeDiscount(int subTypeDiscountId, bool isActive);

        //Related Table options
        List<ProductSubscriptionTypesDiscount> GetProductSubscriptionTypesDiscounts(int subTypeDiscountId);

        // All One off products available for discounting
        List<SubscriptionOneOffProducts> GetSubscriptionOneOffProducts(string subTypeId);

        /// <summary>
        /// Looks up one product's row by the int discount id and the string product id.
        /// </summary>
        ProductSubscriptionTypesDiscount GetSubscriptionTypesDiscountsForProduct(int subTypeDiscountId, string productId);
        bool SaveProductSubscriptionTypeDiscount(ProductSubscriptionTypesDiscount productDiscount);
        bool DeleteAllProductSubscriptionTypeDiscounts(int subTypeDiscountId);

    }
}
