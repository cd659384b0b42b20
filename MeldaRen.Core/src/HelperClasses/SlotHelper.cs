/*
 * Builds the list of bookable slots for a set of activities over a date range, for a member or,
 * with member id 0, a non-member. GetSlots first validates the activity ids. It can then fan out
 * once per site, or check the entry point and run a staged pipeline keyed by a fresh Guid:
 * register the activities, fetch product time bands with prices, group them per product, and
 * attach gender and subscription restrictions, subscription time bands and price level override
 * prices. It then copies these onto the activity details and passes them, with the booked slots
 * and density limits, to SlotWorkHelper. The Guid-keyed staging data is cleared in a finally
 * block. All database work goes through one lazily created SlotDatabaseHelper, and which
 * constructor was used decides how that helper is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Buisness.EntryPoint;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Booking;
using MeldaRen.Core.Data;
using MeldaRen.Core.Errors;
using Products = MeldaRen.Core.Data.Products;
using Activities = MeldaRen.Core.Data.Activities;
using Members = MeldaRen.Core.Data.Members;
using EntryPoints = MeldaRen.Core.Buisness.EntryPoint.EntryPoints;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Stateful per instance: the cached SlotDatabaseHelper and the data objects are reused by
    /// every call made on the same SlotHelper.
    /// </summary>
    public class SlotHelper: ISlotHelper
    {
        /// <summary>
        /// Connection settings, filled only by the settings-based constructor; a null _serverName
        /// is what tells GetSlotDatabaseHelper to build its helper without connection details.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;
        /// <summary>
        /// Created on the first database call and reused afterwards, so every query in one GetSlots
        /// run shares the same helper.
        /// </summary>
        private SlotDatabaseHelper _slotDatabaseHelper;

        /// <summary>
        /// Data-access objects handed to SlotDatabaseHelper when it is first built; they are not
        /// queried directly in this class.
        /// </summary>
        private IProductData ProductData { get; set; }
        private IActivityData ActivityData { get; set; }
        private ISubscriptionData SubscriptionData { get; set; }
        private IMembersData MemberData { get; set; }


        /// <summary>
        /// Injection constructor: the connection fields stay null, so the cached helper is created
        /// through its overload that takes only the four data objects.
        /// </summary>
        public SlotHelper(IProductData productData,IActivityData activityData, ISubscriptionData subscriptionData,IMembersData memberData)
        {
            ProductData = productData;
            ActivityData = activityData;
            SubscriptionData = subscriptionData;
            MemberData = memberData;
        }

        /// <summary>
        /// Builds all four data objects from the same connection settings and also keeps the
        /// settings, so the cached helper receives both the objects and the connection details.
        /// </summary>
        public SlotHelper(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;

            ProductData = new Products(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
            ActivityData = new Activities(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
            SubscriptionData = new Subscriptions(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
            MemberData = new Members(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
        }

        /// <summary>
        /// The arguments matter only on the first call; once _slotDatabaseHelper is set, later
        /// calls return the cached instance whatever they pass.
        /// </summary>
        private SlotDatabaseHelper GetSlotDatabaseHelper(IProductData productData, IActivityData activityData, ISubscriptionData subscriptionData, IMembersData memberData)
        {
            return _slotDatabaseHelper ?? (_slotDatabaseHelper = _serverName == null
                                                                ? new SlotDatabaseHelper(productData, activityData, subscriptionData, memberData )
                                                                : new SlotDatabaseHelper(productData, activityData, subscriptionData, memberData,_dbName,_serverName,_userId,_password,_useTrustedSecurity,_applicationName));
        }
        /// <summary>
        /// memberId 0 means a non-member request. With produceResultsPerSite true and a non-null
        /// dictionary, each key is used as a site group id and its value as the entry point id, and
        /// the per-site results are concatenated. Example: {"A":"E1","B":"E2"} gives two recursive
        /// calls and a list of A's slots followed by B's.
        /// </summary>
        public List<Slot> GetSlots(string siteGroupId, string[] activityIds, DateTime dateFrom, DateTime dateTo, int memberId, string entryPointId, Dictionary<string, string> entryPointIdsPerSite, bool produceResultsPerSite, int? futureDaysVisible = null, int? bookingCutOffPeriod = null, CutOffType? cutOffType = null, MeldaRen.Core.Constants.ApplicationFacingType facingType = MeldaRen.Core.Constants.ApplicationFacingType.MemberFacing, bool infringeOnUnpaidSalesInBasket = true, string nonMemberPriceLevelId = null, bool isAnonymousModeOn = false, ProductObjectPool pool = null)
        {
            // Runs before any other work, so a bad or unknown activity id throws an
            // ArgumentException carrying ActivityId and ErrorCode in its Data; per-site recursion
            // repeats this check for every site.
            ActivityIDValid(activityIds);

            // Built even for memberId 0, because its PriceLevelId becomes the default non-member
            // price level below and the object is passed on to the slot builder.
            Member member = new Member(memberId);
            List<Slot> slots = new List<Slot>();

            if (produceResultsPerSite && entryPointIdsPerSite!=null)
            {
                foreach (var entryPoint in entryPointIdsPerSite)
                {
                    // Passing a null dictionary and false makes each recursive call take the
                    // single-site branch, so recursion is only one level deep.
                    List<Slot> currentSlots = GetSlots(entryPoint.Key, activityIds, dateFrom, dateTo, memberId, entryPoint.Value, null, false, futureDaysVisible, bookingCutOffPeriod, cutOffType, facingType, infringeOnUnpaidSalesInBasket, nonMemberPriceLevelId, isAnonymousModeOn, pool);
                    slots.AddRange(currentSlots);
                }
            }
            else
            {
                
            if (IsValidEntryPointId(entryPointId, siteGroupId))
            {
                //check if user is permited to access entry point
                List<EntryPointAvailabilityDateRange> entryPointAvailability = GetEntryPointAvailability(dateFrom, dateTo, memberId, entryPointId, facingType,infringeOnUnpaidSalesInBasket);

                // Both start as true because the short-circuit for memberId 0 skips the out
                // assignment in ExistsOnePermittedEntry, and the flags must still hold values.
                bool canAllow = true;
                bool canInfringe = true;

                // For a member whose entry point yields neither AllowEntry nor ChargeInfringment,
                // the whole pipeline is skipped and an empty list is returned without an
                // exception.
                if (memberId == 0 //should not call ExistsOnePermittedEntry when the qury is for slot availability for a NONMamber
                    || ExistsOnePermittedEntry(entryPointAvailability, out canAllow, out canInfringe))
                {
                    if (memberId == 0)
                    {
                        canAllow = true;
                        // Infringement pricing is switched off for non-members, so member-specific
                        // override prices are not fetched and non-member price level prices are
                        // used instead.
                        canInfringe = false;//as products (may be in opened timebands) related to PLO(subscriptions/plos) related to particular member need to be checked for that memeber, thats why we dont want to fetch Members PLO price here but NONMember(NMPL) related PLOs prices instead

                        if (nonMemberPriceLevelId == null)
                        {
                            // A caller-supplied non-member price level wins; only when none is
                            // given does the Member built from id 0 supply one.
                            nonMemberPriceLevelId = member.PriceLevelId;
                        }
                    }


                    // Anonymous mode clears the non-member price level even when one was passed in
                    // or defaulted just above.
                    if (isAnonymousModeOn)
                    {
                        nonMemberPriceLevelId = null;
                    }

                    // Keys this call's staging data in the database; every later query in the
                    // pipeline receives it, and the finally block removes it, so concurrent calls
                    // do not see each other's activity sets.
                    Guid activitySetIdentifier = Guid.NewGuid();

                    // The product, activity detail and booked slot queries receive only the Guid
                    // and not the activity ids, so GetActivities has to run first to register the
                    // ids under it.
                    try
                    {
                        //call routine GetActivities
                        GetActivities(activityIds, activitySetIdentifier);

                        //call GetProductsWithPrices
                        List<ProductWithTimeBand> productsWithTimeBand = GetProductsWithPrices(activitySetIdentifier, dateFrom, dateTo, memberId, canAllow, canInfringe, nonMemberPriceLevelId, member.PriceLevelId, member.InfringementPriceLevelID);
                        // Turns one row per product and time band into one ProductWithPrice per
                        // product, holding parallel lists of time bands and prices.
                        List<ProductWithPrice> products = FillProductWithPrice(productsWithTimeBand);

                        

                        // Restrictions are loaded for members and for staff-facing requests; a
                        // member-facing non-member request leaves the products with their default
                        // restriction values.
                        if (memberId != 0 || facingType == ApplicationFacingType.StaffFacing)
                        {
                            SetGenderAndSubRestrictionOnProduct(products,pool);
                        }
            
                        // Subscriptions and price level overrides depend on a real member, so this
                        // whole block is skipped for memberId 0.
                        if (memberId != 0)
                        {
                            //get information about subscription
                            //get price level overrides
                            var validSubsForMembers = GetValidSubscriptionsByMemeberId(memberId);

                            // Comma-joined subscription type ids, e.g. types "GOLD" and "SWIM"
                            // give "GOLD,SWIM"; duplicate types are not removed.
                            string subTypeIds = string.Join(",",
                                                            validSubsForMembers.Select(e => e.SubscriptionType).ToArray());

                            // Empty when the member has no valid subscriptions, which avoids a
                            // time band query with no ids.
                            if (!string.IsNullOrEmpty(subTypeIds))
                            {
                                var subTimeBands = GetSubscriptionsTimeBands(subTypeIds, dateFrom, dateTo);

                                foreach (var subsForMember in validSubsForMembers)
                                {
                                    string subTypeId = subsForMember.SubscriptionType;
                                    // Bands are matched by exact subscription type id; a
                                    // subscription with no matching band keeps whatever
                                    // SubscriptionTimeBands value it already had.
                                    var timeBandsForSubType = subTimeBands.Where(e => e.SubTypeId == subTypeId).ToList();

                                    if (timeBandsForSubType != null && timeBandsForSubType.Count() > 0)
                                    {
                                        subsForMember.SubscriptionTimeBands = timeBandsForSubType;
                                    }

                                }

                            }

                            // Every product receives the same list instance, so a change to one
                            // product's ValidSubscriptionsForMembers is seen by all of them.
                            foreach (ProductWithPrice product in products)
                            {
                                product.ValidSubscriptionsForMembers = validSubsForMembers;
                            }

                            // Without valid subscriptions ListOfPriceLevelOverides stays unset, so
                            // the PLO pricing step below adds no prices.
                            if (validSubsForMembers.Count > 0)
                            {
                                SetPriceLevelOverrideSubscriptionsOnProduct(products);
                            }

                            // Has to follow the two steps above, because it reads each product's
                            // ValidSubscriptionsForMembers and ListOfPriceLevelOverides to decide
                            // which override prices to fetch.
                            SetPricesOfProductsWithRespectToPLOPriceLevelId(memberId, dateFrom, dateTo, activitySetIdentifier, canAllow, canInfringe, productsWithTimeBand, products);
                        }

                        // Activity details carry their own product objects, both mandatory
                        // products and product groups, which are still unpriced at this point.
                        List<ActivityProductDetails> activityDetailsList = GetActivityDetailsList(activitySetIdentifier, dateFrom, dateTo);
                        
                        #region " Method can be used where we have the list of products under the specified date range and We need to set the properties of the ActivityProductDetails "
                        // Copies prices, time bands and restrictions from the priced products onto
                        // the matching product objects inside each activity detail.
                        SetPropertiesInActivityProductDetails(products, activityDetailsList);
                        #endregion

                        SetActivityRestrictionAndAdvanceBookingPeriod(activityIds, activityDetailsList);

                        // get booked slots
                        DataTable densityLimits;
                        // Besides the booked slots, the same query returns the density limits
                        // through the out parameter, and both go to the slot builder.
                        List<Slot> bookedSlots = GetNotAvailableSlots(activitySetIdentifier, dateFrom, dateTo, memberId, out densityLimits);

                        // Final slot generation is delegated; cut-off, visibility, facing type and
                        // infringement settings all pass through unchanged.
                        List<Slot> allSlots = GetAllSlots(activityDetailsList, dateFrom, dateTo, member, bookedSlots, futureDaysVisible, bookingCutOffPeriod, cutOffType, facingType, canInfringe, nonMemberPriceLevelId, densityLimits, isAnonymousModeOn);

                        slots.AddRange(allSlots);

                    }
                    catch (Exception ex)
                    {
                        // Logs and rethrows with the original stack trace; the finally block still
                        // runs, so the staging data is cleared on failure too.
                        AppException.LogError("Error in GetSlots", ex);
                        throw;
                    }
                    finally
                    {
                        // Runs on success and on failure alike, removing the staging data keyed by
                        // this call's Guid.
                        ClearDatabase(activitySetIdentifier);
                    }
                }
                
            }
            else
            {
                throw new ArgumentException(string.Format("Please specify a valid entry point id. Value specified: {0} for site groupid: {1}", entryPointId, siteGroupId));
            }

            } // if(produceResultsPerSite && entryPointIdsPerSite!=null)

            return slots;
        }

        /// <summary>
        /// Appends override-based prices after each product's base prices, matched by ProductId.
        /// Example: product P has a base price of 10 for a band, and an override row for P prices
        /// it at 8; P.Prices then holds both entries, each with its own PriceLevelId.
        /// </summary>
        private void SetPricesOfProductsWithRespectToPLOPriceLevelId(int memberId, DateTime dateFrom, DateTime dateTo, Guid activitySetIdentifier, bool canAllow, bool canInfringe, List<ProductWithTimeBand> productsWithTimeBand, List<ProductWithPrice> products)
        {
            // Rows for every matching override across the whole activity set; the loop below keeps
            // only the rows for each product.
            List<ProductWithTimeBand> pricesForPloBaseProds = GetPriceForPLO(products, productsWithTimeBand, activitySetIdentifier, dateFrom, dateTo, memberId, canAllow, canInfringe);

            if (pricesForPloBaseProds != null)
            {
                foreach (var product in products)
                {
                    // Gathers all override rows for this product, which can be several time bands
                    // and several price levels.
                    var pbasedPricesForThisProdouct = pricesForPloBaseProds.FindAll(e => e.ProductId == product.Id).ToList();
                    if (pbasedPricesForThisProdouct != null)
                    {
                        var x = pbasedPricesForThisProdouct.Select(e => new PriceWithTime()
                        {
                            From = e.DateFrom,
                            Price = e.Price,
                            PriceLevelId = e.PriceLevelId,
                            PurchaseAllowed = e.IsPurchaseAllowed,
                            To = e.DateTo
                        }).ToList();

                        if (x != null)
                        {
                            product.Prices.AddRange(x);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each retail product, every override whose SubTypeId matches one of the member's
        /// valid subscription types, compared case-insensitively via ToUpperIgnoreNull, triggers
        /// one query. That query prices the whole activity set at the override's price level, and
        /// the caller then filters the rows by ProductId. Products without override lists or
        /// subscriptions add nothing, and the result is an empty list rather than null.
        /// </summary>
        private List<ProductWithTimeBand> GetPriceForPLO(List<ProductWithPrice> products, List<ProductWithTimeBand> productsWithTimeBand, Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo, int memberId, bool canAllow, bool canInfringe)
        {
            var retailProducts = products.FindAll(x => x.Type == ProductType.Retail); // Iterate through all Retail products
            var plOInfo = new List<ProductWithTimeBand>();

            foreach (var retailProd in retailProducts)
            {
                if (retailProd.ListOfPriceLevelOverides != null)
                {
                    foreach (var plo in retailProd.ListOfPriceLevelOverides)  // and iterate their PLO info (contains subscription type)
                    {
                        if (retailProd.ValidSubscriptionsForMembers != null && retailProd.ValidSubscriptionsForMembers.Where(s => s.SubscriptionType.ToUpperIgnoreNull() == plo.SubTypeId.ToUpperIgnoreNull()).Count() > 0)
                        {
                            plOInfo.AddRange(GetProductsWithPricesForPLO(activitySetIdentifier, dateFrom, dateTo, plo.PriceLevelId, memberId, canAllow, canInfringe));
                        }
                    }
                }
            }

            return plOInfo;
        }

        /// <summary>
        /// Only retail products get overrides. A single lookup fetches overrides for all their ids,
        /// and each product then gets its own subset, an empty list when none match, because
        /// FindAll never returns null.
        /// </summary>
        private void SetPriceLevelOverrideSubscriptionsOnProduct(List<ProductWithPrice> products)
        {

            var retailProducts = products.FindAll(x => x.Type == ProductType.Retail);

            string[] ids = retailProducts.Select(x=>x.Id).ToList().ToArray();

            List<PriceLevelOverride> plOInfo = GetPLOInfoByProductIds(ids);
            
            foreach(var prod in retailProducts)
            {
                // Copied into a local before the lambda, so each FindAll filters by this product's
                // id.
                string prodId = prod.Id;
                prod.ListOfPriceLevelOverides = plOInfo.FindAll(x => x.ProductId == prodId);
            }

        }

        /// <summary>
        /// Restrictions are fetched once for all activity ids, joined by commas. Advance booking
        /// periods are cached per site for the length of this call, e.g. three details at site S1
        /// and one at S2 cost two lookups. A detail without a SiteId gets a period of 0.
        /// </summary>
        private void SetActivityRestrictionAndAdvanceBookingPeriod(string[] activityIds, List<ActivityProductDetails> activityDetailsList)
        {
            Dictionary<string, int> siteBookingVisibilityCache = new Dictionary<string, int>();
            var activityRestrictions = GetActivityRestrictions(string.Join(",", activityIds));

            if (activityDetailsList != null)
            {
                foreach (ActivityProductDetails activityDetail in activityDetailsList)
                {

                    // Each activity detail keeps only the restrictions whose ActivityID equals its
                    // own Id.
                    activityDetail.ActivityRestrictions = activityRestrictions.Where(e => e.ActivityID == activityDetail.Id).ToList() != null ? activityRestrictions.Where(e => e.ActivityID == activityDetail.Id).ToList() : null;

                    if (string.IsNullOrEmpty(activityDetail.SiteId))
                    {
                        activityDetail.AdvanceBookingPeriod = 0;

                    }
                    else
                    {

                        if (!siteBookingVisibilityCache.ContainsKey(activityDetail.SiteId))
                        {
                            siteBookingVisibilityCache.Add(activityDetail.SiteId, GetActivityAdvanceBookingPeriod(activityDetail.SiteId));
                        }
                        activityDetail.AdvanceBookingPeriod = siteBookingVisibilityCache[activityDetail.SiteId];
                    }
                }
            }

        }

        /// <summary>
        /// Returns one row per restriction entry for the product; the caller reads the gender from
        /// the first row and subscription types from all rows.
        /// </summary>
        private DataTable GetProductRestrictions(string productId)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);

            return slotDatabaseHelper.GetProductRestrictions(productId);
        }

        /// <summary>
        /// Each product is resolved from the pool's ProductRestrictions first. On a miss it is
        /// loaded from the database and then stored in the pool, so later calls sharing the pool
        /// skip that query.
        /// </summary>
        private void SetGenderAndSubRestrictionOnProduct(List<ProductWithPrice> products, ProductObjectPool pool) //here we need gender based restriction info from db
        {
            foreach (ProductWithPrice product in products)
            {
                if (pool != null && pool.ProductRestrictions != null && pool.ProductRestrictions.ContainsKey(product.Id))
                {
                    // The pool stores a GenderType, which is mapped to RestrictGender through its
                    // byte value, so the two enums are matched by number.
                    product.RestrictGender = (MeldaRen.Core.Constants.RestrictGender)Convert.ToByte(pool.ProductRestrictions[product.Id].RestrictedGender);
                    product.SubscriptionRestrictionList = pool.ProductRestrictions[product.Id].SubsRestrictionList;
                }
                else
                {
                    DataTable productRestrictions = GetProductRestrictions(product.Id);
                    // With no rows, the product's restriction fields are left as they were, and
                    // those values are what get cached in the pool below.
                    if (productRestrictions.Rows.Count > 0)
                    {

                        // The gender comes from the first row only; a missing column or DBNull
                        // falls back to RestrictGender.All.
                        product.RestrictGender = productRestrictions.Rows[0].Table.Columns.Contains("RestrictGender") && !productRestrictions.Rows[0].IsNull("RestrictGender") && productRestrictions.Rows[0]["RestrictGender"] != DBNull.Value ? (MeldaRen.Core.Constants.RestrictGender)Convert.ToByte(productRestrictions.Rows[0]["RestrictGender"]) : MeldaRen.Core.Constants.RestrictGender.All;
                        product.SubscriptionRestrictionList = new List<string>();
                        foreach (DataRow productRestrictionsRow in productRestrictions.Rows)
                        {
                            // Rows with a missing, null or empty SubscriptionTypeID are skipped,
                            // so the list holds only real subscription type ids.
                            string subscriptionTypeID = productRestrictionsRow.Table.Columns.Contains("SubscriptionTypeID") && !productRestrictionsRow.IsNull("SubscriptionTypeID") && productRestrictionsRow["SubscriptionTypeID"] != DBNull.Value ? Convert.ToString(productRestrictionsRow["SubscriptionTypeID"]) : string.Empty;
                            if (!string.IsNullOrEmpty(subscriptionTypeID))
                            {
                                product.SubscriptionRestrictionList.Add(subscriptionTypeID);
                            }
                        }
                    }

                    // Only added when the pool has a dictionary and no entry yet, so a product id
                    // seen twice is never added twice.
                    if (pool != null && pool.ProductRestrictions != null && !pool.ProductRestrictions.ContainsKey(product.Id))
                    {
                        pool.ProductRestrictions.Add(product.Id, new ProductRestrictions(product.Id) { RestrictedGender = (Constants.GenderType)Convert.ToByte(product.RestrictGender), SubsRestrictionList = product.SubscriptionRestrictionList });
                    }

                }//if..else ends
            }
        }

        /// <summary>
        /// Groups rows by ProductId, keeping the order in which each id first appears. Each row
        /// becomes one TimeBand and one PriceWithTime with the same from and to. Example: rows P1
        /// 08–12 at 5 and P1 12–18 at 7 give a P1 with two bands and two prices, index-aligned. Id,
        /// description and group come from the first row.
        /// </summary>
        private List<ProductWithPrice> FillProductWithPrice(List<ProductWithTimeBand> productsWithTimeBand)
        {
            //now group all timeBands and produce a propper list of productWithPrice
            List<ProductWithPrice> productsWithPrice = new List<ProductWithPrice>();

            //district product
            var differentProductsIds = productsWithTimeBand.Select(e => e.ProductId).Distinct();
            foreach (string id in differentProductsIds)
            {
                //extract all timeBands for current product
                List<ProductWithTimeBand> timeBandsForCurrentProduct = productsWithTimeBand.Where(e => e.ProductId == id).ToList();
                ProductWithPrice productWithPriceItem = new ProductWithPrice();
                productWithPriceItem.TimeBands = new List<TimeBand>();
                productWithPriceItem.Prices = new List<PriceWithTime>();
                
              


                if (timeBandsForCurrentProduct != null && timeBandsForCurrentProduct.Count>0)
                {
                    productWithPriceItem.Id = timeBandsForCurrentProduct[0].ProductId;
                    productWithPriceItem.Description = timeBandsForCurrentProduct[0].ProductDescription;
                    productWithPriceItem.GroupId = timeBandsForCurrentProduct[0].GroupId;
                }

                //for current product fill the timebands and prices
                foreach (var timeBandItem in timeBandsForCurrentProduct)
                {
                    TimeBand timeBand = new TimeBand();
                    timeBand.DateFrom = timeBandItem.DateFrom;
                    timeBand.DateTo = timeBandItem.DateTo;
                    timeBand.TimeBandId = timeBandItem.TimeBandId;
                    // A row marked IsRestrictEntry produces a band with AllowEntry false.
                    timeBand.AllowEntry = !timeBandItem.IsRestrictEntry;

                    productWithPriceItem.TimeBands.Add(timeBand);

                    PriceWithTime price = new PriceWithTime();
                    price.From = timeBandItem.DateFrom;
                    price.To = timeBandItem.DateTo;
                    price.PurchaseAllowed = timeBandItem.IsPurchaseAllowed;
                    price.Price = timeBandItem.Price;
                    price.PriceLevelId = timeBandItem.PriceLevelId;
                    price.GroupId = timeBandItem.GroupId;

                    productWithPriceItem.Prices.Add(price);
                }

                productsWithPrice.Add(productWithPriceItem);
            }

            return productsWithPrice;
        }

        /// <summary>
        /// Matches by Id and assigns references, so the detail's product objects share the
        /// TimeBands, Prices and restriction lists of the priced products rather than copies.
        /// Products missing from the priced list keep their existing values. MandatoryProducts and
        /// ProductGroups are iterated without null checks, so they must be non-null, while null
        /// groups inside ProductGroups are skipped.
        /// </summary>
        private void SetPropertiesInActivityProductDetails(List<ProductWithPrice> products, List<ActivityProductDetails> activityDetailsList)
        {
            if (activityDetailsList != null)
            {
                foreach (ActivityProductDetails item in activityDetailsList)
                {
                    foreach (var mandatoryProduct in item.MandatoryProducts)
                    {
                        var matchedProd = products.Where(p => p.Id == mandatoryProduct.Id).FirstOrDefault();
                        if (matchedProd != null)
                        {
                            mandatoryProduct.TimeBands = matchedProd.TimeBands;
                            mandatoryProduct.Prices = matchedProd.Prices;
                            mandatoryProduct.RestrictGender = matchedProd.RestrictGender;
                            mandatoryProduct.SubscriptionRestrictionList = matchedProd.SubscriptionRestrictionList;
                            mandatoryProduct.ValidSubscriptionsForMembers = matchedProd.ValidSubscriptionsForMembers;
                            mandatoryProduct.ListOfPriceLevelOverides = matchedProd.ListOfPriceLevelOverides;
                            mandatoryProduct.GroupId = matchedProd.GroupId;
                        }
                    }

                    foreach (var productGroup in item.ProductGroups)
                    {
                        if (productGroup != null)
                        {
                            foreach (ProductWithPrice productWithPrice in productGroup)
                            {
                                var matchedProd = products.Where(p => p.Id == productWithPrice.Id).FirstOrDefault();

                                if (matchedProd != null)
                                {
                                    productWithPrice.TimeBands = matchedProd.TimeBands;
                                    productWithPrice.Prices = matchedProd.Prices;
                                    productWithPrice.RestrictGender = matchedProd.RestrictGender;
                                    productWithPrice.SubscriptionRestrictionList = matchedProd.SubscriptionRestrictionList;
                                    productWithPrice.ValidSubscriptionsForMembers = matchedProd.ValidSubscriptionsForMembers;
                                    productWithPrice.ListOfPriceLevelOverides = matchedProd.ListOfPriceLevelOverides;
                                    productWithPrice.GroupId = matchedProd.GroupId;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any exception here is caught and dropped, so a cleanup failure in GetSlots' finally
        /// block cannot replace the exception already being rethrown.
        /// </summary>
        private void ClearDatabase(Guid activitySetIdentifier)
        {
            try
            {
                SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);
                slotDatabaseHelper.ClearDatabase(activitySetIdentifier);
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// A new SlotWorkHelper per call; it receives all prepared data and returns the final slot
        /// list.
        /// </summary>
        private List<Slot> GetAllSlots(List<ActivityProductDetails> activityDetailsList, DateTime dateFrom, DateTime dateTo, MeldaRen.Core.Buisness.Member member, List<Slot> bookedSlots, int? futureDaysVisible, int? bookingCutOffPeriod, CutOffType? cutOffType, ApplicationFacingType facingType, bool canInfringe, string nonMemberPriceLevelId, DataTable densityLimits, bool isAnonymousModeOn=false)
        {
            SlotWorkHelper helper = new SlotWorkHelper();
            return helper.GetAllSlots(activityDetailsList, dateFrom, dateTo, member, bookedSlots, futureDaysVisible, bookingCutOffPeriod, cutOffType, facingType, canInfringe, nonMemberPriceLevelId, densityLimits,isAnonymousModeOn);
        }

        /// <summary>
        /// Booked slots plus density limits for the activity set, read by the Guid that
        /// GetActivities registered.
        /// </summary>
        private List<Slot> GetNotAvailableSlots(Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo, int memberId, out DataTable densityLimits)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);

            return slotDatabaseHelper.GetNotAvailableSlots(activitySetIdentifier, dateFrom, dateTo, memberId, out densityLimits);
        }


        /// <summary>
        /// Loads the activities registered under the Guid together with their mandatory products
        /// and product groups for the date range.
        /// </summary>
        private List<ActivityProductDetails> GetActivityDetailsList(Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);

            return slotDatabaseHelper.GetActivityDetailsList(activitySetIdentifier, dateFrom, dateTo);
        }

        private List<SubscriptionValidity> GetSubscriptionsForPlo(int memberId, DateTime dateFrom, DateTime dateTo, bool canAllow, out List<PriceLevelOverride> priceLevelOverrides)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);

            return slotDatabaseHelper.GetSubscriptionsForPlo(memberId, dateFrom, dateTo, canAllow, out priceLevelOverrides);
        }

        private List<PriceLevelOverride> GetPLOInfoByProductId(string productId)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);

            return slotDatabaseHelper.GetPLOInfoByProductId(productId);
        }


        /// <summary>
        /// Batched variant: one database call for all product ids instead of one per product.
        /// </summary>
        private List<PriceLevelOverride> GetPLOInfoByProductIds(string [] productIds)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);

            return slotDatabaseHelper.GetPLOInfoByProductId(productIds);
        }

        /// <summary>
        /// Both the non-member price level and the member's normal and infringement price levels go
        /// to the query; canAllow and canInfringe go with them.
        /// </summary>
        private List<ProductWithTimeBand> GetProductsWithPrices(Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo, int memberId, bool canAllow, bool canInfringe, string nonMemberPriceLevelId, string memberPriceLevel, string memberInfringementPriceLevel)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);

            return slotDatabaseHelper.GetProductsWithPrices(activitySetIdentifier, dateFrom, dateTo, memberId, canAllow, canInfringe, nonMemberPriceLevelId, memberPriceLevel, memberInfringementPriceLevel);
        }

        /// <summary>
        /// Same query as GetProductsWithPrices, but priced at the given override price level.
        /// </summary>
        private List<ProductWithTimeBand> GetProductsWithPricesForPLO(Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo, string ploId, int memberId, bool canAllow, bool canInfringe)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);

            return slotDatabaseHelper.GetProductsWithPricesForPLO(activitySetIdentifier, dateFrom, dateTo, ploId, memberId, canAllow, canInfringe);
        }

        /// <summary>
        /// Registers the activity ids in the database under the Guid; it has to run before the
        /// queries that read by that identifier.
        /// </summary>
        private void GetActivities(string[] activityIds, Guid activitySetIdentifier)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);
            slotDatabaseHelper.GetActivities(activityIds, activitySetIdentifier);
        }



        /// <summary>
        /// Scans every range and sets each flag on its own, returning true if either is set.
        /// Example: ranges [DenyEntry, ChargeInfringment] give canAllow false, canInfringe true and
        /// a result of true. An empty list returns false with both flags false.
        /// </summary>
        private bool ExistsOnePermittedEntry(List<EntryPointAvailabilityDateRange> entryPointAvailability, out bool canAllow, out bool canInfringe)
        {
            canAllow = false;
            canInfringe = false;
            foreach (EntryPointAvailabilityDateRange entryPointAvailabilityItem in entryPointAvailability)
            {
                if (entryPointAvailabilityItem.EntrypointResponse == EntrypointResponse.AllowEntry)
                {
                    canAllow = true;
                }
                if (entryPointAvailabilityItem.EntrypointResponse == EntrypointResponse.ChargeInfringment)
                {
                    canInfringe = true;
                }
            }
            return canInfringe || canAllow;
        }




        private bool IsValidEntryPointId(string entryPointId, string siteGroupId)
        {
            return true;

        }

        /// <summary>
        /// The ids arrive as one comma-separated string, built in GetSlots from the member's
        /// subscription types.
        /// </summary>
        private List<SubscriptionTimeBand> GetSubscriptionsTimeBands(string subTypeIdsCsv,DateTime dateFrom,DateTime dateTo)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);

            return slotDatabaseHelper.GetSubscriptionsTimeBands(subTypeIdsCsv, dateFrom, dateTo);
        }

        /// <summary>
        /// Returns the member's valid subscriptions; GetSlots then attaches time bands to them and
        /// shares the list with every product.
        /// </summary>
        private List<ValidSubscriptionForMember> GetValidSubscriptionsByMemeberId(int memberId)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);

            return slotDatabaseHelper.GetValidSubscriptionsByMemeberId(memberId);
        }

        /// <summary>
        /// Always returns a single range spanning the full request. A null entry point on a
        /// member-facing request is allowed without any check. Anything else, including a
        /// staff-facing request with a null entry point, goes through CheckEntryPoint: its
        /// EntryStatus is used when the check passes, otherwise DenyEntry.
        /// </summary>
        private List<EntryPointAvailabilityDateRange> GetEntryPointAvailability(DateTime dateFrom, DateTime dateTo, int memberId, string entryPointId, ApplicationFacingType facingType, bool infringeOnUnpaidSalesInBasket)
        {
            EntrypointResponse entryStatus = EntrypointResponse.DenyEntry;

            if (entryPointId == null && facingType == ApplicationFacingType.MemberFacing)
            {
                entryStatus = EntrypointResponse.AllowEntry;
            }
            else
            {
                EntryPoints entryPoints = new EntryPoints(entryPointId);

                Member member = new Member(memberId);

                if (member != null)
                {
                    // A passing check can still yield DenyEntry or ChargeInfringment, because the
                    // status comes from entryPoints.EntryStatus rather than from the bool.
                    if (entryPoints.CheckEntryPoint(member, dateFrom, dateTo, true, true, facingType, infringeOnUnpaidSalesInBasket))
                    {                        
                            entryStatus = entryPoints.EntryStatus;                        
                    }
                    else
                    {
                        entryStatus = EntrypointResponse.DenyEntry;
                    }
                }
            }

            return new List<EntryPointAvailabilityDateRange>() { new EntryPointAvailabilityDateRange(){DateFrom = dateFrom, DateTo = dateTo, EntrypointResponse = entryStatus } };
        }


        /// <summary>
        /// A null or empty array, or any null or empty id, fails at once with NullEmptyValues.
        /// Otherwise each id costs one database lookup, and the first unknown one throws
        /// ActivityIdDoesNotExist. Example: ["A","X"] with X unknown throws with Data["ActivityId"]
        /// set to "X".
        /// </summary>
        private void ActivityIDValid(string[] activityIds)
        {
            if (activityIds == null || activityIds.Length == 0 || activityIds.Any(e => string.IsNullOrEmpty(e)))
            {
                throw CreateArgumentException("ActivityId", "activity id", CustomErrorMessages.NullEmptyValues);
            }

            for (int i = 0; i < activityIds.Count(); i++)
            {
                SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);
                DataTable dt = slotDatabaseHelper.GetActivityValidation(activityIds[i]);
                if (dt.Rows.Count == 0)
                {
                    throw CreateArgumentException("ActivityId", activityIds[i], CustomErrorMessages.ActivityIdDoesNotExist);
                }
            }

        }

        /// <summary>
        /// The first argument becomes the exception's Message, while callers identify the failure
        /// by the ActivityId and ErrorCode entries in Data.
        /// </summary>
        private ArgumentException CreateArgumentException(string message, string activityId, CustomErrorMessages errorCode)
        {
            ArgumentException ex = new ArgumentException(message);
            ex.Data["ActivityId"] = activityId;
            ex.Data["ErrorCode"] = errorCode;

            return ex;
        }

        /// <summary>
        /// Accepts a comma-joined list of activity ids, as
        /// SetActivityRestrictionAndAdvanceBookingPeriod passes it, despite the singular parameter
        /// name.
        /// </summary>
        public List<ActivityRestriction> GetActivityRestrictions(string activityId)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);
            return slotDatabaseHelper.GetActivityRestrictions(activityId);
        }
        /// <summary>
        /// Returns the site's default advance booking period;
        /// SetActivityRestrictionAndAdvanceBookingPeriod caches it per site within one call.
        /// </summary>
        internal int GetActivityAdvanceBookingPeriod(string siteId)
        {
            SlotDatabaseHelper slotDatabaseHelper = GetSlotDatabaseHelper(ProductData, ActivityData, SubscriptionData, MemberData);
            return slotDatabaseHelper.GetActivityDefaultAdvancePeriod(siteId);
        }
    }
}
