/*
 * Declares a product contract with a few identifying string properties and two ways to get a
 * Product: one priced for a member, quantity, moment and site, the other built from a data row.
 */
using System;

namespace MeldaRen.Core.Buisness
{
    public interface IProduct
    {
        string ProductID { get; set; }
        string ResourceGroupID { get; set; }
        string ProductDescription { get; set; }
        string TaxCodeID { get; set; }
        string TimeBandID { get; set; }
        Product GetProductDetailsOnOverride(string productID, int quantity, string memberPriceLevelID, DateTime selectedDateTime, int memberID, bool isInfringed, bool useCache, Guid uniqueID, string siteID);

        Product PrepareProduct(string productID, System.Data.DataRow productRow, ProductObjectPool productObjectPool);
    }
}
