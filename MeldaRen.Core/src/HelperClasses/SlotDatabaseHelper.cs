/*
 * Reads slot, activity, product, subscription and price level data through the injected data
 * interfaces and turns the returned DataTables and DataSets into the model lists the slot code
 * works with. Each query method uses the injected data object or, when none was given, creates a
 * default one for that call, calls one data method, then hands the raw rows to a private converter
 * further down. Converters read rows column by column and mostly fall back to empty strings, zero,
 * DateTime.MinValue, false or null for null cells or missing columns. Time bands and density
 * limits share one day numbering: 0 marks a date-specific row and 1 to 7 mark Sunday to Saturday.
 * Only GetProductData reads the stored connection settings, and it caches what it creates in
 * ProductData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// A class to communicate with the database and transform the data into collections that the slot library can use.
    /// </summary>
    internal class SlotDatabaseHelper
    {
        /// <summary>
        /// Connection settings, set only by the second constructor. GetProductData is the only
        /// member that reads them, and a null server name there means the parameterless Products is
        /// used instead.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;

        /// <summary>
        /// Injected data sources; any of them may be null. ProductData is the only one assigned
        /// after construction, by GetProductData, so once that has run the other product methods
        /// reuse the cached instance.
        /// </summary>
        private IProductData ProductData { get; set; }
        private IActivityData ActivityData { get; set; }
        private ISubscriptionData SubscriptionData { get; set; }
        private IMembersData MemberData { get; set; }

        /// <summary>
        /// Leaves the connection fields null, so GetProductData falls back to the parameterless
        /// Products when no product data was injected.
        /// </summary>
        internal SlotDatabaseHelper(IProductData productData, IActivityData activityData, ISubscriptionData subscriptionData, IMembersData memberData)
        {
            ProductData = productData;
            ActivityData = activityData;
            SubscriptionData = subscriptionData;
            MemberData = memberData;
        }

        /// <summary>
        /// The connection settings stored here only matter when productData is null and
        /// GetProductData has to create one.
        /// </summary>
        internal SlotDatabaseHelper(IProductData productData, IActivityData activityData, ISubscriptionData subscriptionData, IMembersData memberData,
            string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;

            ProductData = productData;
            ActivityData = activityData;
            SubscriptionData = subscriptionData;
            MemberData = memberData;
        }

        /// <summary>
        /// Lazily resolves the product data and stores it back into ProductData, so later calls
        /// return the same instance. With a server name set it builds Products from the stored
        /// connection settings; otherwise it uses the parameterless constructor.
        /// </summary>
        public IProductData GetProductData()
        {
            return ProductData = ProductData ?? (_serverName == null ? new Products() :
                new Products(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName));
        }

        /// <summary>
        /// The density limits are queried for the same set and range as the booked slots. They go
        /// back to the caller through the out parameter and are also used to fill DensityLimit on
        /// each resource-required slot.
        /// </summary>
        internal List<Slot> GetNotAvailableSlots(Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo,
            int memberId, out DataTable densityLimits)
        {
            // Creates a default Activities for this call only when none was injected; unlike
            // GetProductData, nothing is cached.
            var activityData = ActivityData ?? new Activities();
            var dataTable = activityData.GetNotAvailableSlots(activitySetIdentifier, dateFrom, dateTo, memberId);

            densityLimits = activityData.GetDensityLimits(activitySetIdentifier, dateFrom, dateTo);

            var notAvailableSlotDetailList = GetNotAvailableSlotDetail(dataTable, densityLimits);

            return notAvailableSlotDetailList;
        }

        /// <summary>
        /// The date range is passed on to the converter as well, where weekday time bands are
        /// expanded over every day in it.
        /// </summary>
        internal List<ActivityProductDetails> GetActivityDetailsList(Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo)
        {
            var activityData = ActivityData ?? new Activities();
            var dataSet = activityData.GetActivityDetailsList(activitySetIdentifier, dateFrom, dateTo);

            var activityDetailsList = GetActivityDetailsListDetail(dataSet, dateFrom, dateTo);

            return activityDetailsList;
        }

        internal List<SubscriptionValidity> GetSubscriptionsForPlo(int memberId, DateTime dateFrom, DateTime dateTo,
            bool canAllow, out List<PriceLevelOverride> priceLevelOverrides)
        {
            // Without canAllow no query is made, and both results are empty lists rather than
            // null.
            if (canAllow)
            {
                ISubscriptionData subscriptionData = SubscriptionData ?? new Data.Subscriptions();
                var subscriptionDataSet = subscriptionData.GetSubscriptionsForPlo(memberId, dateFrom, dateTo, true, true);

                // Only the second and third tables of the returned set are read: table 1 holds
                // subscription validity rows and table 2 the price level overrides. Table 0 is not
                // used here.
                var subscriptionValidityList = GetSubscriptionsForPloDetail(subscriptionDataSet.Tables[1]);
                priceLevelOverrides = GetPriceLevelOverridesDetail(subscriptionDataSet.Tables[2]);

                return subscriptionValidityList;
            }
            else
            {
                priceLevelOverrides = new List<PriceLevelOverride>();
                return new List<SubscriptionValidity>();
            }
        }

        /// <summary>
        /// Chooses which price level ids go to the product price query.
        /// </summary>
        internal List<ProductWithTimeBand> GetProductsWithPrices(Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo, int memberId,
            bool canAllow, bool canInfringe, string nonMemberPriceLevelId, string memberPriceLevel, string memberInfringementPriceLevel)
        {
            string allowPlo = null;
            string infringementPlo = null;

            // A memberId of 0 is a non-member: the non-member level is always sent and no
            // infringement level. For a member each level is sent only when its flag allows it.
            // Example: memberId 42, canAllow true, canInfringe false sends memberPriceLevel and
            // null.
            if (memberId == 0)
            {
                allowPlo = nonMemberPriceLevelId;
                infringementPlo = null;
            }
            else
            {
                if (canAllow)
                {
                    allowPlo = memberPriceLevel;
                }

                if (canInfringe)
                {
                    infringementPlo = memberInfringementPriceLevel;
                }
            }

            // Falls back to the parameterless Products, not the stored connection settings, unless
            // GetProductData has already cached an instance.
            var productData = ProductData ?? new Products();
            var dataTable = productData.GetProductsWithPrices(activitySetIdentifier, dateFrom, dateTo, memberId, allowPlo, infringementPlo);

            var productsWithPricesList = GetProductsWithPricesDetail(dataTable);

            return productsWithPricesList;
        }

        /// <summary>
        /// Works like GetProductsWithPrices, but the given PLO id is the allow level when canAllow
        /// is set. The infringement level is always null here, so canInfringe does not change the
        /// query.
        /// </summary>
        internal List<ProductWithTimeBand> GetProductsWithPricesForPLO(Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo,
            string ploId, int memberId, bool canAllow, bool canInfringe)
        {
            string allowPlo = null;
            string infringementPlo = null;

            if (canAllow)
            {
                allowPlo = ploId;
            }

            var productData = ProductData ?? new Products();
            var dataTable = productData.GetProductsWithPrices(activitySetIdentifier, dateFrom, dateTo, memberId, allowPlo, infringementPlo);

            var productsWithPricesList = GetProductsWithPricesDetail(dataTable);

            return productsWithPricesList;
        }

        /// <summary>
        /// Returns nothing; the call on the activity data object with the ids and set identifier is
        /// its only effect.
        /// </summary>
        internal void GetActivities(string[] activityIds, Guid activitySetIdentifier)
        {
            var activityData = ActivityData ?? new Activities();
            activityData.GetActivities(activityIds, activitySetIdentifier);
        }

        /// <summary>
        /// Deletes the activity set identified by activitySetIdentifier through the activity data
        /// object.
        /// </summary>
        internal void ClearDatabase(Guid activitySetIdentifier)
        {
            var activityData = ActivityData ?? new Activities();
            activityData.DeleteActivitySet(activitySetIdentifier);
        }

        /// <summary>
        /// Maps the rows from SetSlotStatusForPLO into price level overrides. A null or empty table
        /// gives an empty list, and null cells become empty strings because DBNull converts to an
        /// empty string.
        /// </summary>
        internal List<PriceLevelOverride> GetPLOInfoByProductId(string productId)
        {
            var productData = ProductData ?? new Products();
            var priceLevelOverrideDt = productData.SetSlotStatusForPLO(productId);
            var PriceLevelOverrideList = new List<PriceLevelOverride>();
            if (priceLevelOverrideDt != null && priceLevelOverrideDt.Rows.Count > 0)
            {
                foreach (DataRow priceLevelOverride in priceLevelOverrideDt.Rows)
                {
                    PriceLevelOverride plo = new PriceLevelOverride();

                    plo.PriceLevelId = !string.IsNullOrEmpty(priceLevelOverride["PriceLevelID"].ToString()) ? priceLevelOverride["PriceLevelID"].ToString() : string.Empty;
                    plo.ProductId = !string.IsNullOrEmpty(priceLevelOverride["ProductID"].ToString()) ? priceLevelOverride["ProductID"].ToString() : string.Empty;
                    plo.SubTypeId = !string.IsNullOrEmpty(priceLevelOverride["SubsTypeID"].ToString()) ? priceLevelOverride["SubsTypeID"].ToString() : string.Empty;
                    PriceLevelOverrideList.Add(plo);
                }
            }
            return PriceLevelOverrideList;
        }
        /// <summary>
        /// Uses the same row mapping as the single-id overload, but the rows come from
        /// GetPLOInfoForPriceProducts for all given ids in one call.
        /// </summary>
        internal List<PriceLevelOverride> GetPLOInfoByProductId(string[] productIds)
        {
            var productData = ProductData ?? new Products();
            var priceLevelOverrideDt = productData.GetPLOInfoForPriceProducts(productIds);
            var PriceLevelOverrideList = new List<PriceLevelOverride>();
            if (priceLevelOverrideDt != null && priceLevelOverrideDt.Rows.Count > 0)
            {
                foreach (DataRow priceLevelOverride in priceLevelOverrideDt.Rows)
                {
                    PriceLevelOverride plo = new PriceLevelOverride();

                    plo.PriceLevelId = !string.IsNullOrEmpty(priceLevelOverride["PriceLevelID"].ToString()) ? priceLevelOverride["PriceLevelID"].ToString() : string.Empty;
                    plo.ProductId = !string.IsNullOrEmpty(priceLevelOverride["ProductID"].ToString()) ? priceLevelOverride["ProductID"].ToString() : string.Empty;
                    plo.SubTypeId = !string.IsNullOrEmpty(priceLevelOverride["SubsTypeID"].ToString()) ? priceLevelOverride["SubsTypeID"].ToString() : string.Empty;
                    PriceLevelOverrideList.Add(plo);
                }
            }
            return PriceLevelOverrideList;
        }

        internal DataTable GetActivityValidation(string activityId)
        {
            IActivityData activityData = ActivityData ?? new Activities();
            var activityTable = activityData.GetActivityInfoById(activityId);
            return activityTable;
        }

        /// <summary>
        /// Goes through GetProductData, so it honours the stored connection settings and caches the
        /// product data object for later calls.
        /// </summary>
        internal DataTable GetProductRestrictions(string productId)
        {
            IProductData productData = GetProductData();
            return productData.GetProductRestrictions(productId);
        }

        /// <summary>
        /// get the member subscription information
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        internal List<ValidSubscriptionForMember> GetValidSubscriptionsByMemeberId(int memberId)
        {
            // The empty DataTable is replaced by the query result. A null or empty result gives an
            // empty list.
            DataTable dt = new DataTable();
            List<ValidSubscriptionForMember> subscriptionInfoList = new List<ValidSubscriptionForMember>();
            ISubscriptionData subscriptionData = SubscriptionData ?? new Data.Subscriptions();
            dt = subscriptionData.GetValidSubscriptionsByMemeberId(memberId);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (var drow in dt.Rows)
                {
                    var subscriptionInfo = new ValidSubscriptionForMember();

                    subscriptionInfo.SubscriptionType = !string.IsNullOrEmpty(((DataRow)drow)["SubscriptionType"].ToString())
                        ? ((DataRow)drow)["SubscriptionType"].ToString()
                        : string.Empty;
                    // A missing reference becomes -1 and missing validity dates become
                    // DateTime.MinValue, so callers must treat those values as absent.
                    subscriptionInfo.SubscriptionRef = !string.IsNullOrEmpty(((DataRow)drow)["SubscriptionRef"].ToString())
                        ? Convert.ToInt32(((DataRow)drow)["SubscriptionRef"].ToString())
                        : -1;
                    subscriptionInfo.SubValidStart = !string.IsNullOrEmpty(((DataRow)drow)["SubValidStart"].ToString())
                        ? Convert.ToDateTime(((DataRow)drow)["SubValidStart"].ToString())
                        : DateTime.MinValue;
                    subscriptionInfo.SubValidEnd = !string.IsNullOrEmpty(((DataRow)drow)["SubValidEnd"].ToString())
                        ? Convert.ToDateTime(((DataRow)drow)["SubValidEnd"].ToString())
                        : DateTime.MinValue;
                    // AutoRenew, CollectionInterfaceInd, Duration, DurationType, MaximumUsage and
                    // UsageRemaining have no fallback. A null cell makes its conversion throw, and
                    // no list is returned for any member row.
                    subscriptionInfo.AutoRenew = Convert.ToBoolean(((DataRow)drow)["AutoRenew"].ToString());
                    subscriptionInfo.CollectionInterfaceInd =
                        (Constants.Subscriptions.CollectionInterfaceInd)Convert.ToInt32(((DataRow)drow)["CollectionInterfaceInd"].ToString());
                    subscriptionInfo.RenewalStopDate = string.IsNullOrEmpty(((DataRow)drow)["RenewalStopDate"].ToString())
                        ? null
                        : (DateTime?)Convert.ToDateTime(((DataRow)drow)["RenewalStopDate"].ToString());
                    // An empty StatusInd gives null; otherwise the text is parsed as an int and
                    // narrowed to byte before the cast to the nullable enum.
                    subscriptionInfo.StatusInd = string.IsNullOrEmpty(((DataRow)drow)["StatusInd"].ToString())
                        ? (Constants.SaleInvoice.StatusInd?)null
                        : (Constants.SaleInvoice.StatusInd?)(byte)Convert.ToInt32(((DataRow)drow)["StatusInd"].ToString());
                    subscriptionInfo.SalesInvoiceID = string.IsNullOrEmpty(((DataRow)drow)["SalesInvoiceID"].ToString())
                        ? (int?)null
                        : Convert.ToInt32(((DataRow)drow)["SalesInvoiceID"].ToString());
                    // Unlike the columns above, the due date is checked with IsNull and the cell
                    // object is converted directly, not through its text.
                    subscriptionInfo.SalesInvoiceDueDate = ((DataRow)drow).IsNull("SalesInvoiceDueDate") ? null : (DateTime?)Convert.ToDateTime(((DataRow)drow)["SalesInvoiceDueDate"]);
                    subscriptionInfo.Duration = Convert.ToInt32(((DataRow)drow)["Duration"]);
                    subscriptionInfo.DurationType =
                        (Constants.Subscriptions.DurationType)Convert.ToInt32(((DataRow)drow)["DurationType"]);
                    subscriptionInfo.MaximumUsage = Convert.ToInt32(((DataRow)drow)["MaximumUsage"]);
                    subscriptionInfo.UsageRemaining = Convert.ToInt32(((DataRow)drow)["UsageRemaining"]);

                    subscriptionInfoList.Add(subscriptionInfo);
                }
            }

            return subscriptionInfoList;
        }

        /// <summary>
        /// Reads the time bands linked to the given subscription type ids. Every field copes with a
        /// missing column or a null cell by falling back to an empty string, DateTime.MinValue or
        /// false.
        /// </summary>
        internal List<SubscriptionTimeBand> GetSubscriptionsTimeBands(string subTypeIdsCsv, DateTime dateFrom, DateTime dateTo)
        {
            DataTable dt = new DataTable();
            List<SubscriptionTimeBand> subscriptionTimeBands = new List<SubscriptionTimeBand>();
            ISubscriptionData subscriptionData = SubscriptionData ?? new Data.Subscriptions();
            dt = subscriptionData.GetTimeBandsAssociateWithSubscriptions(subTypeIdsCsv,dateFrom, dateTo);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (var drow in dt.Rows)
                {
                    if (drow != null)
                    {
                        var subscriptionTimeBand = new SubscriptionTimeBand();

                        subscriptionTimeBand.SubTypeId = !((DataRow) drow).Table.Columns.Contains("SubTypeId") || ((DataRow) drow).IsNull("SubTypeId")
                            ? string.Empty
                            : Convert.ToString(((DataRow) drow)["SubTypeId"]);
                        subscriptionTimeBand.Date = !((DataRow) drow).Table.Columns.Contains("Date") || ((DataRow) drow).IsNull("Date")
                            ? DateTime.MinValue
                            : Convert.ToDateTime(((DataRow) drow)["Date"]);
                        subscriptionTimeBand.DateFrom = !((DataRow) drow).Table.Columns.Contains("DateTimeFrom") || ((DataRow) drow).IsNull("DateTimeFrom")
                            ? DateTime.MinValue
                            : Convert.ToDateTime(((DataRow) drow)["DateTimeFrom"]);
                        subscriptionTimeBand.DateTo = !((DataRow) drow).Table.Columns.Contains("DateTimeTo") || ((DataRow) drow).IsNull("DateTimeTo")
                            ? DateTime.MinValue
                            : Convert.ToDateTime(((DataRow) drow)["DateTimeTo"]);
                        subscriptionTimeBand.TimeBandScheduleId = !((DataRow) drow).Table.Columns.Contains("TimeBandScheduleId") || ((DataRow) drow).IsNull("TimeBandScheduleId")
                            ? string.Empty
                            : Convert.ToString(((DataRow) drow)["TimeBandScheduleId"]);
                        subscriptionTimeBand.TimeBandId = !((DataRow) drow).Table.Columns.Contains("TimeBandId") || ((DataRow) drow).IsNull("TimeBandId")
                            ? string.Empty
                            : Convert.ToString(((DataRow) drow)["TimeBandId"]);
                        subscriptionTimeBand.IsDayException = ((DataRow) drow).Table.Columns.Contains("IsDayException") &&
                                                              !((DataRow) drow).IsNull("IsDayException") &&
                                                              Convert.ToBoolean(((DataRow) drow)["IsDayException"]);
                        // Entry counts as restricted only when RestrictEntryInd is exactly 1. Any
                        // other number, a null cell or a missing column gives false.
                        subscriptionTimeBand.IsRestrictEntry = (((DataRow) drow).Table.Columns.Contains("RestrictEntryInd") &&
                                                                !((DataRow) drow).IsNull("RestrictEntryInd") &&
                                                                Convert.ToInt32(((DataRow) drow)["RestrictEntryInd"]) == 1
                            ? 1
                            : 0) != 0;
                        subscriptionTimeBands.Add(subscriptionTimeBand);
                    }
                }
            }

            return subscriptionTimeBands;
        }

        internal List<ActivityRestriction> GetActivityRestrictions(string activityId)
        {
            // Expects GetRestrictions to return a non-null table. Missing ids become empty strings
            // and a missing ForwardBookingPeriod becomes 0.
            DataTable dt = new DataTable();
            List<ActivityRestriction> restrictionList = new List<ActivityRestriction>();
            IActivityData activityData = ActivityData ?? new Activities();
            dt = activityData.GetRestrictions(activityId);
            if (dt.Rows.Count > 0)
            {
                foreach (var drow in dt.Rows)
                {
                    ActivityRestriction activityRestriction = new ActivityRestriction();
                    activityRestriction.ActivityID = !string.IsNullOrEmpty(((DataRow)drow)["ActivityID"].ToString())
                                                     ? ((DataRow)drow)["ActivityID"].ToString()
                                                     : string.Empty;
                    activityRestriction.PriceLevelID = !string.IsNullOrEmpty(((DataRow)drow)["PriceLevelID"].ToString())
                                                     ? ((DataRow)drow)["PriceLevelID"].ToString()
                                                     : string.Empty;
                    activityRestriction.ForwardBookingPeriod = !string.IsNullOrEmpty(((DataRow)drow)["ForwardBookingPeriod"].ToString())
                                                     ? Convert.ToInt32(((DataRow)drow)["ForwardBookingPeriod"].ToString())
                                                     : 0;
                    restrictionList.Add(activityRestriction);
                }

            }
            return restrictionList;
        }

        internal int GetActivityDefaultAdvancePeriod(string siteId)
        {
            IActivityData activityData = ActivityData ?? new Activities();
            return activityData.GetDefaultAdvancePeriod(siteId);
        }

        #region DataTable to Object Model
        /// <summary>
        /// State whether the slot is available or unavailable.
        /// Time bands do not effect this status.
        /// </summary>
        /// <param name="dataTable">The slots that are already taken.</param>
        /// <param name="densityLimits">The density limits of the products.</param>
        private List<Slot> GetNotAvailableSlotDetail(DataTable dataTable, DataTable densityLimits)
        {
            // Each row becomes one slot whose ResourceProductIdsRequired holds only that row's
            // product and booking id; a null BookingID becomes 0.
            List<Slot> notAvailableSlots = new List<Slot>();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Slot notAvailableSlot = new Slot();

                byte resourceInd = Convert.ToByte(dataRow["ResourceInd"]); // Activity = 0, not resource required = 1, resource required = 2

                if (resourceInd == 2) // Resource required
                {
                    // A row with no member stays Available in this branch. This is the only branch
                    // that fills DensityBookingCount and DensityLimit, and BookingCount feeds both
                    // the density and the activity count.
                    notAvailableSlot.SlotStatus = dataRow.IsNull("MemberId") ? SlotStatus.Available : SlotStatus.BookedBySelf;
                    notAvailableSlot.ActivityId = Convert.ToString(dataRow["ActivityId"]);
                    notAvailableSlot.DateFrom = Convert.ToDateTime(dataRow["StartDateTime"]);
                    notAvailableSlot.DateTo = Convert.ToDateTime(dataRow["EndDateTime"]);
                    string productId = Convert.ToString(dataRow["ProductId"]);
                    int bookingId = (dataRow.IsNull("BookingID")) ? 0 : Convert.ToInt32(dataRow["BookingID"]);
                    notAvailableSlot.ResourceProductIdsRequired = new List<ProductWithPrice>
                        {
                            new ProductWithPrice {Id = productId, BookingId = bookingId}
                        };
                    notAvailableSlot.DensityBookingCount = dataRow.IsNull("BookingCount") ? 0 : Convert.ToInt32(dataRow["BookingCount"]);
                    notAvailableSlot.DensityLimit = GetDensityLimitForSlot(productId, notAvailableSlot.DateFrom,
                                                                           notAvailableSlot.DateTo, densityLimits);
                    notAvailableSlot.ActivityBookingCount = dataRow.IsNull("BookingCount") ? 0 : Convert.ToInt32(dataRow["BookingCount"]);
                    // A DBNull cell passes the null check, but Convert.ToString turns it into an
                    // empty string.
                    notAvailableSlot.BookingDisplayName = (dataRow.Table.Columns.Contains("BookingDisplayName") && dataRow["BookingDisplayName"] != null) ?
                        Convert.ToString(dataRow["BookingDisplayName"]) : string.Empty;
                    notAvailableSlots.Add(notAvailableSlot);
                }
                else if (resourceInd == 1) // No resource required
                {
                    DataColumnCollection columns = dataRow.Table.Columns;
                    
                    // Without a resource, any row with no member makes the slot Unavailable with
                    // detail HasBeenBooked, while the member's own booking shows as BookedBySelf.
                    notAvailableSlot.SlotStatus = dataRow.IsNull("MemberId") ? SlotStatus.Unavailable : SlotStatus.BookedBySelf;

                    if (notAvailableSlot.SlotStatus == SlotStatus.Unavailable)
                    {
                        notAvailableSlot.SlotDetailedStatus = SlotDetailedStatus.HasBeenBooked;
                    }
                    
                    notAvailableSlot.ActivityId = Convert.ToString(dataRow["ActivityId"]);
                    notAvailableSlot.DateFrom = Convert.ToDateTime(dataRow["StartDateTime"]);
                    notAvailableSlot.DateTo = Convert.ToDateTime(dataRow["EndDateTime"]);
                    string productId = Convert.ToString(dataRow["ProductId"]);
                    int bookingId = (dataRow.IsNull("BookingID")) ? 0 : Convert.ToInt32(dataRow["BookingID"]);
                    notAvailableSlot.ResourceProductIdsRequired = new List<ProductWithPrice>
                        {
                            new ProductWithPrice {Id = productId, BookingId = bookingId }
                        };
                    notAvailableSlot.ActivityBookingCount = dataRow.IsNull("BookingCount") ? 0 : Convert.ToInt32(dataRow["BookingCount"]);
                    // The density fields stay null here; only the activity booking count is kept.
                    notAvailableSlot.DensityBookingCount = null;
                    notAvailableSlot.DensityLimit = null;
                    notAvailableSlot.BookingDisplayName = (columns.Contains("BookingDisplayName") && dataRow["BookingDisplayName"] != null) ?
                        Convert.ToString(dataRow["BookingDisplayName"]) : string.Empty;
                    notAvailableSlots.Add(notAvailableSlot);
                }
                else
                {
                    // No Activity? That's strange.
                    notAvailableSlot.SlotStatus = dataRow.IsNull("MemberId") ? SlotStatus.Unavailable : SlotStatus.BookedBySelf;

                    // Any other ResourceInd is handled like the no-resource branch, except that no
                    // booking counts are kept and the display name is always empty.
                    if(notAvailableSlot.SlotStatus == SlotStatus.Unavailable)
                    {
                        notAvailableSlot.SlotDetailedStatus = SlotDetailedStatus.HasBeenBooked;
                    }
                    
                    notAvailableSlot.ActivityId = Convert.ToString(dataRow["ActivityId"]);
                    notAvailableSlot.DateFrom = Convert.ToDateTime(dataRow["StartDateTime"]);
                    notAvailableSlot.DateTo = Convert.ToDateTime(dataRow["EndDateTime"]);
                    string productId = Convert.ToString(dataRow["ProductId"]);
                    int bookingId = (dataRow.IsNull("BookingID")) ? 0 : Convert.ToInt32(dataRow["BookingID"]);
                    notAvailableSlot.ResourceProductIdsRequired = new List<ProductWithPrice>
                        {
                            new ProductWithPrice {Id = productId, BookingId = bookingId}
                        };
                    notAvailableSlot.DensityBookingCount = null;
                    notAvailableSlot.ActivityBookingCount = null;
                    notAvailableSlot.DensityLimit = null;
                    notAvailableSlot.BookingDisplayName = string.Empty;
                    notAvailableSlots.Add(notAvailableSlot);
                }
            }

            return notAvailableSlots;
        }

        /// <summary>
        /// Returns null when no limits table is given or no row matches, and 0 when the chosen row
        /// has a null limit.
        /// </summary>
        internal static int? GetDensityLimitForSlot(string productId, DateTime startDateTime, DateTime endDateTime, DataTable densityLimits)
        {
            int? result = null;

            if (densityLimits != null)
            {
                // Both times are moved onto one fixed base date, so only hour and minute are
                // compared with the table's StartTime and EndTime; seconds and the slot's own date
                // are ignored here.
                DateTime startTime = (new DateTime(1899, 12, 30)).AddHours(startDateTime.Hour).AddMinutes(startDateTime.Minute);
                DateTime endTime = (new DateTime(1899, 12, 30)).AddHours(endDateTime.Hour).AddMinutes(endDateTime.Minute);
                int recordTypeInd = ConvertDayOfWeekToRecordTypeInd(startDateTime.DayOfWeek);
                // A row matches the product either as a date-specific entry (RecordTypeInd 0 on
                // the slot's date) or as the weekday entry, and the slot must lie wholly inside
                // its window. Sorting by RecordTypeInd then DensityLimit makes a date-specific row
                // win over a weekday row, and the lowest limit win within each kind. Example: a
                // Monday 10:00 to 11:00 slot uses weekday code 2 and matches a 09:00 to 12:00 row.
                DataRow[] rows = densityLimits.Select(
                    string.Format("Id = '{0}' AND ((CDate = '{1}' AND RecordTypeInd = 0) OR RecordTypeInd = {2}) AND '{3}' >= StartTime AND '{4}' <= EndTime",
                                  productId,
                                  startDateTime.Date,
                                  recordTypeInd,
                                  startTime,
                                  endTime),
                    "RecordTypeInd, DensityLimit");

                if (rows.Length > 0)
                {
                    if (!rows[0].IsNull("DensityLimit"))
                    {
                        result = Convert.ToInt32(rows[0]["DensityLimit"]);
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Table 0 holds the activities, 1 their products, 2 time bands, 3 per-site values and 4
        /// subscription types. Tables 1, 2 and 4 are linked to the activity by its id, and table 3
        /// by SiteId.
        /// </summary>
        private List<ActivityProductDetails> GetActivityDetailsListDetail(DataSet dataSet, DateTime dateFrom, DateTime dateTo)
        {
            List<ActivityProductDetails> activityProductDetailsList = new List<ActivityProductDetails>();

            foreach (DataRow activityRow in dataSet.Tables[0].Rows)
            {
                ActivityProductDetails activity = new ActivityProductDetails();
                activity.Id = Convert.ToString(activityRow["Id"]);

                if (activityRow.Table.Columns.Contains("SiteID") && activityRow.IsNull("SiteID") == false && activityRow["SiteID"] != DBNull.Value)
                {
                    activity.SiteId = Convert.ToString(activityRow["SiteID"]);
                }

                activity.StartFrequency = Convert.ToInt32(activityRow["StartTimeFrequency"]);
                activity.Duration = Convert.ToInt32(activityRow["Duration"]);
                activity.MaxBookees = Convert.ToInt32(activityRow["MaxBookees"]);
                activity.MinBookees = Convert.ToInt32(activityRow["MinBookees"]);
                // The site row's Val becomes TimeDifferenceOfEast. An activity without SiteID
                // filters on an empty string, and no match or a null Val leaves the field at its
                // default.
                var rows = dataSet.Tables[3].Select("SiteId='" + activity.SiteId + "'");
                if (rows.Length != 0 && rows[0]["Val"] != DBNull.Value)
                    activity.TimeDifferenceOfEast = Convert.ToInt32(rows[0]["Val"]);
                activity.MandatoryProducts = new List<ProductWithPrice>();
                activity.ProductGroups = new List<List<ProductWithPrice>>();

                // Products are grouped by runs of equal ProductRecipeID: a new id closes the open
                // group and starts another, so rows must arrive ordered by group. Example: A(g1),
                // B(g1), C(g2) gives [[A, B], [C]], but A(g1), C(g2), B(g1) gives three groups.
                string previousGroup = string.Empty;
                List<ProductWithPrice> productList = null;
                
                // Every activity scans the whole product table and keeps only the rows whose Id
                // matches it.
                foreach (DataRow productRow in dataSet.Tables[1].Rows)
                {
                    string parentActivityId = Convert.ToString(productRow["Id"]);

                    if (parentActivityId == activity.Id)
                    {
                        string productId = Convert.ToString(productRow["ProductID"]);
                        string description = Convert.ToString(productRow["Description"]);
                        string group = Convert.ToString(productRow["ProductRecipeID"]);

                        // A product with no recipe id joins no group but can still be added as
                        // mandatory below.
                        if (group != string.Empty)
                        {
                            if (group != previousGroup)
                            {
                                if (productList != null)
                                {
                                    activity.ProductGroups.Add(productList);
                                }

                                previousGroup = group;
                                productList = new List<ProductWithPrice>();
                            }

                            productList.Add(new ProductWithPrice { Id = productId, Description = description, Type = (ProductType)Convert.ToByte(productRow["ResourceInd"]) });
                        }

                        bool isMandatory = Convert.ToBoolean(productRow["IsMandatory"]);
                        if (isMandatory)
                        {
                            activity.MandatoryProducts.Add(new ProductWithPrice { Id = productId, Description = description, Type = (ProductType)Convert.ToByte(productRow["ResourceInd"]) });
                        }
                    }
                }

                // Adds the group still open when the product loop ends.
                activity.ProductGroups.Add(productList);
                activity.TimeBands = GetTimeBands(dataSet.Tables[2], activity.Id, dateFrom, dateTo);
                activity.SubTypeIds = GetSubTypeIds(dataSet.Tables[4], activity.Id);

                if (activityRow.Table.Columns.Contains("BackColor") && activityRow.IsNull("BackColor") == false && activityRow["BackColor"] != DBNull.Value)
                {
                    // BackColor is read as an int and converted by ColorHelper. A null cell or
                    // missing column leaves the colour unset.
                    activity.BackColor = ColorHelper.ColorHexConverter(Convert.ToInt32(activityRow["BackColor"]));
                }

                activityProductDetailsList.Add(activity);
            }

            return activityProductDetailsList;
        }

        /// <summary>
        /// The Id of the subscription type required to participate in the activity.
        /// </summary>
        /// <param name="dataTable">The subscription types of the activities.</param>
        /// <param name="activityId">The activity to get the subscription types for.</param>
        private List<string> GetSubTypeIds(DataTable dataTable, string activityId)
        {
            // Returns null when the table has no rows at all, but an empty list when rows exist
            // and none belong to the activity, so callers see these two cases differently.
            List<string> subTypeIdList = null;

            if (dataTable.Rows.Count > 0)
            {
                subTypeIdList = new List<string>();
            }
            
            foreach (DataRow subTypeIdRow in dataTable.Rows)
            {
                string parentActivityId = Convert.ToString(subTypeIdRow["ActivityId"]);

                if (parentActivityId == activityId)
                {
                    string subTypeId = Convert.ToString(subTypeIdRow["SubTypeId"]);
                    subTypeIdList.Add(subTypeId);
                }
            }

            return subTypeIdList;
        }

        /// <summary>
        /// Builds the time bands of the activity for each day between the provided dates.
        /// A time band for a specific date replaces the weekday time bands of that date.
        /// </summary>
        /// <param name="dataTable">The time bands of the activities.</param>
        /// <param name="activityId">The activity to get the time bands for.</param>
        /// <param name="dateFrom">The first date.</param>
        /// <param name="dateTo">The last date.</param>
        public static List<TimeBand> GetTimeBands(DataTable dataTable, string activityId, DateTime dateFrom, DateTime dateTo)
        {
            // dateList holds every calendar day from dateFrom to dateTo inclusive, with the times
            // dropped. A dateTo before dateFrom leaves it empty.
            List<DateTime> dateList = new List<DateTime>();

            for (DateTime date = dateFrom.Date; date <= dateTo.Date; date = date.AddDays(1))
            {
                dateList.Add(date);
            }

            List<TimeBand> timeBandList = new List<TimeBand>();
            
            // Row order matters. A date-specific row removes the weekday bands already added for
            // its date, but weekday rows read after it are still added for that date.
            foreach (DataRow timeBandRow in dataTable.Rows)
            {
                string parentActivityId = Convert.ToString(timeBandRow["Id"]);

                if (parentActivityId == activityId)
                {
                    DateTime date = Convert.ToDateTime(timeBandRow["cDate"]);
                    int recordType = Convert.ToInt32(timeBandRow["RecordTypeInd"]);
                    DateTime timeBandStartTime = Convert.ToDateTime(timeBandRow["StartTime"]);
                    DateTime timebandEndTime = Convert.ToDateTime(timeBandRow["EndTime"]);
                    string timeBandId = Convert.ToString(timeBandRow["TimeBandId"]);
                    string timeBandScheduleId = Convert.ToString(timeBandRow["TimeBandScheduleId"]);
                    bool restrictEntryRecords = Convert.ToBoolean(timeBandRow["RestrictEntryInd"]);


                    if (recordType == 0)
                    {
                        int numTimeBandsFound = timeBandList.Count;
                        // The index and count step back after Remove, so the band that moved into
                        // the freed position is not skipped.
                        for (int intTimeBand = 0; intTimeBand < numTimeBandsFound; intTimeBand++)
                        {
                            TimeBand timeBand = timeBandList[intTimeBand];
                            if (timeBand.DateFrom.Date == date && timeBand.RecordTypeInd > 0)
                            {
                                timeBandList.Remove(timeBand);
                                intTimeBand--;
                                numTimeBandsFound--;
                            }
                        }
                        // DateTo gets 59 extra seconds so the end minute counts as inside the
                        // band; for example 09:00 to 09:59 becomes 09:00:00 to 09:59:59. The band
                        // is added for the row's own cDate without checking it against the
                        // requested range.
                        timeBandList.Add(new TimeBand { AllowEntry = !restrictEntryRecords, DateFrom = date.AddHours(timeBandStartTime.Hour).AddMinutes(timeBandStartTime.Minute), DateTo = date.AddHours(timebandEndTime.Hour).AddMinutes(timebandEndTime.Minute).AddSeconds(59), TimeBandId = timeBandId, TimeBandScheduleId = timeBandScheduleId, RecordTypeInd = recordType });
                    }
                    else
                    {
                        // A weekday row is copied onto each date in the range whose weekday code
                        // equals its RecordTypeInd.
                        foreach (var day in dateList)
                        {
                            if (ConvertDayOfWeekToRecordTypeInd(day.DayOfWeek) == recordType)
                            {
                                timeBandList.Add(new TimeBand { AllowEntry = !restrictEntryRecords, DateFrom = day.AddHours(timeBandStartTime.Hour).AddMinutes(timeBandStartTime.Minute), DateTo = day.AddHours(timebandEndTime.Hour).AddMinutes(timebandEndTime.Minute).AddSeconds(59), TimeBandId = timeBandId, TimeBandScheduleId = timeBandScheduleId, RecordTypeInd = recordType });
                            }
                        }
                    }


                }
            }

            return timeBandList;
        }

        /// <summary>
        /// Maps DayOfWeek Sunday to Saturday (0 to 6) onto 1 to 7, leaving 0 for date-specific
        /// rows; for example Wednesday (3) gives 4.
        /// </summary>
        private static int ConvertDayOfWeekToRecordTypeInd(DayOfWeek dayOfWeek)
        {
            int dayOfWeekInt = (int)dayOfWeek;
            return 1 + dayOfWeekInt;
        }
        #endregion Data Tables To Domain Models

        #region Plo Converters


        private List<SubscriptionValidity> GetSubscriptionsForPloDetail(DataTable dataTable)
        {
            List<SubscriptionValidity> subscriptionValidityList = new List<SubscriptionValidity>();

            // No null checks are made, so every row needs SubscriptionRef, StartTime and EndTime
            // values or the conversion throws.
            foreach (DataRow subscriptionValidityRow in dataTable.Rows)
            {
                SubscriptionValidity subscriptionValidity = new SubscriptionValidity();
                subscriptionValidity.SubscriptionReference = Convert.ToInt32(subscriptionValidityRow["SubscriptionRef"]);
                subscriptionValidity.SubTypeId = Convert.ToString(subscriptionValidityRow["SubTypeId"]);
                subscriptionValidity.DateFrom = Convert.ToDateTime(subscriptionValidityRow["StartTime"]);
                subscriptionValidity.DateTo = Convert.ToDateTime(subscriptionValidityRow["EndTime"]);
                subscriptionValidityList.Add(subscriptionValidity);
            }

            return subscriptionValidityList;
        }

        private List<PriceLevelOverride> GetPriceLevelOverridesDetail(DataTable dataTable)
        {
            List<PriceLevelOverride> priceLevelOverrideList = new List<PriceLevelOverride>();

            // Convert.ToString turns null cells into empty strings, so these three ids are never
            // null.
            foreach (DataRow priceLevelOverrideRow in dataTable.Rows)
            {
                PriceLevelOverride priceLevelOverride = new PriceLevelOverride();
                priceLevelOverride.SubTypeId = Convert.ToString(priceLevelOverrideRow["SubsTypeID"]);
                priceLevelOverride.PriceLevelId = Convert.ToString(priceLevelOverrideRow["PriceLevelID"]);
                priceLevelOverride.ProductId = Convert.ToString(priceLevelOverrideRow["ProductID"]);
                priceLevelOverrideList.Add(priceLevelOverride);
            }

            return priceLevelOverrideList;
        }

        private List<ProductWithTimeBand> GetProductsWithPricesDetail(DataTable dataTable)
        {
            List<ProductWithTimeBand> productWithTimeBandList = new List<ProductWithTimeBand>();

            // Each field falls back to an empty string, DateTime.MinValue, zero or false when its
            // column is missing or its cell is null, so the converter copes with result sets that
            // leave columns out.
            foreach (var dataRow in dataTable.Rows)
            {
                if (dataRow != null)
                {
                    ProductWithTimeBand productWithTimeBand = new ProductWithTimeBand();

                    productWithTimeBand.ProductId = !((DataRow)dataRow).Table.Columns.Contains("ProductId") || ((DataRow)dataRow).IsNull("ProductId")
                        ? string.Empty
                        : Convert.ToString(((DataRow)dataRow)["ProductId"]);
                    productWithTimeBand.ProductDescription = !((DataRow)dataRow).Table.Columns.Contains("ProductDescription") || ((DataRow)dataRow).IsNull("ProductDescription")
                        ? string.Empty
                        : Convert.ToString(((DataRow)dataRow)["ProductDescription"]);
                    productWithTimeBand.Date = !((DataRow)dataRow).Table.Columns.Contains("Date") || ((DataRow)dataRow).IsNull("Date")
                        ? DateTime.MinValue
                        : Convert.ToDateTime(((DataRow)dataRow)["Date"]);
                    productWithTimeBand.DateFrom = !((DataRow)dataRow).Table.Columns.Contains("DateTimeFrom") || ((DataRow)dataRow).IsNull("DateTimeFrom")
                        ? DateTime.MinValue
                        : Convert.ToDateTime(((DataRow)dataRow)["DateTimeFrom"]);
                    productWithTimeBand.DateTo = !((DataRow)dataRow).Table.Columns.Contains("DateTimeTo") || ((DataRow)dataRow).IsNull("DateTimeTo")
                        ? DateTime.MinValue
                        : Convert.ToDateTime(((DataRow)dataRow)["DateTimeTo"]);
                    productWithTimeBand.TimeBandScheduleId = !((DataRow)dataRow).Table.Columns.Contains("TimeBandScheduleId") || ((DataRow)dataRow).IsNull("TimeBandScheduleId")
                        ? string.Empty
                        : Convert.ToString(((DataRow)dataRow)["TimeBandScheduleId"]);
                    productWithTimeBand.TimeBandId = !((DataRow)dataRow).Table.Columns.Contains("TimeBandId") || ((DataRow)dataRow).IsNull("TimeBandId")
                        ? string.Empty
                        : Convert.ToString(((DataRow)dataRow)["TimeBandId"]);
                    productWithTimeBand.IsDayException = ((DataRow)dataRow).Table.Columns.Contains("IsDayException") &&
                                                          !((DataRow)dataRow).IsNull("IsDayException") &&
                                                          Convert.ToBoolean(((DataRow)dataRow)["IsDayException"]);

                    productWithTimeBand.Price = !((DataRow)dataRow).Table.Columns.Contains("Price") || ((DataRow)dataRow).IsNull("Price")
                        ? decimal.Zero
                        : Convert.ToDecimal(((DataRow)dataRow)["Price"]);

                    productWithTimeBand.PriceLevelId = !((DataRow)dataRow).Table.Columns.Contains("PriceLevelID") || ((DataRow)dataRow).IsNull("PriceLevelID")
                        ? string.Empty
                        : Convert.ToString(((DataRow)dataRow)["PriceLevelID"]);
                    // Purchase is allowed only when PurchaseAllowedInd is exactly 1. The
                    // restrict-entry flag below follows the same rule.
                    productWithTimeBand.IsPurchaseAllowed = (((DataRow)dataRow).Table.Columns.Contains("PurchaseAllowedInd") &&
                                                             !((DataRow)dataRow).IsNull("PurchaseAllowedInd") &&
                                                             Convert.ToInt32(((DataRow)dataRow)["PurchaseAllowedInd"]) == 1
                        ? 1
                        : 0) != 0;

                    productWithTimeBand.IsRestrictEntry = (((DataRow)dataRow).Table.Columns.Contains("RestrictEntryInd") &&
                                                           !((DataRow)dataRow).IsNull("RestrictEntryInd") &&
                                                           Convert.ToInt32(((DataRow)dataRow)["RestrictEntryInd"]) == 1
                        ? 1
                        : 0) != 0;

                    // Unlike the other string fields, GroupId is taken with ToString on the cell
                    // rather than Convert.ToString.
                    productWithTimeBand.GroupId = !((DataRow) dataRow).Table.Columns.Contains("GroupId") || ((DataRow) dataRow).IsNull("GroupId")
                        ? string.Empty
                        : ((DataRow) dataRow)["GroupId"].ToString();

                    productWithTimeBandList.Add(productWithTimeBand);
                }
            }

            return productWithTimeBandList;
        }

        #endregion
    }
}
