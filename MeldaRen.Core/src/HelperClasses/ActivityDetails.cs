/*
 * Loads one activity's settings and products by activity ID through stored procedures. It uses the
 * base data object's parameter and execute helpers and answers questions about restrictions,
 * purchasability, resource availability and subscriptions. PopulateActivityDetails fills the
 * scalar properties. PopulateProducts fills ProductsList, resource-group products first and priced
 * products after. The pool overload of AreProductsAllowedOnRestriction and
 * IsActivityPurchaseAllowed read ProductsList, so they depend on an earlier PopulateProducts call.
 * Connection details given to a constructor are kept and passed to the Product and
 * ProductRestrictions objects built here. A ProductObjectPool passed by reference is threaded
 * through product creation and detail loading.
 */
using System;



using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data;
using System.Data;
using MeldaRen.Core.Buisness;
using System.Linq;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.HelperClasses
{
    public class ActivityDetails : BaseDataObject, IActivityDetails
    {
        #region Enumerations
        /// <summary>
        /// PopulateActivityDetails casts the integer Type column straight into this enum, so the
        /// numeric values must stay in step with the stored data.
        /// </summary>
        public enum ActivityType
        {
            None = -1,
            Activity = 0,
            Reservation = 1,
        }

        /// <summary>
        /// Filled by casting the BookAllSlotsInd column, so 0 gives Class and 1 gives Course. Any
        /// other integer becomes an unnamed enum value instead of failing.
        /// </summary>
        public enum ReservationType
        {
            NotApplicable = -1,
            Class = 0,
            Course = 1
        }

        /// <summary>
        /// Only Density changes behaviour in this class: GetActivityResourceSettings then calls the
        /// density procedure and expects a third result table. Standard and StandardAndDensity take
        /// the default path.
        /// </summary>
        public enum ActivityResourceType
        {
            None = -1,
            Standard = 0,
            Density = 1,
            StandardAndDensity = 2
        }


        #endregion;

        /// <summary>
        /// Set only by the constructors that take connection details. GetProduct and
        /// GetProductRestriction treat a null _serverName as the sign to build child objects
        /// without connection details.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;

        /// <summary>
        /// Holds the most recent object built by GetProductRestriction.
        /// </summary>
        private ProductRestrictions ProductRestrictionsData;

        private ReservationType _reservationTypeDetails;


        #region Public Properties
        /// <summary>
        /// The getter hides the stored value unless Type is Reservation, so the result depends on
        /// Type when the property is read, not when it was set. Only PopulateActivityDetails writes
        /// it.
        /// </summary>
        public ReservationType ReservationTypeDetails
        {
            get
            {
                if (Type == ActivityType.Reservation)
                    return _reservationTypeDetails;
                else return ReservationType.NotApplicable;
            }
            private set
            {
                _reservationTypeDetails = value;
            }
        }

        public string ID { get; set; }
        public string Description { get; set; }
        public string SecondLanguageDescription { get; set; }
        public string SiteID { get; set; }
        public string ActivityGroupID { get; set; }
        public ActivityType Type { get; set; }
        public ActivityResourceType ResourceType { get; set; }
        public string CalendarID { get; set; }
        public int Duration { get; set; }
        public int StartFrequency { get; set; }
        public List<Product> ProductsList { get; set; }
        public int MaxBookees { get; set; }
        public int MinBookees { get; set; }
        public int FreeSearch { get; set; }
        public int HostMemberID { get; set; }
        /// <summary>
        /// A HostMemberID of zero or below, including the default 0, counts as not hosted.
        /// </summary>
        public bool IsHosted
        {
            get
            {
                if (HostMemberID > 0) return true; else return false;
            }
        }

        public bool ChargeProductOnce { get; set; }
        public bool ProduceOneSale { get; set; }
        public int PaymentTypeInd { get; set; }

        public string SiteDescription { get; set; }

        public bool PartyInd { get; set; }

        #endregion

        #region Constructors


        public ActivityDetails()
        {
        }

        public ActivityDetails(IProductData productData)
        {
            this.ProductData = productData;
        }

        public ActivityDetails(string ActivityID)
        {
            ID = ActivityID;
        }

        public ActivityDetails(string activityId, IProductData productData)
        {
            ID = activityId;
            ProductData = productData;
        }

        public ActivityDetails(string activityId, IProductData productData, ISubscriptionData subscriptionData)
        {
            ID = activityId;
            ProductData = productData;
            SubscriptionData = subscriptionData;
        }

        /// <summary>
        /// This and the other connection-taking constructors pass the details to the base data
        /// object and keep copies. Products and restrictions created later then use the same
        /// database settings.
        /// </summary>
        public ActivityDetails(IProductData productData, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            ProductData = productData;
            this._dbName = dbName;
            this._serverName = serverName;
            this._userId = userId;
            this._password = password;
            this._useTrustedSecurity = useTrustedSecurity;
            this._applicationName = applicationName;
        }

        public ActivityDetails(string ActivityID, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            ID = ActivityID;
            this._dbName = dbName;
            this._serverName = serverName;
            this._userId = userId;
            this._password = password;
            this._useTrustedSecurity = useTrustedSecurity;
            this._applicationName = applicationName;
        }

        public ActivityDetails(string activityId, IProductData productData, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            ID = activityId;
            ProductData = productData;
            this._dbName = dbName;
            this._serverName = serverName;
            this._userId = userId;
            this._password = password;
            this._useTrustedSecurity = useTrustedSecurity;
            this._applicationName = applicationName;
        }

        public ActivityDetails(string activityId, IProductData productData, ISubscriptionData subcriptionData, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            ID = activityId;
            ProductData = productData;
            SubscriptionData = subcriptionData;
            this._dbName = dbName;
            this._serverName = serverName;
            this._userId = userId;
            this._password = password;
            this._useTrustedSecurity = useTrustedSecurity;
            this._applicationName = applicationName;
        }

        #endregion

        /// <summary>
        /// Each product gets the activity's connection details when they were supplied, and the
        /// plain constructor otherwise. The pool is handed to the product as it is at this moment.
        /// </summary>
        private IProduct GetProduct(string ProductId, string resourceGroupId, int quantity, ProductObjectPool pool)
        {
            return (_serverName == null) ?
                new Product(ProductId, resourceGroupId, quantity, pool) :
                new Product(ProductId, resourceGroupId, quantity, pool, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
        }

        /// <summary>
        /// Builds a new restriction object on every call, using the same connection rule as
        /// GetProduct. It stores the object in ProductRestrictionsData and also returns it.
        /// </summary>
        public ProductRestrictions GetProductRestriction(string productId)
        {
            return ProductRestrictionsData = (_serverName == null) ?
               new ProductRestrictions(productId) :
               new ProductRestrictions(productId, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
        }


        #region Member Methods
        public bool PopulateActivityDetails()
        {
            ResetParameters();
            SetInputParameter("@ActivityID", SqlDbType.NVarChar, ID);
            DataTable dataTable = ExecuteDataTable("GCUSP_GetActivityInfo", CommandType.StoredProcedure);

            if (dataTable == null)
            {
                return false;
            }
            else if (dataTable.Rows.Count <= 0)
            {
                return false;
            }
            else
            {
                // Only the first row is read; any further rows are ignored.
                ID = Convert.ToString(dataTable.Rows[0]["ActivityID"]);
                Description = Convert.ToString(dataTable.Rows[0]["Description"]);
                SecondLanguageDescription = Convert.ToString(dataTable.Rows[0]["SecondLanguageDescription"]);
                ActivityGroupID = Convert.ToString(dataTable.Rows[0]["ActivityGroupId"]);
                SiteID = Convert.ToString(dataTable.Rows[0]["SiteID"]);

                CalendarID = Convert.ToString(dataTable.Rows[0]["CalendarID"]);
                // Convert.ToInt32 throws InvalidCastException on a DBNull value and
                // FormatException on non-numeric text, and either makes the method return false.
                // The string properties above, and any numeric ones set before the failing column,
                // keep their new values.
                try
                {
                    StartFrequency = Convert.ToInt32(dataTable.Rows[0]["StartTimeFrequency"]);
                    Duration = Convert.ToInt32(dataTable.Rows[0]["Duration"]);
                    MinBookees = Convert.ToInt32(dataTable.Rows[0]["MinBookees"]);
                    MaxBookees = Convert.ToInt32(dataTable.Rows[0]["MaxBookees"]);
                    Type = (ActivityType)Convert.ToInt32(dataTable.Rows[0]["Type"]);
                    FreeSearch = Convert.ToInt32(dataTable.Rows[0]["FreeSearchPeriod"]);
                    HostMemberID = Convert.ToInt32(dataTable.Rows[0]["HostID"]);
                    PartyInd = Convert.ToBoolean(dataTable.Rows[0]["PartyInd"]);
                    // The order against Type does not matter, because the getter checks Type on
                    // each read.
                    ReservationTypeDetails = (ReservationType)Convert.ToInt32(dataTable.Rows[0]["BookAllSlotsInd"]);

                    // True only when the column's text form is exactly 1; any other text,
                    // including an empty value, gives false.
                    ChargeProductOnce = dataTable.Rows[0]["ChargeProductsOnceInd"].ToString() == "1";
                    ProduceOneSale = dataTable.Rows[0]["ProduceOneInvoiceInd"].ToString() == "1";
                    PaymentTypeInd = Convert.ToInt32(dataTable.Rows[0]["PaymentTypeInd"].ToString());

                    // SiteDesc may be absent from the result; in that case SiteDescription keeps
                    // whatever value it had.
                    if (dataTable.Rows[0].Table.Columns.Contains("SiteDesc"))
                    {
                        SiteDescription = Convert.ToString(dataTable.Rows[0]["SiteDesc"].ToString());
                    }
                }
                catch (FormatException)
                {
                    return false;
                }
                catch (InvalidCastException)
                {
                    return false;
                }

                return true;
            }
        }


        /// <summary>
        /// Rebuilds ProductsList with no filtering and always returns true. The pool starts null
        /// and is passed by reference through every call, so any pool assigned along the way is
        /// shared by the later products.
        /// </summary>
        public bool PopulateProducts()
        {
            ProductsList = new List<Product>();

            ProductObjectPool pool = null;
            // Resource products are looked up for the current local day of the week, taken from
            // DateTime.Now when the method is called.
            List<IProduct> tempResourceProductsCollection = GetActivityResourceProductsList(DateTime.Now.DayOfWeek, ref pool);

            foreach (Product retProduct in tempResourceProductsCollection)
            {
                retProduct.PopulateBasicProductDetails(ref pool, false);
                ProductsList.Add(retProduct);
            }

            // Priced products are appended after the resource products, so ProductsList keeps that
            // order.
            List<Product> tempProductCollection = GetActivityPricedProducts(ref pool);
            foreach (Product retProduct in tempProductCollection)
            {
                retProduct.PopulateBasicProductDetails(ref pool, false);
                ProductsList.Add(retProduct);
            }

            return true;
        }

        /// <summary>
        /// Gets the Price Infomation for all the Product
        /// </summary>
        public bool PopulateProducts(List<string> filteredResourceProducts)
        {
            // Starts with a null pool. Any pool assigned during loading stays local and is dropped
            // when this overload returns.
            ProductObjectPool pool = null;
            return PopulateProducts(filteredResourceProducts, ref pool);
        }

        /// <summary>
        /// Gets the Price Infomation for all the Product
        /// </summary>
        public bool PopulateProducts(List<string> filteredResourceProducts, ref ProductObjectPool pool)
        {
            // Replaces any previous list, so calling this again does not duplicate entries.
            ProductsList = new List<Product>();

            List<IProduct> tempResourceProductsCollection = GetActivityResourceProductsList(DateTime.Now.DayOfWeek, ref pool);

            // Collects the distinct resource groups, then marks each group that has exactly one
            // product with a non-null ProductID. The group names are compared case-insensitively.
            List<string> resources = tempResourceProductsCollection.Select(a => a.ResourceGroupID).Distinct().ToList();
            List<string> usedResources = new List<string>();
            int count = 0;
            foreach (string resourceGroup in resources)
            {
                count = tempResourceProductsCollection.Where(p => p.ProductID != null && p.ResourceGroupID.ToLower() == resourceGroup.ToLower()).Count();
                if (count == 1)
                {
                    usedResources.Add(resourceGroup);
                }
            }

            // Keeps a resource product when it has no group, when its group has a single product,
            // when it is named in a non-empty filter, or when there is no filter at all. For
            // example, with group G holding A and B, group H holding only C, and filter [A], the
            // kept products are A and C.
            foreach (Product retProduct in tempResourceProductsCollection)
            {
                if (string.IsNullOrEmpty(retProduct.ResourceGroupID))
                {
                    retProduct.PopulateBasicProductDetails(ref pool, true);
                    ProductsList.Add(retProduct);
                }
                else if (usedResources.Contains(retProduct.ResourceGroupID))
                {
                    retProduct.PopulateBasicProductDetails(ref pool, true);
                    ProductsList.Add(retProduct);
                }
                else if (filteredResourceProducts != null && filteredResourceProducts.Count > 0)
                {
                    if (filteredResourceProducts.Contains(retProduct.ProductID))
                    {
                        retProduct.PopulateBasicProductDetails(ref pool, true);
                        ProductsList.Add(retProduct);
                    }
                }
                else
                {
                    retProduct.PopulateBasicProductDetails(ref pool, true);
                    ProductsList.Add(retProduct);
                }


            }

            // Priced products are always added; filteredResourceProducts does not apply to them.
            List<Product> tempProductCollection = GetActivityPricedProducts(ref pool);

            foreach (Product retProduct in tempProductCollection)
            {

                retProduct.PopulateBasicProductDetails(ref pool, true);
                ProductsList.Add(retProduct);

            }

            return true;
        }

        /// <summary>
        /// Re-prices each given product for the member, the start date and the site. It returns new
        /// Product objects in the same order as the input.
        /// </summary>
        public List<Product> PopulateProducts(List<Product> givenProducts, DateTime selectedStartDate, Member memberDetails, bool isInfringe, string siteID)
        {
            List<Product> retVal = new List<Product>();

            //Determining which price level to be passe in to the get product price method..
            string memberPriceLevelId = memberDetails.PriceLevelId;

            // An infringement booking switches to the member's infringement price level. Otherwise
            // the normal price level is used.
            if (isInfringe)
            {
                memberPriceLevelId = memberDetails.InfringementPriceLevelID;
            }

            foreach (Product prod in givenProducts)
            {
                // A fresh Product built on ProductData serves only to call
                // GetProductDetailsOnOverride with the given product's ID and quantity. The
                // returned object is what goes into the result.
                Product tempProd = new Product(ProductData);
                retVal.Add(tempProd.GetProductDetailsOnOverride(prod.ProductID, prod.Quantity, memberPriceLevelId, selectedStartDate, memberDetails.MemberId, isInfringe, siteID));
            }
            return retVal;
        }

        public List<Product> PopulateProducts(List<Product> givenProducts, DateTime selectedStartDate, Member memberDetails, bool isInfringe, ProductObjectPool productObjectPool, string siteID)
        {
            List<Product> retVal = new List<Product>();
            //Determining which price level to be passe in to the get product price method..
            string memberPriceLevelId = memberDetails.PriceLevelId;

            if (isInfringe)
            {
                memberPriceLevelId = memberDetails.InfringementPriceLevelID;
            }

            foreach (Product prod in givenProducts)
            {
                Product tempProd = new Product(ProductData);
                var product = tempProd.GetProductDetailsOnOverride(prod.ProductID, prod.Quantity, memberPriceLevelId, selectedStartDate, memberDetails.MemberId, isInfringe, productObjectPool, siteID);
                // Only this overload copies ResourceGroupID from the input product onto the
                // re-priced one.
                product.ResourceGroupID = prod.ResourceGroupID;
                retVal.Add(product);
            }
            return retVal;
        }

        /// <summary>
        /// Returns false for a null or empty list, because returnvalue starts false. Otherwise it
        /// stops at the first disallowed product and returns true only if every product passes.
        /// </summary>
        public bool AreProductsAllowedOnRestriction(Member memberDetails, DateTime bookingDate, List<Product> productsList, out SlotDetailedStatus detailedStatus, bool isAnonymousMode = false)
        {
            detailedStatus = SlotDetailedStatus.NoStatus;
            bool returnvalue = false;
            if (productsList != null && productsList.Count > 0)
            {
                foreach (Product prod in productsList)
                {
                    ProductRestrictions productRestriction = null;
                    // A restriction already attached to the product is reused; only products
                    // without one trigger a new load.
                    productRestriction = prod.Restrictions ?? GetProductRestriction(prod.ProductID);

                    // detailedStatus is overwritten for each product. It therefore reports the
                    // last product checked, which is the failing one when the result is false.
                    returnvalue = productRestriction.IsProductAllowedOnRestriction(memberDetails, bookingDate, out detailedStatus, isAnonymousMode);
                    if (!returnvalue)
                    {
                        return returnvalue;
                    }
                }
            }
            return returnvalue;
        }

        /// <summary>
        /// Uses restrictions cached in the pool when it has them, and falls back to the list
        /// overload on ProductsList otherwise.
        /// </summary>
        public bool AreProductsAllowedOnRestriction(Member memberDetails, DateTime bookingDate, ProductObjectPool productObjectPool, out SlotDetailedStatus detailedStatus, bool isAnonymousMode = false)
        {
            detailedStatus = SlotDetailedStatus.NoStatus;

            bool returnVal;
            // Anonymous mode passes without any check, and detailedStatus stays NoStatus.
            if (isAnonymousMode)
            {
                returnVal = true;
                return returnVal;
            }
            // A missing pool or a missing restriction map sends the check to the list overload,
            // which returns false for an empty ProductsList.
            if (productObjectPool == null || productObjectPool.ProductRestrictions == null)
            {
                return this.AreProductsAllowedOnRestriction(memberDetails, bookingDate, this.ProductsList, out detailedStatus, isAnonymousMode);
            }
            else
            {
                // An unloaded or empty ProductsList fails here even though the pool has
                // restrictions.
                if (ProductsList == null || ProductsList.Count == 0)
                {
                    returnVal = false;
                    return returnVal;
                }

                if (productObjectPool.ProductRestrictions.Count > 0)
                {
                    // Selects the pool entries whose key equals a ProductID in ProductsList. These
                    // are checked with anonymous mode forced off. Products without an entry are
                    // not checked, and when nothing matches, or the map is empty, the method
                    // reaches the final return true.
                    IEnumerable<ProductRestrictions> productRestrictions = productObjectPool.ProductRestrictions.Where(c => ProductsList.Select(s => s.ProductID).Contains(c.Key)).Select(s => s.Value);
                    if (productRestrictions.Count() > 0)
                    {
                        foreach (ProductRestrictions prodRes in productRestrictions)
                        {
                            returnVal = prodRes.IsProductAllowedOnRestriction(memberDetails, bookingDate, out detailedStatus, false);
                            if (returnVal == false)
                            {
                                return returnVal;
                            }
                        }
                    }
                }
            }

            returnVal = true;
            return returnVal;
        }

        /// <summary>
        /// return a value indiacting whether the products associated with the activity are purchasable or not
        /// otherwise book only scenario
        /// </summary>
        /// <returns>True if all the products are purchasable</returns>
        public bool IsActivityPurchaseAllowed()
        {
            // An empty or unloaded ProductsList counts as not purchasable, so PopulateProducts has
            // to run before this.
            if (ProductsList == null || ProductsList.Count <= 0)
            {
                return false;
            }

            bool purchaseAllowed = true;

            // Stops at the first product that does not allow purchase.
            foreach (Product product in ProductsList)
            {
                if (!product.PurchaseAllowed)
                {
                    purchaseAllowed = false;
                    break;
                }
            }
            return purchaseAllowed;
        }

        /// <summary>
        /// Each result row becomes one product with quantity 1, built through GetProduct, so it
        /// carries the row's ResourceGroupID and the activity's connection details when they were
        /// supplied.
        /// </summary>
        private List<IProduct> GetActivityResourceProductsList(DayOfWeek dayOfWeek, ref ProductObjectPool pool)
        {
            ResetParameters();
            SetInputParameter("@ActivityID", SqlDbType.NVarChar, ID);
            // .NET numbers DayOfWeek with Sunday as 0, so adding 1 sends Sunday as 1 and Saturday
            // as 7.
            SetInputParameter("@DayOfWeek", SqlDbType.Int, (Int32)(dayOfWeek) + 1);

            DataTable dataTable = ExecuteDataTable("GCUSP_ResourceGroupConfigurationFromActivity", CommandType.StoredProcedure);

            List<IProduct> retProductCollection = new List<IProduct>();

            foreach (DataRow dr in dataTable.Rows)
            {
                //Create the bookable object accordingly
                IProduct tempProduct = GetProduct(Convert.ToString(dr["ID"]), Convert.ToString(dr["ResourceGroupID"]), 1, pool);

                retProductCollection.Add(tempProduct);
            }

            return retProductCollection;
        }

        public List<Product> GetActivityPricedProducts(ref ProductObjectPool pool)
        {
            ResetParameters();
            SetInputParameter("@ActivityID", SqlDbType.NVarChar, ID);

            DataTable dataTable = ExecuteDataTable("GCUSP_GetActivityPricedProducts", CommandType.StoredProcedure);

            List<Product> retProductCollection = new List<Product>();

            // Each row gives a product with an empty resource group and the row's Quantity. Unlike
            // GetProduct, this always uses the constructor without connection details.
            foreach (DataRow dr in dataTable.Rows)
            {
                //Create the bookable object accordingly
                Product tempProduct = new Product(Convert.ToString(dr["ProductID"]), string.Empty, Convert.ToInt32(dr["Quantity"]), pool);
                retProductCollection.Add(tempProduct);
            }

            return retProductCollection;
        }

        /// <summary>
        /// Calls a different procedure from GetActivityPricedProducts. Each product here is built
        /// from the ProductID alone, with quantity 1 and no pool.
        /// </summary>
        public List<Product> GetPricedProducts()
        {
            ResetParameters();
            SetInputParameter("@ActivityID", SqlDbType.NVarChar, ID);

            DataTable dataTable = ExecuteDataTable("GCUSP_GetPricedProducts", CommandType.StoredProcedure);
            
            List<Product> retProductCollection = new List<Product>();

            foreach (DataRow dr in dataTable.Rows)
            {
                //Create the bookable object accordingly
                Product tempProduct = new Product(Convert.ToString(dr["ProductID"]), 1);
                retProductCollection.Add(tempProduct);
            }

            return retProductCollection;
        }

        /// <summary>
        /// Returns the availability tables for the whole selected day. The tables are named
        /// BookingSheetTable and BookedSlots, plus Reservations for density activities.
        /// </summary>
        public DataSet GetActivityResourceSettings(int memberId, DateTime selectedDate, int bookingId = -1)
        {
            // Only the date part is used. A selectedDate at 15:30 still gives the range from that
            // day's 00:00:00 to 23:59:00, passed as text.
            string filterFromDate = selectedDate.ToString("yyyy-MM-dd") + " 00:00:00";
            string filterToDate = selectedDate.ToString("yyyy-MM-dd") + " 23:59:00";

            string procedureName = "GCUSP_ResourceAvailability";

            // Density activities use their own procedure. As the branch below shows, they also get
            // an extra Reservations table and send no @BookingID.
            if (ActivityResourceType.Density == this.ResourceType)
                procedureName = "GCUSP_ResourceAvailabilityForDensity";

            ResetParameters();

            SetInputParameter("@ActivityID", SqlDbType.NVarChar, ID);
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@DateTimeFrom", SqlDbType.DateTime, filterFromDate);
            SetInputParameter("@DateTimeTo", SqlDbType.DateTime, filterToDate);

            List<string> tableNames = new List<string>() { "BookingSheetTable", "BookedSlots" };

            if (ActivityResourceType.Density == this.ResourceType)
            {
                tableNames.Add("Reservations");
            }
            else
            {
                // bookingId defaults to -1 when the caller gives none.
                SetInputParameter("@BookingID", SqlDbType.Int, bookingId);
            }

            try
            {
                DataSet result = ExecuteDataSet(procedureName);
                // Tables are named by their position, so the order in which the procedure returns
                // its result sets must match tableNames.
                for (int i = 0; i < result.Tables.Count; i++)
                {
                    result.Tables[i].TableName = tableNames[i];
                }
                return result;
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown with throw; so callers still receive the
                // original exception and stack trace.
                AppException.LogError("Error in GetActivityResourceSettings", ex);
                throw;
            }
        }

        /// <summary>
        /// Uses the injected SubscriptionData when it is set, and a default Subscription otherwise.
        /// The lookup uses the activityId argument rather than this object's ID.
        /// </summary>
        public Transport.SubscriptionDetails GetActivityUsedSubscription(int memberId, string activityId, DateTime bookingDateTime)
        {
            Subscription usedSubscription = null;
            if (this.SubscriptionData == null)
                usedSubscription = new Subscription();
            else
                usedSubscription = new Subscription(this.SubscriptionData);
            return usedSubscription.GetActivityUsedSubscription(memberId, activityId, bookingDateTime);
        }


        #endregion

        /// <summary>
        /// Passed to each Product created by the override PopulateProducts overloads.
        /// </summary>
        public IProductData ProductData { get; set; }

        public IProduct Product { get; set; }

        /// <summary>
        /// Read by GetActivityUsedSubscription to choose how the Subscription is built.
        /// </summary>
        public ISubscriptionData SubscriptionData { get; set; }


        /// <summary>
        /// Groups the reader's rows into resource product groups. A new group starts each time
        /// GroupId differs from the previous row's. For example, rows G1/A, G1/B, G2/C give two
        /// groups, [A, B] and [C]. Rows for one group must therefore arrive together, or that group
        /// appears more than once.
        /// </summary>
        public IList<MeldaRen.Core.Business.ResourceProductGroup> GetResourceGroups()
        {
            ResetParameters();
            SetInputParameter("ActivityId", SqlDbType.NVarChar, this.ID);

            System.Data.SqlClient.SqlDataReader dr = ExecuteStoredProc("GCUSP_GetActivityResourceProductGroups");
            List<MeldaRen.Core.Business.ResourceProductGroup> retVal = new List<MeldaRen.Core.Business.ResourceProductGroup>();
            string prevID = null;
            while (dr.Read())
            {
                // This local ID hides the ID property inside the loop. The activity ID is read
                // through this.ID before the loop starts.
                string ID = Convert.ToString(dr["GroupId"]);

                if (ID != prevID)
                {
                    retVal.Add(new MeldaRen.Core.Business.ResourceProductGroup
                    {
                        ID = ID,
                        Products = new List<MeldaRen.Core.Business.ProductName>()
                    });
                }

                // Every row adds its product to the last group, which is the one just created or
                // the one continued from the previous row.
                retVal.Last().Products.Add(new MeldaRen.Core.Business.ProductName()
                {
                    ID = Convert.ToString(dr["ID"]),
                    Description = Convert.ToString(dr["Description"]),
                    SecondLanguageDesciption = Convert.ToString(dr["SecondLanguageDescription"]),
                });

                prevID = ID;
            }

            // Closes the reader once all rows are consumed.
            dr.Close();

            return retVal;
        }
    }
}
