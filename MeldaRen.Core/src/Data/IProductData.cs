/*
 * Declares product data access. It covers details and prices by price level, date, member and
 * site, and product restrictions. It also covers lookups by product group, booking, activity
 * group, class, barcode and swipe reference, and product listings by site or site group. Many
 * calls return untyped DataTables. The interface extends IDisposable, so implementations are
 * disposable, and it exposes a read-only DataState.
 */
using MeldaRen.Core.Constants.Members;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;
using System;
using System.Collections.Generic;
using System.Data;
using static MeldaRen.Core.Data.Products;

namespace MeldaRen.Core.Data
{
    public interface IProductData
        : IDisposable, IBaseDataObject
    {
        DataTable GetProductRestrictions(string productID);
        DataTable GetProductDetailsByPricelevel(string productID, string priceLevelID, DateTime selectedDateTime, string siteID);
        DataState DataState { get; }
        ProductDetails GetBasicProductDetails(string ProductId);
        /// <summary>
        /// Marked Obsolete in favour of the request-object overload below. productIds is a single
        /// string and addOnPriceLevelIds defaults to null.
        /// </summary>
        [Obsolete("This method is deprecated. Use GetMultipleProductDetailsByPricelevel(request) instead.")]
        DataTable GetMultipleProductDetailsByPricelevel(string productIds, string priceLevelId, int memberId, DateTime selectedDateTime, DateTime endDateTime, bool isInfringed, string siteID, string addOnPriceLevelIds = null);
        DataTable GetMultipleProductDetailsByPricelevel(GetProductDetailsByPricelevelRequest request);
        /// <summary>
        /// The caller supplies useCache and a Guid uniqueID along with the product, date and
        /// member.
        /// </summary>
        DataTable GetProductOverridePriceLevel(string productID, DateTime selectedDateTime, int memberID, bool useCache, Guid uniqueID);
        /// <summary>
        /// Like the multi-product price lookup, but adds duration and frequency as short values.
        /// </summary>
        DataTable GetMultipleProductDetailsByPricelevelAndDateRange(string productIds, string priceLevelId, int memberId, DateTime selectedDateTime, DateTime endDateTime, bool isInfringed, string siteID, short duration, short frequency);
        DataTable GetProductsWithPrices(Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo, int memberId, string memberPriceLevelId, string infringementPriceLevelId);
        DataTable GetMultipleProductsPriceDetail(int memberID, List<string> productIDs, string priceLevelID, DateTime selectedDateTime, string siteID);

        DataTable GetMultipleProductsDetail(List<string> productIDs);
        /// <summary>
        /// siteId and resourceInd are optional, and resourceInd is nullable.
        /// </summary>
        DataTable GetProductsByProductGroups(string[] productGroupIds, string siteId = "",int? resourceInd = null);
        DataTable SetSlotStatusForPLO(string productIds);
        DataTable GetProductsByBookingId(int bookingId);
        DataTable GetProductsByActivityGroupId(string activityGroupId);
        DataTable GetProductsByClassId(string classId);
        bool IsProductFromCurrentSiteGroupID(string productId, string siteId);
        DataTable GetPLOInfoForPriceProducts(string[] productIds);
        ProductSwipeDetails GetProductSwipe(long productRef);
        DataTable GetProductByBarCode(string cardId);
        /// <summary>
        /// Same shape as ValidateEntryPointsAsString, taking ids plus a maximum and returning a
        /// string. ValidateProductIds returns a DataTable instead.
        /// </summary>
        string ValidateProductIdsAsString(string[] productIds, int maximum);
        DataTable ValidateProductIds(string[] productIds);
        List<ProductLookupInfo> GetAllProducts();
        /// <summary>
        /// Search-text overloads exist for the all-product, resource and retail product lists.
        /// </summary>
        List<ProductLookupInfo> GetAllProducts(string SearchText);
        List<ProductGroup> GetAllProductGroups(string siteGroupId);
        /// <summary>
        /// Variant of the site-group lookup that also includes parent groups.
        /// </summary>
        List<ProductGroup> GetAllProductGroupsIncludingParents(string siteGroupId);
        List<ProductLookupInfo> GetAllResourceProducts();
        List<ProductLookupInfo> GetAllResourceProducts(string SearchText);
        string GetProductsDescriptionBySalesInvoiceId(int salesInvoiceId);
        List<ProductDetails> RetriveBySite(string Site);        
        List<ProductDetails> RetriveBySiteGroup(string SiteGroup);        
        /// <summary>
        /// Correctly spelled counterpart that includes parent site groups. The other two lookups
        /// keep the Retrive spelling in their member names.
        /// </summary>
        List<ProductDetails> RetrieveBySiteGroupIncludingParents(string siteGroupId);        
        List<ProductDetails> RetriveWithDepartmentDescBySite(string Site);
        string GetProductDepartmentDesc(string departmentId);
        List<ProductLookupInfo> GetAllRetailProducts();
        List<ProductLookupInfo> GetAllRetailProducts(string SearchText);
    }
}
