/*
 * Declares a base data object contract for looking up several products at once, with or without
 * prices, and for checking a product's site group or finding a priced product by bar code.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Buisness
{
    public interface IProductsWithPriceDetails : MeldaRen.Core.Data.BaseObjects.IBaseDataObject
    {
        IList<Product.ProductWithPrice> GetMultipleProductsPriceDetail(int memberID, List<string> productIDs, string priceLevelID, DateTime selectedDateTime, string siteID, MeldaRen.Core.Constants.ApplicationFacingType facingType = MeldaRen.Core.Constants.ApplicationFacingType.MemberFacing);
        /// <summary>
        /// Unlike the overload above, this returns plain product details with no member, price
        /// level, date or site context.
        /// </summary>
        IList<Product> GetMultipleProductsDetail(List<string> productIDs);
        bool IsProductFromCurrentSiteGroupID(string productId, string siteId);
        Product.ProductWithPrice GetProductByBarCode(string cardId);

    }
}
