/*
 * Loads products for a site into this list, and answers product, product-group and site-group
 * queries by calling the data-layer Products class and reshaping its DataTables into transport
 * objects. The constructors that take connection settings fetch rows for one site and add one
 * Product per row. GetProductData lazily builds and caches a data object from the stored settings.
 * The validated lookups first ask the data layer which requested ids are unknown and throw
 * ArgumentException listing them. They then map each returned row into a private entity through a
 * nested map class, and group or filter those entities per requested id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Business;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using SiteGroup = MeldaRen.Core.Business.SiteGroup;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Being a List&lt;Product&gt;, an instance is itself the loaded product collection. Only the
    /// constructors add to it; every query method returns a new list and leaves this collection
    /// unchanged.
    /// </summary>
    public class Products : List<Product>, MeldaRen.Core.Interfaces.IProducts
    {
        /// <summary>
        /// Set by the settings constructors, or on first use by GetProductData. The lookups that
        /// create their own Data.Products never read or replace it.
        /// </summary>
        private IProductData _productData;

        /// <summary>
        /// The connection settings are kept so GetProductData can build the data object later. A
        /// null _serverName makes it use the parameterless data constructor instead.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private  bool _useTrustedSecurity;
        private string _applicationName;

        #region Constructors
        /// <summary>
        /// Leaves every setting null, so the list stays empty and GetProductData later builds the
        /// parameterless data object.
        /// </summary>
        public Products()
        {

        }

        /// <summary>
        /// Stores the settings and creates the data object from them. It then adds one Product per
        /// row returned for the site, in the order the data layer enumerates them.
        /// </summary>
        public Products(string siteId, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;

            _productData = new MeldaRen.Core.Data.Products(dbName, serverName,userId ,password, useTrustedSecurity, applicationName);

            var productDetails = _productData.RetriveBySite(siteId);

            foreach (ProductDetails productDetail in productDetails)
            {
                this.Add(new Product(productDetail, 1));
            }
        }

        /// <summary>
        /// When exactly seven arguments are passed, C# overload resolution prefers the constructor
        /// above, so this one runs only when doLoadRestrictions is given explicitly. It reads the
        /// rows that carry department descriptions and passes the flag on to each Product.
        /// </summary>
        public Products(string siteId, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName, bool doLoadRestrictions = true)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;

            _productData = new MeldaRen.Core.Data.Products(dbName, serverName, userId, password, useTrustedSecurity, applicationName);

            var productDetails = _productData.RetriveWithDepartmentDescBySite(siteId);

            foreach (ProductDetails productDetail in productDetails)
            {
                this.Add(new Product(productDetail, 1, doLoadRestrictions));
            }
        }

        /// <summary>
        /// The data object here is only a local, and no settings are stored. Later GetProductData
        /// calls on this instance therefore build the parameterless data object.
        /// </summary>
        public Products(string siteId, string dbName, string dbServer)
        {
            var productData = new MeldaRen.Core.Data.Products(dbName, dbServer);

            var productDetails = productData.RetriveBySite(siteId);

            foreach (ProductDetails productDetail in productDetails)
            {
                this.Add(new Product(productDetail, 1));
            }
        }
        #endregion

        /// <summary>
        /// Returns the cached data object, creating it on the first call. With _serverName null the
        /// parameterless constructor is used; otherwise all six stored settings are passed.
        /// </summary>
        public IProductData GetProductData()
        {
            return _productData ?? (_productData = ((_serverName == null)
                                          ? new MeldaRen.Core.Data.Products()
                                          : new MeldaRen.Core.Data.Products(_dbName, _serverName, _userId, _password,
                                                                         _useTrustedSecurity, _applicationName)));
        }


        /// <summary>
        /// Get the Products only ids for a particular Resource Group Id
        /// </summary>
        public List<string> GetResourceProducts(string resourceGroupId)
        {
            // Creates a new parameterless data object instead of calling GetProductData, so
            // settings given to a constructor are not used here.
            Data.Products products = new Data.Products();
            return products.GeResourceProducts(resourceGroupId);
        }

        /// <summary>
        /// Get the Resources(Id and Description) for the Site Group(s) 
        /// If the Site Group Id(s) provided is not valid, exception will be thrown.
        /// </summary>
        /// <param name="siteGroupIds">Site Group Id(s) for which the Resources should be fetched</param>
        public List<SiteGroup> GetResourcesBySiteGroup(string[] siteGroupIds)
        {
            //Check if valid parameters provided
            if (siteGroupIds == null)
                throw new ArgumentNullException("Site Group(s) not Specified");

            // Uses its own parameterless data object, as GetResourceProducts does. The same object
            // serves both the validation and the fetch below.
            Data.Products products = new Data.Products();

            //Check if the Site Group Id(s) provided are valid. If not throw an exception
            var validationResults = products.ValidateSiteGroups(siteGroupIds);

            // The validation table holds one row per unknown id, so any row aborts before data is
            // fetched. For example, returned rows with ID 7 and 9 give the message "Site Groups
            // with Id(s) : 7,9 doesnot exist".
            if (validationResults.Rows.Count > 0)
            {
                var ids = validationResults.AsEnumerable().Select(e => e["ID"].ToString()).ToArray();
                var commaSeperrated = String.Join(",", ids);

                throw new ArgumentException(String.Format("Site Groups with Id(s) : {0} doesnot exist", commaSeperrated));
            }

            List<SiteGroup> siteGroups = new List<SiteGroup>();

            //Get the Site Groups with Resources for the Site Group Id(s) provided
            var resultResults = products.GetResourcesBySiteGroup(siteGroupIds);

            // Each row becomes one entity. ToString on a DBNull value gives an empty string, so
            // NULL columns become "" rather than null, which the empty-string tests below rely on.
            var resultResultEntities = GetResoucesBySiteGroupMap.MapGetResourcesBySiteGroup(resultResults);

            //Group by Site Group Id
            var groupBySiteGroupId = resultResultEntities.GroupBy(e => e.SiteGroupId);
            // One SiteGroup is produced per distinct SiteGroupId in the results, in order of first
            // appearance. A valid site group id with no result rows produces no entry at all.
            foreach (var resourceGroup in groupBySiteGroupId)
            {
                var siteGroup = new SiteGroup() {Id = resourceGroup.Key};
                var resources = resourceGroup.AsEnumerable();

                //Split into Resources and ResourceProductGroups for the Site Group
                var resroucesList = resources.Where(e => string.IsNullOrEmpty(e.ProductGroupId)).ToList();
                // Rows with an empty product group id are plain resources; the rest belong to a
                // product group. For example, rows (R1, group ""), (R2, G1) and (R3, G1) give
                // ResourceProducts [R1] and one group G1 holding [R2, R3].
                var resourceProductGroupList = resources.Where(e => !string.IsNullOrEmpty(e.ProductGroupId)).ToList();

                //Popllate the Site Group with Resources
                siteGroup.ResourceProducts = new List<ProductName>();
                // ResourceProducts is already an empty list at this point, so a site group with no
                // plain resources returns an empty list rather than null. ResourceProductGroups
                // below works the same way.
                if (resroucesList != null && resroucesList.Count > 0)
                {
                    foreach (var resource in resroucesList)
                    {
                        var productName = new ProductName()
                        {
                            ID = resource.Id,
                            Description = resource.Description,
                            SecondLanguageDesciption = resource.SecondLanguageDescription
                        };

                        siteGroup.ResourceProducts.Add(productName);
                    }
                }

                //Populate the Site Group with resource product groups
                siteGroup.ResourceProductGroups = new List<ResourceProductGroup>();
                if (resourceProductGroupList != null && resourceProductGroupList.Count > 0)
                {
                    //Group By Product Group
                    var groupByProductGroup = resourceProductGroupList.GroupBy(e => e.ProductGroupId);

                    foreach (var productGroup in groupByProductGroup)
                    {
                        var flatProductGrouped = productGroup.AsEnumerable().ToList();
                        // The group id and descriptions come from the first row of the group; the
                        // group descriptions on the other rows are not read.
                        var resourceProductGroup = new ResourceProductGroup()
                        {
                            ID = flatProductGrouped[0].ProductGroupId,
                            Description = flatProductGrouped[0].ProductGroupDescription,
                            SecondLanguageDesciption = flatProductGrouped[0].ProductGroupSecondLanguageDescription
                        };

                        resourceProductGroup.Products = new List<ProductName>();
                        //Create and Populate the Products list in the Product group
                        foreach (var product in flatProductGrouped)
                        {
                            // BookingResourceType is set to null here, whereas
                            // GetProductsByProductGroups fills it from the row.
                            var productName = new ProductName()
                                                  {
                                                      ID = product.Id,
                                                      Description = product.Description,
                                                      SecondLanguageDesciption = product.SecondLanguageDescription,
                                                      BookingResourceType = null
                                                      
                                                  };

                            resourceProductGroup.Products.Add(productName);
                        }

                        siteGroup.ResourceProductGroups.Add(resourceProductGroup);
                    }
                }
                siteGroups.Add(siteGroup);
            }
            return siteGroups;
        }


        /// <summary>
        /// Each of the Product Id(s) must be a valid product id, otherwise an exception will be thrown.
        /// </summary>
        public List<ProductName> GetProductGroupsByProducts(string[] productIds)
        {
            //Check if valid parameters provided
            if (productIds == null)
                throw new ArgumentNullException("Product Id(s) not Specified");

            // Follows the same validate-then-fetch sequence as GetResourcesBySiteGroup, again with
            // its own parameterless data object.
            Data.Products products = new Data.Products();

            //Check if the Product Id(s) provided are valid. If not throw an exception
            var validationResults = products.ValidateProductIds(productIds);
                
            if (validationResults.Rows.Count > 0)
            {
                var ids = validationResults.AsEnumerable().Select(e => e["ID"].ToString()).ToArray();
                var commaSeperrated = String.Join(",", ids);

                throw new ArgumentException(String.Format("Products with Id(s) : {0} doesnot exist", commaSeperrated));
            }

            var productNames = new List<ProductName>();

            //Get the Product Groups for the Product Id(s) provided
            var results = products.GetProductGroupsByProducts(productIds);

            var entities = GetProductGroupsByProductsMap.MapGetProductGroupsByProducts(results);

            // The output follows the input array, with one ProductName per entry. A repeated id
            // yields repeated entries, and a valid id with no rows still yields a ProductName with
            // an empty productGroups list. Matching on ProductId is ordinal, case-sensitive string
            // equality.
            foreach (var productId in productIds)
            {
                var productGroups = entities.Where(e => e.ProductId == productId).ToList();

                var productName = new ProductName()
                                      {
                                          ID = productId
                                      };


               // Only ID, BookingResourceType and productGroups are set on these results;
               // Description stays unset.
               productName.BookingResourceType = null;
               
                productName.productGroups = new List<ResourceProductGroup>();
                foreach (var productGroup in productGroups)
                {
                    // Rows with an empty group id carry no group and are skipped. This includes
                    // NULL, which the mapping turned into "".
                    if (String.IsNullOrEmpty(productGroup.ProductGroupId))
                        continue;

                    // Each group carries the site group it belongs to, taken from the same row.
                    var resourceProductGroup = new ResourceProductGroup()
                                                   {
                                                       ID = productGroup.ProductGroupId,
                                                       Description = productGroup.ProductGroupDescription,
                                                       SecondLanguageDesciption = productGroup.ProductSecondLangDescription,
                                                       SiteGroup = new SiteGroup()
                                                                       {
                                                                           Id = productGroup.SiteGroupId,
                                                                           Description = productGroup.SiteGroupDescription
                                                                       }
                                                   };

                    productName.productGroups.Add(resourceProductGroup);
                }

                productNames.Add(productName);
            }

            return productNames;
        }

        #region Nested type: GetResoucesBySiteGroupMap

        private class GetResoucesBySiteGroupMap
        {
            #region Field Names

            /// <summary>
            /// These are the column names read from the resource query's rows. The PRODUCTRECIPEID
            /// column feeds the entity's ProductGroupId.
            /// </summary>
            public static string ID = "ID";
            public static string DESCRIPTION = "Description";
            public static string SECONDLANGUAGE = "SecondLanguageDescription";
            public static string SITEGROUPID = "SiteGroupId";
            public static string PRODUCTRECIPEID = "ProductRecipeId";
            public static string GROUPDESCRIPTION = "GroupDescription";
            public static string GROUPSECONDLANGUAGE = "GroupSecondLanguage";

            #endregion

            /// <summary>
            /// The DataRow indexer throws ArgumentException if the table lacks any of these
            /// columns.
            /// </summary>
            public static GetResourceBySiteGroupEntity MapGetResourcesBySiteGroup(DataRow row)
            {
                var entity = new GetResourceBySiteGroupEntity()
                                 {
                                     Id = row[ID].ToString(),
                                     Description = row[DESCRIPTION].ToString(),
                                     SecondLanguageDescription = row[SECONDLANGUAGE].ToString(),
                                     SiteGroupId = row[SITEGROUPID].ToString(),
                                     ProductGroupId = row[PRODUCTRECIPEID].ToString(),
                                     ProductGroupDescription = row[GROUPDESCRIPTION].ToString(),
                                     ProductGroupSecondLanguageDescription = row[GROUPSECONDLANGUAGE].ToString()
                                 };

                return entity;
            }

            public static List<GetResourceBySiteGroupEntity> MapGetResourcesBySiteGroup(DataTable table)
            {
                var list = new List<GetResourceBySiteGroupEntity>();
                foreach (DataRow row in table.Rows)
                {
                    list.Add(MapGetResourcesBySiteGroup(row));
                }
                return list;
            }
        }

        #endregion

        #region Nested type: GetResourceBySiteGroupEntity

        /// <summary>
        /// This is the flat row shape before grouping. An empty ProductGroupId marks a plain
        /// resource rather than a product group member.
        /// </summary>
        private class GetResourceBySiteGroupEntity
        {
            public string Id { get; set; }
            public string Description { get; set; }
            public string SecondLanguageDescription { get; set; }

            public string SiteGroupId { get; set; }

            public string ProductGroupId { get; set; }
            public string ProductGroupDescription { get; set; }
            public string ProductGroupSecondLanguageDescription { get; set; }
        }

        #endregion

        #region Nested type: GetProductGroupsByProductsEntity
        private class GetProductGroupsByProductsEntity
        {
            public string ProductId { get; set; }

            public string SiteGroupId { get; set; }
            public string SiteGroupDescription { get; set; }

            public string ProductGroupId { get; set; }
            public string ProductGroupDescription { get; set; }
            public string ProductSecondLangDescription { get; set; }
        }
        #endregion
       
        #region Nested type: GetProductGroupsByProductsMap

        private class GetProductGroupsByProductsMap
        {
            #region Field Names

            public static string PRODUCTID = "ProductID";

            public static string SITEGROUPID = "SiteGroupID";
            public static string SITEGROUPDESCRIPTION = "SiteGroupDescription";

            public static string PRODUCTGROUPID = "ProductGroupID";
            public static string PRODUCTGROUPDESCRIPTION = "ProductGroupDescription";
            public static string PRODUCTGROUPSECONDLANGDESCRIPTION = "ProductGroupSecondLanguageDescription";

            #endregion

            public static GetProductGroupsByProductsEntity MapGetProductGroupsByProducts(DataRow row)
            {
                // Convert.ToString on DBNull also gives "", so every field ends up as an empty
                // string for a NULL column, the same as the ToString calls.
                var entity = new GetProductGroupsByProductsEntity()
                {
                    ProductId = row[PRODUCTID].ToString(),

                    SiteGroupId = Convert.ToString(row[SITEGROUPID]),
                    SiteGroupDescription = Convert.ToString(row[SITEGROUPDESCRIPTION].ToString()),

                    ProductGroupId = Convert.ToString(row[PRODUCTGROUPID].ToString()),
                    ProductGroupDescription = Convert.ToString(row[PRODUCTGROUPDESCRIPTION].ToString()),
                    ProductSecondLangDescription = Convert.ToString(row[PRODUCTGROUPSECONDLANGDESCRIPTION].ToString())
                };

                return entity;
            }

            public static List<GetProductGroupsByProductsEntity> MapGetProductGroupsByProducts(DataTable table)
            {
                var list = new List<GetProductGroupsByProductsEntity>();
                foreach (DataRow row in table.Rows)
                {
                    list.Add(MapGetProductGroupsByProducts(row));
                }
                return list;
            }
        }

        #endregion

        #region Nested type: GetProductsByProductGroupsEntity
        private class GetProductsByProductGroupsEntity
        {
            public string ProductRecipeID { get; set; }
            public string ProductID { get; set; }
            public string ProductDescription { get; set; }
            public string ProductSecondLangDescription { get; set; }


            public string SiteGroupID { get; set; }
            public string SiteGroupDescription { get; set; }

            /// <summary>
            /// Kept as an int here, and cast to the BookingResourceType enum when the results are
            /// built.
            /// </summary>
            public int BookingResourceType { get; set; }
        }
        #endregion
       
        #region Nested type: GetProductsByProductGroupsMap

        private class GetProductsByProductGroupsMap
        {
            #region Field Names

            public static string PRODUCTRECIPEID = "ProductRecipeID";
            public static string PRODUCTID = "ProductID";
            public static string PRODUCTDESCRIPTION = "ProductDescription";
            public static string PRODUCTSECONDLANGUAGEDESCRIPTION = "ProductSecondLanguageDescription";

            public static string SITEGROUPID = "SiteGroupID";
            public static string SITEGROUPDESCRIPTION = "SiteGroupDescription";

            public static string BOOKINGRESOURCETYPE = "BookingResourceType";
            
            #endregion

            public static GetProductsByProductGroupsEntity MapGetProductsByProductGroups(DataRow row)
            {
                var entity = new GetProductsByProductGroupsEntity()
                {
                    ProductRecipeID = row[PRODUCTRECIPEID].ToString(),
                    ProductID = row[PRODUCTID].ToString(),
                    ProductDescription = row[PRODUCTDESCRIPTION].ToString(),
                    ProductSecondLangDescription = row[PRODUCTSECONDLANGUAGEDESCRIPTION].ToString(),

                    SiteGroupID = row[SITEGROUPID].ToString(),
                    SiteGroupDescription = row[SITEGROUPDESCRIPTION].ToString(),

                    BookingResourceType = Convert.ToInt32(row[BOOKINGRESOURCETYPE].ToString()),
                };

                return entity;
            }

            public static List<GetProductsByProductGroupsEntity> MapGetProductsByProductGroups(DataTable table)
            {
                var list = new List<GetProductsByProductGroupsEntity>();
                foreach (DataRow row in table.Rows)
                {
                    list.Add(MapGetProductsByProductGroups(row));
                }
                return list;
            }
        }

        #endregion
       

        /// <summary>
        /// Get the Product Groups (Id and Description) for the SiteGroupId provided 
        /// </summary>
        /// <param name="siteGroupId">Site Group Id for which the Product Groups should be fetched</param>
       public List<MeldaRen.Core.Transport.ProductGroup> GetAllProductGroups(string siteGroupId)
       {
           // Unlike the other group lookups, this one goes through GetProductData, so the stored
           // connection settings apply.
           IProductData productData = GetProductData();

            return productData.GetAllProductGroups(siteGroupId);
        }



        /// <summary>
        /// Each of the Product Group Id(s) must be a valid product group id, otherwise an exception will be thrown.
        /// </summary>
        public List<ResourceProductGroup> GetProductsByProductGroups(string[] productGroupIds,string siteID=""  ,int? resourceInd = null)
        {
            //Check if valid parameters provided
            if (productGroupIds == null)
                throw new ArgumentNullException("Product Group Id(s) not Specified");

            // Uses a parameterless data object again. siteID and resourceInd are passed unchanged
            // to the data layer, with "" and null as their defaults.
            Data.Products products = new Data.Products();

            //Check if the Product Group Id(s) provided are valid. If not throw an exception
            var validationResults = products.ValidateProductGroupIds(productGroupIds);

            // Any row aborts the call before products are fetched. The message lists the returned
            // ids joined by commas.
            if (validationResults.Rows.Count > 0)
            {
                var ids = validationResults.AsEnumerable().Select(e => e["ID"].ToString()).ToArray();
                var commaSeperrated = String.Join(",", ids);

                throw new ArgumentException(String.Format("Products with Id(s) : {0} doesnot exist or have invalid type", commaSeperrated));
            }

            var productNames = new List<ResourceProductGroup>();

            //Get the Products for the Product Group Id(s) provided
            var results = products.GetProductsByProductGroups(productGroupIds,siteID ,resourceInd);

            // BookingResourceType is parsed with Convert.ToInt32 on the column's string form. A
            // NULL in that column becomes "", which makes this call throw FormatException.
            var entities = GetProductsByProductGroupsMap.MapGetProductsByProductGroups(results);

            // Produces one ResourceProductGroup per input group id, in input order, matched
            // against ProductRecipeID. The group's own descriptions are left unset, and an id with
            // no rows gets an empty Products list.
            foreach (var groupId in productGroupIds)
            {
                var ps = entities.Where(e => e.ProductRecipeID == groupId).ToList();

                var productGroup = new ResourceProductGroup()
                                      {
                                          ID = groupId
                                      };

                productGroup.Products = new List<ProductName>();
                foreach (var product in ps)
                {
                    // Casting the int to the enum succeeds for any value, including values the
                    // enum does not define.
                    var productName = new ProductName()
                                          {
                                              ID = product.ProductID,
                                              Description = product.ProductDescription,
                                              SecondLanguageDesciption = product.ProductSecondLangDescription,

                                              BookingResourceType = (BookingResourceType)product.BookingResourceType,

                                              SiteGroup = new SiteGroup()
                                                              {
                                                                  Id = product.SiteGroupID,
                                                                  Description = product.SiteGroupDescription
                                                              }
                                          };

                    productGroup.Products.Add(productName);
                }
                
                productNames.Add(productGroup);
            }

            return productNames;


        }

        /// <summary>
        /// Product details
        /// </summary>
        public ProductDetails GetProductsDetails (string productID)
        {
            //Check if valid parameters provided
            if (productID == null)
                throw new ArgumentNullException("Product Id(s) not Specified");

            // Uses GetProductData, so the stored settings apply. The single id is wrapped in an
            // array to reuse the shared validator.
            IProductData  productData = GetProductData();

            //Check if the Product Id(s) provided are valid. If not throw an exception
            var validationResults = productData.ValidateProductIds(new string[]{productID});

            // Any validation row means the id is unknown. The message names the requested id
            // rather than the returned rows.
            if (validationResults.Rows.Count > 0)
            {
                throw new ArgumentException(String.Format("Product with Id : {0} does not exist", productID));
            }

            var productDetails = productData.GetBasicProductDetails (productID);

            return productDetails;


        }




        /// <summary>
        /// csvProductsIds is passed to the data layer as one string; nothing here splits or checks
        /// it.
        /// </summary>
        public List<ProductSubsTypePriceLevelOverride> GetProductSubsTypePriceLevelOverride(string csvProductsIds)
        {
            Data.Products products = new Data.Products();
           
            return products.GetProductSubsTypePriceLevelOverride(csvProductsIds);
        }


        /// <summary>
        /// Builds Products from the cached data object into a new list, using the same per-row
        /// Product construction as the constructors.
        /// </summary>
        public List<Product> GetProductsBySiteGroup(string siteGroupId)
       {
           List<Product> prods = new List<Product>();

           var productDetails = GetProductData().RetriveBySiteGroup(siteGroupId);

           foreach (ProductDetails productDetail in productDetails)
           {
               prods.Add(new Product(productDetail, 1));
           }

           return prods;
       }

        /// <summary>
        /// Same as GetProductsBySiteGroup, but fetches through RetrieveBySiteGroupIncludingParents.
        /// </summary>
        public List<Product> GetProductsBySiteGroupIncludingParents(string siteGroupId)
        {
            List<Product> prods = new List<Product>();

            var productDetails = GetProductData().RetrieveBySiteGroupIncludingParents(siteGroupId);

            foreach (ProductDetails productDetail in productDetails)
            {
                prods.Add(new Product(productDetail, 1));
            }

            return prods;
        }
  
    }
}
