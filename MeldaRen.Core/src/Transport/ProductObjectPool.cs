/*
 * Caches product restrictions, basic details and priced products in dictionaries, with priced
 * products keyed so they can be looked up per product and time slot. Data access goes through
 * ProductData and Product. These are either injected or created lazily by GetProductData and
 * GetProduct, which use the stored connection settings when a server name was given. Priced
 * products are loaded in one of two ways. They can come straight from the data layer per time
 * slot, or in two steps: LoadProductDetailsByPricelevelAndDateRange stages one table for a whole
 * range, then LoadAndPrepareProductDetail prepares the rows for one exact slot, so the first must
 * run before the second. FlushPriceLevelDetails and Dispose empty the caches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Buisness
{
    public class ProductObjectPool : IDisposable
    {
        /// <summary>
        /// Parameter bag for LoadProductDetailsByPricelevel; both ProductList and StartAndEndTimes
        /// must be non-empty for anything to load.
        /// </summary>
        public class LoadProductDetailsByPricelevelRequest
        {
            public List<Product> ProductList { get; set; }
            public string PriceLevelIdToBeUsed { get; set; }
            public int MemberId { get; set; }
            /// <summary>
            /// Each pair is one slot. Key is its start, which also becomes the first half of the
            /// cache key, and Value is its end.
            /// </summary>
            public List<KeyValuePair<DateTime, DateTime>> StartAndEndTimes { get; set; }
            public bool IsInfringed { get; set; }
            public string SiteID { get; set; }
            /// <summary>
            /// When set, these IDs are comma-joined, and the cache keys gain the product's price
            /// level ID.
            /// </summary>
            public IEnumerable<string> AddOnPriceLevelIds { get; set; } = null;

        }

        /// <summary>
        /// Connection settings kept only for lazily building the data and product objects; a null
        /// _serverName selects their parameterless constructors instead.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;

        public Dictionary<string, ProductRestrictions> ProductRestrictions;
        public Dictionary<string, ProductDetails> ProductDetails;
        /// <summary>
        /// The key is (slot start, product key), where the product key is the product ID alone, or
        /// the product ID plus the price level ID when add-on price levels were requested.
        /// </summary>
        public Dictionary<KeyValuePair<DateTime, string>, Product> ProductDetailsByPricelevel;
        /// <summary>
        /// Staging table filled by LoadProductDetailsByPricelevelAndDateRange and read by
        /// LoadAndPrepareProductDetail.
        /// </summary>
        internal DataTable _productDetailsByPricelevelAndDateRange = null;

        public IProductData ProductData { get; set; }
        public IProduct Product { get; set; }

        public ProductObjectPool(IProduct product, IProductData productData, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            this.Product = product;
            this.ProductData = productData;
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        public ProductObjectPool()
        {
        }

        /// <summary>
        /// Returns the injected or previously built IProductData. On first use it creates one and
        /// stores it in ProductData, so later calls share the same instance.
        /// </summary>
        public IProductData GetProductData()
        {
            return ProductData ?? (ProductData =
                                               _serverName == null
                                                   ? (IProductData)new Data.Products()
                                                   : new Data.Products(_dbName, _serverName, _userId, _password, _useTrustedSecurity,
                                                                  _applicationName));
        }

        public IProduct GetProduct()
        {
            return Product ?? (Product =
                                           _serverName == null
                                               ? (IProduct)new Product()
                                               : new
                                                     Product(_dbName, _serverName, _userId, _password, _useTrustedSecurity,
                                                             _applicationName));
        }


        /// <summary>
        /// For each time slot, queries all products at once with their IDs comma-joined, and
        /// prepares every row whose ID matches a requested product, storing it under that slot's
        /// start. Rows are used only while the data layer reports DataState.Loaded. A null result
        /// or a null prepared product adds nothing, though the cache dictionary is still created.
        /// </summary>
        public void LoadProductDetailsByPricelevel(LoadProductDetailsByPricelevelRequest request)
        {
            if (request.ProductList == null || request.ProductList.Count == 0 || request.StartAndEndTimes == null || request.StartAndEndTimes.Count == 0) return;


            string addonIds = null;
            if(request.AddOnPriceLevelIds != null)
            {
                addonIds = string.Join(",", request.AddOnPriceLevelIds.ToArray());
            }
            IEnumerable<string> productIds = request.ProductList.Select(s => s.ProductID);
            var productData = GetProductData();

            foreach (var timeslot in request.StartAndEndTimes)
            {
                MeldaRen.Core.Data.Products.GetProductDetailsByPricelevelRequest productDetailsByPricelevelRequest
                    = new Data.Products.GetProductDetailsByPricelevelRequest()
                    {
                        ProductIds = string.Join(",", productIds.ToArray()),
                        PriceLevelId = request.PriceLevelIdToBeUsed,
                        MemberId = request.MemberId,
                        SelectedDateTime = timeslot.Key,
                        EndDateTime = timeslot.Value,
                        IsInfringed = request.IsInfringed,
                        SiteID = request.SiteID,
                        AddOnPriceLevelIds = addonIds,
                    };
                // The returned table is disposed at the end of each slot, after its rows have been
                // turned into Product objects.
                using (var products = productData.GetMultipleProductDetailsByPricelevel(productDetailsByPricelevelRequest))
                {

                    ProductDetailsByPricelevel = ProductDetailsByPricelevel ?? new Dictionary<KeyValuePair<DateTime, string>, Product>();
                    if (products != null)
                    {
                        foreach (string productId in productIds)
                        {
                            foreach (DataRow row in products.Rows)
                            {
                                Product objProductDetails = null;
                                if (productData.DataState == Transport.DataState.Loaded && row["ID"].ToString() == productId)
                                {
                                    objProductDetails = GetProduct().PrepareProduct(productId, row, this);
                                    if(objProductDetails != null)
                                    {
                                        // Each key is removed and then added again, so the newest
                                        // row wins, and two slots with the same start overwrite
                                        // each other. Without add-ons the key is the product ID
                                        // alone. With add-ons the price level ID is appended, so
                                        // product P1 at level L2 is stored as P1L2, and several
                                        // price levels of one product can sit side by side.
                                        if (string.IsNullOrEmpty(addonIds))
                                        {
                                            if (ProductDetailsByPricelevel.ContainsKey(new KeyValuePair<DateTime, string>(timeslot.Key, productId)))
                                            {
                                                ProductDetailsByPricelevel.Remove(new KeyValuePair<DateTime, string>(timeslot.Key, productId));
                                            }

                                            ProductDetailsByPricelevel.Add(new KeyValuePair<DateTime, string>(timeslot.Key, productId), objProductDetails);
                                        }
                                        else
                                        {
                                            if (ProductDetailsByPricelevel.ContainsKey(new KeyValuePair<DateTime, string>(timeslot.Key, productId + objProductDetails.PricelevelID)))
                                            {
                                                ProductDetailsByPricelevel.Remove(new KeyValuePair<DateTime, string>(timeslot.Key, productId + objProductDetails.PricelevelID));
                                            }

                                            ProductDetailsByPricelevel.Add(new KeyValuePair<DateTime, string>(timeslot.Key, productId + objProductDetails.PricelevelID), objProductDetails);

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

       /// <summary>
       /// Kept for existing callers; it only packs its arguments into a request object.
       /// </summary>
       [Obsolete("This method is deprecated, please use LoadProductDetailsByPricelevel(request) instead.")]
        public void LoadProductDetailsByPricelevel(List<Product> productList, string priceLevelIdToBeUsed, int memberId, List<KeyValuePair<DateTime, DateTime>> startAndEndTimes, bool isInfringed, string siteID, IEnumerable<string> addOnPriceLevelIds = null)
        {
            LoadProductDetailsByPricelevelRequest loadProductDetailsByPricelevelRequest = new LoadProductDetailsByPricelevelRequest() 
            {
                ProductList = productList,
            PriceLevelIdToBeUsed = priceLevelIdToBeUsed,
            MemberId = memberId,
            StartAndEndTimes = startAndEndTimes,
            IsInfringed = isInfringed,
            SiteID = siteID,
            AddOnPriceLevelIds = addOnPriceLevelIds,
            };

            LoadProductDetailsByPricelevel(loadProductDetailsByPricelevelRequest);

        }

        /// <summary>
        /// Replaces the staging table with one query covering the whole date range, duration and
        /// frequency. A ProductData that is already set is used and kept open. Otherwise a
        /// Data.Products built with its parameterless constructor serves this call alone and is
        /// disposed afterwards.
        /// </summary>
        public void LoadProductDetailsByPricelevelAndDateRange(List<Product> productList, string memberPriceLevelId, int memberId, DateTime startDateTime, DateTime endDateTime, bool isInfringed, string siteID, short duration, short frequency)
        {
            if (productList == null || productList.Count == 0) return;

            IEnumerable<string> productIds = productList.Select(s => s.ProductID);
            // The earlier staged table is discarded first, so if the query then throws, the pool
            // is left with no staged table.
            if (_productDetailsByPricelevelAndDateRange != null)
            {
                _productDetailsByPricelevelAndDateRange.Clear();
                _productDetailsByPricelevelAndDateRange = null;
            }
            IProductData productData = ProductData ?? (IProductData)new Data.Products();
            _productDetailsByPricelevelAndDateRange = productData.GetMultipleProductDetailsByPricelevelAndDateRange(String.Join(",", productIds.ToArray()), memberPriceLevelId, memberId, startDateTime, endDateTime, isInfringed, siteID, duration, frequency);
            if (ProductData == null) productData.Dispose();
        }

        /// <summary>
        /// Prepares staged rows for one exact slot. A row qualifies only if its ID is in productId
        /// and its SelectedDateTime and EndDateTime equal the given times exactly. Nothing happens
        /// until a range load has staged a table. Entries are keyed by (startDateTime, product ID)
        /// with no price level suffix and replace older ones; rows whose preparation returns null
        /// are skipped.
        /// </summary>
        public void LoadAndPrepareProductDetail(List<string> productId, DateTime startDateTime, DateTime endDateTime)
        {
            if (productId == null || productId.Count == 0) return;

            if (_productDetailsByPricelevelAndDateRange == null) return;
            const string productIdFieldName = "ID";
            // Field<DateTime> throws on a DBNull date, so every staged row must carry both times.
            var products = _productDetailsByPricelevelAndDateRange.AsEnumerable().Where(row => productId.Contains(row.Field<string>(productIdFieldName)) && row.Field<DateTime>("SelectedDateTime") == startDateTime && row.Field<DateTime>("EndDateTime") == endDateTime).ToArray();

            ProductDetailsByPricelevel = ProductDetailsByPricelevel ?? new Dictionary<KeyValuePair<DateTime, string>, Product>();
            string lastkey = string.Empty;
            foreach (var row in products)
            {
                lastkey = Convert.ToString(row[productIdFieldName]);
                Product objProductDetails = GetProduct().PrepareProduct(lastkey, row, this);
                if (objProductDetails == null) continue;
                if (ProductDetailsByPricelevel.ContainsKey(new KeyValuePair<DateTime, string>(startDateTime, lastkey))) ProductDetailsByPricelevel.Remove(new KeyValuePair<DateTime, string>(startDateTime, lastkey));
                ProductDetailsByPricelevel.Add(new KeyValuePair<DateTime, string>(startDateTime, lastkey), objProductDetails);
            }
        }

        /// <summary>
        /// Records restrictions per product ID, taking the product's own Restrictions or else a new
        /// ProductRestrictions for its ID. If an ID repeats, the last one is kept.
        /// </summary>
        public void LoadProductRestrictions(List<Product> productList)
        {
            if (productList == null || !(productList.Count > 0)) return;
            foreach (var item in productList)
            {
                ProductRestrictions restrictions = item.Restrictions ?? new ProductRestrictions(item.ProductID);
                ProductRestrictions = ProductRestrictions ?? new Dictionary<string, ProductRestrictions>();
                if (ProductRestrictions.ContainsKey(item.ProductID)) ProductRestrictions.Remove(item.ProductID);
                ProductRestrictions.Add(item.ProductID, restrictions);
            }
        }

        /// <summary>
        /// Works like LoadProductRestrictions but for details: the product's own Details are used
        /// when present, otherwise they are fetched from the data layer one product at a time.
        /// </summary>
        public void LoadProductBasicDetails(List<Product> productList)
        {
            if (productList == null || !(productList.Count > 0)) return;
            IProductData productData = GetProductData();
            foreach (var item in productList)
            {
                ProductDetails details = item.Details ?? productData.GetBasicProductDetails(item.ProductID);
                ProductDetails = ProductDetails ?? new Dictionary<string, ProductDetails>();
                if (ProductDetails.ContainsKey(item.ProductID)) ProductDetails.Remove(item.ProductID);
                ProductDetails.Add(item.ProductID, details);
            }
            if (ProductData == null) productData.Dispose();
        }


        /// <summary>
        /// Drops only the price-level cache; the next load recreates it.
        /// </summary>
        public void FlushPriceLevelDetails()
        {
            if (ProductDetailsByPricelevel != null) ProductDetailsByPricelevel.Clear();
            ProductDetailsByPricelevel = null;
        }

        /// <summary>
        /// Empties and releases the three dictionaries; the staging table and the data and product
        /// objects are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (ProductRestrictions != null) ProductRestrictions.Clear();
            if (ProductDetails != null) ProductDetails.Clear();
            if (ProductDetailsByPricelevel != null) ProductDetailsByPricelevel.Clear();
            this.ProductRestrictions = null;
            ProductDetails = null;
            ProductDetailsByPricelevel = null;
        }
    }
}
