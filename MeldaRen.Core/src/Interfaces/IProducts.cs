/*
 * Declares product catalogue reads. Products and product groups can be looked up from each other.
 * Other reads cover resource products, one product's details, price level overrides, the groups of
 * a site group, and resources by site group.
 */
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Business;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using System.Collections.Generic;

namespace MeldaRen.Core.Interfaces
{
    public interface IProducts
    {
        List<string> GetResourceProducts(string resourceGroupId);

        List<ProductName> GetProductGroupsByProducts(string[] productIds);

        /// <summary>
        /// siteId and resourceInd are both optional here.
        /// </summary>
        List<ResourceProductGroup> GetProductsByProductGroups(string[] productGroupIds, string siteId = "", int? resourceInd = null);

        ProductDetails GetProductsDetails(string productID);

        /// <summary>
        /// Takes the product ids as one string, unlike the array parameters of the other lookups.
        /// </summary>
        List<ProductSubsTypePriceLevelOverride> GetProductSubsTypePriceLevelOverride(string csvProductsIds);

        List<ProductGroup> GetAllProductGroups(string siteGroupId);

        List<SiteGroup> GetResourcesBySiteGroup(string[] siteGroupIds);
    }
}
