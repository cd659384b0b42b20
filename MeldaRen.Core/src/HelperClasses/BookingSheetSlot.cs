/*
 * Builds the list of bookable slots for an activity, and each instance also serves as one slot
 * record handed back to callers. Every GetAvailableSlots overload ends in the BookingSlotRequest
 * version. That version first checks the member against an entry point, then splits by reservation
 * type. Class and course availability rows come from the business activity layer and become slots
 * through GetSlotDetails and SetClassStatus; reservation slots are built from calendar time bands,
 * bookable times and resource products, and each is rated by SetStatus. Data-access objects are
 * either injected through the properties and internal fields or created on demand by the
 * Get...Data methods, which pass the constructor's connection settings on when a server name was
 * given. GetAvailableBookableSlots is a separate path that validates products and hands the work
 * to a slot helper.
 */
namespace MeldaRen.Core.HelperClasses
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;
    using Business;
    using Constants;
    using Constants.Booking;
    using Data;
    using Errors;
    using MeldaRen.Core.Buisness;
    using MeldaRen.Core.Data.BaseObjects;
    using MeldaRen.Core.Transport;
    using MeldaRen.Core.Transport.ResultObjects;
    using MemberWebService.Errors;
    using Transport.QueryObjects;
    using Bookings = MeldaRen.Core.Data.Bookings;
    using IBookings = MeldaRen.Core.Data.IBookings;
    using Product = MeldaRen.Core.Buisness.Product;
    using ProductRestrictions = MeldaRen.Core.Buisness.ProductRestrictions;
    using Activities = MeldaRen.Core.Data.Activities;
    using Booking = MeldaRen.Core.Buisness.Booking;
    using Correspondences = MeldaRen.Core.Data.Correspondences;
    using MemberBasket = MeldaRen.Core.Data.MemberBasket;
    using Members = MeldaRen.Core.Data.Members;
    using Products = MeldaRen.Core.Data.Products;
    using SaleInvoices = MeldaRen.Core.Data.SaleInvoices;
    using SubscriptionType = MeldaRen.Core.Transport.ResultObjects.SubscriptionType;
    using Subscriptions = MeldaRen.Core.Data.Subscriptions;

    /// <summary>
    /// BookingSheet Slot has two roles. First is to get the list of available 
    /// slots based on various parameters. Second is to act as return type for available slots.
    /// </summary>
    [Serializable]
    public class BookingSheetSlot : IBaseDataObject, IBookingSheetSlot
    {
        #region Injected Dependencies
        /// <summary>
        /// Gets or sets ProductData
        /// </summary>
        [XmlIgnore]
        public IProductData ProductData { get; set; }

        /// <summary>
        /// Gets and Sets the BookingsData.
        /// </summary>
        [XmlIgnore]
        public IBookings BookingsData { get; set; }

        /// <summary>
        /// Gets and Sets the Booking Instance.
        /// </summary>
        [XmlIgnore]
        public IBooking BookingData { get; set; }

        /// <summary>
        /// Both return the values given to one of the connection constructors, and return null for
        /// instances built any other way.
        /// </summary>
        public string DbName { get { return _dbName; } }
        public string ServerName { get { return _serverName; } }

        /// <summary>
        /// Every data object, Product and ProductObjectPool this instance creates receives these
        /// settings. When _serverName is null, the Get...Data methods use the default constructors
        /// instead.
        /// </summary>
        private string _dbName = null;
        private string _serverName = null;
        private string _userId = null;
        private string _password = null;
        private bool _useTrustedSecurity = false;
        private string _applicationName = null;

        /// <summary>
        /// The internal data fields stay null until an assignment such as the ?? chain in
        /// GetAvailableSlots fills them. A value set here beforehand is kept and used instead of a
        /// newly created object.
        /// </summary>
        [XmlIgnore]
        internal ISaleInvoicesData SaleInvoicesData = null;

        [XmlIgnore]
        internal ICorrespondencesData CorrespondencesData = null;

        [XmlIgnore]
        internal IRestrictionsData RestrictionsData = null;

        [XmlIgnore]
        internal IMembersData MembersData = null;

        [XmlIgnore]
        internal ISubscriptionData SubscriptionData = null;

        [XmlIgnore]
        internal IEntryPointsData EntryPointsData = null;

        internal MeldaRen.Core.Buisness.IBusinessActivity BusinessActivity;

        [XmlIgnore]
        internal IActivityData ActivityData = null;

        [XmlIgnore]
        internal ICalendars CalendarData = null;

        /// <summary>
        /// GetAvailableBookableSlots uses this helper when it is set, and otherwise builds a new
        /// SlotHelper from the loaded data objects.
        /// </summary>
        [XmlIgnore]
        internal ISlotHelper SlotHelper = null;

        #endregion

        /// <summary>
        /// GetAvailableBookableSlots uses this member id when no id is supplied, so that a Member
        /// object can still be built for the slot helper.
        /// </summary>
        private const int unknownMemberId = -100;
        /// <summary>
        /// Every slot this instance creates receives a copy of this flag. GetSlotDetails turns
        /// statuses into their waiting-list variants only when both this flag and the row's
        /// WaitingListInd are set.
        /// </summary>
        private bool _waitingListsGloballyEnabled;

        [XmlIgnore]
        public bool IsMemberPriceLevelPurchaseAllowed { get; set; } = true;

        /// <summary>
        /// Leaves the waiting-list flag false and all connection fields null.
        /// </summary>
        private BookingSheetSlot()
        {

        }

        /// <summary>
        /// Connection fields stay null, so each data object is made with its default constructor.
        /// </summary>
        public BookingSheetSlot(bool waitingListsGloballyEnabled)
        {
            this._waitingListsGloballyEnabled = waitingListsGloballyEnabled;
        }

        /// <summary>
        /// The waiting-list flag stays false here, so GetSlotDetails never produces waiting-list
        /// statuses for slots created by this instance.
        /// </summary>
        public BookingSheetSlot(string dbName, string serverName, string userId, string password, bool useTrustedSecurity,
            string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Sets both the waiting-list flag and the connection settings. The reservation and class
        /// paths copy the flag into each slot they create.
        /// </summary>
        public BookingSheetSlot(bool waitingListsGloballyEnabled, string dbName, string serverName, string userId, string password, bool useTrustedSecurity,
            string applicationName)
        {
            this._waitingListsGloballyEnabled = waitingListsGloballyEnabled;
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        #region Properties
        /// <summary>
        /// For reservation slots this is the resource product id. For class and course slots it is
        /// the ActivityID column. The entry point restriction placeholder leaves it empty.
        /// </summary>
        public string ID { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Class and course slots set this to an empty string. RemoveCurrentBooking then matches
        /// such slots on their times alone.
        /// </summary>
        public string ResourceGroupID { get; set; }

        /// <summary>
        /// On reservation slots, EndTime is the start plus Duration minus one second. For example,
        /// 10:00 with a 60-minute duration ends at 10:59:59.
        /// </summary>
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// SlotStatus is serialized, while SlotDetailedStatus below is excluded from XML and
        /// carries the reason behind an Unavailable or Booked result.
        /// </summary>
        public SlotStatuses SlotStatus { get; set; }

        [XmlIgnore]
        public SlotDetailedStatus SlotDetailedStatus { get; set; }

        /// <summary>
        /// Measured in minutes, because every time calculation adds it with AddMinutes. It is
        /// copied from the activity.
        /// </summary>
        public int Duration { get; set; }

        public SlotTypes Type { get; set; }

        /// <summary>
        /// Reservation slots take this from the activity; class and course slots take it from each
        /// row's MaxBookees column.
        /// </summary>
        public int MaxBookees { get; set; }

        /// <summary>
        /// Filled from BMPartySize for class rows when that value parses, from BookingCount or
        /// BookeeCount in SetStatus, and raised by one in RemoveCurrentBooking.
        /// </summary>
        public int BookeesCount { get; set; }

        public bool IsMyBooking { get; set; }

        [XmlIgnore]
        public bool IsMemberOnWaitingList { get; set; }

        /// <summary>
        /// The attribute only affects XML output, where a value of -1 is left out. The property
        /// itself starts at 0 on a new slot.
        /// </summary>
        [DefaultValue(-1)]
        public int WaitingListCount { get; set; }

        public DateTime FirstBookedSlotStartTime { get; set; }

        /// <summary>
        /// OnWaitingList comes from the BookingMemberWaitingListInd column, and AnyOnWaitingList
        /// from MaxBookingMemberWaitingListInd. Both are set only for class and course rows.
        /// </summary>
        [XmlIgnore]
        public bool OnWaitingList { get; set; }

        [XmlIgnore]
        public bool AnyOnWaitingList { get; set; }

        /// <summary>
        /// SetStatus sets this only when a reservation slot ends up Available. It is the plain sum
        /// of the required products' prices.
        /// </summary>
        [XmlIgnore]
        public decimal Price { get; set; }

        [XmlIgnore]
        public string[] Locations { get; set; }

        [XmlIgnore]
        public string[] LocationsDescription { get; set; }

        public decimal? MinimumPrice { get; set; }

        public decimal? MaximumPrice { get; set; }

        public string BackColor { get; set; }

        /// <summary>
        /// GetSlotDetails fills this with "id - description" entries for each priced product whose
        /// PurchaseAllowed is false, but only when the slot's detailed status is
        /// PurchaseNotAllowed.
        /// </summary>
        public List<string> ProductsIdAndDescHavingRestrictions { get; set; }

        /// <summary>
        /// Holds the price level that GetUsedPriceLevelId picked from the required products when
        /// SetStatus found the slot Available.
        /// </summary>
        [XmlIgnore]
        public string UsedPriceLevelId { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// GetAvailableSlots
        /// </summary>
        /// <param name="activityId">activityId</param>
        /// <param name="userSelectedStartDateTime">userSelectedStartDateTime</param>
        /// <param name="userSelectedEndDateTime">userSelectedEndDateTime</param>
        /// <param name="memberId">memberId</param>
        /// <param name="entryPointId">entryPointId</param>
        /// <returns>BookingSheetSlot List</returns>
        public List<BookingSheetSlot> GetAvailableSlots(string activityId, DateTime userSelectedStartDateTime, DateTime userSelectedEndDateTime, int memberId, string entryPointId = null, int futureBookingDays = -1, int bookingId = -1)
        {
            // Passes null product ids and a non-free activity, so the full overload sets
            // considerAllProductsFromGroup to false.
            return GetAvailableSlots(activityId, userSelectedStartDateTime, userSelectedEndDateTime, memberId, null, false, entryPointId, futureBookingDays, bookingId);
        }

        /// <summary>
        /// Find the available slots based on the user selected dates and memberId
        /// </summary>
        /// <param name="activityId">activityId</param>
        /// <param name="userSelectedStartDateTime">userSelectedStartDateTime</param>
        /// <param name="userSelectedEndDateTime">userSelectedEndDateTime</param>
        /// <param name="memberId">memberId</param>
        /// <param name="shouldBeFreeActivity">shouldBeFreeActivity</param>
        /// <param name="entryPointId">entryPointId</param>
        /// <returns>BookingSheetSlot List</returns>
        public List<BookingSheetSlot> GetAvailableSlots(string activityId, DateTime userSelectedStartDateTime, DateTime userSelectedEndDateTime, int memberId, bool shouldBeFreeActivity, string entryPointId = null)
        {
            // Leaves product ids null and keeps the defaults of -1 for future booking days and
            // booking id. A negative future-days value is later replaced by the configured value.
            return GetAvailableSlots(activityId, userSelectedStartDateTime, userSelectedEndDateTime, memberId, null, shouldBeFreeActivity, entryPointId, -1, -1);
        }

        /// <summary>
        /// GetAvailableSlots
        /// </summary>
        /// <param name="activityId">activityId</param>
        /// <param name="userSelectedStartDateTime">userSelectedStartDateTime</param>
        /// <param name="userSelectedEndDateTime">userSelectedEndDateTime</param>
        /// <param name="memberId">memberId</param>
        /// <param name="productIds">productIds</param>
        /// <param name="entryPointId">entryPointId</param>
        /// <returns>BookingSheetSlot</returns>
        public List<BookingSheetSlot> GetAvailableSlots(string activityId, DateTime userSelectedStartDateTime, DateTime userSelectedEndDateTime, int memberId, List<string> productIds, string entryPointId = null)
        {
            // First we validate if given products are right ones for given activity...
            if (string.IsNullOrEmpty(activityId))
                throw new ArgumentNullException("Activity Id");

            // GetProductData returns the existing ProductData when it is set, so this assignment
            // only creates a new object when none was injected.
            this.ProductData = GetProductData();
            var basicActivity = GetActivityDetails(activityId, ProductData);
            // Both Populate calls must run before validation, because the validator reads the
            // activity's resource products.
            basicActivity.PopulateActivityDetails();
            basicActivity.PopulateProducts();

            ErrorMessage errorMessage = null;
            // If the products do not fit the activity, the validator fills errorMessage and its
            // text is thrown as an MWSAppException before any slot work starts.
            bool valid = ActivityValidationHelper.ValidateActivityResourceProducts(basicActivity,
                productIds.ToArray(), ref errorMessage);

            if (!valid)
                throw new MWSAppException(errorMessage.Message);

            // The product ids are passed on, so the next overload sets
            // considerAllProductsFromGroup to true.
            return GetAvailableSlots(activityId, userSelectedStartDateTime, userSelectedEndDateTime, memberId, productIds, false, entryPointId, -1, -1);
        }

        /// <summary>
        /// GetAvailableSlots
        /// </summary>
        /// <param name="activityId">activityId</param>
        /// <param name="userSelectedStartDateTime">userSelectedStartDateTime</param>
        /// <param name="userSelectedEndDateTime">userSelectedEndDateTime</param>
        /// <param name="memberId">memberId</param>
        /// <param name="productIds">productIds</param>
        /// <param name="shouldBeFreeActivity">shouldBeFreeActivity</param>
        /// <param name="entryPointId">entryPointId</param>
        /// <returns>BookingSheetSlot List</returns>
        public List<BookingSheetSlot> GetAvailableSlots(string activityId, DateTime userSelectedStartDateTime, DateTime userSelectedEndDateTime, int memberID, List<string> productIds, bool shouldBeFreeActivity, string entryPointId = null, int futureBookingDays = -1, int bookingId = -1)
        {
            // The members and subscription data must be loaded first, because the Member
            // constructor below takes them.
            this.ProductData = GetProductData();
            this.MembersData = GetMembersData();
            this.SubscriptionData = GetSubscriptionData();

            // Builds the member from the given id. The shown code performs no existence check
            // here, unlike GetAvailableBookableSlots.
            Member memberDetails = new Member(MembersData, SubscriptionData, memberID);

            //Get Activity details
            ActivityDetails activityDetails = GetActivityDetails(activityId, ProductData);
            activityDetails.PopulateActivityDetails();
            activityDetails.PopulateProducts(productIds);

            // This flag corresponds to the existence of productIds in the calling method.
            // If the calling method had passed productIds then goes ahead and apply productIds to products,
            // Otherwise just go ahead and apply resourceIds only for particular resourceGroup
            var considerAllProductsFromGroup = false;

            // Any non-null list, even an empty one, sets the flag to true. The call passes null
            // for earlyExitOnStatus, so every reservation resource is evaluated.
            if (productIds != null) considerAllProductsFromGroup = true;
            return GetAvailableSlots(activityDetails, userSelectedStartDateTime, userSelectedEndDateTime, memberDetails,
                productIds, shouldBeFreeActivity, considerAllProductsFromGroup, null, entryPointId, futureBookingDays, bookingId);
        }

        /// <summary>
        /// The positional call places advanceBookingPeriod into futureBookingDays. Its default of 0
        /// is not negative, so the class and course branches keep 0 instead of replacing it with
        /// the configured value.
        /// </summary>
        public List<BookingSheetSlot> GetAvailableSlots(ActivityDetails activityDetails, DateTime userSelectedStartDateTime, DateTime userSelectedEndDateTime,
            Member memberDetails, List<string> productIds, bool shouldBeFreeActivity, bool considerAllProdsFromResourceGroup,
            string entryPointId = null, int advanceBookingPeriod = 0)
        {
            return GetAvailableSlots(activityDetails, userSelectedStartDateTime, userSelectedEndDateTime, memberDetails,
                productIds, shouldBeFreeActivity, considerAllProdsFromResourceGroup, null, entryPointId, advanceBookingPeriod);
        }

        /// <summary>
        /// Packs the arguments into a BookingSlotRequest. OverrideSubscriptionRestriction is not
        /// set here, so it keeps whatever default the request type gives it.
        /// </summary>
        [Obsolete("Use public List<BookingSheetSlot> GetAvailableSlots(BookingSlotRequest bookingSlot)")]
        public List<BookingSheetSlot> GetAvailableSlots(ActivityDetails activityDetails, DateTime userSelectedStartDateTime,
            DateTime userSelectedEndDateTime, Member memberDetails, List<string> productIds, bool isFreeActivity,
            bool considerAllProdsFromResourceGroup, SlotStatuses? earlyExitOnStatus, string entryPointId = null,
            int futureBookingDays = -1, int bookingId = -1, ApplicationFacingType facing = ApplicationFacingType.MemberFacing,
            bool infringeOnUnpaidSalesInBasket = true, DateTime? currentDateTime = null,
            bool showBeyondForwardBookingPeriod = false)
        {

            BookingSlotRequest bookingSlot = new BookingSlotRequest
            {
                DetailsOfActivity = activityDetails,
                UserSelectedStartDateTime = userSelectedStartDateTime,
                UserSelectedEndDateTime = userSelectedEndDateTime,
                MemberDetails = memberDetails,
                ProductIds = productIds,
                IsFreeActivity = isFreeActivity,
                ConsiderAllProdsFromResourceGroup = considerAllProdsFromResourceGroup,
                EarlyExitOnStatus = earlyExitOnStatus,
                EntryPointId = entryPointId,
                FutureBookingDays = futureBookingDays,
                BookingId = bookingId,
                MemberFacing = facing,
                InfringeOnUnpaidSalesInBasket = infringeOnUnpaidSalesInBasket,
                CurrentDateTime = currentDateTime,
                ShowBeyondForwardBookingPeriod = showBeyondForwardBookingPeriod
            };
            return this.GetAvailableSlots(bookingSlot);
        }

        /// <summary>
        /// Unpacks the request into locals and then runs the entry point check. After that it takes
        /// one of three branches, for class, course or reservation, and each branch returns its own
        /// list.
        /// </summary>
        public List<BookingSheetSlot> GetAvailableSlots(BookingSlotRequest bookingSlot)
        {
            ActivityDetails activityDetails = bookingSlot.DetailsOfActivity;
            DateTime userSelectedStartDateTime = bookingSlot.UserSelectedStartDateTime;
            DateTime userSelectedEndDateTime = bookingSlot.UserSelectedEndDateTime;
            Member memberDetails = bookingSlot.MemberDetails;
            List<string> productIds = bookingSlot.ProductIds;
            bool isFreeActivity = bookingSlot.IsFreeActivity;
            bool considerAllProdsFromResourceGroup = bookingSlot.ConsiderAllProdsFromResourceGroup;
            SlotStatuses? earlyExitOnStatus = bookingSlot.EarlyExitOnStatus;
            string entryPointId = bookingSlot.EntryPointId;
            int futureBookingDays = bookingSlot.FutureBookingDays;
            int bookingId = bookingSlot.BookingId;
            ApplicationFacingType facing = bookingSlot.MemberFacing;
            bool infringeOnUnpaidSalesInBasket = bookingSlot.InfringeOnUnpaidSalesInBasket;
            DateTime? currentDateTime = bookingSlot.CurrentDateTime;
            bool showBeyondForwardBookingPeriod = bookingSlot.ShowBeyondForwardBookingPeriod;

            // An end earlier than the start returns null rather than an empty list. Equal start
            // and end values go on.
            if (userSelectedEndDateTime < userSelectedStartDateTime) return null; // No slots

            #region entryPoint setup & check
            // Initialize entry point
            var midnightOffset = 0.0m;
            // Only member-facing requests look up the site's midnight offset. Staff-facing
            // requests keep 0, which is then passed to ClassAvailabilityRequest.
            if (facing == ApplicationFacingType.MemberFacing)
            {
                var faceConfig = new MemberFacingConfig();
                midnightOffset = faceConfig.GetMidnightOffsetSettings(activityDetails.SiteID);
            }

            var entryPoint = default(MeldaRen.Core.Buisness.EntryPoint.EntryPoints);
            // With no entry point id, the entry point is built from the activity's site and a
            // fixed code, and no data objects are loaded for it.
            if (entryPointId == null)
            {
                entryPoint = new MeldaRen.Core.Buisness.EntryPoint.EntryPoints(activityDetails.SiteID, "!W00");
            }
            else
            {
                // Each ?? assignment keeps an injected or earlier object and only fills fields
                // that are still null. The EntryPoints constructor then receives these objects.
                EntryPointsData = EntryPointsData ?? GetEntryPointsData();
                RestrictionsData = RestrictionsData ?? GetRestrictionsData();
                SaleInvoicesData = SaleInvoicesData ?? GetSaleInvoicesData();
                CorrespondencesData = CorrespondencesData ?? GetCorrespondencesData();
                MembersData = MembersData ?? GetMembersData();
                SubscriptionData = SubscriptionData ?? GetSubscriptionData();
                ProductData = ProductData ?? GetProductData();
                BookingsData = BookingsData ?? GetBookingsData();


                entryPoint = new MeldaRen.Core.Buisness.EntryPoint.EntryPoints(entryPointId, EntryPointsData,
                        RestrictionsData, SaleInvoicesData, MembersData, CorrespondencesData, SubscriptionData);
            }

            // Both date arguments are the current time. A failed check or a DenyEntry status
            // replaces every real slot with one placeholder slot that spans the whole requested
            // range.
            if (!entryPoint.CheckEntryPoint(
                memberDetails,
                DateTime.Now, //  Entry Points will take care of current system date against slot date time by default.
                DateTime.Now, //  Entry Points will take care of current system date against slot date time by default.
                doFullCheck: true,
                isForBookingOrActivity: true,
                facing: facing,
                infringeOnUnpaidSalesInBasket: infringeOnUnpaidSalesInBasket) || entryPoint.EntryStatus == EntrypointResponse.DenyEntry)
            {
                // The placeholder has an empty ID and a zero waiting-list count, and its status is
                // EntryPointRestriction, so callers see one blocked slot instead of an empty list.
                var emptyTime = new BookingSheetSlot
                {
                    ID = "",
                    Description = "",
                    StartTime = userSelectedStartDateTime,
                    EndTime = userSelectedEndDateTime,
                    SlotStatus = SlotStatuses.EntryPointRestriction,
                    SlotDetailedStatus = SlotDetailedStatus.EntryPointRestriction,
                    Duration = activityDetails.Duration,
                    MaxBookees = activityDetails.MaxBookees,
                    WaitingListCount = 0,
                    Type = SlotTypes.Activity
                };
                return new List<BookingSheetSlot> { emptyTime };
            }

            // A ChargeInfringment status switches pricing to the member's infringement price level
            // in the class, course and pool loading paths below.
            var isInfringe = entryPoint.EntryStatus == EntrypointResponse.ChargeInfringment;
            #endregion

            // This list also serves as the fallback when GetSlotDetails returns null, so the class
            // and course branches always return a non-null list.
            var availableSlots = new List<BookingSheetSlot>();

            // Here we are Reservation or Courses (WebBooking)
            if (activityDetails.ReservationTypeDetails == ActivityDetails.ReservationType.Class)
            {
                # region Class
                // The class price level starts with the member's own level. Infringement replaces
                // it; otherwise a real member (id > 0) may get a level from a matching price-level
                // class entry.
                string priceLevelID = memberDetails.PriceLevelId;
                if (isInfringe)
                {
                    priceLevelID = memberDetails.InfringementPriceLevelID;
                }
                else
                {
                    // Calculate PriceLevel for member by valid subscription
                    if (memberDetails.MemberId > 0)
                    {
                        IMemberBasket memberBasket = new MemberBasket();
                        // Among the entries for this activity whose subscription type matches one
                        // of the member's subscriptions valid today, the one with the longest
                        // ForwardBookingPeriod wins. For example, matches with periods 7 and 14
                        // give the price level of the 14 entry. With no match, the member's level
                        // is kept.
                        var plos = memberBasket.GetPLOClasses(memberDetails.MemberId, activityDetails.ID);
                        if (plos.Any())
                        {
                            var subsInstance = new Subscriptions();

                            List<SubscriptionType> validSubs = subsInstance.GetValidMemberSubscriptionByDate(
                                memberDetails.MemberId, DateTime.Today);
                            PLOClass plo =
                                plos.Where(p => p.ID == activityDetails.ID
                                                    && validSubs.Any(
                                                    validSub => validSub.SubTypeId == p.SubsTypeID))
                                    .OrderByDescending(
                                        p => p.ForwardBookingPeriod)
                                    .FirstOrDefault();

                            if (plo != null)
                            {
                                priceLevelID = plo.PriceLevelID;
                            }
                        }
                    }

                }

                // The default of -1 is replaced with GetFutureBookingDaysConfigValue, which
                // returns 90.
                if (futureBookingDays < 0)
                {
                    futureBookingDays = GetFutureBookingDaysConfigValue();
                }


                // The class request uses the user's own start and end and passes the forward days
                // as TimeSpan. This is the only branch that forwards CurrentDateTime.
                var request = new ClassAvailabilityRequest
                {
                    ActivityId = activityDetails.ID,
                    MemberId = memberDetails.MemberId,
                    PriceLevelId = priceLevelID,
                    StartDateTime = userSelectedStartDateTime,
                    EndDateTime = userSelectedEndDateTime,
                    TimeSpan = futureBookingDays,
                    IncludeMemberBooked = true,
                    CurrentDateTime = currentDateTime,
                    MidnightOffset = midnightOffset,
                    ShowBeyondForwardBookingPeriod = showBeyondForwardBookingPeriod
                };


                // A new business activity object is built on each call, around the current
                // ActivityData or a newly created one.
                var businessActivity = GetBusinessActivity();
                var details = businessActivity.ClassAvailability(request);

                // Get status of each slot i.e whether it is booked or made available for booking 
                var detailsToSlots = new SlotDetailRequest
                {
                    DetailsOfActivity = activityDetails,
                    ActivityData = details,
                    MemberDetails = memberDetails,
                    IsInfringe = isInfringe,
                    IsFree = isFreeActivity,
                    OverrideSubcriptionRestriction = bookingSlot.OverrideSubscriptionRestriction
                };

                // GetSlotDetails returns null when the availability table is null or has no rows,
                // and the ?? then supplies the empty list.
                var classSlots = GetSlotDetails(detailsToSlots) ?? availableSlots;

                // Waiting list count is only relevant while a waiting list applies or the slot is full
                foreach (var classSlot in classSlots)
                {
                    // For example, an Available slot with MaxBookees 10 and BookeesCount 4 gets
                    // its count reset to 0. A FullyBooked slot at 10 of 10 keeps its count,
                    // because MaxBookees is not greater than BookeesCount.
                    if (classSlot.SlotStatus != SlotStatuses.AvailableWithWaitingList
                        && classSlot.SlotStatus != SlotStatuses.BookedOnWaitingList
                        && classSlot.SlotStatus != SlotStatuses.FullyBookedWithWaitingList
                        && classSlot.MaxBookees > classSlot.BookeesCount)
                    {
                        classSlot.WaitingListCount = 0;
                    }
                }

                return classSlots;
                #endregion
            }
            else if (activityDetails.ReservationTypeDetails == ActivityDetails.ReservationType.Course)
            {
                #region Course
                // Courses use only the member's own level or the infringement level. The
                // price-level class lookup used for classes does not happen here.
                string priceLevelID = memberDetails.PriceLevelId;
                if (isInfringe)
                {
                    priceLevelID = memberDetails.InfringementPriceLevelID;
                }

                if (futureBookingDays < 0)
                {
                    futureBookingDays = GetFutureBookingDaysConfigValue();
                }


                // The course request ignores the user's end time. It ends futureBookingDays after
                // the start (with the default, 90 days), always includes non-web-bookable courses,
                // and passes no CurrentDateTime.
                var request = new ClassAvailabilityRequest
                {
                    ActivityId = activityDetails.ID,
                    MemberId = memberDetails.MemberId,
                    PriceLevelId = priceLevelID,
                    StartDateTime = userSelectedStartDateTime,
                    EndDateTime = userSelectedStartDateTime.AddDays(futureBookingDays),
                    TimeSpan = futureBookingDays,
                    IncludeMemberBooked = true,
                    MidnightOffset = midnightOffset,
                    ShowBeyondForwardBookingPeriod = showBeyondForwardBookingPeriod,
                    WebBookableOnly = false
                };
                // Course and class availability use the same ClassAvailability call. They differ
                // only in the request built above.
                var businessActivity = GetBusinessActivity();
                var details = businessActivity.ClassAvailability(request);

                // Get status of each slot i.e whether it is booked or made available for booking 
                var detailsToSlots = new SlotDetailRequest
                {
                    DetailsOfActivity = activityDetails,
                    ActivityData = details,
                    MemberDetails = memberDetails,
                    IsInfringe = isInfringe,
                    IsFree = isFreeActivity,
                    OverrideSubcriptionRestriction = bookingSlot.OverrideSubscriptionRestriction
                };

                // As in the class branch, a null or empty availability table yields the shared
                // empty list.
                var courseSlots = GetSlotDetails(detailsToSlots) ?? availableSlots;

                // Waiting list count is only relevant while a waiting list applies or the slot is full
                foreach (var courseSlot in courseSlots)
                {
                    // Applies the same waiting-list count reset as the class branch, using the
                    // same four conditions.
                    if (courseSlot.SlotStatus != SlotStatuses.AvailableWithWaitingList
                        && courseSlot.SlotStatus != SlotStatuses.BookedOnWaitingList
                        && courseSlot.SlotStatus != SlotStatuses.FullyBookedWithWaitingList
                        && courseSlot.MaxBookees > courseSlot.BookeesCount)
                    {
                        courseSlot.WaitingListCount = 0;
                    }
                }

                return courseSlots;
                #endregion
            }
            else
            {
                #region Reservation

                // Get the dates range
                var weeekDays = GetDateRangeList(userSelectedStartDateTime, userSelectedEndDateTime);

                // Resource settings are cached across slots and reloaded only when a slot falls on
                // a new date.
                DataSet resourceSet = null;

                // Get Activity schedule exceptions to avoid show slot in that time range
                CalendarException calendarException = null;
                // The Calendar object supplies the time-band schedule exceptions for each day.
                // Time is offered only inside those bands.
                CalendarData = CalendarData ?? GetCalendarData();
                var calendar = new Calendar(activityDetails.CalendarID, CalendarData);
                var startAndEndTimes = new List<KeyValuePair<DateTime, DateTime>>();

                // Both reference times start at the user range. The day loop narrows them to the
                // first and last accepted slot, and GetProductPool then loads prices for exactly
                // that window.
                DateTime referenceStartTimeToLoadProdPriceDetails = userSelectedStartDateTime;
                DateTime referenceEndTimeToLoadProdPriceDetails = userSelectedEndDateTime;

                // Get the bookable times if any in the time range with bookable times
                ActivityData = ActivityData ?? GetActivityData();
                // Bookable times for the whole range are fetched once and filtered by date inside
                // the loop. An empty result returns the empty list before any per-day work is
                // done.
                var bookableTimes = ActivityData.GetBookableTimes(activityDetails.ID, userSelectedStartDateTime,
                            userSelectedEndDateTime);


                if (bookableTimes == null || bookableTimes.Count == 0)
                {
                    return availableSlots;
                }

                // Days come from GetDateRangeList, one per calendar date. Only the date part of
                // startDateTime is used below; the first-day time cut happens in the skip test for
                // each slot.
                foreach (var currentDate in weeekDays)
                {

                    // Start from the beginning of the day, or from the user selected time on the first day.
                    DateTime startDateTime = currentDate.Date;

                    // If start de slot is in the same day than first slot, start by user selected time.
                    if (userSelectedStartDateTime.Date == startDateTime.Date)
                        startDateTime = userSelectedStartDateTime;

                    // Reads the time-band exceptions for this date. A day with none produces no
                    // slots.
                    calendarException = calendar.GetTimeBandScheduleExceptionsFromDate(startDateTime.Date);


                    // A null result skips the whole day.
                    if (calendarException == null)
                    {
                        continue;
                    }

                    // Make available the time slots by considering the activity start frequency
                    var timeRangeBands = MergeTimeBands(calendarException.TimeBandScheduleExceptions);
                    // Overlapping bands are merged first, so the same start is not generated
                    // twice. The slot count per band is the band length divided by StartFrequency,
                    // rounded up. For example, 09:00 to 12:00 with a 30-minute frequency gives 6
                    // starts.
                    foreach (var timeRange in timeRangeBands)
                    {
                        // get the number of slots per day based on startFrequency time
                        var numberOfTimeSlots =
                            GetNumberOfTimeSlots(timeRange.StartTime.TimeOfDay, timeRange.EndTime.TimeOfDay,
                                activityDetails.StartFrequency);

                        // Every band starts on the current date at the band's time of day,
                        // whatever date the band's own values carry.
                        var slotStartDateTime = startDateTime.Date.Add(timeRange.StartTime.TimeOfDay);

                        // The first pass uses the band start. Each later pass adds StartFrequency,
                        // giving 09:00, 09:30, 10:00 and so on for a 30-minute frequency.
                        for (var slot = 0; slot < numberOfTimeSlots; slot++)
                        {
                            // Create start and end time here
                            slotStartDateTime = slot == 0
                                ? slotStartDateTime
                                : slotStartDateTime.AddMinutes(activityDetails.StartFrequency);
                            // A 60-minute slot starting at 09:30 ends at 09:30 + 60 min - 1 s =
                            // 10:29:59. The test below skips three kinds of slot: one that crosses
                            // midnight, one that starts before the user's start time on the first
                            // day, and one that ends after the user's end time on the last day. An
                            // end time with zero seconds counts as :59, so an end of 17:00:00
                            // admits a slot ending 17:00:59.
                            var slotEndDateTime =
                                slotStartDateTime.AddMinutes(activityDetails.Duration).AddSeconds(-1);

                            // Skip if this day time does not meet the original request
                            if ((slotEndDateTime.Date > slotStartDateTime.Date) ||
                                 (slotStartDateTime.Date == userSelectedStartDateTime.Date &&
                                  slotStartDateTime.TimeOfDay < userSelectedStartDateTime.TimeOfDay)
                                || slotStartDateTime.Date == userSelectedEndDateTime.Date &&
                                slotEndDateTime.TimeOfDay > (userSelectedEndDateTime.Second == 0 ? userSelectedEndDateTime.AddSeconds(59) : userSelectedEndDateTime).TimeOfDay)
                                continue;

                            // check for the bookable times
                            var resourceExists = false;

                            // check to see if the current slot is within the parent range for ActivityBookableTimes
                            if (slotEndDateTime.TimeOfDay <= (timeRange.EndTime.Second == 0 ? timeRange.EndTime.AddSeconds(59) : timeRange.EndTime).TimeOfDay)
                            {
                                // Rows are checked only when the slot ends inside the band, where
                                // a band end at :00 seconds is stretched to :59. Among available
                                // rows, a same-day row that contains the slot sets the flag. Once
                                // the flag is set, a later same-day row with an empty
                                // ProductGroupID that does not contain the slot clears it and
                                // stops the loop, so the result depends on the order in which the
                                // rows are returned.
                                foreach (
                                    var activityBookableTimeSlice in
                                        bookableTimes.Where(a => a.Availability == 1))
                                {
                                    // A row contains the slot when the row start is no later than
                                    // the slot start and the row end, stretched to :59 when its
                                    // seconds are zero, is no earlier than the slot end.
                                    if (slotStartDateTime.TimeOfDay >= activityBookableTimeSlice.StartTime.TimeOfDay
                                        && (slotEndDateTime.TimeOfDay <= (activityBookableTimeSlice.EndTime.Second == 0 ? activityBookableTimeSlice.EndTime.AddSeconds(59) : activityBookableTimeSlice.EndTime).TimeOfDay)
                                        && activityBookableTimeSlice.DateVal.Date == currentDate.Date)
                                    {
                                        resourceExists = true;
                                    }
                                    else if (resourceExists
                                        && activityBookableTimeSlice.DateVal.Date == currentDate.Date
                                        && String.IsNullOrEmpty(activityBookableTimeSlice.ProductGroupID))
                                    {
                                        resourceExists = false;
                                        break;
                                    }
                                }
                            }

                            // Only slots inside an available bookable-time row go on to the
                            // per-product blocking check.
                            if (resourceExists)
                            {
                                // Check to see if any product from the activity has a non-available resource 
                                var eliminateResource = false;
                                // The slot is dropped when any activity product has a same-day
                                // unavailable row that contains the slot start, contains the slot
                                // end, or lies wholly inside the slot.
                                foreach (var resourceProduct in activityDetails.ProductsList)
                                {
                                    // Here a row end with zero seconds is pulled back one second.
                                    // A block from 10:00 to 11:00:00 therefore ends at 10:59:59
                                    // and does not block a slot starting at 11:00.
                                    if (bookableTimes.ToList().Exists(
                                        a => (a.Availability == 0
                                            && a.DateVal.Date == currentDate.Date
                                            && slotStartDateTime.TimeOfDay >= a.StartTime.TimeOfDay
                                            && slotStartDateTime.TimeOfDay <= (a.EndTime.Second == 0 ? a.EndTime.AddSeconds(-1) : a.EndTime).TimeOfDay
                                            && a.ProductID == resourceProduct.ProductID))
                                            || (bookableTimes.ToList().Exists(
                                                a => (a.Availability == 0
                                                    && a.DateVal.Date == currentDate.Date
                                                    && slotEndDateTime.TimeOfDay >= a.StartTime.TimeOfDay
                                        && slotEndDateTime.TimeOfDay <= (a.EndTime.Second == 0 ? a.EndTime.AddSeconds(-1) : a.EndTime).TimeOfDay
                                                    && a.ProductID == resourceProduct.ProductID)))
                                            || bookableTimes.ToList().Exists(
                                                a => (a.Availability == 0
                                                    && a.DateVal.Date == currentDate.Date
                                                    && a.StartTime.TimeOfDay >= slotStartDateTime.TimeOfDay
                                                    && (a.EndTime.Second == 0 ? a.EndTime.AddSeconds(-1) : a.EndTime).TimeOfDay <= slotEndDateTime.TimeOfDay
                                                    && a.ProductID == resourceProduct.ProductID))
                                        )
                                    {
                                        eliminateResource = true;
                                        break;
                                    }
                                }

                                // One blocked product removes the slot for every resource, because
                                // slots are only created per resource later.
                                if (eliminateResource)
                                    continue;

                                // The first accepted slot fixes the pricing window start, and
                                // every accepted slot moves the window end, so the pair spans the
                                // first to the last accepted slot.
                                if (startAndEndTimes.Count == 0)
                                    referenceStartTimeToLoadProdPriceDetails = slotStartDateTime;
                                referenceEndTimeToLoadProdPriceDetails = slotEndDateTime;

                                // Slots are added day by day in band order. The resource-settings
                                // cache below depends on this date order to load once per day.
                                startAndEndTimes.Add(new KeyValuePair<DateTime, DateTime>(slotStartDateTime, slotEndDateTime));
                            }

                        }
                    }
                }
                // With no accepted times, the method returns the empty list before it queries
                // density data or builds the product pool.
                if (startAndEndTimes.Count == 0)
                {
                    return availableSlots;
                }


                DataTable densityLimits = null;

                // The member's not-available slots for the activity are fetched once over the full
                // user range. SetStatus matches them against each slot.
                var densityBookedSlotsRequest = new GetDensityBookedSlotsRequest
                {
                    ActivityData = ActivityData,
                    DateFrom = userSelectedStartDateTime,
                    DateTo = userSelectedEndDateTime,
                    MemberId = memberDetails.MemberId,
                    ActivityId = activityDetails.ID
                };
                // This table is passed to every SetStatus call and filtered there by product id
                // and time overlap.
                DataTable densityBookedSlots = GetDensityBookedSlots(densityBookedSlotsRequest);
                IEnumerable<Product> resourceProducts;
                // The condition is true for staff-facing requests and for any activity that is not
                // a party. Only a member-facing party activity is limited to plain Resource
                // products and leaves densityLimits null.
                if (facing == ApplicationFacingType.StaffFacing || (facing != ApplicationFacingType.StaffFacing && !bookingSlot.DetailsOfActivity.PartyInd))
                {
                    resourceProducts = activityDetails.ProductsList.Where(prod =>
                        prod.Type == ProductType.Resource ||
                        prod.Type == ProductType.DensityResource);

                    // Density limits are loaded only in this branch. For member-facing party
                    // activities, each slot's densityLimit therefore stays null.
                    densityLimits = GetDensityLimits(ActivityData, userSelectedStartDateTime,
                        userSelectedEndDateTime, activityDetails.ID);
                }
                else
                {
                    resourceProducts = activityDetails.ProductsList.Where(prod =>
                        prod.Type == ProductType.Resource);
                }
                // The pool is built once for the narrowed window. Each time pair then loads its
                // own details into the pool and flushes its price-level details after use, and the
                // pool is disposed at the end.
                var productObjectPool = GetProductPool(activityDetails, memberDetails, isInfringe, referenceStartTimeToLoadProdPriceDetails, referenceEndTimeToLoadProdPriceDetails);
                // Ungrouped resources with a quantity above 0. When one of them is taken at a
                // time, every resource at that time is blocked.
                var resourcesNotInGroup = GetResourcesNotInGroup(activityDetails, facing);

                var resourceSettingsDate = default(DateTime?);
                // Each start and end pair is one time. For it, every resource product becomes a
                // separate slot.
                foreach (var pair in startAndEndTimes)
                {
                    var slotsList = new List<BookingSheetSlot>();

                    // The product details must be loaded into the pool for this exact time before
                    // GetFullyPopulatedProducts reads them from it.
                    var productIdsOfActivity = activityDetails.ProductsList.Select(x => x.ProductID).ToList();
                    productObjectPool.LoadAndPrepareProductDetail(productIdsOfActivity, pair.Key, pair.Value);

                    // Get the populated products
                    var fullyPopulatedProducts = GetFullyPopulatedProducts(activityDetails, pair.Key, memberDetails, isInfringe, productObjectPool);

                    // Get the Activity ResourceSettings
                    // Avoid always calling the procedure. Cache result.
                    if ((resourceSettingsDate == null) || (((DateTime)resourceSettingsDate).Date != pair.Key.Date))
                    {

                        // Settings are reloaded only when this pair's date differs from the last
                        // loaded one, so slots on the same day share a single query.
                        resourceSettingsDate = pair.Key;
                        resourceSet = activityDetails.GetActivityResourceSettings(memberDetails.MemberId, pair.Key, bookingId);

                    }

                    foreach (var resource in resourceProducts)
                    {
                        // Each resource gets its own slot. The slot ID is the resource product id,
                        // and the status starts as Available before SetStatus refines it.
                        var availableSlot = new BookingSheetSlot(_waitingListsGloballyEnabled);
                        availableSlot.ID = resource.ProductID;
                        availableSlot.ResourceGroupID = resource.ResourceGroupID;
                        availableSlot.Description = "";
                        availableSlot.StartTime = pair.Key;
                        availableSlot.EndTime = pair.Value;
                        //temporary manage the status to avoid calculate SetStatus if is not neccessary
                        availableSlot.SlotStatus = SlotStatuses.Available;
                        availableSlot.Duration = activityDetails.Duration;
                        availableSlot.MaxBookees = activityDetails.MaxBookees;
                        // A Reservation activity type is labelled Class and any other type
                        // Activity.
                        availableSlot.Type = activityDetails.Type == ActivityDetails.ActivityType.Reservation
                                                 ? SlotTypes.Class
                                                 : SlotTypes.Activity;

                        int? densityLimit = null;
                        // The limit is looked up per resource and time only when density limits
                        // were loaded above. Otherwise SetStatus gets null, and the staff density
                        // checks there do nothing.
                        if (densityLimits != null)
                            densityLimit = SlotDatabaseHelper.GetDensityLimitForSlot(availableSlot.ID, availableSlot.StartTime, availableSlot.EndTime, densityLimits);

                        //Order menter is important. Pool has the price level information.
                        var detailRequest = new StatusDetailsRequest
                        {
                            Activity = activityDetails,
                            FullyPopulatedProducts = fullyPopulatedProducts,
                            ResourceSet = resourceSet,
                            MemberDetails = memberDetails,
                            Calendar = calendar,
                            IsInfringe = isInfringe,
                            ProductObjectPool = productObjectPool,
                            IsFree = isFreeActivity,
                            ConsiderAllProductsFromResourceGroup = considerAllProdsFromResourceGroup,
                            ResourceProductType = resource.Type,
                            ApplicationFacingType = facing,
                            BookedSlots = densityBookedSlots,
                            DensityLimit = densityLimit,
                            OverrideSubscriptionRestriction = bookingSlot.OverrideSubscriptionRestriction
                        };
                        //difference between Staff and Member is check previusAllowedInvoiceCount and productInInvoice
                        availableSlot.SetStatus(detailRequest);

                        // When earlyExitOnStatus matches, only this time's slots gathered so far
                        // are returned. Slots from earlier times, RemoveCurrentBooking and pool
                        // disposal are skipped on that path.
                        slotsList.Add(availableSlot);

                        // Stop as soon as a slot reaches the requested status
                        if (availableSlot.SlotStatus == earlyExitOnStatus)
                            return slotsList;

                    }
                    // Finds ungrouped resources at this time that are not Available. For example,
                    // if ungrouped resource A is booked and grouped resource B is free, B is still
                    // marked Unavailable.
                    var unAvailableResourseReserveded = slotsList.Where(slot => resourcesNotInGroup.Contains(slot.ID) && slot.SlotStatus != SlotStatuses.Available);
                    // Any hit blocks the whole time, not only the resource concerned.
                    if (unAvailableResourseReserveded.Count() > 0)
                    {
                        // The detailed status becomes HasBeenBooked for every slot at this time,
                        // overwriting any reason SetStatus gave.
                        foreach (var slot in slotsList)
                        {
                            slot.SlotStatus = SlotStatuses.Unavailable;
                            slot.SlotDetailedStatus = SlotDetailedStatus.HasBeenBooked;
                        }
                    }

                    // Slots are only added to the result after the group blocking rule has run for
                    // this time.
                    availableSlots.AddRange(slotsList);
                    // Price-level details are flushed so that the next time loads its own prices.
                    productObjectPool.FlushPriceLevelDetails();
                }
                // Marks the booking being edited as booked, then disposes the pool after its last
                // use.
                RemoveCurrentBooking(availableSlots, bookingId, memberDetails.MemberId, userSelectedStartDateTime);
                productObjectPool.Dispose();
                return availableSlots;
                #endregion
            }

        }

        /// <summary>
        /// Passes null as the first argument and filters by the activity and the user range.
        /// </summary>
        private DataTable GetDensityLimits(IActivityData activityData, DateTime dateFrom, DateTime dateTo, string activityId)
        {
            return activityData.GetDensityLimits(null, dateFrom, dateTo, activityId);
        }

        /// <summary>
        /// Carries the inputs for one not-available-slots query.
        /// </summary>
        public class GetDensityBookedSlotsRequest
        {
            public IActivityData ActivityData { get; set; }
            public DateTime DateFrom { get; set; }
            public DateTime DateTo { get; set; }
            public int MemberId { get; set; }
            public string ActivityId { get; set; }
        }

        /// <summary>
        /// Forwards the request to GetNotAvailableSlots with null as the first argument.
        /// </summary>
        private DataTable GetDensityBookedSlots(GetDensityBookedSlotsRequest request)
        {
            return request.ActivityData.GetNotAvailableSlots(null, request.DateFrom, request.DateTo, request.MemberId, request.ActivityId);
        }

        /// <summary>
        /// A bookingId of -1 means no booking is being edited, and the method returns at once.
        /// </summary>
        internal void RemoveCurrentBooking(List<BookingSheetSlot> slots, int bookingId, int memberId, DateTime startTime)
        {
            if (bookingId == -1)
                return;
            // Uses the injected BookingsData or creates one.
            BookingsData = BookingsData ?? GetBookingsData();
            // Looks for the member's booking from one second before startTime, filtered by
            // bookingId.
            var bookingprods = BookingsData.GetMemberBookingsWithProducts(memberId, startTime.AddSeconds(-1), bookingId);
            if (bookingprods == null || bookingprods.Count == 0)
                return;
            // Takes the first resource product group of the first booking product that has any
            // groups. It stays null when no product has one.
            ResourceProductGroup resourceProdGroup = null;
            if (bookingprods.Count() > 0 && bookingprods.Any(p => p.ResourceProductGroups != null && p.ResourceProductGroups.Count > 0))
                resourceProdGroup = bookingprods.First(p => p.ResourceProductGroups != null && p.ResourceProductGroups.Count > 0).ResourceProductGroups.First();
            // A matching slot becomes Booked and its BookeesCount goes up by one. A grouped slot
            // matches only when its ID equals the first product in that resource group.
            slots.ForEach(delegate(BookingSheetSlot p)
            {
                // The slots are compared with the first returned booking product's times only. For
                // grouped slots, a match needs a resource group from the booking products.
                if (p.StartTime == bookingprods.First().StartDateTime
                    && p.EndTime == bookingprods.First().EndDateTime
                    && (string.IsNullOrEmpty(p.ResourceGroupID) || (resourceProdGroup != null && resourceProdGroup.Products.First().ID == p.ID))
                    )
                {
                    p.SlotStatus = SlotStatuses.Booked;
                    p.BookeesCount++;
                }
            }
            );


        }

        /// <summary>
        /// Merges the Time bands if the time intervals are overlapping.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private List<MergeTimeBand> MergeTimeBands(List<TimeBandScheduleExceptionDetails> list)
        {
            // An end time with zero seconds is stretched to :59 before reconciling. AllowEntry is
            // the inverse of the band's RestrictEntryInd, and TimeBandHelper does the merging.
            return TimeBandHelper.ReconcileTimeBand(
                        list.Select(d => new TimeBand
                        {
                            DateFrom = d.StartTime,
                            DateTo = (d.EndTime.Second == 0 ? d.EndTime.AddSeconds(59) : d.EndTime),
                            AllowEntry = !d.TimeBand.RestrictEntryInd,
                            TimeBandId = d.TimeBand.TimeBandId,
                            TimeBandScheduleId = d.TimeBandSchedule.TimeBandScheduleId
                        }).ToList());
        }

        /// <summary>
        /// Builds a pool around a new Product that uses the same data object and connection
        /// settings. It loads restrictions, basic details and then prices, in that order, for the
        /// given window at the member's level, or at the infringement level when isInfringe is set.
        /// </summary>
        internal ProductObjectPool GetProductPool(IActivityDetails activityDetails, Member memberDetails, bool isInfringe, DateTime rangeStartingDateTime, DateTime rangeEndingDateTime)
        {
            if (this.ProductData == null)
            {
                this.ProductData = GetProductData();
            }
            MeldaRen.Core.Buisness.ProductObjectPool productObjectPool = new MeldaRen.Core.Buisness.ProductObjectPool(
                    product: new MeldaRen.Core.Buisness.Product(
                        productData: ProductData, 
                        dbName: this._dbName, 
                        serverName: this._serverName, 
                        userId: this._userId, 
                        password: this._password, 
                        useTrustedSecurity: this._useTrustedSecurity, 
                        applicationName: this._applicationName), 
                    productData: ProductData,
                    dbName: _dbName, 
                    serverName: _serverName, 
                    userId: _userId, 
                    password: _password, 
                    useTrustedSecurity: _useTrustedSecurity, 
                    applicationName: _applicationName
                );
            
            productObjectPool.LoadProductRestrictions(activityDetails.ProductsList);

            productObjectPool.LoadProductBasicDetails(activityDetails.ProductsList);
            // Pool PriceLevel calculation depends on isInfringe variable.
            var memberPriceLevelToBeUsed = memberDetails.PriceLevelId;
            if (isInfringe)
            {
                memberPriceLevelToBeUsed = memberDetails.InfringementPriceLevelID;
            }

            // Duration and StartFrequency are cast to short for the pool call.
            productObjectPool.LoadProductDetailsByPricelevelAndDateRange(activityDetails.ProductsList, memberPriceLevelToBeUsed, memberDetails.MemberId,
            rangeStartingDateTime, rangeEndingDateTime, isInfringe, activityDetails.SiteID, (short)activityDetails.Duration, (short)activityDetails.StartFrequency);

            return productObjectPool;
        }

        /// <summary>
        /// Rounds the time of day down to a whole multiple of the interval. For example, 10:47 is
        /// 647 minutes; with 15 that is 43.13, truncated to 43, giving 645 minutes (10:45).
        /// </summary>
        private static double GetSkipIntervalInMinutes(DateTime userSelectedStartDateTime, double slotStartInMinutes)
        {
            var timeOfDayAsMinutes = userSelectedStartDateTime.TimeOfDay;
            var skewTime = Math.Truncate(timeOfDayAsMinutes.TotalMinutes / slotStartInMinutes);
            var skipInterval = (skewTime * slotStartInMinutes);
            return skipInterval;

        }

        /// <summary>
        /// Always returns 90. Negative futureBookingDays values in the class and course branches
        /// are replaced with it.
        /// </summary>
        private int GetFutureBookingDaysConfigValue()
        {
            return 90;
        }

        /// <summary>
        /// Returns the slot details for a time band which has activities
        /// </summary>
        /// <param name="activityDetails"></param>
        /// <param name="details"></param>
        /// <returns></returns>
        internal List<BookingSheetSlot> GetSlotDetails(IActivityDetails activityDetails, DataTable details,
            Member memberDetails, bool isInfringe, bool isFree)
        {
            // The subscription override is not set here, so it keeps the request type's default.
            var slotDetails = new SlotDetailRequest
            {
                DetailsOfActivity = activityDetails,
                ActivityData = details,
                MemberDetails = memberDetails,
                IsInfringe = isInfringe,
                IsFree = isFree
            };
            return GetSlotDetails(slotDetails);
        }

        /// <summary>
        /// Runs two passes. The first turns every availability row into a slot with statuses from
        /// the row. The second prices and checks restrictions only for slots still Available.
        /// </summary>
        internal List<BookingSheetSlot> GetSlotDetails(SlotDetailRequest slotDetail)
        {
            IActivityDetails activityDetails = slotDetail.DetailsOfActivity;
            DataTable details = slotDetail.ActivityData;
            Member memberDetails = slotDetail.MemberDetails;
            bool isInfringe = slotDetail.IsInfringe;
            bool isFree = slotDetail.IsFree;

            // Returns null instead of an empty list for both a null table and a table with no
            // rows.
            if (details == null) return null;
            if (details.Rows.Count == 0) return null;
            List<BookingSheetSlot> availableClasses = new List<BookingSheetSlot>();
            List<KeyValuePair<DateTime, DateTime>> startAndEndTimes = new List<KeyValuePair<DateTime, DateTime>>();

            foreach (DataRow details1 in details.Rows)
            {
                // Each row must have these columns. Convert.ToInt32 and Convert.ToBoolean throw on
                // DBNull; only BMPartySize is read with TryParse.
                var isBeyondForwardPeriod = Convert.ToBoolean(details1["IsBeyondForwardBookingPeriod"]);

                // Every row creates a new slot that carries this instance's waiting-list flag,
                // with an empty ResourceGroupID and the activity's Duration.
                var availableClass = new BookingSheetSlot(_waitingListsGloballyEnabled)
                {
                    ResourceGroupID = string.Empty,
                    Duration = activityDetails.Duration,
                    MaxBookees = Convert.ToInt32(details1["MaxBookees"]),
                    Type = SlotTypes.Class,
                    ID = Convert.ToString(details1["ActivityID"]),
                    Description = Convert.ToString(details1["Description"]),
                    StartTime = Convert.ToDateTime(details1["StartDateTime"]),
                    EndTime = Convert.ToDateTime(details1["EndDateTime"]),
                    SlotStatus = GetSlotStatuses(Convert.ToInt32(details1["MemberBooked"]))
                };

                // MemberBooked values other than 0, 1 and 2 map to Unavailable, and the reason is
                // recorded as HasBeenBooked.
                if (availableClass.SlotStatus == SlotStatuses.Unavailable)
                {
                    availableClass.SlotDetailedStatus = SlotDetailedStatus.HasBeenBooked;
                }

                // A row beyond the forward booking period becomes Unavailable whatever
                // MemberBooked said.
                if (isBeyondForwardPeriod)
                {
                    availableClass.SlotStatus = SlotStatuses.Unavailable;
                    availableClass.SlotDetailedStatus = SlotDetailedStatus.BeyondAdvanceBookingPeriod;
                }

                // WaitingListInd must be exactly 1 to enable the waiting-list statuses below.
                bool waitingListOn = Convert.ToInt32(details1["WaitingListInd"]) == 1;

                availableClass.OnWaitingList = Convert.ToInt32(details1["BookingMemberWaitingListInd"]) == 1;
                availableClass.AnyOnWaitingList = Convert.ToInt32(details1["MaxBookingMemberWaitingListInd"]) == 1;
                availableClass.WaitingListCount = Convert.ToInt32(details1["WaitingListCount"]);

                int bookeesCount;
                // A BMPartySize value that is empty or not a number leaves BookeesCount at 0.
                bool hasPartySize = int.TryParse(details1["BMPartySize"].ToString(), out bookeesCount);
                if (hasPartySize) availableClass.BookeesCount = bookeesCount;

                // Member booked slots need to be change in status always
                if (availableClass.SlotStatus == SlotStatuses.Booked && availableClass.OnWaitingList)
                    availableClass.SlotStatus = SlotStatuses.BookedOnWaitingList;

                // When a waiting list is in use, mark full or nearly full slots accordingly
                if (_waitingListsGloballyEnabled & waitingListOn)
                {
                    // Both flags are read with a non-short-circuit &. For example, MaxBookees 10,
                    // BookeesCount 8 and WaitingListCount 2 give 10 >= 10, so an Available slot
                    // becomes AvailableWithWaitingList.
                    if (availableClass.SlotStatus == SlotStatuses.FullyBooked)
                    {
                        availableClass.SlotStatus = SlotStatuses.FullyBookedWithWaitingList;
                    }
                    else if (availableClass.SlotStatus == SlotStatuses.Available)
                    {
                        // The sum counts people already queued against capacity, so a slot with
                        // free places can still be shown as needing the waiting list.
                        if (availableClass.WaitingListCount + availableClass.BookeesCount >= availableClass.MaxBookees)
                        {
                            availableClass.SlotStatus = SlotStatuses.AvailableWithWaitingList;
                        }
                    }
                }

                // The list keeps the table's row order.
                availableClasses.Add(availableClass);
                startAndEndTimes.Add(new KeyValuePair<DateTime, DateTime>(availableClass.StartTime, availableClass.EndTime));
            }

            // Only slots still Available get the product lookup below, which queries the booking
            // products once for each slot.
            foreach (var availableClass in availableClasses)
            {
                // Other statuses keep the values set in the first pass.
                if (availableClass.SlotStatus == SlotStatuses.Available)
                {
                    // Get the required products
                    var requiredProducts = GetBookingProducts(activityDetails.ID, availableClass.StartTime);
                    // A slot with no booking products cannot be bought and becomes
                    // PurchaseNotAllowed.
                    if (requiredProducts == null || requiredProducts.Count == 0)
                    {
                        availableClass.SlotStatus = SlotStatuses.Unavailable;
                        availableClass.SlotDetailedStatus = SlotDetailedStatus.PurchaseNotAllowed;
                    }
                    else
                    {
                        // Get the populated products
                        var pricedProducts = GetSlotsProductsDetails(activityDetails, availableClass.StartTime,
                            requiredProducts, memberDetails, isInfringe);

                        // The priced products get the activity's quantities so that the
                        // free-activity price check multiplies by the right numbers.
                        SetProductQuantityAsPerActivity(activityDetails.ProductsList, pricedProducts);

                        // Get the status of the bookee on various parameters like product restriction and resource settings
                        var classStatusDetails = new ClassStatusRequest
                        {
                            Activity = activityDetails,
                            MemberDetails = memberDetails,
                            IsFree = isFree,
                            PricedProducts = pricedProducts,
                            IsAnonymousMode = false,
                            OverrideSubscriptionRestriction = slotDetail.OverrideSubcriptionRestriction
                        };
                        // SetClassStatus only ever lowers the status. A slot that passes every
                        // check stays Available.
                        availableClass.SetClassStatus(classStatusDetails);

                        // Code will get the list of products which had restricted booking entries.
                        if (availableClass.SlotDetailedStatus == SlotDetailedStatus.PurchaseNotAllowed)
                        {
                            // The list is created only when it is first needed.
                            if (availableClass.ProductsIdAndDescHavingRestrictions == null)
                            {
                                availableClass.ProductsIdAndDescHavingRestrictions = new List<string>();
                            }

                            // Only the products that blocked the purchase are listed, as "id -
                            // description".
                            foreach (var prod in pricedProducts.Where(e => !e.PurchaseAllowed))
                            {
                                StringBuilder productIdAndDesc = new StringBuilder();
                                productIdAndDesc.Append(prod.ProductID)
                                    .Append(" - ")
                                    .Append(prod.ProductDescription);
                                availableClass.ProductsIdAndDescHavingRestrictions.Add(productIdAndDesc.ToString());
                            }
                        }
                    }

                }
            }
            return availableClasses;
        }

        /// <summary>
        /// Set product quantity as per activity if priced product has null.
        /// This has been done as price recognition is done against product id only and activity has not product quantity.
        /// </summary>
        /// <param name="products">Activity Products.</param>
        /// <param name="pricedProducts">Priced Products</param>
        internal void SetProductQuantityAsPerActivity(List<Product> products, IEnumerable<Product> pricedProducts)
        {
            // Each priced product takes the quantity of the activity product with the same
            // ProductID, or 0 when none matches. ProductIDs must be unique in products, since
            // SingleOrDefault throws when more than one matches.
            int qunatity = 0;
            foreach (var item in pricedProducts)
            {
                qunatity = products.Where(q => q.ProductID == item.ProductID).Select(q => q.Quantity).SingleOrDefault();
                item.Quantity = qunatity;
            }
        }

        /// <summary>
        /// Builds a new pool on each call and loads restrictions and basic details for the required
        /// products. It then prices them for one window from the start to start plus Duration,
        /// without the one-second trim used for slots.
        /// </summary>
        public IEnumerable<Product> GetSlotsProductsDetails(BookingSheetSlot.GetSlotsProductsDetailsRequest request)
        {
            if (this.ProductData == null)
            {
                this.ProductData = GetProductData();
            }
            // The pool uses a new Product around the same data object and connection settings.
            ProductObjectPool ls_pool = new ProductObjectPool(new Product(ProductData, this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName), ProductData,
                    _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            ls_pool.LoadProductRestrictions(request.RequiredProducts);
            ls_pool.LoadProductBasicDetails(request.RequiredProducts);

            // Get member price level
            var priceLevelID = request.MemberDetails.PriceLevelId;
            if (request.IsInfringe)
            {
                priceLevelID = request.MemberDetails.InfringementPriceLevelID;
            }

            // For example, a 10:00 start with a 45-minute activity prices the window 10:00 to
            // 10:45.
            List<KeyValuePair<DateTime, DateTime>> startAndEndTimes = new List<KeyValuePair<DateTime, DateTime>>() { new KeyValuePair<DateTime, DateTime>(request.StartTime, request.StartTime.AddMinutes(request.ActivityDetails.Duration)) };
            IEnumerable<string> addOnPriceLevelIds = null;
            var includeKeyBookee = true;
            // For a party booking with details, the add-on price levels are passed to the loader
            // and IncludeKeyBookee decides whether the main bookee's products stay.
            if (request.IsPartyBooking && request.PartyBookingDetails != null)
            {
                addOnPriceLevelIds = request.PartyBookingDetails.Addons.Select(p => p.PriceLevelId);
                includeKeyBookee = request.PartyBookingDetails.IncludeKeyBookee;
            }

            var loaderRequest = new MeldaRen.Core.Buisness.ProductObjectPool.LoadProductDetailsByPricelevelRequest
            {
                ProductList = request.RequiredProducts,
                PriceLevelIdToBeUsed = priceLevelID,
                MemberId = request.MemberDetails.MemberId,
                StartAndEndTimes = startAndEndTimes,
                IsInfringed = request.IsInfringe,
                SiteID = request.ActivityDetails.SiteID,
                AddOnPriceLevelIds = addOnPriceLevelIds
            };
            // After this call, the pool's ProductDetailsByPricelevel dictionary holds the priced
            // products read below.
            ls_pool.LoadProductDetailsByPricelevel(loaderRequest);

            // to resolve MID issue, store non-cached product details in our local variable.
            var pricedProducts = ls_pool.ProductDetailsByPricelevel.Select(p => p.Value).ToList();

            // When the key bookee is left out, only products at an add-on price level remain. For
            // example, with add-on levels X and Y, a product priced at the member's own level is
            // removed.
            if (request.IsPartyBooking && request.PartyBookingDetails != null && !includeKeyBookee)
            {
                pricedProducts.RemoveAll(r => !addOnPriceLevelIds.Contains(r.PricelevelID));
            }
            
            // Returns a list copied from the pool's values, so callers can change it without
            // altering the pool.
            return pricedProducts;
        }

        /// <summary>
        /// Wraps the arguments into a GetSlotsProductsDetailsRequest and calls the request
        /// overload.
        /// </summary>
        [Obsolete("This method is deprecated. Use GetSlotsProductsDetails(GetSlotsProductsDetailsRequest) instead.")]
        public IEnumerable<Product> GetSlotsProductsDetails(IActivityDetails activityDetails, DateTime startTime, List<Product> requiredProducts, Member memberDetails, bool isInfringe, bool isPartyBooking = false, PartyBooking partyBookingDetails = null)
        {
            var request = new GetSlotsProductsDetailsRequest
            {
                ActivityDetails = activityDetails,
                StartTime = startTime,
                RequiredProducts = requiredProducts,
                MemberDetails = memberDetails,
                IsInfringe = isInfringe,
                IsPartyBooking = isPartyBooking,
                PartyBookingDetails = partyBookingDetails
            };
            return this.GetSlotsProductsDetails(request);
        }


        /// <summary>
        /// Convert status from the database to Enum format
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private SlotStatuses GetSlotStatuses(int status)
        {
            // Maps database codes to statuses. The codes do not match the enum values: code 1
            // means FullyBooked, while SlotStatuses.Booked is 1.
            switch (status)
            {
                case 0:
                    return SlotStatuses.Available;
                case 1:
                    return SlotStatuses.FullyBooked;
                case 2:
                    return SlotStatuses.Booked;
                default:
                    return SlotStatuses.Unavailable;
            }
        }

        /// <summary>
        /// Gets the resources not in a resource group. It is used to mark a time whether a particular
        /// resource is booked (not group) from a group, we will mark all the other resources too as 
        /// booked, hence unavailable.
        /// </summary>
        /// <param name="activityDetails"></param>
        /// <returns></returns>
        public List<string> GetResourcesNotInGroup(IActivityDetails activityDetails, MeldaRen.Core.Constants.ApplicationFacingType applicationFacingType)
        {
            // Staff-facing counts both Resource and DensityResource products. Both branches need a
            // quantity above 0 and an empty ResourceGroupID.
            if (applicationFacingType == ApplicationFacingType.StaffFacing)
            {
                return activityDetails.ProductsList.Where(prod =>
                        (prod.Quantity > 0) && 
                        (prod.Type == ProductType.Resource ||
                        prod.Type == ProductType.DensityResource) &&
                        string.IsNullOrEmpty(prod.ResourceGroupID))
                        .Select(prod => prod.ProductID).ToList();
            }
            else
            {
                // Member-facing ignores density resources, so a booked density resource never
                // blocks the whole time for members.
                return activityDetails.ProductsList.Where(prod =>
                       (prod.Quantity > 0) &&
                        prod.Type == ProductType.Resource &&
                        string.IsNullOrEmpty(prod.ResourceGroupID))
                        .Select(prod => prod.ProductID).ToList();
            }
        }

        /// <summary>
        /// Returns the start and end time list by going through all the dtarted times from slot start time to the time before the activity duration starts
        /// </summary>
        /// <param name="activityDetails"></param>
        /// <param name="slotStartDateTime"></param>
        /// <param name="userSelectedStartDateTime"></param>
        /// <param name="userSelectedEndDateTime"></param>
        /// <returns></returns>
        public List<KeyValuePair<DateTime, DateTime>> GetStartDateTimeList(IActivityDetails activityDetails, DateTime slotStartDateTime,
            DateTime userSelectedStartDateTime, DateTime userSelectedEndDateTime, int numberOfSlots)
        {

            // Uses the same stepping and skip rules as the reservation loop. The last-day test
            // here compares the end time as given, without stretching it to :59.
            var startDateTimePairs = new List<KeyValuePair<DateTime, DateTime>>();

            // For example, a 09:00 start, a 30-minute frequency, a 60-minute duration and 3 slots
            // give 09:00–09:59:59, 09:30–10:29:59 and 10:00–10:59:59, minus any that fall outside
            // the user range.
            for (var slot = 0; slot < numberOfSlots; slot++)
            {
                slotStartDateTime = slot == 0
                    ? slotStartDateTime
                    : slotStartDateTime.AddMinutes(activityDetails.StartFrequency);
                var slotEndDateTime =
                    slotStartDateTime.AddMinutes(activityDetails.Duration).AddSeconds(-1);

                // Skips slots that cross midnight, that start before the user start on the first
                // day, or that end after the user end on the last day.
                if ((slotEndDateTime.Date > slotStartDateTime.Date) ||
                 (slotStartDateTime.Date == userSelectedStartDateTime.Date && slotStartDateTime.TimeOfDay < userSelectedStartDateTime.TimeOfDay)
                   || slotStartDateTime.Date == userSelectedEndDateTime.Date && slotEndDateTime.TimeOfDay > userSelectedEndDateTime.TimeOfDay)
                    continue;

                startDateTimePairs.Add(new KeyValuePair<DateTime, DateTime>(slotStartDateTime, slotEndDateTime));
            }

            return startDateTimePairs;
        }
        /// <summary>
        /// SetStatus
        /// </summary>
        /// <param name="activity">activity</param>
        /// <param name="fullyPopulatedProducts">fullyPopulatedProducts</param>
        /// <param name="resourceSet">resourceSet</param>
        /// <param name="memberDetails">memberDetails</param>
        /// <param name="calendar">calendar.</param>
        /// <param name="isInfringe">isInfringe</param>
        /// <param name="productObjectPool">productObjectPool</param>
        /// <param name="isFree">isFree</param>
        /// <param name="considerAllProductsFromResourceGroup">Set true when consider all products from resource groups.</param>
        /// <param name="resourceProductType">Resource product type</param>

        public void SetStatus(IActivityDetails activity, List<Product> fullyPopulatedProducts, DataSet resourceSet, Member memberDetails,
            Calendar calendar, bool isInfringe, ProductObjectPool productObjectPool, bool isFree, bool considerAllProductsFromResourceGroup,
            ProductType resourceProductType, ApplicationFacingType applicationFacingType, DataTable bookedSlots, int? densityLimit)
        {
            // Packs the arguments into a StatusDetailsRequest. OverrideSubscriptionRestriction is
            // not set here.
            var request = new StatusDetailsRequest
            {
                Activity = activity,
                FullyPopulatedProducts = fullyPopulatedProducts,
                ResourceSet = resourceSet,
                MemberDetails = memberDetails,
                Calendar = calendar,
                IsInfringe = isInfringe,
                ProductObjectPool = productObjectPool,
                IsFree = isFree,
                ConsiderAllProductsFromResourceGroup = considerAllProductsFromResourceGroup,
                ResourceProductType = resourceProductType,
                ApplicationFacingType = applicationFacingType,
                BookedSlots = bookedSlots,
                DensityLimit = densityLimit
            };
            this.SetStatus(request);
        }

        /// <summary>
        /// The first stage looks for bookings, and only when the BookedSlots table in resourceSet
        /// has rows; a match there returns early. Otherwise the second stage checks capacity,
        /// products, price and restrictions, and only a slot that passes every check ends
        /// Available.
        /// </summary>
        internal void SetStatus(StatusDetailsRequest statusDetails)
        {
            IActivityDetails activity = statusDetails.Activity;
            List<Product> fullyPopulatedProducts = statusDetails.FullyPopulatedProducts;
            DataSet resourceSet = statusDetails.ResourceSet;
            Member memberDetails = statusDetails.MemberDetails;
            Calendar calendar = statusDetails.Calendar;
            bool isInfringe = statusDetails.IsInfringe;
            ProductObjectPool productObjectPool = statusDetails.ProductObjectPool;
            bool isFree = statusDetails.IsFree;
            bool considerAllProductsFromResourceGroup = statusDetails.ConsiderAllProductsFromResourceGroup;
            ProductType resourceProductType = statusDetails.ResourceProductType;
            ApplicationFacingType applicationFacingType = statusDetails.ApplicationFacingType;
            DataTable bookedSlots = statusDetails.BookedSlots;
            int? densityLimit = statusDetails.DensityLimit;
            // Every filter below has the form "ProductID = '<this slot's ID>' AND <overlap
            // clause>", where the overlap window runs from the start to start plus Duration minus
            // one second.
            var filter = string.Empty;

            SlotDetailedStatus slotDetailedStatus;
            List<Product> requiredProducts;
            bool isValidProductRestriction;

            // If resource table is valid, then one of resources are booked. If not 
            // then nothing is booked and no need to spend more time here so resource
            // availability is not here...

            if (!IsTableNullorEmpty(resourceSet.Tables["BookedSlots"]))
            {
                // Density resources shared by several bookees: staff see the slot as booked once
                // one more booking would exceed either the density limit or MaxBookees. Members
                // are shown it as unavailable while this slot has any booking.
                if (resourceProductType == ProductType.DensityResource &&
                    activity.MaxBookees > 1)
                {
                    // Staff-facing requests need both the booked-slot table and a density limit.
                    // When either is missing, the density checks are skipped and the product
                    // checks run.
                    if (applicationFacingType == ApplicationFacingType.StaffFacing)
                    {
                        if (bookedSlots != null && densityLimit != null)
                        {
                            // For example, a 10:00 slot with a 60-minute duration checks overlaps
                            // with 10:00:00–10:59:59 for this resource id.
                            filter = String.Format("ProductID = '{0}' AND {1}",
                            ID,
                            GetBookedSlotWhereClause(StartTime, StartTime.AddMinutes(activity.Duration).AddSeconds(-1)));

                            // The rows are sorted by BookingCount descending, so the first row
                            // holds the highest count.
                            DataRow[] result = bookedSlots.Select(filter, "BookingCount DESC");
                            if (result.Length > 0)
                            {
                                // The count is recorded even when the slot stays bookable, so
                                // staff see the current number of bookees.
                                BookeesCount = Convert.ToInt32(result[0]["BookingCount"]);
                                // For example, with a limit of 5, MaxBookees 8 and a top count of
                                // 5, 6 > 5 makes the slot Booked. With a top count of 4, 5 passes
                                // both tests and the product checks follow.
                                if (Convert.ToInt32(result[0]["BookingCount"]) + 1 > densityLimit ||
                                    Convert.ToInt32(result[0]["BookingCount"]) + 1 > activity.MaxBookees)
                                {
                                    this.SlotStatus = SlotStatuses.Booked;
                                    this.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                                    BookeesCount = Convert.ToInt32(result[0]["BookingCount"]);
                                    return;
                                }
                            }
                        }
                    }
                    else if (bookedSlots != null && bookedSlots.Select(String.Format("ProductID = '{0}' AND {1}", ID,
                        GetBookedSlotWhereClause(StartTime, StartTime.AddMinutes(activity.Duration).AddSeconds(-1)))).Length > 0)
                    {
                        // For members, any overlapping booking of a shared density resource hides
                        // the slot.
                        this.SlotStatus = SlotStatuses.Unavailable;
                        this.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                        return;
                    }
                }
                else if (resourceProductType == ProductType.DensityResource)
                {
                    // With MaxBookees of 1 or less, staff compare against the density limit alone.
                    // For example, a limit of 1 and a count of 1 give 2 > 1, so the slot is
                    // Booked.
                    if (applicationFacingType == ApplicationFacingType.StaffFacing)
                    {

                        if (bookedSlots != null && densityLimit != null)
                        {
                            filter = String.Format("ProductID = '{0}' AND {1}",
                                ID,
                                GetBookedSlotWhereClause(StartTime, StartTime.AddMinutes(activity.Duration).AddSeconds(-1)));

                            DataRow[] result = bookedSlots.Select(filter, "BookingCount DESC");
                            if (result.Length > 0)
                            {
                                // BookeesCount is set only when the limit is exceeded, unlike the
                                // branch above.
                                if (Convert.ToInt32(result[0]["BookingCount"]) + 1 > densityLimit)
                                {
                                    this.SlotStatus = SlotStatuses.Booked;
                                    this.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                                    BookeesCount = Convert.ToInt32(result[0]["BookingCount"]);
                                    return;
                                }

                            }
                        }
                    }
                    else if (bookedSlots != null && bookedSlots.Select(String.Format("ProductID = '{0}' AND {1}", ID,
                        GetBookedSlotWhereClause(StartTime, StartTime.AddMinutes(activity.Duration).AddSeconds(-1)))).Length > 0)
                    {
                        this.SlotStatus = SlotStatuses.Unavailable;
                        this.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                        return;
                    }
                }
                else if (resourceProductType == ProductType.Resource &&
                    activity.MaxBookees > 1)
                {

                    // For example, with MaxBookees 4 and a top count of 3, 4 > 4 is false, so the
                    // slot stays bookable with BookeesCount 3.
                    if (applicationFacingType == ApplicationFacingType.StaffFacing)
                    {
                        if (bookedSlots != null)
                        {
                            filter = String.Format("ProductID = '{0}' AND {1}",
                                ID,
                                GetBookedSlotWhereClause(StartTime, StartTime.AddMinutes(activity.Duration).AddSeconds(-1)));

                            DataRow[] result = bookedSlots.Select(filter, "BookingCount DESC");
                            if (result.Length > 0)
                            {
                                BookeesCount = Convert.ToInt32(result[0]["BookingCount"]);
                                // Plain resources for staff are limited by MaxBookees only,
                                // because no density limit applies.
                                if (Convert.ToInt32(result[0]["BookingCount"]) + 1 > activity.MaxBookees)
                                {
                                    this.SlotStatus = SlotStatuses.Booked;
                                    this.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                                    BookeesCount = Convert.ToInt32(result[0]["BookingCount"]);
                                    return;
                                }

                            }
                        }
                    }
                    else
                    {
                        // Member-facing requests use the same filter without checking bookedSlots
                        // for null first.
                        filter = String.Format("ProductID = '{0}' AND {1}",
                             ID,
                             GetBookedSlotWhereClause(StartTime, StartTime.AddMinutes(activity.Duration).AddSeconds(-1)));

                        DataRow[] result = bookedSlots.Select(filter, "BookingCount DESC");
                        if (result.Length > 0)
                        {
                            // Any booking count above 0 hides the slot from members, even below
                            // MaxBookees.
                            if (Convert.ToInt32(result[0]["BookingCount"]) > 0)
                            {
                                this.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                                this.SlotStatus = SlotStatuses.Unavailable;
                                return;
                            }

                        }
                    }
                }
                else
                {
                    // Covers single-bookee resources and any other product type. These use
                    // resourceSet's BookedSlots table instead of the density booked-slot data.
                    if (activity.Type == ActivityDetails.ActivityType.Reservation)
                    {
                        // Reservation activities only count rows whose BookingStatus is 1.
                        filter = String.Format("ProductID = '{0}' AND BookingStatus = 1 AND {1}",
                            ID,
                            GetBookedSlotWhereClause(StartTime, StartTime.AddMinutes(activity.Duration).AddSeconds(-1)));
                    }
                    else
                    {
                        filter = String.Format("ProductID = '{0}' AND {1}",
                            ID,
                            GetBookedSlotWhereClause(StartTime, StartTime.AddMinutes(activity.Duration).AddSeconds(-1)));
                    }


                    // returns true if this slot is in the bookedslots rowset
                    if (resourceSet.Tables["BookedSlots"].Select(filter).Length > 0)
                    {
                        // A match makes the slot Booked, with BookeeCount from the first matching
                        // row, and skips every product check.
                        this.SlotStatus = SlotStatuses.Booked;
                        DataRow[] foundRows = resourceSet.Tables["BookedSlots"].Select(filter);
                        DataRow slotBooked = foundRows[0];
                        BookeesCount = Convert.ToInt32(slotBooked["BookeeCount"].ToString());
                        return;
                    }
                }
            }

            // An activity with MaxBookees below 1 has no space at all, whatever products it has.
            if (activity.MaxBookees < 1)
            {
                this.SlotStatus = SlotStatuses.NoSpace;
                this.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
            }
            else if (fullyPopulatedProducts == null || fullyPopulatedProducts.Count == 0)
            {
                this.SlotStatus = SlotStatuses.Unavailable;
                this.SlotDetailedStatus = SlotDetailedStatus.PurchaseNotAllowed;
            }
            else
            {
                // With considerAllProductsFromResourceGroup set, every populated product is
                // required.
                requiredProducts = fullyPopulatedProducts;
                // Otherwise the required set is the ungrouped products plus this slot's own
                // resource. For example, with A ungrouped, B and C in a group, and a slot ID of
                // "b", the required products are A and B.
                if (!considerAllProductsFromResourceGroup)
                {

                    requiredProducts = fullyPopulatedProducts.Where(p => p.ResourceGroupID.Equals(string.Empty)).ToList();
                    // The slot's resource is matched by ProductID, ignoring case.
                    requiredProducts.Add(fullyPopulatedProducts.FirstOrDefault(p => p.ProductID.Equals(ID,
                        StringComparison.OrdinalIgnoreCase)));
                }

                // Evaluate purchase allowed property of products
                if (requiredProducts.Count(c => c.PurchaseAllowed == false) > 0)
                {
                    // One required product that cannot be bought blocks the whole slot.
                    this.SlotStatus = SlotStatuses.Unavailable;
                    this.SlotDetailedStatus = SlotDetailedStatus.PurchaseNotAllowed;
                }

                // Free activities must not contain priced products
                else if (isFree && (fullyPopulatedProducts.Sum(prod => prod.Price * prod.Quantity) > 0))
                {
                    // The free-activity test sums price times quantity over all populated
                    // products, not just the required ones. For example, a price of 5 with
                    // quantity 2 adds 10 and blocks the slot.
                    this.SlotStatus = SlotStatuses.Unavailable;
                    this.SlotDetailedStatus = SlotDetailedStatus.PurchaseNotAllowed;
                }

                // evaluate products on restrictions..
                else
                {
                    // The restriction check reads from the shared pool, so the pool must still
                    // hold the price-level details for this time.
                    isValidProductRestriction = activity.AreProductsAllowedOnRestriction(memberDetails, StartTime,
                        productObjectPool, out slotDetailedStatus, false);
                    // The override skips only a failed restriction. The time-band check below
                    // still applies.
                    if (!statusDetails.OverrideSubscriptionRestriction && !isValidProductRestriction)
                    {
                        this.SlotStatus = SlotStatuses.Unavailable;
                        this.SlotDetailedStatus = slotDetailedStatus;
                    }
                    else if (fullyPopulatedProducts.Exists(c => c.TimeBandRestrictEntryInd))
                    {
                        // Any populated product flagged TimeBandRestrictEntryInd blocks the slot.
                        this.SlotStatus = SlotStatuses.Unavailable;
                        this.SlotDetailedStatus = SlotDetailedStatus.TimeBandRestriction;
                    }
                    else
                    {
                        // The price is summed over the required products without multiplying by
                        // quantity.
                        Price = (decimal)requiredProducts.Sum(p => p.Price);
                        this.SlotStatus = SlotStatuses.Available;
                        UsedPriceLevelId = GetUsedPriceLevelId(requiredProducts);
                    }
                }
            }
        }

        /// <summary>
        /// Prefers the price level of the first Retail product. If that is null or empty, it takes
        /// the first product's level, which may itself be null. Any exception also gives null.
        /// </summary>
        internal string GetUsedPriceLevelId(List<Product> requiredProducts)
        {
            try
            {
                // An empty or null list gives null before any lookup.
                if (requiredProducts == null || requiredProducts.Count == 0)
                    return null;

                //This method just finds a pricelevel in a given set of products. It is a bug fix for MID bugs #50545, #51036.
                //Preferrably product type retail has products.
                var pl = requiredProducts.Where(p => p.Type == ProductType.Retail).Select(p => p.PricelevelID).FirstOrDefault();

                //Use availble if no pricelevel is returned for retail category.
                //Memberhsips might not have a pricelevel for multiple site setups
                if (String.IsNullOrEmpty(pl))
                {
                    // This fallback may still return null or an empty string.
                    pl = requiredProducts.Select(p => p.PricelevelID).FirstOrDefault();
                }

                return pl;
            }
            catch 
            {                
                // Every exception returns null, so the status stays set even without a price
                // level.
                return null;
            }
            
        }

        /// <summary>
        /// Packs the arguments into a ClassStatusRequest. OverrideSubscriptionRestriction is not
        /// set here.
        /// </summary>
        internal void SetClassStatus(IActivityDetails activity, Member memberDetails, bool isFree,
            IEnumerable<Product> pricedProducts, bool isAnonymousMode = false)
        {
            var request = new ClassStatusRequest
            {
                Activity = activity,
                MemberDetails = memberDetails,
                IsFree = isFree,
                PricedProducts = pricedProducts,
                IsAnonymousMode = isAnonymousMode
            };
            this.SetClassStatus(request);
        }

        /// <summary>
        /// Checks run in this order: no products, then purchase not allowed, then free but priced,
        /// then restrictions, then the time band. The first failure sets Unavailable. A slot that
        /// passes everything keeps its current status.
        /// </summary>
        internal void SetClassStatus(ClassStatusRequest classStatusDetails)
        {
            var activity = classStatusDetails.Activity;
            var memberDetails = classStatusDetails.MemberDetails;
            var isFree = classStatusDetails.IsFree;
            var pricedProducts = classStatusDetails.PricedProducts;
            var isAnonymousMode = classStatusDetails.IsAnonymousMode;
            SlotDetailedStatus slotDetailedStatus;
            bool isValidProductRestriction;
            // Party activities return before any check, so their slots keep the statuses set by
            // GetSlotDetails.
            if (activity is ActivityDetails)
            {
                ActivityDetails activityDetails = activity as ActivityDetails;
                if (activityDetails.PartyInd)
                {
                    return;
                }
            }

            // With no priced products, the slot cannot be bought.
            if (pricedProducts == null || pricedProducts.Count() == 0)
            {
                this.SlotStatus = SlotStatuses.Unavailable;
                this.SlotDetailedStatus = SlotDetailedStatus.PurchaseNotAllowed;
            }
            else if (pricedProducts.Count(c => c.PurchaseAllowed == false) > 0 && !isAnonymousMode)
            {
                // Anonymous mode skips the purchase-allowed test and is also passed on to the
                // restriction check.
                this.SlotStatus = SlotStatuses.Unavailable;
                this.SlotDetailedStatus = SlotDetailedStatus.PurchaseNotAllowed;
            }
            else if (isFree && pricedProducts.Sum(prod => prod.Price * prod.Quantity) > 0)
            {
                this.SlotStatus = SlotStatuses.Unavailable;
                this.SlotDetailedStatus = SlotDetailedStatus.PurchaseNotAllowed;
            }
            else
            {
                // Restrictions are checked against the priced products for this slot's StartTime.
                isValidProductRestriction = activity.AreProductsAllowedOnRestriction(memberDetails, StartTime, pricedProducts.ToList(), out slotDetailedStatus, isAnonymousMode);
                if (!classStatusDetails.OverrideSubscriptionRestriction && !isValidProductRestriction)
                {
                    this.SlotStatus = SlotStatuses.Unavailable;
                    this.SlotDetailedStatus = slotDetailedStatus;
                }
                else if (pricedProducts.Any(c => c.TimeBandRestrictEntryInd))
                {
                    this.SlotStatus = SlotStatuses.Unavailable;
                    this.SlotDetailedStatus = SlotDetailedStatus.TimeBandRestriction;
                }
            }
        }

        /// <summary>
        /// GetBookingData returns the injected BookingData or a new Booking, and the lookup is
        /// forwarded to it.
        /// </summary>
        public List<Product> GetBookingProducts(string activityId, DateTime slotStartTime)
        {
            var businessBooking = GetBookingData();
            var otherProducts = businessBooking.GetBookingProducts(activityId, slotStartTime);
            return otherProducts;
        }

        /// <summary>
        /// Passes already loaded product details and restrictions on to the booking layer.
        /// </summary>
        public List<Product> GetBookingProducts(string activityId, DateTime startDateTime, List<ProductDetails> detailsList, List<ProductRestrictions> restrictionsList)
        {
            var businessBooking = GetBookingData();
            var otherProducts = businessBooking.GetBookingProducts(activityId, startDateTime, detailsList, restrictionsList);
            return otherProducts;
        }

        /// <summary>
        /// Reads prices from the given pool, so the pool must already be loaded for this activity
        /// start time.
        /// </summary>
        private List<Product> GetFullyPopulatedProducts(ActivityDetails activityDetails, DateTime activityStartTime, Member memberDetails, bool isInfringe, ProductObjectPool productObjectPool)
        {
            return activityDetails.PopulateProducts(activityDetails.ProductsList, activityStartTime, memberDetails, isInfringe, productObjectPool, activityDetails.SiteID);
        }

        /// <summary>
        /// Determines whether the current time falls within the cut off period of the slot.
        /// </summary>
        /// <param name="cutoffPeriod">The cut off period.</param>
        /// <param name="cutoffType">Type of the cut off.</param>
        /// <returns>cutoff status</returns>
        public bool WithinCutoffPeriod(int cutoffPeriod,
            Constants.Booking.CutOffType cutoffType, DateTime? currentTime = null)
        {
            // When no time is given, the local current time is used.
            if(currentTime == null)
            {
                currentTime = DateTime.Now;
            }

            bool withinCutoff = false;

            // The cutoff applies only when the current time and the slot start fall on the same
            // date.
            if (currentTime.Value.Date != StartTime.Date) //do not apply cutoff if times are not on the same day
                return withinCutoff;

            // determine whether the slot is within the cutoff period
            if (cutoffPeriod < 0)
                return withinCutoff;

            // All comparisons use time of day only. CutOff types not listed here return false.
            switch (cutoffType)
            {
                case Constants.Booking.CutOffType.BeforeStartTime:
                    // For example, with BeforeStartTime, 30 minutes and a 10:00 start, a current
                    // time of 09:45 is after 09:30, so the slot is within the cutoff.
                    if (currentTime.Value.TimeOfDay > StartTime.AddMinutes(-cutoffPeriod).TimeOfDay)
                        withinCutoff = true;
                    break;
                case Constants.Booking.CutOffType.AfterStartTime:
                    if (currentTime.Value.TimeOfDay > StartTime.AddMinutes(cutoffPeriod).TimeOfDay)
                        withinCutoff = true;
                    break;
                case Constants.Booking.CutOffType.BeforeEndTime:
                    if (currentTime.Value.TimeOfDay > EndTime.AddMinutes(-cutoffPeriod).TimeOfDay)
                        withinCutoff = true;
                    break;
            }

            return withinCutoff;
        }

        /// <summary>
        /// Determines whether [is table nullor empty] [the specified table].
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns>
        /// 	<c>true</c> if [is table nullor empty] [the specified table]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsTableNullorEmpty(DataTable table)
        {
            // A table with no rows or no columns counts as empty, the same as null.
            if (table == null)
                return true;
            if (!(table.Rows.Count > 0))
                return true;
            if (!(table.Columns.Count > 0))
                return true;
            return false;
        }

        /// <summary>
        /// Gets the booked slot where clause.
        /// </summary>
        /// <param name="slotStartTime">The slot start time.</param>
        /// <param name="slotEndTime">The slot end time.</param>
        /// <returns></returns>
        public static string GetBookedSlotWhereClause(DateTime slotStartTime, DateTime slotEndTime)
        {
            // Builds a DataTable.Select expression that matches any booked row overlapping the
            // slot window, as four OR'd cases. Times are written as 'yyyy-MM-dd HH:mm:ss'
            // literals, so fractions of a second are dropped.
            StringBuilder strb = new StringBuilder();
            strb.Append(" (");
            //time span exactly covers this bookedslot
            strb.Append(" (");
            // For example, a slot from 10:00:00 to 10:59:59 matches a booking from 10:15 to 10:45
            // in this case.
            strb.AppendFormat(" StartDateTime >= '{0:yyyy-MM-dd HH:mm:ss}'", slotStartTime);
            strb.AppendFormat(" AND EndDateTime <= '{0:yyyy-MM-dd HH:mm:ss}'", slotEndTime);
            strb.Append(" )");
            //slot startime comes after or equal to booked slot starttime and slot endtime
            //doesnt cover booked slot endtime
            strb.Append(" OR (");
            // A booking from 09:00 to 10:00:00 matches this case for a slot starting at 10:00:00,
            // so bookings that only touch the slot start still count.
            strb.AppendFormat(" StartDateTime <= '{0:yyyy-MM-dd HH:mm:ss}'", slotStartTime);
            strb.AppendFormat(" AND EndDateTime >= '{0:yyyy-MM-dd HH:mm:ss}'", slotStartTime);
            strb.AppendFormat(" AND EndDateTime <= '{0:yyyy-MM-dd HH:mm:ss}'", slotEndTime);
            strb.Append(" )");
            //slot end time comes before or equal to booked slot end time and slot start time
            //doesnt cover the booked slot start time
            strb.Append(" OR (");
            // A booking from 10:30 to 11:30 matches this case for a slot from 10:00:00 to
            // 10:59:59.
            strb.AppendFormat(" StartDateTime >= '{0:yyyy-MM-dd HH:mm:ss}'", slotStartTime);
            strb.AppendFormat(" AND StartDateTime <= '{0:yyyy-MM-dd HH:mm:ss}'", slotEndTime);
            strb.AppendFormat(" AND EndDateTime >= '{0:yyyy-MM-dd HH:mm:ss}'", slotEndTime);
            strb.Append(" )");
            //booked slot start time and end time is completely nested inside the
            //slot start time and end time
            strb.Append(" OR (");
            // A booking that covers the whole slot, such as 09:00 to 12:00, matches this case.
            strb.AppendFormat(" StartDateTime <= '{0:yyyy-MM-dd HH:mm:ss}'", slotStartTime);
            strb.AppendFormat(" AND EndDateTime >= '{0:yyyy-MM-dd HH:mm:ss}'", slotEndTime);
            strb.Append(" )");
            strb.Append(" )");
            return strb.ToString();
        }

        /// <summary>
        /// GetDateRangeList
        /// </summary>
        /// <param name="startDate">startDate</param>
        /// <param name="endDate">endDate</param>
        /// <returns>List od dates</returns>
        private static List<DateTime> GetDateRangeList(DateTime startDate, DateTime endDate)
        {
            // Returns one midnight-based date per day from the start date up to the end.
            var dateList = new List<DateTime>();
            // The date is compared with the full end value. For example, a start on the 3rd at
            // 14:00 and an end on the 5th at 09:00 give the 3rd, 4th and 5th. A start after the
            // end gives an empty list.
            for (var date = startDate; date.Date <= endDate; date = date.AddDays(1))
                dateList.Add(date.Date);
            return dateList;
        }

        /// <summary>
        /// GetNumberOfTimeSlots
        /// </summary>
        /// <param name="startTime">startTime</param>
        /// <param name="endTime">endTime</param>
        /// <param name="startFrequency">startFrequency</param>
        /// <returns>Number of slots</returns>
        public static int GetNumberOfTimeSlots(TimeSpan startTime, TimeSpan endTime, int startFrequency)
        {
            // For example, 09:00 to 10:45 with a 30-minute frequency is 1.75 / 0.5 = 3.5 hours per
            // slot ratio, rounded up to 4 starts.
            return (int)Math.Ceiling((endTime.Subtract(startTime).TotalHours) / Convert.ToDouble(startFrequency / 60.0));
        }

        /// <summary>
        /// Clone the time bands
        /// </summary>
        /// <param name="timeband">timeband</param>
        /// <returns>Time band</returns>
        public static TimeBandScheduleExceptionDetails TimeBandClone(TimeBandScheduleExceptionDetails timeband)
        {
            // Only DataState, the start and end times, TimeBand and TimeBandSchedule are copied
            // onto a new instance.
            var newTimeband = new TimeBandScheduleExceptionDetails();
            newTimeband.DataState = timeband.DataState;
            newTimeband.EndTime = timeband.EndTime;
            newTimeband.StartTime = timeband.StartTime;
            newTimeband.TimeBand = timeband.TimeBand;
            newTimeband.TimeBandSchedule = timeband.TimeBandSchedule;
            return newTimeband;
        }

        /// <summary>
        /// Validates the requested product ids against the product data and each activity, then
        /// builds one member and one shared product pool. The slot helper computes slots for every
        /// activity in member-facing mode, and the result is filtered by product when ids were
        /// given.
        /// </summary>
        public List<Slot> GetAvailableBookableSlots(string[] activityIds, DateTime startDate, DateTime endDate, int? memberId,
            int? futureBookingDays = -1, int? bookingCutOffTime = null, int? cutOffType = null, IActivityDetails activityDetailsMock = null, params string[] productIds)
        {
            // aggregate activity ids in one variable
            var validatedProducts = new List<string>();
            // Activities are collected in input order, and the first one supplies the site id for
            // the slot helper, so at least one activity id is needed.
            var activities = new List<IActivityDetails>();
            var availableSlots = new List<Slot>();
            CutOffType? cutOffTypeEnum = null;

            this.ProductData = GetProductData();
            this.MembersData = GetMembersData();
            this.SubscriptionData = GetSubscriptionData();

            // Any integer converts through Enum.ToObject, including values that no CutOffType
            // member defines.
            if (cutOffType.HasValue)
            {
                cutOffTypeEnum = (CutOffType)Enum.ToObject(typeof(CutOffType), cutOffType);
            }
            // Validate the requested products
            if (productIds != null && productIds.Length > 0)
            {
                // Empty ids are skipped. Any other id must resolve to basic product details with a
                // non-empty ID, or a CustomException with IdentifierNotFound is thrown.
                foreach (var product in productIds)
                {
                    if (!string.IsNullOrEmpty(product))
                    {
                        // Each id needs its own lookup, so only the validated ids go on to
                        // PopulateProducts.
                        var productDetailsOfProduct = ProductData.GetBasicProductDetails(product);
                        if (productDetailsOfProduct == null || string.IsNullOrEmpty(productDetailsOfProduct.ID))
                            throw new CustomException(new ErrorMessage(CustomErrorMessages.IdentifierNotFound, "product",
                               product));
                        validatedProducts.Add(product);
                    }
                }
            }

            // Create member for commin activity ...
            var memberDetails = new Member(MembersData, SubscriptionData,
                (memberId.HasValue ? memberId.Value : unknownMemberId));

            // A given id that loads an Empty member throws. A missing id uses the unknown member
            // id and is never checked.
            if (memberId.HasValue && memberDetails.DataState == DataState.Empty)
            {
                throw new Exception("Member does not exist.");
            }

            // One pool with a null Product and empty dictionaries is shared by reference across
            // all activities. Details loaded for one activity stay available to the next and to
            // the slot helper.
            var productObjectPool = new ProductObjectPool(null, ProductData, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            productObjectPool.ProductDetails = new Dictionary<string, ProductDetails>();
            productObjectPool.ProductRestrictions = new Dictionary<string, ProductRestrictions>();

            foreach (var activityId in activityIds)
            {

                // A supplied activityDetailsMock replaces loading for every id, and its ID is
                // overwritten on each pass.
                var activityDetails = activityDetailsMock ?? GetActivityDetails(activityId, ProductData);
                activityDetails.ID = activityId;

                activityDetails.PopulateActivityDetails();

                // The pool is passed by ref and may be replaced by the call, so later activities
                // use the returned pool.
                activityDetails.PopulateProducts(validatedProducts, ref productObjectPool);

                // Activities with no products, and requests with no validated ids, skip this
                // check.
                if (activityDetails.ProductsList != null && activityDetails.ProductsList.Count > 0 &&
                    validatedProducts != null && validatedProducts.Count > 0) // one activity does not have products -- MID 56821
                {
                    // validate if products are valid for other activities...
                    var productsNotIncluded = validatedProducts.Where(d =>
                        (activityDetails.ProductsList.Count(e => e.ProductID == d) == 0));

                    // The first requested product missing from this activity is reported in a
                    // CustomException with WrongProductListForActivity.
                    if (productsNotIncluded.Count() > 0)
                    {
                        throw new CustomException(new ErrorMessage(CustomErrorMessages.WrongProductListForActivity, productsNotIncluded.First()));
                    }
                }

                // at this point validation done..
                activities.Add(activityDetails);
            }

            // The injected ActivityData is used if present. Otherwise a new one is created without
            // being stored.
            var activityData = ActivityData ?? GetActivityData();
            // The helper receives the same product, activity, subscription and member data objects
            // used above.
            var slotHelper = this.SlotHelper ?? new SlotHelper(ProductData, activityData, SubscriptionData, MembersData);
            
            // set member facing on the next method parameters to have controlled configured available future booking days in member facing mode.
            var results = slotHelper.GetSlots(activities[0].SiteID, activityIds, startDate, endDate, memberDetails.MemberId, null, null, false, futureBookingDays, bookingCutOffTime, cutOffTypeEnum, ApplicationFacingType.MemberFacing, pool: productObjectPool);

            // Results are copied into availableSlots, which is returned unfiltered when no product
            // ids were given.
            availableSlots.AddRange(results);

            // filter out the result on another set of booking products...

            var resultsToReturn = new List<Slot>();
            // The filter uses the raw productIds, including any empty strings skipped during
            // validation.
            if (productIds != null && productIds.Length > 0)
            {
                foreach (var slot in availableSlots)
                {

                    // Keeps a slot only when every requested product id is among its required
                    // resources. A slot with no required resources is skipped.
                    if (slot.ResourceProductIdsRequired != null && slot.ResourceProductIdsRequired.Any()
                        && AreAllItemsInSourceList(slot.ResourceProductIdsRequired.Select(e => e.Id), productIds))
                    {
                        resultsToReturn.Add(slot);
                    }
                }
            }
            else
                resultsToReturn = availableSlots;

            return resultsToReturn;

        }

        /// <summary>
        /// Returns true only when every item of listToBeMatched appears in sourceList. For example,
        /// a source of {A, B, C} and a match list of {A, C} give true. Either list being null or
        /// empty throws ArgumentException.
        /// </summary>
        private bool AreAllItemsInSourceList<T>(IEnumerable<T> sourceList, IEnumerable<T> listToBeMatched)
        {
            if (sourceList == null || sourceList.Count() == 0)
            {
                throw new ArgumentException("sourceList is null or contains zero element");
            }

            if (listToBeMatched == null || listToBeMatched.Count() == 0)
            {
                throw new ArgumentException("listToBeMatched is null or contains zero element");
            }

            // The first missing item stops the loop with false.
            bool allItemsContained = true;

            foreach (T item in listToBeMatched)
            {
                // Contains walks the source again for each item, so the cost grows with the
                // product of both sizes.
                allItemsContained = sourceList.Contains(item);
                if (!allItemsContained)
                {
                    break;
                }
            }

            return allItemsContained;
        }
        #endregion

        #region Dependency Mgmt
        /// <summary>
        /// Each Get...Data method returns the field when it is set. Otherwise it returns a new
        /// object, built with the connection settings when _serverName is set and with the default
        /// constructor when it is null. The new object is not stored; callers assign it themselves.
        /// </summary>
        internal ICorrespondencesData GetCorrespondencesData()
        {
            if (this.CorrespondencesData == null)
            {
                // Only _serverName decides which constructor is used, whatever the other
                // connection fields hold.
                if (this._serverName == null)
                {
                    return new Correspondences();
                }
                else
                {
                    return new Correspondences(this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return this.CorrespondencesData;
            }
        }

        internal ISaleInvoicesData GetSaleInvoicesData()
        {
            if (this.SaleInvoicesData == null)
            {
                if (this._serverName == null)
                {
                    return new SaleInvoices();
                }
                else
                {
                    return new SaleInvoices(this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return this.SaleInvoicesData;
            }
        }

        internal IRestrictionsData GetRestrictionsData()
        {
            if (this.RestrictionsData == null)
            {
                if (this._serverName == null)
                {
                    return new Restrictions();
                }
                else
                {
                    return new Restrictions(this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return this.RestrictionsData;
            }
        }

        private IBookings GetBookingsData()
        {
            if (this.BookingsData == null)
            {
                if (this._serverName == null)
                {
                    return new Bookings();
                }
                else
                {
                    return new Bookings(this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return this.BookingsData;
            }
        }

        private IBooking GetBookingData()
        {
            if (this.BookingData == null)
            {
                if (this._serverName == null)
                {
                    return new Booking();
                }
                else
                {
                    return new Booking(this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return this.BookingData;
            }
        }

        internal IEntryPointsData GetEntryPointsData()
        {
            if (this.EntryPointsData == null)
            {
                if (this._serverName == null)
                {
                    return new EntryPoints();
                }
                else
                {
                    return new EntryPoints(this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return this.EntryPointsData;
            }
        }

        internal ISubscriptionData GetSubscriptionData()
        {
            if (this.SubscriptionData == null)
            {
                if (this._serverName == null)
                {
                    return new Subscriptions();
                }
                else
                {
                    return new Subscriptions(this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return this.SubscriptionData;
            }
        }

        internal IMembersData GetMembersData()
        {
            if (this.MembersData == null)
            {
                if (this._serverName == null)
                {
                    return new Members();
                }
                else
                {
                    return new Members(this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return this.MembersData;
            }
        }

        internal IProductData GetProductData()
        {
            if (this.ProductData == null)
            {
                if (this._serverName == null)
                {
                    return new Products();
                }
                else
                {
                    return new Products(this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return this.ProductData;
            }
        }

        /// <summary>
        /// Reads and returns the same field and types as GetSaleInvoicesData.
        /// </summary>
        internal ISaleInvoicesData GetSalesInvoiceData()
        {
            if (this.SaleInvoicesData == null)
            {
                if (this._serverName == null)
                {
                    return new SaleInvoices();
                }
                else
                {
                    return new SaleInvoices(this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return this.SaleInvoicesData;
            }
        }

        internal IActivityData GetActivityData()
        {
            if (this.ActivityData == null)
            {
                if (this._serverName == null)
                {
                    return new Activities();
                }
                else
                {
                    return new Activities(this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return this.ActivityData;
            }
        }

        internal ICalendars GetCalendarData()
        {
            if (this.CalendarData == null)
            {
                if (this._serverName == null)
                {
                    return new Calendars();
                }
                else
                {
                    return new Calendars(this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return this.CalendarData;
            }
        }

        /// <summary>
        /// Always builds a new ActivityDetails and never caches it. A null productData is replaced
        /// through GetProductData.
        /// </summary>
        internal ActivityDetails GetActivityDetails(string activityId, IProductData productData)
        {
            productData = productData ?? GetProductData();

            // As in the data getters, a null server name selects the constructor without
            // connection settings.
            if (this._serverName == null)
            {
                return new ActivityDetails(activityId, productData);
            }
            else
            {
                return new ActivityDetails(activityId, productData, _dbName, _serverName, _userId,
                    _password, _useTrustedSecurity, _applicationName);
            }
        }

        /// <summary>
        /// Wraps the current or a newly created activity data object in a new business Activity on
        /// each call.
        /// </summary>
        internal MeldaRen.Core.Buisness.IBusinessActivity GetBusinessActivity()
        {
            var dataActivity = this.GetActivityData();

            if (this._serverName == null)
            {
                return new MeldaRen.Core.Buisness.Activity(dataActivity);
            }
            else
            {
                return new MeldaRen.Core.Buisness.Activity(dataActivity, _dbName, _serverName, _userId,
                    _password, _useTrustedSecurity, _applicationName);
            }
        }
        #endregion

        /// <summary>
        /// Inputs for GetSlotsProductsDetails. Party fields default to no party and no details,
        /// which keeps every priced product.
        /// </summary>
        public class GetSlotsProductsDetailsRequest
        {
            public IActivityDetails ActivityDetails { get; set; }
            public DateTime StartTime { get; set; }
            public List<Product> RequiredProducts { get; set; }
            public Member MemberDetails { get; set; }
            public bool IsInfringe { get; set; }
            /// <summary>
            /// Both party fields must be set for the add-on filtering in GetSlotsProductsDetails to
            /// take effect.
            /// </summary>
            public bool IsPartyBooking { get; set; } = false;
            public PartyBooking PartyBookingDetails { get; set; } = null;
        }

        /// <summary>
        /// These enum values differ from the database codes that GetSlotStatuses maps. The
        /// waiting-list members are produced only in GetSlotDetails.
        /// </summary>
        public enum SlotStatuses
        {
            Available = 0,
            Booked = 1,
            Unavailable = 2,
            FullyBooked = 3,
            NoSpace = 4,
            EntryPointRestriction = 5,
            FullyBookedWithWaitingList = 6,
            AvailableWithWaitingList = 7,
            BookedOnWaitingList = 8
        }

        /// <summary>
        /// Class is used for class and course rows and for reservation activities, and Activity for
        /// the other reservation types and the entry point placeholder.
        /// </summary>
        public enum SlotTypes
        {
            Activity = 1,
            Class = 2,
            Density = 3
        }
    }
}
