/*
 * Builds product objects for pricing and purchase decisions, loading details, restrictions and
 * price-level rows through a product data gateway; it also builds ranked, trimmed search results
 * and converts objects to and from JSON. Most Product constructors call Reset first, then set
 * ProductID and load Restrictions through GetProductRestriction, which checks an optional
 * ProductObjectPool before creating a ProductRestrictions. A null _serverName makes data objects
 * use their default constructors; otherwise the stored connection values are passed on. Price
 * lookups go from GetProductDetailsOnOverride through GetProductDetailsByPricelevel and
 * PrepareProduct, and DecideWhetherToApplyPlo then picks between the requested price level and a
 * member override. Search runs a data search, keeps the top-ranked items, merges neighbouring
 * items with matching descriptions, and orders groups by their first item's rank.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using System.Web;
using System.Web.Services;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Buisness
{
    #region -Product Object
    /// <summary>
    /// Product carries both the loaded product values and the lookup methods, so instances are
    /// often created only to call GetProductDetailsByPricelevel or GetProductDetailsOnOverride,
    /// which return new Product instances.
    /// </summary>
    public class Product : BaseBusinessObject, IProduct
    {
        /// <summary>
        /// Connection settings, set only by the connection-aware constructors. While _serverName is
        /// null, GetProductData, GetProduct and GetProductRestriction create data objects with
        /// their default constructors instead of passing these values on.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;
        /// <summary>
        /// Instance cached by GetProduct; once set, later calls return it whatever arguments they
        /// pass.
        /// </summary>
        private Product _product;

        #region Constructor/Initialisation

        /// <summary>
        /// Instantiate.
        /// </summary>
        /// <param name="productData">ProductData Object</param>
        public Product(IProductData productData)
        {
            // Reset leaves ProductData untouched, so assigning it after Reset keeps the gateway on
            // the object.
            Reset();
            ProductData = productData;
        }

        public Product(IProductData productData,
            string dbName,
            string serverName,
            string userId,
            string password,
            bool useTrustedSecurity,
            string applicationName)
        {
            // Connection fields are stored before Reset because Reset does not clear them. This
            // overload loads no restrictions.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
            Reset();
            ProductData = productData;
        }

        /// <summary>
        /// Instantiate for specific product
        /// </summary>
        /// <param name="productId">Get for this product</param>
        /// <param name="productData">ProductData Object</param>
        public Product(string productId, IProductData productData)
        {
            // Restrictions are loaded after ProductID is set. _serverName is still null in this
            // overload, so ProductRestrictions is built with its default connection plus the given
            // productData.
            Reset();
            ProductData = productData;
            ProductID = productId;
            Restrictions = GetProductRestriction(ProductID, null, productData);
        }

        /// <summary>
        /// Instantiate for specific product
        /// </summary>
        /// <param name="productId">Get for this product</param>
        /// <param name="productData">ProductData Object</param>
        /// <param name="purchaseAllowed">Whether product is allowed to be purchased or not</param>
        internal Product(string productId, IProductData productData, bool purchaseAllowed)
        {
            // PurchaseAllowed must be assigned after Reset, which forces it to false.
            Reset();
            ProductData = productData;
            ProductID = productId;
            Restrictions = GetProductRestriction(ProductID, null, productData);
            PurchaseAllowed = purchaseAllowed;
        }

        /// <summary>
        /// Instantiate without grabbing any product
        /// </summary>
        public Product()
            : base()
        {
            Reset();
        }

        /// <summary>
        /// Instantiate for specific product
        /// </summary>
        /// <param name="productId">Get for this product</param>
        public Product(string productId)
            : base()
        {
            // No gateway is supplied, so GetProductRestriction receives null productData and
            // ProductRestrictions gets no shared gateway.
            Reset();
            ProductID = productId;
            Restrictions = GetProductRestriction(ProductID, null, null);
        }

        public Product(string productId,
                            string dbName,
                            string serverName,
                            string userId,
                            string password,
                            bool useTrustedSecurity,
                            string applicationName)
        {
            // The fields must be set before GetProductRestriction runs, because the restriction
            // lookup reads _serverName to choose the explicit-connection ProductRestrictions
            // constructor.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
            Reset();
            ProductID = productId;
            Restrictions = GetProductRestriction(ProductID, null, null);
        }

        /// <summary>
        /// Unlike the other overloads, this one never calls Reset. String properties stay null
        /// instead of empty, ResourceTimebandExceptions is not created, and ProductID and
        /// Restrictions are left unset.
        /// </summary>
        public Product(string dbName,
            string serverName,
            string userId,
            string password,
            bool useTrustedSecurity,
            string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            // The same connection values go to the base class and to the private fields. The
            // private copies are what GetProductData, GetProduct and GetProductRestriction read.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        public Product(string productId,
            ProductObjectPool productObjectPool, IProductData productData)
            : base()
        {
            // Passing the pool lets several products with the same ProductID share one
            // ProductRestrictions instance.
            Reset();
            ProductData = productData;
            ProductID = productId;
            Restrictions = GetProductRestriction(ProductID, productObjectPool, productData);
        }

        public Product(string productId,
            ProductObjectPool productObjectPool,
            IProductData productData,
            string dbName,
            string serverName,
            string userId,
            string password,
            bool useTrustedSecurity,
            string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            // The connection values are stored before Reset and the restriction lookup, so both
            // the pool miss path and GetProduct use the explicit connection.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
            Reset();
            ProductData = productData;
            ProductID = productId;
            Restrictions = GetProductRestriction(ProductID, productObjectPool, productData);
        }

        /// <summary>
        /// Instantiate and apply quantity.
        /// </summary>
        /// <param name="productId">Get for this product</param>
        /// <param name="quantity">Quantity to apply to product</param>
        public Product(string productId, int quantity) : base()
        {
            Reset();
            ProductID = productId;
            Restrictions = GetProductRestriction(ProductID, null, null);
            Quantity = quantity;
        }

        /// <summary>
        /// Instantiate and apply quantity.
        /// </summary>
        /// <param name="ProductId">Get for this product</param>
        /// <param name="quantity">Quantity to apply to product</param>
        public Product(string ProductId, string resourceGroupId, int quantity)
            : base()
        {
            Reset();
            ProductID = ProductId;
            ResourceGroupID = resourceGroupId;
            Restrictions = GetProductRestriction(ProductID, null, null);
            Quantity = quantity;
        }

        /// <summary>
        /// Instantiate and apply quantity.
        /// </summary>
        /// <param name="ProductId">Get for this product</param>
        /// <param name="quantity">Quantity to apply to product</param>
        public Product(string ProductId, string resourceGroupId, int quantity,
                       string dbName,
                       string serverName,
                       string userId,
                       string password,
                       bool useTrustedSecurity,
                       string applicationName)
            : this(ProductId, resourceGroupId, quantity, null, dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
        }

        /// <summary>
        /// Instantiate and apply quantity.
        /// </summary>
        /// <param name="ProductId">Get for this product</param>
        /// <param name="quantity">Quantity to apply to product</param>
        public Product(string ProductId, string resourceGroupId, int quantity, ProductObjectPool pool,
                       string dbName,
                       string serverName,
                       string userId,
                       string password,
                       bool useTrustedSecurity,
                       string applicationName)
        {
            // Connection fields are set first because GetProductData below reads them to build the
            // gateway.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
            Reset();
            ProductID = ProductId;
            ResourceGroupID = resourceGroupId;
            // ProductData is null on a new object here, so this call creates a Data.Products from
            // the connection fields and stores it. Restrictions then load through that gateway.
            GetProductData();
            Restrictions = GetProductRestriction(ProductID, pool, ProductData);
            Quantity = quantity;
        }

        /// <summary>
        /// Instantiate and apply quantity.
        /// </summary>
        /// <param name="ProductId">Get for this product</param>
        /// <param name="quantity">Quantity to apply to product</param>
        /// <param name="productObjectPool">Object pool for better performance</param>
        public Product(string ProductId, string resourceGroupId, int quantity, ProductObjectPool productObjectPool)
            : base()
        {
            // Restrictions come from the pool when it already holds this product id. Otherwise
            // they are created without a gateway and added to the pool.
            Reset();
            ProductID = ProductId;
            ResourceGroupID = resourceGroupId;
            Restrictions = GetProductRestriction(ProductID, productObjectPool, null);
            Quantity = quantity;
        }
        #endregion
        /// <summary>
        /// Instantiate and apply quantity.
        /// </summary>
        /// <param name="productDetails">ProductDetails</param>
        /// <param name="quantity">Quantity to apply to product</param>
        public Product(ProductDetails productDetails, int quantity)
        {
            // productDetails must not be null. Details is not assigned here, so a later
            // GetBasicProductDetails call reloads basic details instead of reusing this object.
            Reset();
            ProductID = productDetails.ID;
            ProductDescription = productDetails.Description;
            Restrictions = GetProductRestriction(ProductID, null, null);
            Quantity = quantity;
            DepartmentID = productDetails.DepartmentId;
            DepartmentDesc = productDetails.DepartmentDesc;
        }

        /// <summary>
        /// Instantiate and apply quantity.
        /// </summary>
        /// <param name="productDetails">ProductDetails</param>
        /// <param name="quantity">Quantity to apply to product</param>
        /// <param name="doLoadRestrictions">do we need to load resytrictions or not.</param>
        public Product(ProductDetails productDetails, int quantity, bool doLoadRestrictions)
        {
            Reset();
            ProductID = productDetails.ID;
            ProductDescription = productDetails.Description;
            // TypeInd is copied only by this overload.
            TypeInd = productDetails.TypeInd;
            // When doLoadRestrictions is false, Restrictions stays null because Reset does not
            // initialise it. Callers must allow for that.
            if (doLoadRestrictions)
            {
                Restrictions = GetProductRestriction(ProductID, null, null);
            }
            Quantity = quantity;
            DepartmentID = productDetails.DepartmentId;
            DepartmentDesc = productDetails.DepartmentDesc;
        }

        /// <summary>
        /// Instantiate and apply quantity.
        /// </summary>
        /// <param name="productDetails">ProductDetails</param>
        /// <param name="quantity">Quantity to apply to product</param>
        /// <param name="productRestrictions">Product restrictions</param>
        public Product(ProductDetails productDetails, int quantity, ProductRestrictions productRestrictions)
        {
            Reset();
            ProductID = productDetails.ID;
            ProductDescription = productDetails.Description;
            // The supplied restrictions are used as given and no lookup is made. Assigning Details
            // means GetBasicProductDetails returns productDetails without touching the pool or the
            // database.
            Restrictions = productRestrictions;
            Details = productDetails;
            Quantity = quantity;
            DepartmentID = productDetails.DepartmentId;
            DepartmentDesc = productDetails.DepartmentDesc;
        }
        /// <summary>
        /// Instantiate and apply quantity.
        /// </summary>
        /// <param name="productDetails">ProductDetails</param>
        /// <param name="quantity">Quantity to apply to product</param>
        public Product(ProductDetails productDetails, int quantity, ProductObjectPool productObjectPool)
        {
            // DepartmentID and DepartmentDesc are not copied here, so they stay empty and null.
            Reset();
            ProductID = productDetails.ID;
            ProductDescription = productDetails.Description;
            Restrictions = GetProductRestriction(ProductID, productObjectPool, null);
            Quantity = quantity;
        }

        #region GetDataAccessLayers
        public IProductData GetProductData()
        {
            // Lazily creates and stores the gateway on first use; later calls return the stored
            // ProductData even if the connection fields change.
            return ProductData ?? (ProductData = _serverName == null ? new Data.Products() : new Data.Products(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName));
        }

        public Product GetProduct(string ProductId, ProductObjectPool productObjectPool, IProductData productData)
        {
            // The first call decides the cached product. A later call with a different ProductId
            // still returns the product built on the first call.
            return _product ?? (_product = (_serverName == null ? new Product(ProductId, productObjectPool, productData) : new Product(ProductId, productObjectPool, productData, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName)));
        }
        #endregion

        #region GetProductRestriction
        /// <summary>
        /// Returns pooled restrictions when the pool has an entry for productId. Otherwise it
        /// builds a new ProductRestrictions and, when the pool and its dictionary exist, stores it.
        /// For example, two products with id "P1" sharing one pool: the first creates and stores
        /// the restrictions, and the second gets that same instance.
        /// </summary>
        public ProductRestrictions GetProductRestriction(string productId, ProductObjectPool productObjectPool, IProductData productData)
        {
            ProductRestrictions productRestriction = null;
            if (productObjectPool != null && productObjectPool.ProductRestrictions != null && productObjectPool.ProductRestrictions.ContainsKey(productId))
            {
                // The key was just confirmed present, so this scan returns the same value as a
                // direct lookup by productId.
                return productObjectPool.ProductRestrictions.FirstOrDefault(c => c.Key == productId).Value;
            }
            else
            {
                productRestriction = (_serverName == null ? new ProductRestrictions(productId, productData) : new ProductRestrictions(productId, productData, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName));
                if (productObjectPool != null && productObjectPool.ProductRestrictions != null)
                {
                    // The presence check keeps a single pooled entry per product id.
                    if (!productObjectPool.ProductRestrictions.ContainsKey(productId))
                    {
                        productObjectPool.ProductRestrictions.Add(productId, productRestriction);
                    }
                }
                return productRestriction;
            }
        }
        #endregion

        #region -Properties
        /// <summary>
        /// ProductID.
        /// </summary>
        public string ProductID { get; set; }

        /// <summary>
        /// ResourceGroupID.
        /// </summary>
        public string ResourceGroupID { get; set; }

        /// <summary>
        /// Price.
        /// </summary>
        public double Price { get; set; }

        /// <summary>
        /// Gets or sets the price change.
        /// </summary>
        /// <value>The price change.</value>
        public double PriceChange { get; set; }

        /// <summary>
        /// Gets or sets the price change date.
        /// </summary>
        /// <value>The price change date.</value>
        public DateTime? PriceChangeDate { get; set; }

        /// <summary>
        /// Quantity.
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// ProudctDescription.
        /// </summary>
        public string ProductDescription { get; set; }

        /// <summary>
        /// ProductType.
        /// </summary>
        public ProductType Type { get; set; }

        /// <summary>
        /// TaxCodeID.
        /// </summary>
        public string TaxCodeID { get; set; }

        /// <summary>
        /// TaxRate.
        /// </summary>
        public double TaxRate { get; private set; }

        /// <summary>
        /// TimeBandID.
        /// </summary>
        public string TimeBandID { get; set; }

        /// <summary>
        /// Whether the time band restricts entry.
        /// </summary>
        public bool TimeBandRestrictEntryInd { get; set; }

        /// <summary>
        /// PricelevelID.
        /// </summary>
        public string PricelevelID { get; set; }

        /// <summary>
        /// CostCenterID.
        /// </summary>
        public string CostCenterID { get; set; }

        /// <summary>
        /// DepartmentID.
        /// </summary>
        public string DepartmentID { get; set; }

        /// <summary>
        /// Get DepartmentDesc.
        /// </summary>
        public string DepartmentDesc { get; private set; }

        /// <summary>
        /// Reference.
        /// </summary>
        public string Reference { get; set; }

        /// <summary>
        /// Whether the product may be purchased.
        /// </summary>
        public bool PurchaseAllowed { get; internal set; }

        /// <summary>
        /// Set only by PrepareProduct, and only when the VariablePriceInd column holds a non-null
        /// value; otherwise it stays false.
        /// </summary>
        public bool VariablePrice { get; private set; }

        /// <summary>
        /// Product 2nd language
        /// </summary>
        public string SecondLanguageDescription { get; set; }

        /// <summary>
        /// Product restrictions.
        /// </summary>
        public ProductRestrictions Restrictions { get; set; }

        /// <summary>
        /// Product restrictions for the reservation product and resource timeband exceptions.
        /// </summary>
        public ProductExceptions ResourceTimebandExceptions { get; set; }
        /// <summary>
        /// Cache for GetBasicProductDetails. Once set, later calls return it without a pool or
        /// database lookup.
        /// </summary>
        public ProductDetails Details { get; private set; }
        #endregion

        #region Kiosk
        /// <summary>
        /// Gets the web comments.
        /// </summary>
        public string WebComments { get; private set; }

        /// <summary>
        /// Gets the kiosk comments.
        /// </summary>
        public string KioskComments { get; private set; }
        #endregion

        #region DI
        /// <summary>
        /// Product Data
        /// </summary>
        public IProductData ProductData { get; set; }
        #endregion

        /// <summary>
        /// Product type from database.
        /// </summary>
        public int TypeInd { get; set; }

        #region -Function Implementations
        /// <summary>
        /// Reset the object making it re-usable.
        /// </summary>
        public void Reset()
        {
            // Reset clears pricing, tax, identity and classification values and creates a fresh
            // ResourceTimebandExceptions. It does not touch Restrictions, Details, ProductData,
            // TypeInd, VariablePrice, SecondLanguageDescription, TimeBandRestrictEntryInd,
            // DepartmentDesc, WebComments or KioskComments.
            ProductID = string.Empty;
            Price = 0.0;
            PriceChange = 0;
            PriceChangeDate = null;
            Quantity = 0;
            ProductDescription = string.Empty;
            Type = ProductType.None;
            TaxCodeID = string.Empty;
            TaxRate = 0.0f;
            TimeBandID = string.Empty;
            PricelevelID = string.Empty;
            CostCenterID = string.Empty;
            DepartmentID = string.Empty;
            Reference = string.Empty;
            PurchaseAllowed = false;
            ResourceTimebandExceptions = new ProductExceptions();
            ResourceGroupID = string.Empty;
        }

        /// <summary>
        /// Basic product details.
        /// </summary>
        /// <remarks>
        /// ProductID must be provided.
        /// </remarks>
        public bool PopulateBasicProductDetails(ref ProductObjectPool productObjectPool, bool addIfNotFound)
        {
            // Returns true only when the basic details report DataState.Loaded. PurchaseAllowed is
            // then set to false, so a product filled only from basic details cannot be bought
            // until price-level data sets it.
            bool saveDone = false;
            ProductDetails details = GetBasicProductDetails(ref productObjectPool, addIfNotFound);
            if (details.DataState == DataState.Loaded)
            {
                SetDetails(details);
                PurchaseAllowed = false;
                saveDone = true;
            }

            return saveDone;
        }

        /// <summary>
        /// Basic product details.
        /// </summary>
        /// <remarks>
        /// ProductID must be provided.
        /// </remarks>
        public bool PopulateBasicProductDetails()
        {
            // Without a pool, nothing is read from or added to a shared cache; only this object's
            // Details is cached.
            ProductObjectPool objectPool = null;
            return PopulateBasicProductDetails(ref objectPool, false);
        }

        public ProductDetails GetBasicProductDetails(ref ProductObjectPool productObjectPool, bool addIfNotFound)
        {
            // Details is checked first, so after the first call neither the pool nor the database
            // is consulted again for this object.
            if (Details != null)
                return Details;
            else
            {
                ProductDetails details = new ProductDetails();
                // A pool hit returns the pooled ProductDetails instance keyed by the current
                // ProductID, so ProductID must be set before calling.
                if (productObjectPool != null && productObjectPool.ProductDetails != null && productObjectPool.ProductDetails.ContainsKey(ProductID))
                {
                    details = productObjectPool.ProductDetails.FirstOrDefault(c => c.Key == ProductID).Value;
                }
                else
                {
                    
                    // Pool miss: the details are read through ProductData, or through a gateway
                    // that GetProductData creates from the connection fields.
                    details = GetProductData().GetBasicProductDetails(ProductID);

                    if (addIfNotFound)
                    {
                        // This branch runs only when the key is absent, so the Add does not meet
                        // an existing key. The entry is stored whatever its DataState.
                        if (productObjectPool != null && productObjectPool.ProductDetails != null)
                        {
                            productObjectPool.ProductDetails.Add(ProductID, details);
                        }
                    }

                } 
                // The result is cached even when it did not load, so later calls return the same
                // unloaded details.
                Details = details;
                return details;
            }
        }

        /// <summary>
        /// Basic product details.
        /// </summary>
        /// <param name="productID"></param>
        /// <param name="quantity"></param>
        /// <param name="priceLevelID"></param>
        /// <param name="timebandID"></param>
        /// <param name="memberId"></param>
        /// <returns>
        /// Returns the product, or null when it was not found.
        /// </returns>
        public Product GetProductDetails(string productID, int quantity, string priceLevelID, string timebandID, int memberId)
        {
            // A default-connection Data.Products is always created here; ProductData and the
            // connection fields are not used.
            DataTable dataTable = null;
            Data.Products gateway = new Data.Products();
            dataTable = gateway.GetProductDetails(productID, priceLevelID, timebandID, memberId);

            Product product = null;
            if (gateway.DataState == DataState.Loaded)
            {
                // The new product loads its own restrictions through the default connection. Only
                // the first row of the returned table is read.
                product = new Product(productID);

                DataRow dtRow = dataTable.Rows[0];
                product.ProductID = productID;
                product.ProductDescription = Convert.ToString(dtRow["Description"]);
                product.TaxCodeID = Convert.ToString(dtRow["TaxCodeID"]);
                product.TimeBandID = Convert.ToString(dtRow["TimeBandID"]);
                product.PricelevelID = Convert.ToString(dtRow["PricelevelID"]);
                product.DepartmentID = Convert.ToString(dtRow["DepartmentID"]);
                product.CostCenterID = Convert.ToString(dtRow["CostCentreID"]);
                product.Reference = Convert.ToString(dtRow["Reference"]);
                product.Price = Convert.ToDouble(dtRow["Price"]);
                // TaxRate's private setter is reachable here because this code is inside Product.
                product.TaxRate = Convert.ToDouble(dtRow["Rate"]);
                product.PurchaseAllowed = Convert.ToBoolean(dtRow["PurchaseAllowedInd"]);
                product.Type = (ProductType)Convert.ToByte(dtRow["ResourceInd"]);
                // Quantity is at least 1; for example, 0 or -2 becomes 1 and 3 stays 3.
                product.Quantity = quantity > 0 ? quantity : 1;

            }
            return product;
        }

        /// <summary>
        /// First loads the product at the requested price level. For a non-infringed member it also
        /// asks the gateway for an override price level and loads the product there, dropping that
        /// override when it is not purchasable. DecideWhetherToApplyPlo then chooses between the
        /// two.
        /// </summary>
        public Product GetProductDetailsOnOverride(string productID, int quantity, string priceLevelIdToBeUsed, DateTime selectedDateTime, int memberID, bool isInfringed, bool useCache, Guid uniqueID, string siteID)
        {
            Product normalizedProduct = GetProductDetailsByPricelevel(productID, priceLevelIdToBeUsed, selectedDateTime, siteID);
            if (normalizedProduct != null)
            {
                normalizedProduct.Quantity = quantity;
            }
            Product tempProduct = null;
            // The override lookup runs only for a positive member id when isInfringed is false.
            // Otherwise tempProduct stays null and the standard product wins.
            if (!isInfringed && memberID > 0)
            {
                var gateway = ProductData ?? new Data.Products();
                DataTable dt = gateway.GetProductOverridePriceLevel(productID, selectedDateTime, memberID, useCache, uniqueID);
                if (gateway.DataState == DataState.Loaded)
                {
                    // Only the first row's PriceLevelID is used. An empty or null value means no
                    // override.
                    string priceLevel = Convert.ToString(dt.Rows[0]["PriceLevelID"]);

                    if (!string.IsNullOrEmpty(priceLevel))
                    {
                        tempProduct = GetProductDetailsByPricelevel(productID, priceLevel, selectedDateTime, siteID);
                        if (tempProduct != null)
                        {
                            tempProduct.Quantity = quantity;
                        }
                        // A non-purchasable override is discarded here, so DecideWhetherToApplyPlo
                        // sees only purchasable overrides from this path.
                        if (tempProduct != null && !tempProduct.PurchaseAllowed)
                        {
                            tempProduct = null;
                        }
                    }
                }
            }
            return DecideWhetherToApplyPlo(normalizedProduct, tempProduct, productID, quantity, ProductData);
        }

        /// <summary>
        /// When both products are missing, it builds a fallback from basic details;
        /// PopulateBasicProductDetails leaves PurchaseAllowed false. With one product missing, it
        /// returns the other. With both present, it prefers the cheaper one if purchasable, and
        /// ties go to the first argument. For example, 10.00 against an override of 8.00 returns
        /// the override when purchasable, else the first product. 8.00 against 10.00 returns the
        /// first if purchasable, else the override if purchasable, else the first.
        /// </summary>
        internal Product DecideWhetherToApplyPlo(Product memberProductDetails, Product overrideProductDetails, string productID, int quantity, IProductData productData)
        {
            if (memberProductDetails == null && overrideProductDetails == null)
            {
                // The fallback reads restrictions and basic details through the given gateway,
                // without a pool.
                Product defaultProduct = new Product(productID, productData);
                ProductObjectPool objectPool = null;
                defaultProduct.PopulateBasicProductDetails(ref objectPool, false);
                defaultProduct.Quantity = quantity;
                return defaultProduct;
            }
            else if (memberProductDetails == null)
            {
                return overrideProductDetails;
            }
            else if (overrideProductDetails == null)
            {
                return memberProductDetails;
            }
            else if (memberProductDetails.Price <= overrideProductDetails.Price)
            {
                if (memberProductDetails.PurchaseAllowed)
                {
                    return memberProductDetails;
                }
                else if (overrideProductDetails.PurchaseAllowed)
                {
                    return overrideProductDetails;
                }
                // if no member product purchase allowed, we want to return way strict product restrictions messages which come from live priceLevel
                else return memberProductDetails;
            }
            else
            {
                // The override is cheaper here. A non-purchasable override falls back to
                // memberProductDetails, whose restriction details come from the requested price
                // level.
                if (overrideProductDetails.PurchaseAllowed)
                {
                    return overrideProductDetails;
                }
                // if no member product purchase allowed, we want to return way strict product restrictions messages which come from live priceLevel
                else return memberProductDetails;   
            }
        }

        /// <summary>
        /// Convenience overload: no cache use and an empty unique id.
        /// </summary>
        public Product GetProductDetailsOnOverride(string productID, int quantity, string priceLevelIdToBeUsed, DateTime selectedDateTime, int memberID, bool isInfringe, string siteID)
        {
            return GetProductDetailsOnOverride(productID, quantity, priceLevelIdToBeUsed, selectedDateTime, memberID, isInfringe, false, Guid.Empty, siteID);
        }
        /// <summary>
        /// Also treats the member as not infringed, so the override lookup runs whenever memberID
        /// is positive.
        /// </summary>
        public Product GetProductDetailsOnOverride(string productID, int quantity, string priceLevelIdToBeUsed, DateTime selectedDateTime, int memberID, string siteID)
        {
            return GetProductDetailsOnOverride(productID, quantity, priceLevelIdToBeUsed, selectedDateTime, memberID, false, false, Guid.Empty, siteID);
        }

        /// <summary>
        /// With a pool, this overload only reads the pool's price-level entries for the exact date
        /// and product id. priceLevelIdToBeUsed, memberID, isInfringe and siteID are not used on
        /// that path, and no override lookup is made.
        /// </summary>
        public Product GetProductDetailsOnOverride(string productID, int quantity, string priceLevelIdToBeUsed, DateTime selectedDateTime, int memberID, bool isInfringe, ProductObjectPool productObjectPool, string siteID)
        {
            if (productObjectPool == null)
            {
                return GetProductDetailsOnOverride(productID, quantity, priceLevelIdToBeUsed, selectedDateTime, memberID, isInfringe, false, Guid.Empty, siteID);

            }
            else
            {
                Product normalizedProduct = GetProductDetailsByPricelevel(productID, selectedDateTime, productObjectPool);
                if (normalizedProduct == null)
                {
                    // The fallback's restrictions come from the pool, but its basic details are
                    // loaded without one.
                    Product defaultProduct = new Product(productID, productObjectPool, ProductData);
                    ProductObjectPool objectPool = null;
                    defaultProduct.PopulateBasicProductDetails(ref objectPool, false);
                    defaultProduct.Quantity = quantity;
                    return defaultProduct;
                }
                else
                {
                    // The returned product is the instance held in the pool, so setting Quantity
                    // changes it for every caller that reads that pool entry.
                    normalizedProduct.Quantity = quantity;
                    return normalizedProduct;
                }
                
            }
        }

        public List<ProductInfo> GetArchivableProducts()
        {
            DataTable dataTable = null;
            // Uses a default-connection gateway, independent of ProductData.
            Data.Products gateway = new Data.Products();
            dataTable = gateway.GetArchivableProducts();

            ProductInfo productInfo = null;
            List<ProductInfo> productInfoList = new List<ProductInfo>();
            // Builds one ProductInfo per row from the ID, Description and DepartmentID columns.
            foreach (DataRow dtRow in dataTable.Rows)
            {
                if (gateway.DataState == DataState.Loaded)
                {
                    productInfo = new ProductInfo();
                    productInfo.ProductId = dtRow["ID"].ToString();
                    productInfo.ProductDescription = Convert.ToString(dtRow["Description"]);
                    productInfo.DepartmentId = Convert.ToString(dtRow["DepartmentID"]);
                }
                productInfoList.Add(productInfo);
            }
            return productInfoList;
        }

        #region Get Products Details By Pricelevel based on selection
        /// <summary>
        /// Returns the product details in the given price level
        /// </summary>
        /// <param name="productID"></param>
        /// <param name="priceLevelID"></param>
        /// <param name="selectedDateTime"></param>
        /// <param name="siteID"></param>
        /// <returns>Product Details, or null when not found</returns>
        public Product GetProductDetailsByPricelevel(string productID, string priceLevelID, DateTime selectedDateTime, string siteID)
        {
            DataTable dataTable = null;
            // The injected gateway is preferred; otherwise a default-connection one is created.
            // Its DataState after the call decides the result.
            var gateway = ProductData ?? new Data.Products();
            dataTable = gateway.GetProductDetailsByPricelevel(productID, priceLevelID, selectedDateTime, siteID);
            if (gateway.DataState == DataState.Loaded)
            {
                // Only the first row is used. PrepareProduct builds a new Product that shares this
                // object's ProductData.
                return PrepareProduct(productID, dataTable.Rows[0]);
            }
            else return null;
        }

        public Product GetProductDetailsByPricelevel(string productId, DateTime selectedDateTime, ProductObjectPool productObjectPool)
        {
            if (productObjectPool != null && productObjectPool.ProductDetailsByPricelevel != null)
            {
                // Pool keys pair a DateTime with a product id, and both must match exactly. When
                // nothing matches, FirstOrDefault yields a default pair whose Value is null, so
                // the method returns null.
                return productObjectPool.ProductDetailsByPricelevel.FirstOrDefault(c => c.Key.Key == selectedDateTime && c.Key.Value == productId).Value;
            }
            else
                return null;
        }
        #endregion

        public Product PrepareProduct(string productId, DataRow productRow,ProductObjectPool productObjectPool)
        {
            // The new product's restrictions come from the pool when the pool already holds this
            // id.
            Product newProduct = new Product(productId, productObjectPool, ProductData);
            PrepareProduct(newProduct, productRow);
            return newProduct;
        }

        public Product PrepareProduct(string productID, DataRow productRow)
        {
            // The new product's connection fields are unset, so its restriction lookup uses the
            // default ProductRestrictions constructor with this object's ProductData.
            Product newProduct = new Product(productID, ProductData);
            PrepareProduct(newProduct, productRow);
            return newProduct;
        }
        /// <summary>
        /// Prepares the product.
        /// </summary>
        /// <param name="product"></param>
        /// <param name="productRow"></param>
        private void PrepareProduct(Product product, DataRow productRow)
        {
            // Description through VariablePriceInd must all exist as columns, or the row indexer
            // throws. Convert.ToString turns DBNull into an empty string, but the double, boolean
            // and byte conversions throw on DBNull.
            product.ProductDescription = Convert.ToString(productRow["Description"]);
            product.TaxCodeID = Convert.ToString(productRow["TaxCodeID"]);
            product.TimeBandID = Convert.ToString(productRow["TimeBandID"]);
            product.TimeBandRestrictEntryInd = Convert.ToBoolean(productRow["RestrictEntryInd"]);
            product.PricelevelID = Convert.ToString(productRow["PricelevelID"]);
            product.DepartmentID = Convert.ToString(productRow["DepartmentID"]);
            product.CostCenterID = Convert.ToString(productRow["CostCentreID"]);
            product.Reference = Convert.ToString(productRow["Reference"]);
            product.Price = Convert.ToDouble(productRow["Price"]);
            // PriceChange is optional; when the column is absent the value stays 0.
            if (productRow.Table.Columns.Contains("PriceChange"))
            {
                product.PriceChange = Convert.ToDouble(productRow["PriceChange"]);
            }
            // PriceChangeDate is optional and stays null when the column is absent or holds
            // DBNull.
            if (productRow.Table.Columns.Contains("PriceChangeDate") && productRow["PriceChangeDate"] != DBNull.Value)
            {
                product.PriceChangeDate = Convert.ToDateTime(productRow["PriceChangeDate"]);
            }
            product.TaxRate = Convert.ToDouble(productRow["Rate"]);
            product.PurchaseAllowed = Convert.ToBoolean(productRow["PurchaseAllowedInd"]);
            // The stored ResourceInd byte is cast directly to ProductType, so the database values
            // must line up with the enum's numbers.
            product.Type = (ProductType)Convert.ToByte(productRow["ResourceInd"]);
            product.SecondLanguageDescription = Convert.ToString(productRow["SecondLanguageDescription"]);

            // The VariablePriceInd column is required, but a null in it leaves VariablePrice
            // false.
            if (productRow["VariablePriceInd"] != DBNull.Value)
            {
                product.VariablePrice = Convert.ToBoolean(productRow["VariablePriceInd"]);
            }

            // Columns[name] returns null for a missing column, so WebComments and KioskComments
            // are optional and stay null when absent or DBNull.
            if (productRow.Table.Columns["WebComments"] != null
                && productRow["WebComments"] != DBNull.Value)
            {
                product.WebComments = Convert.ToString(productRow["WebComments"]);
            }
            if (productRow.Table.Columns["KioskComments"] != null
                && productRow["KioskComments"] != DBNull.Value)
            {
                product.KioskComments = Convert.ToString(productRow["KioskComments"]);
            }
        }
        /// <summary>
        /// Populate details not from the database.
        /// </summary>
        /// <param name="details"></param>
        private void SetDetails(ProductDetails details)
        {
            // Overwrites ProductID with details.ID and casts ResourceInd to ProductType the same
            // way PrepareProduct does. Price, tax and purchase fields are left as they are.
            DepartmentID = details.DepartmentId;
            ProductDescription = details.Description;
            ProductID = details.ID;
            Reference = details.Reference;
            Type = (ProductType)details.ResourceInd;
            CostCenterID = details.CostCenterID;
            SecondLanguageDescription = details.SecondLanguageDescription;
        }
        #endregion

        #region Public Classes
        /// <summary>
        /// Price-result shape returned by GetProductsPrice, using decimal for Price and TaxRate.
        /// Members marked XmlIgnore are left out of XML serialization.
        /// </summary>
        public class ProductWithPrice
        {
            public string ProductID { get; set; }
            public Decimal Price { get; set; }
            public string TaxCodeId;
            public Decimal TaxRate;
            public string TimeBandId;
            public bool TimeBandRestrictentry;
            public string CalculatedPriceLevel { get; set; }
            public Transport.ResultObjects.PriceTypes PriceType { get; set; }
            public bool IsPriceVariable { get; set; }
            public bool IsPurchaseAllowed { get; set; }
            public string ProductDescription { get; set; }
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public string RestrictionReason { get; set; }
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public int TypeInd { get; set; }
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public Nullable<Decimal> PriceChange { get; set; }
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public DateTime? PriceChangeDate { get; set; }
        }
        #endregion
        #region Get Product's Price
        /// <summary>
        /// Returns null when the product has no row at the given price level. Otherwise the double
        /// price and tax rate are converted to decimal and PriceType is always StandardPrice.
        /// </summary>
        public ProductWithPrice GetProductsPrice(string productId, DateTime time, string priceLevelId, string siteId)
        {
            Product productInGivenPriceLevel = GetProductDetailsByPricelevel(productId, priceLevelId, time, siteId);

            if (productInGivenPriceLevel == null)
            {
                return null;
            }
            else
            {
                // RestrictionReason, TypeInd, PriceChange, PriceChangeDate, ProductDescription and
                // TimeBandRestrictentry are not filled here.
                ProductWithPrice prodWithPrice = new ProductWithPrice
                {
                    ProductID = productId,
                    Price = Convert.ToDecimal(productInGivenPriceLevel.Price),
                    IsPurchaseAllowed = productInGivenPriceLevel.PurchaseAllowed,
                    IsPriceVariable = productInGivenPriceLevel.VariablePrice,
                    CalculatedPriceLevel = productInGivenPriceLevel.PricelevelID,
                    PriceType = Transport.ResultObjects.PriceTypes.StandardPrice,
                    TaxCodeId = productInGivenPriceLevel.TaxCodeID,
                    TaxRate = (Decimal)productInGivenPriceLevel.TaxRate,
                    TimeBandId = productInGivenPriceLevel.TimeBandID,
                };
                return prodWithPrice;
            }
        }
        #endregion
    }
    #endregion

    #region -Search Object
    /// <summary>
    /// A list of result groups, each holding the SearchItem results of one ResultType.
    /// </summary>
    [Serializable]
    public class Search : List<SearchDetails>
    {
        /// <summary>
        /// SearchItem tagged with its group's ResultType, so items from every group can be ranked
        /// together and later put back into their groups.
        /// </summary>
        private class Flatten : SearchItem
        {
            public ResultType ResultType { get; set; }
        }

        /// <summary>
        /// Serialises through JSONHelper, which uses the runtime type, so the whole list of groups
        /// is written.
        /// </summary>
        public string ToJSON()
        {
            return JSONHelper.Serialize(this);
        }

        public Search()
        {
        }

        /// <summary>
        /// An empty term leaves the list empty and no search is run. Steps run in this order:
        /// fetch, trim to maxNoOfResults across all groups, merge duplicates within each group,
        /// then sort the groups.
        /// </summary>
        public Search(string searchTerm, string sites, int maxNoOfResults)
        {
            if (searchTerm == string.Empty) return;
            Data.Search dataSearch = new Data.Search();

            List<SearchDetails> results = dataSearch.DropDownSearch(searchTerm, sites);

            AddRange(results);
            // Trimming happens before merging, so maxNoOfResults counts raw items; merging can
            // only reduce that count further.
            ChaffRemover(maxNoOfResults);

            int index = 0;
            foreach (SearchDetails sd in this)
            {
                // index follows the position of sd, so this[index] is the same group; only its
                // Results list is replaced.
                this[index].Results = DeDupResults(sd.Results);
                index++;
            }

            // Compares groups by the rank of their first result, treating a group with no results
            // as rank 0. Reverse then puts the highest first: first ranks 5, 9 and an empty group
            // sort to empty, 5, 9 and end as 9, 5, empty.
            Sort(delegate(SearchDetails p1, SearchDetails p2)
            {
                if (p1.Results.Count > 0)
                {
                    return p2.Results.Count > 0 ? p1.Results[0].Rank.CompareTo(p2.Results[0].Rank) // product 1 and 2
                                                : p1.Results[0].Rank.CompareTo(0);  // product 1 but no product 2
                }
                else
                    return p2.Results.Count > 0 ? -p2.Results[0].Rank.CompareTo(0)  // no product 1 but product 2
                                                : 0;                                // no products
            });
            Reverse();
        }

        private void ChaffRemover(int noToKeep)
        {
            // Keeps the noToKeep highest-ranked items across all groups. If there are no more
            // items than that, every item is kept in its original order.
            List<Flatten> flat = FlattenList();

            List<Flatten> toKeep = new List<Flatten>();
            if (flat.Count > noToKeep)
            {
                // Ties keep their original relative order because OrderByDescending is stable. For
                // example, A has ranks 3 and 7, B has rank 5, and noToKeep is 2: the sorted list
                // 7, 5, 3 keeps 7 for A and 5 for B.
                flat = flat.OrderByDescending(r => r.Rank).ToList();
                toKeep.AddRange(flat.GetRange(0, noToKeep));
            }
            else
            {
                toKeep.AddRange(flat);
            }

            var unflatten = new List<SearchDetails>();
            // Each group is rebuilt from copies of the kept items with its ResultType, in kept
            // order. A group with nothing kept stays in the list with empty Results.
            foreach (SearchDetails searchDetails in this)
            {
                SearchDetails newSd = new SearchDetails {ResultType = searchDetails.ResultType};
                foreach (var kept in toKeep)
                {
                    if (kept.ResultType == searchDetails.ResultType)
                        newSd.Results.Add(new SearchItem
                                              {
                                                  Description = kept.Description,
                                                  Id = kept.Id,
                                                  Rank = kept.Rank,
                                                  SecondLanguageDescription = kept.SecondLanguageDescription
                                              });
                }
                unflatten.Add(newSd);
            }
            // The original groups are replaced by the rebuilt ones, so later steps work on the
            // copies.
            Clear();
            AddRange(unflatten);
        }

        /// <summary>
        /// Copies every item of every group, in group order then item order, together with its
        /// group's ResultType.
        /// </summary>
        private List<Flatten> FlattenList()
        {
            List<Flatten> flat = new List<Flatten>();
            foreach (SearchDetails searchDetails in this)
            {
                foreach (SearchItem searchItem in searchDetails.Results)
                {
                    flat.Add(new Flatten
                                 {
                                     Id = searchItem.Id, 
                                     ResultType = searchDetails.ResultType, 
                                     Rank = searchItem.Rank,
                                     Description = searchItem.Description,
                                     SecondLanguageDescription = searchItem.SecondLanguageDescription
                                 });
                }
            }
            return flat;
        }

        /// <summary>
        /// Merges runs of neighbouring items whose descriptions match ignoring case into the run's
        /// last item, whose Id becomes the run's ids joined by commas. For example, [1 "Swim", 2
        /// "SWIM", 3 "Gym"] becomes ["1,2" "SWIM", "3" "Gym"]. Lists of zero or one item are
        /// returned unchanged.
        /// </summary>
        private List<SearchItem> DeDupResults(List<SearchItem> list)
        {
            if (list.Count > 1)
            {
                List<SearchItem> deDuppedList = new List<SearchItem>();
                SearchItem lastItem = null;
                string idString = "";

                foreach (SearchItem searchItem in list)
                {
                    if (lastItem != null)
                    {
                        // A new description ends the current run. The previous item takes the
                        // accumulated ids and is emitted, and collection restarts with the current
                        // item.
                        if (lastItem.Description.ToUpper() != searchItem.Description.ToUpper())
                        {
                            // idString holds at least the previous item's id followed by a comma
                            // here, so dropping the last character leaves the comma-joined ids.
                            lastItem.Id = idString.Remove(idString.Length - 1, 1); // remove last comma
                            deDuppedList.Add(lastItem);
                            idString = "";
                        }
                    }
                    // Ids are appended after the run check, so each id joins the run its item
                    // belongs to.
                    lastItem = searchItem;
                    idString += searchItem.Id + ",";
                }
                // Flushes the final run, which the loop never emits itself. The merged item is the
                // original SearchItem instance, so its Id is changed in place.
                lastItem.Id = idString.Remove(idString.Length - 1, 1);  // remove last comma
                deDuppedList.Add(lastItem);

                return deDuppedList;
            }
            else
                return list;
        }
    }
    #endregion

    #region JSON Helper
    public class JSONHelper
    {
        /// <summary>
        /// Uses obj's runtime type rather than T, so a derived object is written with all of its
        /// own members. The stream's UTF-8 bytes become the returned string.
        /// </summary>
        public static string Serialize<T>(T obj)
        {
            System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(obj.GetType());
            string retVal;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                serializer.WriteObject(ms, obj);
                retVal = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
            }
            return retVal;
        }

        public static T Deserialize<T>(string json)
        {
            // The instance from Activator serves only to obtain the type for the serializer and is
            // replaced by the deserialized object, so T needs a public parameterless constructor.
            T obj = Activator.CreateInstance<T>();
            // The JSON text is turned into UTF-16 (Encoding.Unicode) bytes here, while Serialize
            // decodes UTF-8, so the two methods use different byte encodings for their streams.
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(obj.GetType());
                obj = (T)serializer.ReadObject(ms);
                ms.Close();
            }
            return obj;
        }

    }
    #endregion
}
