/*
 * Books members and non-members onto activities, classes and courses, and writes what goes with
 * each booking: the booking rows, sale invoices and their lines, party rows, subscription usage
 * and event log entries. All MakeBooking and MakeBookingForProduct overloads pack their arguments
 * into a CreateBookingRequest and end in CreateBooking. CreateBooking validates products and
 * restrictions, fetches slots through BookingSheetSlot, runs CanBeBooked and prices the booking,
 * then hands it to the activity, class, course or waiting-list writer that fits the activity and
 * reservation type. Each writer calls StartTransaction on the inherited connection, runs stored
 * procedures through ResetParameters and SetInputParameter, and rolls back when an insert, update
 * or log write reports failure. The connection settings kept by the constructor are shared state:
 * with no server name the helper and data objects use their default connections, otherwise the
 * same six settings are passed on.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Buisness.EntryPoint;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using Microsoft.SqlServer.Management.Common;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Data.DataEntities;
using SystemConfigurations = MeldaRen.Core.Buisness.SystemConfigurations;

#endregion Using

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Holds the Booking Details
    /// </summary>
    public class BookingDetails : BaseDataObject, IBookingDetails
    {
        #region "Class Variables"

        /// <summary>
        /// Connection settings, filled only by the constructors that take them and null otherwise.
        /// A null _serverName is the test used throughout to choose parameterless,
        /// default-connection helper and data objects instead of passing these six values on.
        /// </summary>
        private string _dbName = null;
        private string _serverName = null;
        private string _userId = null;
        private string _password = null;
        private bool _useTrustedSecurity = false;
        private string _applicationName = null;

        /// <summary>
        /// Passed to every BookingSheetSlot built here and to ShouldUseWaitingList. While it is
        /// false, CreateBooking never sets shouldBookOnWaitingList, so no booking can take either
        /// waiting-list route.
        /// </summary>
        private bool _waitingListsGloballyEnabled;

        #endregion "Class Variables"

        #region "Class Properties"

        /// <summary>
        /// Null unless one of the constructors that take connection settings ran.
        /// </summary>
        public string DbName
        {
            get { return _dbName; }
        }

        /// <summary>
        /// Null unless explicit settings were given; a null value is what selects default
        /// connections throughout.
        /// </summary>
        public string ServerName
        {
            get { return _serverName; }
        }

        /// <summary>
        /// Gets or sets the ID to be used for the booking
        /// </summary>
        /// <value>The Booking ID</value>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the display name of the booking
        /// </summary>
        /// <value>The display name of the booking</value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the start time of the booking
        /// </summary>
        /// <value>The booking start time</value>
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// Gets or sets the end time of the booking
        /// </summary>
        /// <value>The booking end time</value>
        public DateTime EndDateTime { get; set; }

        /// <summary>
        /// Gets or sets the number of bookees for this slot
        /// </summary>
        /// <value>The next ref</value>
        public int BookeeCount { get; set; }

        /// <summary>
        /// Bookee count with the host left out: a hosted slot with BookeeCount 5 gives 4, while an
        /// unhosted slot gives BookeeCount unchanged.
        /// </summary>
        public int BookeeCountHosted
        {
            get { return BookeeCount + (Hosted ? -1 : 0); }
        }

        /// <summary>
        /// Gets or sets the maximum allowed number of bookees for this slot
        /// </summary>
        /// <value>The max bookees</value>
        public int MaxBookees { get; set; }

        /// <summary>
        /// Gets or sets the price of the booking
        /// </summary>
        /// <value>The booking price</value>
        public decimal Price { get; set; }

        /// <summary>
        /// Gets or sets the next ref to be used
        /// </summary>
        /// <value>The next ref</value>
        public int ReferenceID { get; set; }

        /// <summary>
        /// Any value above zero marks the booking as hosted; zero or a negative value means no
        /// host.
        /// </summary>
        public int HostID { get; set; }

        public bool Hosted
        {
            get { return HostID > 0; }
        }

        /// <summary>
        /// Gets or sets the activity or reservation id for the booking
        /// </summary>
        /// <value>The booking activity or reservation id</value>
        public ActivityDetails Activity { get; set; }

        /// <summary>
        /// Set only by the constructor that takes IEntryPoints. CanBeBooked uses it, when the
        /// request has no entry point ID, instead of building a default EntryPoints object for the
        /// site.
        /// </summary>
        private IEntryPoints EntryPoints { get; set; }

        /// <summary>
        /// Set by the same constructor. CreateBooking reassigns it from GetProductData(), which
        /// returns this value when it is already set, so an injected object survives that call.
        /// </summary>
        private IProductData ProductData { get; set; }

        #endregion "Class Properties"

        #region "Data Interfaces"

        /// <summary>
        /// Optional data-layer objects. Each matching Get...Data method returns the field when it
        /// is set and otherwise builds a new object without storing it, so a field stays null until
        /// code assigns it, as CreateBooking and CanBeBooked do with some of them.
        /// </summary>
        internal ISaleInvoicesData SaleInvoicesData = null;
        internal ICorrespondencesData CorrespondencesData = null;
        internal IRestrictionsData RestrictionsData = null;
        internal IMembersData MembersData = null;
        internal ISubscriptionData SubscriptionData = null;
        internal IEntryPointsData EntryPointsData = null;
        internal IActivityData ActivityData = null;
        internal ICalendars CalendarData = null;
        internal IBookings BookingsData = null;
        /// <summary>
        /// When set, GetSystemConfigurations returns this object as is and ignores the site and
        /// configuration IDs it is asked for.
        /// </summary>
        internal SystemConfigurations _systemConfigurations = null;
        /// <summary>
        /// Returned by GetSystemConfigurationData when set, which routes the NextBookingRef,
        /// NextBookingID and NextSalesInvoiceID counters through it.
        /// </summary>
        internal ISystemConfigurations SystemConfigurationsData = null;

        #endregion "Data Interfaces"

        #region "Class Enums"

        /// <summary>
        /// Stored as the logging PC ID by each booking writer whenever the request's PcIdForLogging
        /// is negative, such as the -1 default of the MakeBooking overloads.
        /// </summary>
        private const int PC_ID = 11000;
        /// <summary>
        /// Last fallback for the payment method in the activity and class writers, used when
        /// neither the client value nor the WebPaymentMethod setting gives a non-empty string.
        /// </summary>
        private const string DEFAULT_PAYMENT_METHOD = "CASH";
        #endregion

        #region "Class Constructors"

        #region "Public"

        /// <summary>
        /// Initialise the BookingDetails class
        ///  This will intialise all BookingDetails business methods, as well as the data layer for these data methods.
        /// </summary>
        public BookingDetails(int bookingID, bool waitingListsGloballyEnabled)
        {
            // The base class's parameterless constructor runs implicitly here, and the settings
            // fields stay null, so every helper object built later uses its default connection.
            this.ID = bookingID;
            _waitingListsGloballyEnabled = waitingListsGloballyEnabled;
        }

        /// <summary>
        /// Leaves _waitingListsGloballyEnabled at false; reached through the this() call of the
        /// constructor taking IEntryPoints.
        /// </summary>
        private BookingDetails() { }

        // Use this constructor when the booking is not known. For eg:- CreateBooking
        public BookingDetails(bool waitingListsGloballyEnabled)
        {
            // ID keeps its default of 0 until code assigns it.
            _waitingListsGloballyEnabled = waitingListsGloballyEnabled;
        }

        /// <summary>
        ///  Use this constructor when you want to share the same database connection being used by another object
        /// </summary>
        /// <param name="shareConnectionWithObject">The connection to shared</param>
        public BookingDetails(bool waitingListsGloballyEnabled, BaseDataObject shareConnectionWithObject)
            : base(shareConnectionWithObject)
        {
            // The base constructor receives the object whose connection is shared. The settings
            // fields stay null, so helper objects built later still use default connections.
            // MakeActivityBooking checks the inherited isSharedConnection flag before committing.
            _waitingListsGloballyEnabled = waitingListsGloballyEnabled;
        }

        /// <summary>
        ///  Initialise the BookingDetails with a specific application name
        /// </summary>
        /// <param name="dbName">The database name</param>
        /// <param name="serverName">The sql server name</param>
        /// <param name="userId">If not using Windows Credentials to logon to the database the sql user Id</param>
        /// <param name="password">If not using Windows Credentials to logon to the database the sql password</param>
        /// <param name="useTrustedSecurity">true if user Windows Credentials to logon to the database, false if you want to use SQL Server Login</param>
        /// <param name="applicationName">The application name for logging (min = 1 character)</param>
        public BookingDetails(int bookingID, bool waitingListsGloballyEnabled, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            // The settings are kept as well as handed to the base, because each BookingSheetSlot,
            // data object and nested BookingDetails built later receives the same six values
            // whenever _serverName is not null.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
            this.ID = bookingID;
            _waitingListsGloballyEnabled = waitingListsGloballyEnabled;
        }

        /// <summary>
        /// Use this Constructor when Bookingid is not given
        /// </summary>
        /// <param name="dbName">The database name</param>
        /// <param name="serverName">The sql server name</param>
        /// <param name="userId">If not using Windows Credentials to logon to the database the sql user Id</param>
        /// <param name="password">If not using Windows Credentials to logon to the database the sql password</param>
        /// <param name="useTrustedSecurity">true if user Windows Credentials to logon to the database, false if you want to use SQL Server Login</param>
        /// <param name="applicationName">The application name for logging (min = 1 character)</param>
        private BookingDetails(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            // Same as the public settings constructor, but ID and the waiting-list flag both keep
            // their defaults of 0 and false.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        public BookingDetails(bool waitingListsGloballyEnabled, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            // Settings constructor for when no booking ID is known yet; ID stays 0.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
            _waitingListsGloballyEnabled = waitingListsGloballyEnabled;
        }

        public BookingDetails(IEntryPoints entryPoints, IProductData productData) : this()
        {
            // Lets the caller inject the entry point checker and product data. The waiting-list
            // flag stays false because this() leaves it unset.
            EntryPoints = entryPoints;
            ProductData = productData;
        }

        #endregion "Public"

        #endregion "Class Constructors"

        /// <summary>
        /// Creates a booking for the given activity / reservation id and booking input parameters
        /// </summary>
        /// <param name="activityId"></param>
        /// <param name="startDateTime"></param>
        /// <param name="memberId"></param>
        /// <param name="userId"></param>
        /// <param name="entryPointId"></param>
        /// <param name="addToBasket"></param>
        /// <param name="pcIdForLogging"></param>
        /// <param name="productIds"></param>
        /// <param name="nextSalesInvoiceID"></param>
        /// <returns></returns>
        public int MakeBooking(string activityId, DateTime startDateTime, int memberId, string userId, string entryPointId = null,
                                bool addToBasket = false, string paymentMethodIdFromClient = null, short pcIdForLogging = -1, string siteIdForLogging = null, string[] productIds = null, bool isBookOnly = false,
                                int advanceBookingPeriod = 0, int locationInd = (int)SaleInvoice.LocationInd.Undefined,
                                int accountTypeInd = (int)SaleInvoice.AccountTypeInd.MemberSale, int? nextSalesInvoiceID = null, bool? moveBooking = false,
                                Constants.ApplicationFacingType facingType = Constants.ApplicationFacingType.MemberFacing, NonMemberInfo nonMemberInfo = null,
                                int saleLinkId = 0, string displayName = "", string contactInfo = "")
        {
            // CreateBooking's error message and BookingInfo are discarded, so the returned value
            // is all the caller gets: the booking ID, or the booking reference for courses, and 0
            // on any failure.
            ErrorMessage errorMessage = null;
            BookingInfo bookingInfo;
            // ShouldBeFreeActivity is fixed to false, so CreateBooking always validates products
            // for activity and reservation types. InfringeOnUnpaidSalesInBasket is fixed to true.
            var bookingRequest = new BookingRequests.CreateBookingRequest
            {
                ActivityId = activityId,
                StartDateTime = startDateTime,
                MemberId = memberId,
                ProductIds = productIds,
                UserId = userId,
                ShouldBeFreeActivity = false,
                EntryPointId = entryPointId,
                AddToBasket = addToBasket,
                PaymentMethodIdFromClient = paymentMethodIdFromClient,
                PcIdForLogging = pcIdForLogging,
                SiteIdForLogging = siteIdForLogging,
                IsBookOnly = isBookOnly,
                AdvanceBookingPeriod = advanceBookingPeriod,
                LocationInd = locationInd,
                AccountTypeInd = accountTypeInd,
                NextSalesInvoiceID = nextSalesInvoiceID,
                MoveBooking = moveBooking,
                FacingType = facingType,
                InfringeOnUnpaidSalesInBasket = true,
                NonMemberInfo = nonMemberInfo,
                SaleLinkId = saleLinkId,
                DisplayName = displayName,
                ContactInfo = contactInfo
            };
            return CreateBooking(bookingRequest, out errorMessage, out bookingInfo);
        }

        public int MakeBooking(string activityId, DateTime startDateTime, int memberId, bool shouldBeFreeActivity, string userId, string entryPointId)
        {
            // The error and BookingInfo are dropped as in the overload above; a 0 return is the
            // only failure signal.
            ErrorMessage errorMessage = null;
            BookingInfo bookingInfo;

            // Fields not set here, such as FacingType, MoveBooking, NextSalesInvoiceID and
            // InfringeOnUnpaidSalesInBasket, keep whatever defaults CreateBookingRequest gives
            // them.
            var bookingRequest = new BookingRequests.CreateBookingRequest
            {
                ActivityId = activityId,
                StartDateTime = startDateTime,
                MemberId = memberId,
                ProductIds = null,
                UserId = userId,
                ShouldBeFreeActivity = shouldBeFreeActivity,
                EntryPointId = entryPointId,
                AddToBasket = false,
                PaymentMethodIdFromClient = null,
                PcIdForLogging = -1, // default
                SiteIdForLogging = null,
                IsBookOnly = false,
                AdvanceBookingPeriod = 0,
                LocationInd = (int)SaleInvoice.LocationInd.Undefined,
                AccountTypeInd = (int)SaleInvoice.AccountTypeInd.MemberSale
            };
            return CreateBooking(bookingRequest, out errorMessage, out bookingInfo);
        }

        [Obsolete("Use CreateBookingRequest transport object instead")]
        public BookingInfo MakeBookingForProduct(string activityId, DateTime startDateTime, int memberId, string[] productIds, string userId)
        {
            // Delegates to the request-based overload. That overload adds the empty ActivityId
            // check and fills BookingId and the error fields on the returned BookingInfo.
            var request = new BookingRequests.CreateBookingRequest
            {
                ActivityId = activityId,
                StartDateTime = startDateTime,
                MemberId = memberId,
                ProductIds = productIds,
                UserId = userId
            };

            return MakeBookingForProduct(request);
        }

        [Obsolete("Use CreateBookingRequest transport object instead")]
        public BookingInfo MakeBookingForProduct(string activityId, DateTime startDateTime, int memberId, string[] productIds, string userId, out int bookingRef, short pcIdForLogging = -1, bool isBookOnly = false)
        {
            // PcIdForLogging and IsBookOnly are the only extras over the shorter overload; the
            // rest keep the request's defaults.
            var request = new BookingRequests.CreateBookingRequest
            {
                ActivityId = activityId,
                StartDateTime = startDateTime,
                MemberId = memberId,
                ProductIds = productIds,
                UserId = userId,
                PcIdForLogging = pcIdForLogging,
                IsBookOnly = isBookOnly
            };

            var bookingInfo = MakeBookingForProduct(request);

            // bookingInfo is never null here: the request overload returns either its early
            // failure object or the one CreateBooking creates. BookingRef stays 0 on the empty
            // ActivityId path.
            bookingRef = bookingInfo.BookingRef;
            return bookingInfo;
        }

        [Obsolete("Use CreateBookingRequest transport object instead")]
        public BookingInfo MakeBookingForProduct(string activityId, DateTime startDateTime, int memberId, string[] productIds, bool shouldBeFreeActivity, string userId)
        {
            // Like the first overload, but it can mark the booking as free, which makes
            // CreateBooking skip both product validation checks.
            var bookingRequest = new BookingRequests.CreateBookingRequest
            {
                ActivityId = activityId,
                StartDateTime = startDateTime,
                MemberId = memberId,
                ProductIds = productIds,
                ShouldBeFreeActivity = shouldBeFreeActivity,
                UserId = userId
            };

            BookingInfo bookingInfo = MakeBookingForProduct(bookingRequest);
            return bookingInfo;
        }

        [Obsolete("Use CreateBookingRequest transport object instead")]
        public BookingInfo MakeBookingForProduct(string activityId, DateTime startDateTime, int memberId, string[] productIds, bool shouldBeFreeActivity, string userId, out int bookingRef,
            short pcIdForLogging = -1, bool isBookOnly = false, int locationInd = (int)SaleInvoice.LocationInd.Undefined, int accountTypeInd = (int)SaleInvoice.AccountTypeInd.MemberSale, string paymentMethodIdFromClient = null,
            PartyBooking partyBookingDetails = null)
        {
            // Carries party details and the location and account indicators through. A party
            // request on a non-party activity later fails inside the class writer.
            var bookingRequest = new BookingRequests.CreateBookingRequest
            {
                ActivityId = activityId,
                StartDateTime = startDateTime,
                MemberId = memberId,
                ProductIds = productIds,
                ShouldBeFreeActivity = shouldBeFreeActivity,
                PcIdForLogging = pcIdForLogging,
                IsBookOnly = isBookOnly,
                PaymentMethodIdFromClient = paymentMethodIdFromClient,
                PartyBookingDetails = partyBookingDetails,
                UserId = userId,
                LocationInd = locationInd,
                AccountTypeInd = accountTypeInd
            };

            var bookingInfo = MakeBookingForProduct(bookingRequest);

            // Copied from the BookingInfo, which the request overload always returns, so this read
            // cannot meet null.
            bookingRef = bookingInfo.BookingRef;
            return bookingInfo;
        }

        public BookingInfo MakeBookingForProduct(BookingRequests.CreateBookingRequest request)
        {
            ErrorMessage errorMessage = null;

            // A null or empty ActivityId fails before any database work and returns BookingId 0,
            // BookingRef 0 and a BookingFailed status, with the NullEmptyValues error naming the
            // field.
            if (string.IsNullOrEmpty(request.ActivityId))
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.NullEmptyValues, "ActivityId");
                BookingInfo nullEmptyOutObjects = new BookingInfo();
                nullEmptyOutObjects.BookingId = 0;
                nullEmptyOutObjects.ErrorCode = errorMessage.Code;
                nullEmptyOutObjects.ErrorMessage = errorMessage.Message;
                nullEmptyOutObjects.SalesInvoiceIds = null;
                nullEmptyOutObjects.SalesInvoiceTotal = null;
                nullEmptyOutObjects.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.BookingFailed;
                nullEmptyOutObjects.BookingRef = 0;

                return nullEmptyOutObjects;
            }

            // CreateBooking assigns bookingInfo on every path, including the catch, so its fields
            // can be set below without a null check.
            BookingInfo bookingInfo;
            int bookingId = CreateBooking(request, out errorMessage, out bookingInfo);

            // Failed bookings report BookingId 0, since CreateBooking returns 0 on every failure
            // path.
            bookingInfo.BookingId = bookingId;

            // ErrorCode 0 with an empty message marks success; otherwise the code and text are
            // copied from the ErrorMessage CreateBooking produced.
            if (errorMessage == null)
            {
                bookingInfo.ErrorCode = 0;
                bookingInfo.ErrorMessage = string.Empty;
            }
            else
            {
                bookingInfo.ErrorCode = errorMessage.Code;
                bookingInfo.ErrorMessage = errorMessage.Message;
            }

            return bookingInfo;
        }

        /// <summary>
        /// Gets the list of additional required products if additioanl required products are exhausted user will be 
        /// allowed to select from the remainning products.
        /// </summary>
        /// <param name="activityAllProductList">Activity products assigned to resource group</param>
        /// <param name="requiredProductList">Additional required products by the member</param>
        /// <returns></returns>
        public List<Product> GetRequiredProducts(List<Product> activityAllProductList, List<string> requiredProductList)
        {
            // Works on a copy, so the list object passed in is not changed. Each product whose
            // ResourceGroupID is not the empty string is dropped unless its ID is requested,
            // compared ignoring case. Example: [P1 in G1, P2 in G1, R1 with empty group] and
            // required ["p1"] give [P1, R1].
            List<Product> remainingProductList = new List<Product>(activityAllProductList);

            // The filter compares with string.Empty without trimming, so a ResourceGroupID of
            // spaces or null counts as a group here.
            foreach (Product item in activityAllProductList.Where(p => p.ResourceGroupID != string.Empty))
            {
                if (!requiredProductList.Contains(item.ProductID, StringComparer.OrdinalIgnoreCase)) remainingProductList.Remove(item);
            }

            return remainingProductList;
        }

        /// <summary>
        /// Creates a booking based on the given booking input details
        /// </summary>
        /// <param name="activityId">The id of the activity / reservation for which the booking is to be made</param>
        /// <param name="startDateTime">The start date / time of the booking</param>
        /// <param name="memberId">The id of the member that will attend the booking</param>
        /// <param name="productIds">Optional value. If this is not provided, the booking will use the default products set for the activity. If this is provided,
        /// the booking will use the products provided here</param>
        /// <param name="errorMessage">An error message detailing why a booking has failed</param>
        /// <param name="bookingInfo">Returns any sales invoices created</param>
        /// <param name="userId">The user id for logging purposes</param>
        /// <param name="entryPointId">The id of the entry point that the member is making the booking from</param>
        /// <param name="addToBasket">True if the booking is to be paid for later (added to the basket), false otherwise</param>
        /// <param name="pcIdForLogging">The pc id used for logging purposes. Generally, this value can be left as 0, but for booker software, this field should be of between -1 and -2</param>
        /// <returns>The booking ref</returns>
        [Obsolete("Use CreateBooking method passing a CreateBookingRequest object instead")]
        public int MakeBooking(string activityId, DateTime startDateTime, int memberId, string[] productIds, bool shouldBeFreeActivity,
                                out ErrorMessage errorMessage, out BookingInfo bookingInfo, string userId, out int bookingRef,
                                string entryPointId, bool addToBasket, string paymentMethodIdFromClient, short pcIdForLogging, string siteIdForLogging, bool isBookOnly,
                                int advanceBookingPeriod, int locationInd,
                                int accountTypeInd, int? nextSalesInvoiceID = null, bool? moveBooking = false,
                                Constants.ApplicationFacingType facingType = Constants.ApplicationFacingType.MemberFacing, bool infringeOnUnpaidSalesInBasket = true, NonMemberInfo nonMemberInfo = null,
                                int saleLinkId = 0, bool isWaitingListOverride = false, string displayName = "", string contactInfo = "", int? futureBookingDays = null, string dateTimeFormat = null,
                                bool shallVerifyAdvanceBookingPeriod = false, DateTime? currentDateTime = null, PartyBooking partyBookingDetails = null)
        {
            // Maps every argument onto the request, including the waiting-list override,
            // advance-period options, date format, current time and party details, which the other
            // overloads do not expose.
            bookingRef = 0;

            // CurrentDateTime reaches the slot request, while ShallVerifyAdvanceBookingPeriod,
            // FutureBookingDays and DateTimeFormat reach CanBeBooked's own advance-period check.
            var bookingRequest = new BookingRequests.CreateBookingRequest
            {
                ActivityId = activityId,
                StartDateTime = startDateTime,
                MemberId = memberId,
                ProductIds = productIds,
                ShouldBeFreeActivity = shouldBeFreeActivity,
                UserId = userId,
                EntryPointId = entryPointId,
                AddToBasket = addToBasket,
                PaymentMethodIdFromClient = paymentMethodIdFromClient,
                PcIdForLogging = pcIdForLogging,
                SiteIdForLogging = siteIdForLogging,
                IsBookOnly = isBookOnly,
                AdvanceBookingPeriod = advanceBookingPeriod,
                LocationInd = locationInd,
                AccountTypeInd = accountTypeInd,
                NextSalesInvoiceID = nextSalesInvoiceID,
                MoveBooking = moveBooking,
                FacingType = facingType,
                InfringeOnUnpaidSalesInBasket = infringeOnUnpaidSalesInBasket,
                NonMemberInfo = nonMemberInfo,
                SaleLinkId = saleLinkId,
                IsWaitingListOverride = isWaitingListOverride,
                DisplayName = displayName,
                ContactInfo = contactInfo,
                FutureBookingDays = futureBookingDays,
                DateTimeFormat = dateTimeFormat,
                ShallVerifyAdvanceBookingPeriod = shallVerifyAdvanceBookingPeriod,
                CurrentDateTime = currentDateTime,
                PartyBookingDetails = partyBookingDetails
            };

            int bookingId = CreateBooking(bookingRequest, out errorMessage, out bookingInfo);
            // CreateBooking always assigns bookingInfo, so reading BookingRef cannot meet null.
            bookingRef = bookingInfo.BookingRef;

            return bookingId;
        }

        /// <summary>
        /// Returns the booking ID for activity and class bookings, the booking reference for
        /// courses, and 0 on any failure; details go to errorMessage and bookingInfo. Exceptions
        /// are caught and turned into an ExceptionOccured error rather than thrown. Steps run in a
        /// fixed order: load data, validate products, fetch slots, check restrictions and capacity,
        /// run CanBeBooked, price, draw a reference, then call the writer chosen by activity type.
        /// </summary>
        public int CreateBooking(BookingRequests.CreateBookingRequest bookingRequest, out ErrorMessage errorMessage, out BookingInfo bookingInfo)
        {
            // Starts null; a null errorMessage at the end means success unless CanBeBooked left a
            // message on its request.
            errorMessage = null;
            int returnedBookingId = 0;
            // bookingInfo is created before the try so the catch and every early return can fill
            // it. SalesInvoiceIds starts as an empty list, which failure paths replace with null.
            bookingInfo = new BookingInfo();
            bookingInfo.SalesInvoiceIds = new List<int>();
            bookingInfo.BookingStatus = BookingInfo.BookingStatuses.NotSet;
            // Only a non-member request can set this. When true it skips IsAllowedOnRestriction
            // and is also passed to the slot request.
            bool overrideSubscriptionRestriction = false;
            try
            {
                // Stored in the fields so that CanBeBooked, which fills these fields only when
                // they are null, reuses the same MembersData, SubscriptionData and ProductData
                // objects.
                ProductData = GetProductData();
                MembersData = GetMembersData();
                SubscriptionData = GetSubscriptionData();

                //validate details passed to make the booking
                var memberDetails = new Member(MembersData, SubscriptionData, bookingRequest.MemberId);

                // For a non-member, meaning MemberId 0 with NonMemberInfo, the Member loaded for
                // ID 0 is overlaid: the price level only when one is given, the first names always
                // (empty when missing), and the last name only when given.
                if (bookingRequest.MemberId == 0 && bookingRequest.NonMemberInfo != null)
                {
                    if (!string.IsNullOrEmpty(bookingRequest.NonMemberInfo.NonMemberPriceLevel))
                    {
                        memberDetails.PriceLevelId = bookingRequest.NonMemberInfo.NonMemberPriceLevel;
                    }
                    if (!string.IsNullOrEmpty(bookingRequest.NonMemberInfo.NonMemberFirstName))
                    {
                        memberDetails.FirstNames = bookingRequest.NonMemberInfo.NonMemberFirstName;
                    }
                    else
                    {
                        memberDetails.FirstNames = string.Empty;
                    }
                    if (!string.IsNullOrEmpty(bookingRequest.NonMemberInfo.NonMemberLastName))
                    {
                        memberDetails.LastName = bookingRequest.NonMemberInfo.NonMemberLastName;
                    }

                    // Copied out so the restriction check and the slot request can both honour the
                    // non-member override.
                    overrideSubscriptionRestriction = bookingRequest.NonMemberInfo.OverrideSubscriptionRestriction;
                }

                // Loads the activity and its products up front. The product list is later narrowed
                // to the requested products, then replaced inside CanBeBooked with member- and
                // time-specific prices, and its sum becomes the booking price.
                ActivityDetails activityDetails = GetActivityDetails(bookingRequest.ActivityId, ProductData, SubscriptionData);
                activityDetails.PopulateActivityDetails();
                activityDetails.PopulateProducts();

                // Product validation runs only for paid bookings; a free-activity request skips
                // both type checks.
                if (!bookingRequest.ShouldBeFreeActivity && activityDetails.Type == ActivityDetails.ActivityType.Activity)
                {

                    // On failure errorMessage carries the reason the check set.
                    // WaitingListPosition -1 and WaitingListCount 0 report that the member is on
                    // no list.
                    if (!CheckActivityBookingValid(activityDetails, bookingRequest.ProductIds, ref errorMessage))
                    {
                        bookingInfo.SalesInvoiceIds = null;
                        bookingInfo.SalesInvoiceTotal = null;
                        bookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.BookingFailed;
                        bookingInfo.WaitingListCount = 0;
                        bookingInfo.WaitingListPosition = -1;
                        return returnedBookingId;
                    }
                }

                // Reservations, which cover both classes and courses here, go through the class
                // check.
                if (!bookingRequest.ShouldBeFreeActivity && activityDetails.Type == ActivityDetails.ActivityType.Reservation)
                {
                    // A reservation accepts no product IDs; passing any makes the check fail and
                    // the booking return 0.
                    if (!CheckClassBookingValid(activityDetails, bookingRequest.ProductIds, ref errorMessage))
                    {
                        bookingInfo.SalesInvoiceIds = null;
                        bookingInfo.SalesInvoiceTotal = null;
                        bookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.BookingFailed;
                        bookingInfo.WaitingListCount = 0;
                        bookingInfo.WaitingListPosition = -1;
                        return returnedBookingId;
                    }
                }

                // End time is the last second inside the booking: a 60-minute activity starting at
                // 10:00 gives 10:59:59. This end time is used for the slot search, the no-slot
                // message and a new activity booking's stored end.
                DateTime endDateTimeToPass = bookingRequest.StartDateTime.AddMinutes(activityDetails.Duration).AddSeconds(-1);
                // Reads the two payment settings the activity and class writers use:
                // WebPaymentMethod for priced sales and DefaultPaymentMethod for zero-priced ones.
                // The course writer reads only WebPaymentMethod.
                SystemConfigurations systemConfigurations = GetSystemConfigurations(activityDetails.SiteID, "WebPaymentMethod", "DefaultPaymentMethod");

                BookingSheetSlot bookingSheetSlot = null;
                // A null server name means no explicit settings were given, so the slot object
                // uses its default connection; otherwise it receives the same six settings.
                if (_serverName == null) 
                {
                    bookingSheetSlot = new BookingSheetSlot(_waitingListsGloballyEnabled);
                }
                else
                {
                    bookingSheetSlot = new BookingSheetSlot(_waitingListsGloballyEnabled, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
                // With explicit product IDs, unselected grouped products are removed before the
                // slot search, so the slot request and the later pricing both see the narrowed
                // list.
                if (bookingRequest.ProductIds != null && bookingRequest.ProductIds.Length > 0) activityDetails.ProductsList = GetRequiredProducts(activityDetails.ProductsList, new List<string>(bookingRequest.ProductIds));
                // BookingId -1, ConsiderAllProdsFromResourceGroup and
                // ShowBeyondForwardBookingPeriod are fixed here. FutureBookingDays here comes from
                // AdvanceBookingPeriod, while CanBeBooked later receives the request's separate
                // FutureBookingDays field.
                BookingSlotRequest bookingSlotRequest = new BookingSlotRequest
                {
                    DetailsOfActivity = activityDetails,
                    UserSelectedStartDateTime = bookingRequest.StartDateTime,
                    UserSelectedEndDateTime = endDateTimeToPass,
                    MemberDetails = memberDetails,
                    ProductIds = ((bookingRequest.ProductIds != null) ? bookingRequest.ProductIds.ToList() : null),
                    IsFreeActivity = bookingRequest.ShouldBeFreeActivity,
                    ConsiderAllProdsFromResourceGroup = true,
                    EarlyExitOnStatus = null,
                    EntryPointId = bookingRequest.EntryPointId,
                    FutureBookingDays = bookingRequest.AdvanceBookingPeriod,
                    BookingId = -1,
                    MemberFacing = bookingRequest.FacingType,
                    InfringeOnUnpaidSalesInBasket = bookingRequest.InfringeOnUnpaidSalesInBasket,
                    CurrentDateTime = bookingRequest.CurrentDateTime,
                    ShowBeyondForwardBookingPeriod = true,
                    OverrideSubscriptionRestriction = overrideSubscriptionRestriction
                };

                // May return more than one slot. The checks below inspect all of them, the course
                // path filters them by start time, and fetchedSlot[0] is the slot finally booked.
                List<BookingSheetSlot> fetchedSlot = bookingSheetSlot.GetAvailableSlots(bookingSlotRequest);

                bool shouldBookOnWaitingList = false;
                // Stays false unless waiting lists are enabled globally. When enabled, any fetched
                // slot whose status offers a waiting list opens the waiting-list route for the
                // class and course branches.
                if (_waitingListsGloballyEnabled)
                {
                    // If the fetched slot is already fully booked with class waiting list available, then add the member's class booking to the waiting list
                    shouldBookOnWaitingList = fetchedSlot.Exists(slot => slot.SlotStatus == BookingSheetSlot.SlotStatuses.FullyBookedWithWaitingList || slot.SlotStatus == BookingSheetSlot.SlotStatuses.AvailableWithWaitingList);
                }

                // Restrictions are checked after the slot fetch but before any capacity decision.
                // The non-member override skips the check entirely.
                if (!overrideSubscriptionRestriction && !IsAllowedOnRestriction(activityDetails, bookingRequest.StartDateTime, memberDetails, ref errorMessage, bookingRequest.FacingType))
                {
                    bookingInfo.SalesInvoiceIds = null;
                    bookingInfo.SalesInvoiceTotal = null;
                    bookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.BookingFailed;
                    bookingInfo.WaitingListCount = 0;
                    bookingInfo.WaitingListPosition = -1;
                    return returnedBookingId;
                }

                // Set when a fetched slot reports the member as already on its waiting list. The
                // class and course writers then update the existing member row instead of
                // inserting one, and they log a different event ID.
                bool isPromoteToClass = false;

                // Capacity checks run only when no waiting list applies; the waiting-list route
                // goes straight on to CanBeBooked.
                if (!shouldBookOnWaitingList)
                {
                    // Party bookings are checked for room before the promotion, course and
                    // availability checks.
                    if (bookingRequest.PartyBookingDetails != null)
                    {
                        // Every fetched slot must have room for the whole party: with MaxBookees
                        // 10, BookeesCount 7 and PartySize 4, 3 places is less than 4, so the
                        // booking fails with that slot's times in the message.
                        foreach (var slot in fetchedSlot)
                        {
                            if ((slot.MaxBookees - slot.BookeesCount) < bookingRequest.PartyBookingDetails.PartySize)
                            {
                                errorMessage = new ErrorMessage(CustomErrorMessages.NoSlotsInTimeSpanSpecified, slot.StartTime, slot.EndTime);
                                bookingInfo.SalesInvoiceIds = null;
                                bookingInfo.SalesInvoiceTotal = null;
                                bookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.BookingFailed;
                                bookingInfo.WaitingListCount = 0;
                                bookingInfo.WaitingListPosition = -1;
                                return returnedBookingId;
                            }
                        }
                    }
                    // A promotion skips the course and availability checks, since the member
                    // already holds a place on the waiting list.
                    if (fetchedSlot.Exists(slot => slot.SlotStatus == BookingSheetSlot.SlotStatuses.BookedOnWaitingList))
                    {
                        isPromoteToClass = true;
                    }
                    else if (activityDetails.ReservationTypeDetails == ActivityDetails.ReservationType.Course)
                    {
                        // Only sessions from the requested start onward count. Each must have a
                        // free place, meaning BookeesCount below MaxBookees, or the first full one
                        // fails the booking with its own times.
                        var courseSlots = fetchedSlot.Where(c => c.StartTime >= bookingRequest.StartDateTime).ToList();
                        foreach (var slot in courseSlots)
                        {
                            // Example: MaxBookees 12 with 12 booked fails, while 11 booked passes.
                            if (!(slot.BookeesCount < slot.MaxBookees))
                            {
                                errorMessage = new ErrorMessage(CustomErrorMessages.NoSlotsInTimeSpanSpecified, slot.StartTime, slot.EndTime);
                                bookingInfo.SalesInvoiceIds = null;
                                bookingInfo.SalesInvoiceTotal = null;
                                bookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.BookingFailed;
                                bookingInfo.WaitingListCount = 0;
                                bookingInfo.WaitingListPosition = -1;
                                return returnedBookingId;
                            }
                        }

                        // The filtered list replaces fetchedSlot, so fetchedSlot[0] becomes the
                        // first remaining session. An empty filtered list makes that index throw,
                        // and the catch reports it as an exception error.
                        fetchedSlot = courseSlots;
                    }
                    else if (!fetchedSlot.Exists(slot => slot.SlotStatus == BookingSheetSlot.SlotStatuses.Available || (bookingRequest.MemberId == 0 && slot.SlotStatus == BookingSheetSlot.SlotStatuses.Booked && activityDetails.ReservationTypeDetails == ActivityDetails.ReservationType.NotApplicable && slot.MaxBookees > slot.BookeesCount)))
                    {
                        // The generic no-slots message is the default; the checks below replace it
                        // when a slot's status gives a more specific reason.
                        errorMessage = new ErrorMessage(CustomErrorMessages.NoSlotsInTimeSpanSpecified, bookingRequest.StartDateTime, endDateTimeToPass);

                        // The entry point and advance-period messages apply only when exactly one
                        // slot came back. The purchase check below then looks at the first slot
                        // whenever any came back and can overwrite either message.
                        if (fetchedSlot.Count == 1)
                        {
                            // Names the site as 'ID - description' in the message.
                            if (fetchedSlot.First().SlotStatus == BookingSheetSlot.SlotStatuses.EntryPointRestriction)
                            {
                                string siteInformation = activityDetails.SiteID + " - " + activityDetails.SiteDescription;
                                errorMessage = new ErrorMessage(CustomErrorMessages.EntryPointRestrictionForSite, siteInformation);
                            }
                            else if (fetchedSlot.First().SlotStatus == BookingSheetSlot.SlotStatuses.Unavailable && (fetchedSlot.First().SlotDetailedStatus == SlotDetailedStatus.BeyondAdvanceBookingPeriod))
                            {
                                // A DateTimeFormat on the request replaces the yyyy-MM-dd HH:mm
                                // default in the message.
                                var startDateAsString = (string.IsNullOrEmpty(bookingRequest.DateTimeFormat)) ? bookingRequest.StartDateTime.ToString("yyyy-MM-dd HH:mm") : bookingRequest.StartDateTime.ToString(bookingRequest.DateTimeFormat);
                                errorMessage = new ErrorMessage(CustomErrorMessages.AdvanceBookingPeriod, startDateAsString);
                            }

                        }
                        // A first slot whose detailed status is PurchaseNotAllowed gets the
                        // product-specific message only when it lists restricted products;
                        // otherwise the earlier message stands.
                        if (fetchedSlot.Count > 0)
                        {
                            if (fetchedSlot.First().SlotDetailedStatus == SlotDetailedStatus.PurchaseNotAllowed)
                            {
                                if (fetchedSlot.First().ProductsIdAndDescHavingRestrictions != null &&
                                    fetchedSlot.First().ProductsIdAndDescHavingRestrictions.Count > 0)
                                {
                                    // The restricted product entries are joined with commas in the
                                    // order the slot reported them.
                                    errorMessage = new ErrorMessage(CustomErrorMessages.SpecificProductPurchaseNotAllowed,
                                            string.Join(",", fetchedSlot.First().ProductsIdAndDescHavingRestrictions.ToArray()));
                                }
                            }
                        }
                        // All availability failures report no invoices, a BookingFailed status, a
                        // waiting-list count of 0 and position -1.
                        bookingInfo.SalesInvoiceIds = null;
                        bookingInfo.SalesInvoiceTotal = null;
                        bookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.BookingFailed;
                        bookingInfo.WaitingListCount = 0;
                        bookingInfo.WaitingListPosition = -1;
                        return returnedBookingId;
                    }
                }
                // The first slot supplies the times, slot ID, bookee count, waiting-list count and
                // used price level from here on. The list can only be empty here after the course
                // filter, and indexing it then throws into the catch.
                BookingSheetSlot fetchedSlots = fetchedSlot[0];

                // siteId always ends up as the activity's site, since the string is empty when it
                // is tested.
                string siteId = string.Empty;
                if (string.IsNullOrEmpty(siteId))
                {
                    siteId = activityDetails.SiteID;
                }

                // Stays null for activity bookings. For reservations it holds the scheduled
                // booking for the slot start, or null when none exists.
                Booking bookingDetails = null;
                // Only reservations look up an existing booking record. CanBeBooked fails a
                // reservation when none is found, and the class branch copies the record's ID and
                // times.
                if (ActivityDetails.ActivityType.Reservation == activityDetails.Type)
                {
                    Booking bookings = new Booking(GetBookingsData());
                    bookingDetails = bookings.GetBookingDetails(activityDetails.ID, fetchedSlots.StartTime, siteId);
                }

                // A second BookingDetails with ID 0 and the same connection choice carries the
                // booking being written. This object is still the one whose inherited connection
                // runs the writers' transactions.
                BookingDetails bookingDetail = null;
                if (_serverName == null) 
                {
                    bookingDetail = new BookingDetails(0, _waitingListsGloballyEnabled);
                }
                else
                {
                    bookingDetail = new BookingDetails(0, _waitingListsGloballyEnabled, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
                // The nested object shares the same ActivityDetails instance, so removing products
                // from its list below also changes activityDetails.ProductsList, which later sets
                // the price.
                bookingDetail.Activity = activityDetails;
                // For grouped activity bookings, unselected products are removed from every group
                // that offers more than one product. Example: G1 holds P1 and P2, G2 holds only
                // P3, and the request asks for [P1]: P2 is removed, and P3 stays because its group
                // has a single product.
                if (bookingRequest.ProductIds != null && bookingRequest.ProductIds.Length > 0 && activityDetails.Type == ActivityDetails.ActivityType.Activity)
                {
                    List<MeldaRen.Core.Buisness.Product> resourceProductList = new List<Buisness.Product>();
                    var preventDuplicatesPriceInList = bookingDetail.Activity.ProductsList.Where(p => p.ResourceGroupID.Trim() != string.Empty).ToList();
                    var resourceGroups = preventDuplicatesPriceInList.Select(a => a.ResourceGroupID).Distinct().ToList();

                    // Group names are compared in lower case when counting, so 'g1' and 'G1' count
                    // as one group.
                    var allResourceGroupsWithMoreThenOneProducs = new List<string>();

                    int count = 0;

                    foreach (var resourceGroup in resourceGroups)
                    {
                        //null check not required because items with null or empty ResourceGroupID has been filtered on
                        count = (preventDuplicatesPriceInList.Where(p => p.ProductID != null && p.ResourceGroupID.ToLower() == resourceGroup.ToLower())).Count();
                        if (count > 1)
                        {
                            allResourceGroupsWithMoreThenOneProducs.Add(resourceGroup);
                        }
                    }

                    // Collects the products to drop before removing them, so the list being
                    // filtered is not changed while it is enumerated.
                    resourceProductList = bookingDetail.Activity.ProductsList.Where(prod => prod.ProductID != null &&
                                                                                     !bookingRequest.ProductIds.Contains(prod.ProductID) &&
                                                                                     allResourceGroupsWithMoreThenOneProducs.Contains(prod.ResourceGroupID)).ToList();

                    // Removal works by reference on the shared list, so the dropped products
                    // disappear from activityDetails as well.
                    if (resourceProductList != null && resourceProductList.Count > 0)
                    {
                        foreach (var product in resourceProductList)
                        {
                            bookingDetail.Activity.ProductsList.Remove(product);
                        }
                    }
                }

                // CheckClassBookingForMember is off on the waiting-list route, and
                // OverridePurchaseAllowed is on whenever party details are present. CanBeBooked
                // writes ErrorMessage and IsInfringing back onto this object, which is why both
                // are read from it afterwards.
                var canBeBookedRequest = new BookingDetails.CanBeBookedRequest
                {
                    ActivityDetails = activityDetails,
                    BookingSiteId = siteId,
                    StartDateTime = fetchedSlots.StartTime,
                    EndDateTime = fetchedSlots.EndTime,
                    MemberDetails = memberDetails,
                    BookingDetails = bookingDetails,
                    ProductIdsForGroup = bookingRequest.ProductIds,
                    ErrorMessage = errorMessage,
                    CheckClassBookingForMember = !(shouldBookOnWaitingList),
                    EntryPointId = bookingRequest.EntryPointId,
                    PromoteFromWaitingList = isPromoteToClass,
                    Facing = bookingRequest.FacingType,
                    InfringeOnUnpaidSalesInBasket = bookingRequest.InfringeOnUnpaidSalesInBasket,
                    FutureBookingDays = bookingRequest.FutureBookingDays,
                    DateTimeFormat = bookingRequest.DateTimeFormat,
                    ShallVerifyAdvanceBookingPeriod = bookingRequest.ShallVerifyAdvanceBookingPeriod,
                    OverridePurchaseAllowed = (bookingRequest.PartyBookingDetails != null) ? true : false,
                    UsedPriceLevelId = fetchedSlots.UsedPriceLevelId,
                    IgnoreUnpaidSalesInfringement = bookingRequest.IgnoreUnpaidSalesInfringement
                };

                // On refusal the slot's waiting-list count is reported as it was, unlike the
                // earlier failures, which report 0.
                if (!CanBeBooked(canBeBookedRequest))
                {
                    errorMessage = canBeBookedRequest.ErrorMessage;
                    bookingInfo.SalesInvoiceIds = null;
                    bookingInfo.SalesInvoiceTotal = null;
                    bookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.BookingFailed;
                    // The count is taken from the fetched slot, unchanged by this attempt.
                    bookingInfo.WaitingListCount = fetchedSlots.WaitingListCount;
                    bookingInfo.WaitingListPosition = -1;

                    return returnedBookingId;
                }
                // errorMessage is taken from the request on success too, so whatever CanBeBooked
                // or its helpers left there is returned with the booking. isInfringing later picks
                // the infringement price level in the class writer.
                errorMessage = canBeBookedRequest.ErrorMessage;
                bool isInfringing = canBeBookedRequest.IsInfringing;

                // Price is the sum of Price × Quantity over the products left after pruning and
                // repricing: 8.50 × 1 plus 2.00 × 3 gives 14.50. The class and course writers
                // compute their own totals from slot products.
                bookingDetail.Price = Convert.ToDecimal(activityDetails.ProductsList.Sum(prod => prod.Price * prod.Quantity));
                // Reported total for activity bookings; the writers overwrite it with the invoiced
                // amount.
                bookingInfo.SalesInvoiceTotal = bookingDetail.Price;
                var configData = new SystemConfiguration(GetSystemConfigurationData());
                // Draws the next booking reference from the site's NextBookingRef counter. The
                // course writers draw their own reference, so for courses this value is not the
                // one returned.
                bookingDetail.ReferenceID = Convert.ToInt32(configData.GetNextItemValue("NextBookingRef", activityDetails.SiteID, true));

                // Built from the Member object, whose names were overlaid above for non-members;
                // InsertBookingInfo stores it as the booking display name.
                bookingDetail.DisplayName = memberDetails.GetFullName(false);

                // Only the Activity and Reservation types are handled. Any other type reaches the
                // loyalty step with the booking ID still 0.
                switch (activityDetails.Type)
                {
                    case ActivityDetails.ActivityType.Activity:
                        bool hasBookingRecords = false;
                        // Joins an existing booking in a multi-bookee slot: with MaxBookees 6, 2
                        // already booked and a booking found, its ID and times are reused and
                        // HasBookingRecords later skips the booking and product inserts.
                        Booking slotBooking = GetSlotBooking(activityDetails, fetchedSlots.ID, siteId, fetchedSlots.StartTime);
                        if (activityDetails.MaxBookees > 1 && fetchedSlots.BookeesCount > 0 && slotBooking != null)
                        {
                            bookingDetail.ID = slotBooking.BookingId;
                            bookingDetail.StartDateTime = slotBooking.StartDateTime;
                            bookingDetail.EndDateTime = slotBooking.EndDateTime;
                            hasBookingRecords = true;
                        }
                        else
                        {
                            // Otherwise a new booking ID is drawn from the site's NextBookingID
                            // counter, and the requested start and computed end are used.
                            bookingDetail.ID = Convert.ToInt32(configData.GetNextItemValue("NextBookingID", activityDetails.SiteID, true));
                            bookingDetail.StartDateTime = bookingRequest.StartDateTime;
                            bookingDetail.EndDateTime = endDateTimeToPass;
                        }

                        // Set before writing, so a failed activity write still reports the
                        // reference.
                        bookingInfo.BookingRef = bookingDetail.ReferenceID;

                        // PaymentTypeInd comes from the activity; together with HasBookingRecords
                        // it decides whether MakeActivityBooking raises a sale invoice.
                        var activityBookingRequest = new ActivityBookingRequest
                        {
                            BookingDetails = bookingDetail,
                            Memberdetails = memberDetails,
                            ConfigValues = systemConfigurations,
                            BookingInfo = bookingInfo,
                            HasBookingRecords = hasBookingRecords,
                            PaymentTypeInd = activityDetails.PaymentTypeInd,
                            BookingRequest = bookingRequest
                        };
                        // Errors inside the writer roll back and rethrow, so they reach this
                        // method's catch rather than this false branch.
                        bool activityBookingMade = MakeActivityBooking(activityBookingRequest);

                        if (activityBookingMade)
                        {
                            returnedBookingId = bookingDetail.ID;
                            bookingInfo.BookingStatus = BookingInfo.BookingStatuses.Booked;
                            bookingInfo.WaitingListCount = fetchedSlots.WaitingListCount; // unchanged
                            bookingInfo.WaitingListPosition = -1;
                        }
                        else
                        {
                            // A false return from the writer is reported as a save error naming
                            // the activity type.
                            errorMessage = new ErrorMessage(CustomErrorMessages.ExceptionOccuredWhileSaving, activityDetails.Type.ToString());
                            bookingInfo.SalesInvoiceIds = null;
                            bookingInfo.SalesInvoiceTotal = null;
                            bookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.BookingFailed;
                            bookingInfo.WaitingListCount = fetchedSlots.WaitingListCount; // unchanged
                            bookingInfo.WaitingListPosition = -1;
                        }

                        break;

                    case ActivityDetails.ActivityType.Reservation:

                        // Classes join the scheduled class booking found earlier. bookingDetails
                        // cannot be null here, because CanBeBooked rejects any reservation without
                        // one.
                        if (activityDetails.ReservationTypeDetails == ActivityDetails.ReservationType.Class)
                        {
                            // The class's own ID and times replace the ID 0 of the nested object,
                            // so the member row is attached to the existing class booking.
                            bookingDetail.ID = bookingDetails.BookingId;
                            bookingDetail.StartDateTime = bookingDetails.StartDateTime;
                            bookingDetail.EndDateTime = bookingDetails.EndDateTime;

                            // With the override set, a slot that still has room returns false, so
                            // the member goes straight into the class; without the override this
                            // is always true.
                            var shallAddInWaitingList = CalculateShallAddInWaitingList(bookingRequest.IsWaitingListOverride, fetchedSlots);

                            // The request shares bookingInfo and bookingRequest with this method,
                            // so the writer's changes to invoices, status and logging fields are
                            // visible here.
                            var classBookingRequest = new ClassBookingRequest
                            {
                                BookingDetails = bookingDetail,
                                Memberdetails = memberDetails,
                                ConfigValues = systemConfigurations,
                                IsInfringing = isInfringing,
                                PromoteFromWaitingList = isPromoteToClass,
                                BookingInfo = bookingInfo,
                                BookingRequest = bookingRequest
                            };

                            // The waiting list is used only when all three agree: the override
                            // allows it, a fetched slot offers a waiting list, and the class
                            // booking's ShouldUseWaitingList returns true.
                            if (shallAddInWaitingList && (shouldBookOnWaitingList && bookingDetails.ShouldUseWaitingList(bookingDetails.BookingId, _waitingListsGloballyEnabled)))
                            {
                                // The waiting-list request copies only the logging and member
                                // fields it needs, not the whole CreateBookingRequest.
                                var classListWaitRequest = new ClassWaitingListBookingRequest
                                {
                                    BookingDetails = bookingDetail,
                                    MemberDetails = memberDetails,
                                    UserId = bookingRequest.UserId,
                                    PcIdForLogging = bookingRequest.PcIdForLogging,
                                    SiteIdForLogging = bookingRequest.SiteIdForLogging,
                                    IsBookOnly = bookingRequest.IsBookOnly,
                                    BookingInformation = bookingRequest.BookingInformation,
                                    NonMemberInfo = bookingRequest.NonMemberInfo
                                };
                                if (MakeClassWaitingListBooking(classListWaitRequest))
                                {
                                    returnedBookingId = bookingDetail.ID;
                                    bookingInfo.BookingStatus = BookingInfo.BookingStatuses.BookedOnWaitingList;
                                    bookingInfo.SalesInvoiceIds = null;
                                    bookingInfo.SalesInvoiceTotal = null;
                                    // Joining the list adds one: with 4 already waiting, the
                                    // member is told count 5 and position 5. No invoice is raised,
                                    // so the invoice fields are cleared.
                                    bookingInfo.WaitingListCount = fetchedSlots.WaitingListCount + 1;
                                    bookingInfo.WaitingListPosition = bookingInfo.WaitingListCount;
                                }
                            }
                            else if (MakeClassBooking(classBookingRequest))
                            {
                                returnedBookingId = bookingDetail.ID;
                                bookingInfo.BookingStatus = BookingInfo.BookingStatuses.Booked;
                                // A class booking made while others wait lowers the reported count
                                // by one, so 3 becomes 2; with nobody waiting the count field is
                                // left as it was.
                                if (fetchedSlots.WaitingListCount > 0)
                                    bookingInfo.WaitingListCount = fetchedSlots.WaitingListCount - 1;
                                bookingInfo.WaitingListPosition = -1;
                            }
                            else
                            {
                                errorMessage = new ErrorMessage(CustomErrorMessages.ExceptionOccuredWhileSaving, activityDetails.Type.ToString());
                                bookingInfo.SalesInvoiceIds = null;
                                bookingInfo.SalesInvoiceTotal = null;
                                bookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.BookingFailed;
                                bookingInfo.WaitingListCount = fetchedSlots.WaitingListCount;
                                bookingInfo.WaitingListPosition = -1;
                            }
                            // The reference is reported whichever way the class branch went.
                            bookingInfo.BookingRef = bookingDetail.ReferenceID;
                        }
                        else if (activityDetails.ReservationTypeDetails == ActivityDetails.ReservationType.Course)
                        {
                            // Courses use the same waiting-list rule as classes, but the value
                            // returned is the booking reference the course writer draws, not a
                            // booking ID.
                            var shallAddInWaitingList = CalculateShallAddInWaitingList(bookingRequest.IsWaitingListOverride, fetchedSlots);

                            // FirstSessionDate is the start of the first remaining fetched
                            // session, which after the course filter lies at or after the
                            // requested start.
                            var courseBookingRequest = new CourseBookingRequest
                            {
                                Activity = activityDetails,
                                MemberDetails = memberDetails,
                                ConfigValues = systemConfigurations,
                                IsInfringing = isInfringing,
                                PromoteFromWaitingList = isPromoteToClass,
                                BookingInfo = bookingInfo,
                                FirstSessionDate = fetchedSlots.StartTime,
                                BookingRequest = bookingRequest,
                                IsCourseTransfer = bookingRequest.IsCourseTransfer
                            };

                            // The single & evaluates both operands, which gives the same result as
                            // && here because neither side has side effects.
                            if (shallAddInWaitingList & shouldBookOnWaitingList && bookingDetails.ShouldUseWaitingList(bookingDetails.BookingId, _waitingListsGloballyEnabled))
                            {
                                // The waiting-list request takes its first session date from the
                                // requested start, while the course booking request takes it from
                                // the first fetched slot.
                                var wlBookingRequest = new CourseWaitingListBookingRequest
                                {
                                    ActivityDetails = activityDetails,
                                    MemberDetails = memberDetails,
                                    IsInfringing = isInfringing,
                                    PromoteFromWaitingList = isPromoteToClass,
                                    UserId = bookingRequest.UserId,
                                    BookingInfo = bookingInfo,
                                    PcIdForLogging = bookingRequest.PcIdForLogging,
                                    SiteIdForLogging = bookingRequest.SiteIdForLogging,
                                    IsBookOnly = bookingRequest.IsBookOnly,
                                    FirstSessionDate = bookingRequest.StartDateTime,
                                    BookingInformation = bookingRequest.BookingInformation,
                                    NonMemberInfo = bookingRequest.NonMemberInfo
                                };
                                if (MakeCourseWaitingListBooking(wlBookingRequest))
                                {
                                    // The course waiting-list writer stores the reference it drew
                                    // on this same BookingInfo, which is returned as the result.
                                    returnedBookingId = bookingInfo.BookingRef;
                                    bookingInfo.BookingStatus = BookingInfo.BookingStatuses.BookedOnWaitingList;
                                    bookingInfo.SalesInvoiceIds = null;
                                    bookingInfo.SalesInvoiceTotal = null;
                                    bookingInfo.WaitingListCount = fetchedSlots.WaitingListCount + 1;
                                    bookingInfo.WaitingListPosition = bookingInfo.WaitingListCount;
                                }
                            }
                            else if (MakeCourseBooking(courseBookingRequest))
                            {
                                // MakeCourseBooking writes its drawn reference onto the shared
                                // BookingInfo, which is read back here.
                                returnedBookingId = courseBookingRequest.BookingInfo.BookingRef;
                                bookingInfo.BookingStatus = BookingInfo.BookingStatuses.Booked;
                                // Same reporting as for classes: one place fewer on the list when
                                // anyone was waiting.
                                if (fetchedSlots.WaitingListCount > 0)
                                    bookingInfo.WaitingListCount = fetchedSlots.WaitingListCount - 1;
                                bookingInfo.WaitingListPosition = -1;
                            }
                            else
                            {
                                errorMessage = new ErrorMessage(CustomErrorMessages.ExceptionOccuredWhileSaving, activityDetails.Type.ToString());
                                bookingInfo.SalesInvoiceIds = null;
                                bookingInfo.SalesInvoiceTotal = null;
                                bookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.BookingFailed;
                                bookingInfo.WaitingListCount = fetchedSlots.WaitingListCount;
                                bookingInfo.WaitingListPosition = -1;
                            }
                        }
                        break;
                }

                // Assigning loyalty points to the sale when total value is 0
                if (bookingInfo.SalesInvoiceTotal == 0 && bookingRequest.FacingType == Constants.ApplicationFacingType.MemberFacing)
                {
                    // Runs only for member-facing bookings whose total is exactly zero; a null
                    // total from a failed or waiting-list booking skips it. The helper here is
                    // built without this object, and it is called with different flags from the
                    // writers' own loyalty calls.
                    var loyaltyPointHelper = new LoyaltyPointHelper();
                    // Each invoice ID reported on the info, one for a class or activity and
                    // possibly several for a course, gets its own calculation.
                    foreach (int item in bookingInfo.SalesInvoiceIds)
                    {
                        loyaltyPointHelper.CalculateLoyaltyPoints(item, bookingRequest.MemberId, activityDetails.SiteID, true, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends here, including one rethrown by MakeActivityBooking after its
                // rollback; 0 is returned.
                returnedBookingId = 0;
                // Only the exception's message text is kept in the error.
                errorMessage = new ErrorMessage(CustomErrorMessages.ExceptionOccured, ex.Message.ToString());
                bookingInfo.SalesInvoiceIds = null;
                bookingInfo.SalesInvoiceTotal = null;
                bookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.BookingFailed;
                bookingInfo.WaitingListCount = 0;
                bookingInfo.WaitingListPosition = -1;
            }

            return returnedBookingId;
        }

        /// <summary>
        /// Returns the first row's StartDateTime. When no booking row exists it returns
        /// default(DateTime), never null, so a missing booking shows as DateTime.MinValue.
        /// </summary>
        public DateTime? GetBookingStartDate(int bookingId)
        {
            // Built with its default connection even when explicit settings were given.
            var bookings = new MeldaRen.Core.Data.Bookings();
            DataTable bookingData = bookings.GetBookingDetails(bookingId);

            // The default value doubles as the no-row result.
            var startDateTime = new DateTime();
            if (bookingData != null && bookingData.Rows.Count > 0)
            {
                startDateTime = Convert.ToDateTime(bookingData.Rows[0]["StartDateTime"]);
                return startDateTime;
            }
            return startDateTime;
        }

        /// <summary>
        /// Returns false only when the override is set and the slot still has room. Example:
        /// override on with MaxBookees 12 and BookeesCount 11 gives false; with 12 booked, or with
        /// the override off, it gives true.
        /// </summary>
        public bool CalculateShallAddInWaitingList(bool isWaitingListOverride, BookingSheetSlot bookingSlot)
        {
            if (isWaitingListOverride)
            {
                if (bookingSlot.MaxBookees > bookingSlot.BookeesCount)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the injected configuration data when set. Otherwise it builds a new object on
        /// each call, on the default connection or the explicit settings by _serverName.
        /// </summary>
        public ISystemConfigurations GetSystemConfigurationData()
        {
            if (SystemConfigurationsData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.SystemConfigurations();
                }
                else
                {
                    return new MeldaRen.Core.Data.SystemConfigurations(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return SystemConfigurationsData;
            }
        }

        /// <summary>
        /// Checks a requested product list against how the activity's products are grouped and
        /// stops at the first broken rule with its error. The rules: every ID must belong to the
        /// activity; a resource product may not be both grouped and ungrouped or appear twice in
        /// groups; ungrouped non-resource products cannot be requested; a list needs groups with
        /// several products; each such group needs exactly one pick; single-product groups and
        /// ungrouped resources take none.
        /// </summary>
        private bool CheckActivityBookingValid(ActivityDetails activityDetails, string[] productIds, ref ErrorMessage errorMessage)
        {
            int count = 0;

            // IDs are compared case-sensitively, and the first unknown ID fails: [P1, X] on an
            // activity holding only P1 names X in the error.
            if (productIds != null && productIds.Length > 0)
            {
                foreach (var productId in productIds)
                {
                    count = (activityDetails.ProductsList.Where(p => p.ProductID == productId.ToString())).Count();
                    if (count == 0)
                    {
                        errorMessage = new ErrorMessage(CustomErrorMessages.WrongProductListForActivity, productId);
                        return false;
                    }
                }
            }
            // Products fall into three sets: ungrouped non-resource products, products with a
            // group, and ungrouped resource products. A group ID counts as blank when it is empty
            // after trimming.
            var singleProducts = activityDetails.ProductsList.Where(p => p.ResourceGroupID.Trim() == string.Empty && p.Type != Constants.ProductType.Resource).ToList();

            // Group IDs are kept as written, so the distinct list can hold differently cased
            // copies of one group.
            var resourceGroupProducts = activityDetails.ProductsList.Where(p => p.ResourceGroupID.Trim() != string.Empty).ToList();
            var resourceGroups = resourceGroupProducts.Select(a => a.ResourceGroupID).Distinct().ToList();
            // Resource-type products without a group, checked against the grouped list and the
            // request below.
            var resourceProductsWithoutGroups = activityDetails.ProductsList.Where(p => p.ResourceGroupID.Trim() == string.Empty && p.Type == Constants.ProductType.Resource).ToList();

            var resourceProductGroupsHavingMoreThanOneProducts = new List<string>();
            var resourceProductGroupsHavingOnlyOneProduct = new List<string>();

            // Groups are counted case-insensitively. Those with two or more named products go into
            // one list; the loop below collects those with exactly one.
            foreach (var resourceGroup in resourceGroups)
            {
                //null check not required because items with null or empty ResourceGroupID has been filtered on
                count = (resourceGroupProducts.Where(p => p.ProductID != null && p.ResourceGroupID.ToLower() == resourceGroup.ToLower())).Count();
                if (count > 1)
                {
                    resourceProductGroupsHavingMoreThanOneProducts.Add(resourceGroup);
                }
            }

            // Example: G1 with P1 and P2 lands in the several-products list, and G2 with only P3
            // lands here.
            foreach (var resourceGroup in resourceGroups)
            {
                //null check not required because items with null or empty ResourceGroupID has been filtered on
                count = (resourceGroupProducts.Where(p => p.ProductID != null && p.ResourceGroupID.ToLower() == resourceGroup.ToLower())).Count();
                if (count == 1)
                {
                    resourceProductGroupsHavingOnlyOneProduct.Add(resourceGroup);
                }
            }
            // Checking the scenario resource product without resource group has more than once occurence in the setup
            foreach (var resourceProductsWithoutGroup in resourceProductsWithoutGroups)
            {
                // An ungrouped resource whose ID also appears under a group fails the whole
                // activity setup.
                count = resourceGroupProducts.Where(p => p.ProductID == resourceProductsWithoutGroup.ProductID).ToList().Count;
                if (count > 0)
                {
                    errorMessage = new ErrorMessage(CustomErrorMessages.ResourceProductMoreThanOnceOccurrenceInActivity, activityDetails.ID);
                    return false;
                }
            }

            // A product ID listed under groups more than once, whether in one group or several,
            // fails with the same setup error.
            count = resourceGroupProducts.GroupBy(f => f.ProductID).Where(myGroup => myGroup.Count() > 1).ToList().Count;
            if (count > 0)
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.ResourceProductMoreThanOnceOccurrenceInActivity, activityDetails.ID);
                return false;
            }

            // Case: Check if a single product is in a list of products for booking, or not configured for resources, Return false
            count = (singleProducts.Where(p => p.ProductID != null && productIds != null && productIds.Contains(p.ProductID))).ToList().Count;
            if (count > 0)
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.NoRetailProductsAllowed);
                return false;
            }

            // Case: When there are no resource product groups linked with the activity & a product list has been provided it should be errored
            if (resourceGroups.Count == 0)
            {
                // A non-empty list fails when the activity has no groups at all; a null or empty
                // list passes this step.
                if (productIds != null)
                {
                    if (productIds.Count() > 0)
                    {
                        errorMessage = new ErrorMessage(CustomErrorMessages.NoResourceProductGroupsLinkedToActivity, activityDetails.ID);
                        return false;
                    }
                }
            }

            // Case: When there are no resource product groups having more than one active (start date, end date and duration checks) products & a product list has been provided it should be errored

            if (resourceProductGroupsHavingMoreThanOneProducts.Count == 0)
            {
                // A non-empty list also fails when no group has more than one product, since there
                // is then nothing to choose between.
                if (productIds != null)
                {
                    if (productIds.Count() > 0)
                    {
                        errorMessage = new ErrorMessage(CustomErrorMessages.NoResourceProductGroupsHavingMoreThanOneProducts);
                        return false;
                    }
                }
            }

            // Case: Check if more than one product is selected from the same resource group
            foreach (var resourceGroup in resourceProductGroupsHavingMoreThanOneProducts)
            {
                // Group IDs match case-sensitively here. Each multi-product group needs exactly
                // one pick, and none or two both fail, so a null or empty list fails whenever such
                // a group exists: [P1] passes for G1 holding P1 and P2, while [P1, P2] fails.
                var resourceProducts = resourceGroupProducts.Where(p => p.ResourceGroupID == resourceGroup);

                if (resourceProducts != null && resourceProducts.Count() > 0)
                {
                    var selectedOnesFromOneResourceGroup = resourceProducts.Where(p => p.ProductID != null && productIds != null && productIds.Contains(p.ProductID));

                    count = selectedOnesFromOneResourceGroup.ToList().Count;

                    // Example: G1 holding P1 and P2 with the request [P1, P2] gives 2, which
                    // fails.
                    if (count != 1)
                    {
                        errorMessage = new ErrorMessage(CustomErrorMessages.OnlyOneResourceProductCanBeSelectedFromEachResourceGroup);
                        return false;
                    }
                }
            }

            // Case: Any resource group having only one active (start date, end date and duration checks) product and if a product is also selected for booking, Return false
            foreach (var resourceGroup in resourceProductGroupsHavingOnlyOneProduct)
            {
                // Picking the only product of a one-product group fails: [P3] with G2 holding just
                // P3 gives the single-resource error.
                var resourceProducts = resourceGroupProducts.Where(p => p.ResourceGroupID == resourceGroup);

                if (resourceProducts != null && resourceProducts.Count() > 0)
                {
                    var selectedOnesFromOneResourceGroup = resourceProducts.Where(p => p.ProductID != null && productIds != null && productIds.Contains(p.ProductID));

                    count = selectedOnesFromOneResourceGroup.ToList().Count;

                    if (count > 0)
                    {
                        errorMessage = new ErrorMessage(CustomErrorMessages.CannotMakeSelectionFromActivityHavingOnlyOneResourceProduct);
                        return false;
                    }
                }
            }

            // Case: Single resource products without resource group, should not be in list of selected products
            count = (resourceProductsWithoutGroups.Where(p => p.ProductID != null && productIds != null && productIds.Contains(p.ProductID))).ToList().Count;
            if (count > 0)
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.ResourceProductsNotPartOfAnyResourceGroupProvided);
                return false;
            }

            // Reached only when no rule failed; errorMessage is left unchanged.
            return true;
        }

        private bool CheckClassBookingValid(ActivityDetails activityDetails, string[] productIds, ref ErrorMessage errorMessage)
        {
            // No products will be passed as input for a class booking, so return false if there are any
            if (productIds != null && productIds.Count() > 0) return false;
            return true;
        }

        /// <summary>
        /// Checks each ungrouped non-resource product of the activity, first against the gender
        /// rule and then against the subscription rule for this member and booking date. It returns
        /// false at the first product that fails, with a message naming the product and the allowed
        /// gender or the package names.
        /// </summary>
        private bool IsAllowedOnRestriction(ActivityDetails activityDetails, DateTime bookingDate, IMember member, ref ErrorMessage errorMessage, Constants.ApplicationFacingType facingType)
        {
            bool returnValue = true;
            int count = 0;
            // Only product IDs are collected; descriptions are looked up again from ProductsList
            // when a message needs them.
            var products = activityDetails.ProductsList.Where(p => p.ResourceGroupID.Trim() == string.Empty && p.Type != Constants.ProductType.Resource).Select(e => e.ProductID).ToList();

            // Case: For any products without resource group and not a resource type, there should be atleast one occurence in the products linked to the activity
            if (products != null && products.Count > 0)
            {

                // Each ID comes from ProductsList, so the count below finds at least that entry.
                foreach (var productId in products)
                {
                    count = (activityDetails.ProductsList.Where(p => p.ProductID == productId.ToString())).Count();
                    if (count == 0)
                    {
                        errorMessage = new ErrorMessage(CustomErrorMessages.WrongProductListForActivity, productId);
                        return false;
                    }
                }
            }

            // Case: For any products in list, check for valid gender restriction
            if (products != null && products.Count > 0)
            {
                // Products are checked in list order, and the first failure ends the loop.
                foreach (string productId in products)
                {
                    // One restriction object per product, built from the product ID alone.
                    var productRestrictions = new ProductRestrictions(productId);
                    var allowedGenderType = GenderType.Unknown;
                    // allowedGenderType is filled through the ref argument and shown in the error
                    // message.
                    bool isAllowedOnGenderRestriction = productRestrictions.IsProductAllowedOnGenderRestriction(member, ref allowedGenderType, facingType);
                    if (!isAllowedOnGenderRestriction)
                    {
                        returnValue = false;

                        // To show the product code + desc when gender error occurs
                        string productCodeAndDesc = string.Empty;

                        // The description is looked up by exact ID match in the activity's list.
                        Product prod = activityDetails.ProductsList.Where(e => e.ProductID == productId).FirstOrDefault();
                        if (prod != null && !string.IsNullOrEmpty(prod.ProductDescription))
                        {
                            // Example: product P9 described as Swim appears as 'P9 - Swim';
                            // without a description only the ID is shown.
                            productCodeAndDesc = "'" + productId + " - " + prod.ProductDescription + "'";
                        }

                        // The fallback to the bare ID keeps the message readable when no
                        // description exists.
                        errorMessage = new ErrorMessage(CustomErrorMessages.GenderRestrictionOnProduct, (!string.IsNullOrEmpty(productCodeAndDesc)) ? productCodeAndDesc : productId, allowedGenderType.ToString());
                        return returnValue;
                    }

                    List<string> packageNames = new List<string>();
                    // packageNames is filled by the check and joined with commas in the error.
                    bool isAllowedOnSubscriptionRestriction = productRestrictions.IsProductAllowedOnSubscriptionRestriction(member, bookingDate, ref packageNames);
                    if (!isAllowedOnSubscriptionRestriction)
                    {
                        returnValue = false;

                        // To show the product code + desc when subscription error occurs
                        string productCodeAndDesc = string.Empty;

                        Product prod = activityDetails.ProductsList.Where(e => e.ProductID == productId).FirstOrDefault();
                        if (prod != null && !string.IsNullOrEmpty(prod.ProductDescription))
                        {
                            productCodeAndDesc = "'" + productId + " - " + prod.ProductDescription + "'";
                        }

                        // Same message layout as the gender case, with the package list in place
                        // of the gender.
                        errorMessage = new ErrorMessage(CustomErrorMessages.SubscriptionRestrictionOnProduct, (!string.IsNullOrEmpty(productCodeAndDesc)) ? productCodeAndDesc : productId, string.Join(",", packageNames.ToArray()));
                        return returnValue;
                    }
                }
            }
            // True only when every product passed both checks or there were no such products.
            return returnValue;
        }

        /// <summary>
        /// Writes an activity booking in one transaction: the booking and product rows unless it
        /// joins an existing booking, a sale invoice with one line per product when one is due, the
        /// member row, any subscription decrement and the event log entry. A step reporting failure
        /// rolls back and returns false; an exception rolls back and is rethrown to CreateBooking.
        /// </summary>
        private bool MakeActivityBooking(ActivityBookingRequest request)
        {
            // A negative PC ID is replaced by PC_ID. The change is made on the caller's request
            // object, so CreateBooking sees it too.
            if (request.BookingRequest.PcIdForLogging < 0)
            {
                request.BookingRequest.PcIdForLogging = PC_ID;
            }

            // A missing logging site falls back to the activity's site, again on the shared
            // request.
            if (string.IsNullOrEmpty(request.BookingRequest.SiteIdForLogging))
            {
                request.BookingRequest.SiteIdForLogging = request.BookingDetails.Activity.SiteID;
            }

            // Replaces the list CreateBooking created, so only this booking's invoice ID is
            // reported.
            request.BookingInfo.SalesInvoiceIds = new List<int>();

            // Read before the transaction starts and passed to the member row as its AttendedInd
            // value of 1 or 0.
            byte recordAttendanceInd = GetRecordAttendanceInd(request.BookingDetails.Activity.ID, request.BookingDetails.StartDateTime, request.BookingRequest.LocationInd);

            // The try below covers everything after StartTransaction, so an exception anywhere
            // rolls back before it propagates.
            StartTransaction();
            try
            {
            // A joined booking already has its booking and product rows, so only a new booking
            // inserts them.
            if (!request.HasBookingRecords)
            {
                if (!InsertBookingInfo(request))
                {
                    RollbackSqlTransaction();
                    return false;
                }
                // One product row per product left on the activity after pruning and repricing,
                // each with its quantity.
                foreach (var productDetails in request.BookingDetails.Activity.ProductsList)
                {
                    if (!InsertBookingProducts(request.BookingDetails.ID, productDetails.ProductID, productDetails.Quantity))
                    {
                        RollbackSqlTransaction();
                        return false;
                    }
                }
            }

            bool usesSubscription = false;
            int subReference = 0;
            // Payment method order: the client's value whenever it is not null, even when empty,
            // then the WebPaymentMethod setting, then CASH for an empty result. Example: a null
            // client value with an empty setting gives CASH.
            string paymentMethod = request.ConfigValues["WebPaymentMethod"];
            // An empty client string replaces the setting and then falls through to CASH.
            if (request.BookingRequest.PaymentMethodIdFromClient != null)
            {
                paymentMethod = request.BookingRequest.PaymentMethodIdFromClient;
            }
            // Applied after the client override, so it catches both an empty setting and an empty
            // client value.
            if (string.IsNullOrEmpty(paymentMethod))
            {
                paymentMethod = DEFAULT_PAYMENT_METHOD;
            }
            // Unpaid unless the price turns out to be zero below.
            SaleInvoice.StatusInd saleStatus = SaleInvoice.StatusInd.Unpaid;
            var config = new SystemConfiguration(GetSystemConfigurationData());
            int salesInvoiceId = 0;

            // A caller-supplied invoice ID is used as is; null or 0 draws the next ID from the
            // site's NextSalesInvoiceID counter.
            if (request.BookingRequest.NextSalesInvoiceID == null || request.BookingRequest.NextSalesInvoiceID == 0)
            {
                salesInvoiceId = Convert.ToInt32(config.GetNextItemValue("NextSalesInvoiceID", request.BookingDetails.Activity.SiteID, true));
            }
            else
            {
                salesInvoiceId = (int)request.BookingRequest.NextSalesInvoiceID;
            }

            // These values are provisional: they are set again after the invoice insert, or
            // cleared when no invoice is raised.
            request.BookingInfo.SalesInvoiceIds.Add(salesInvoiceId);
            request.BookingInfo.SalesInvoiceTotal = request.BookingDetails.Price;
            request.BookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.AmountOutstanding;

            // Stays null for party activities and on the no-invoice path, which keeps the
            // subscription decrement below from running.
            SubscriptionDetails subsDetails = null;

            // An invoice is raised for a new booking, or for a joined booking when PaymentTypeInd
            // is 1. The request type defaults PaymentTypeInd to 1, but CreateBooking passes the
            // activity's value.
            if (!request.HasBookingRecords || request.PaymentTypeInd == 1) // update sales invoice only for first booking
            {
                // Party activities skip the subscription lookup.
                if (!request.BookingDetails.Activity.PartyInd)
                {
                    subsDetails = request.BookingDetails.Activity.GetActivityUsedSubscription(request.Memberdetails.MemberId, request.BookingDetails.Activity.ID, request.BookingDetails.StartDateTime);

                    // A subscription with a positive reference zeroes the booking price and,
                    // further down, every invoice line's unit price.
                    if (subsDetails != null && Convert.ToInt32(subsDetails.SubscriptionRef) > 0)
                    {
                        usesSubscription = true;
                        subReference = Convert.ToInt32(subsDetails.SubscriptionRef);
                        request.BookingDetails.Price = decimal.Zero; // Covered by subscription
                        request.BookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.PaidBySubscription;
                    }
                }

                // A zero price, whether from a subscription or from the products, raises a Paid
                // sale with the DefaultPaymentMethod setting.
                if (request.BookingDetails.Price == decimal.Zero)
                {
                    paymentMethod = request.ConfigValues["DefaultPaymentMethod"];
                    saleStatus = SaleInvoice.StatusInd.Paid;
                    request.BookingInfo.SalesInvoiceIds = new List<int>();
                    request.BookingInfo.SalesInvoiceIds.Add(salesInvoiceId);
                    request.BookingInfo.SalesInvoiceTotal = 0;
                    if (request.BookingInfo.SalesInvoiceStatus != BookingInfo.SalesInvoiceStatuses.PaidBySubscription)
                    {
                        request.BookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.ZeroPriced;
                    }
                }

                // The sale helper is built from this object.
                var saleDetails = new SaleDetails(this);
                int saleLinkId = salesInvoiceId;
                // Normally the sale is linked to itself. When the booking is being moved and a
                // positive SaleLinkId is given, that ID is used as the link instead.
                if (request.BookingRequest.MoveBooking != null && request.BookingRequest.MoveBooking.Value && request.BookingRequest.SaleLinkId > 0)
                {
                    saleLinkId = request.BookingRequest.SaleLinkId;
                }

                // LinkID ties the invoice to the booking reference, DueDate is the booking day
                // without its time, and SaleDueSiteID takes the logging site while
                // SaleRaisedSiteID takes the activity's site.
                var insertSalesInvoiceRequest = new SaleDetails.InsertSalesInvoiceRequest
                {
                    NextSalesInvoiceID = salesInvoiceId,
                    PayingMemberID = request.Memberdetails.MemberId,
                    MemberID = request.Memberdetails.MemberId,
                    PaymentMethod = paymentMethod,
                    Price = request.BookingDetails.Price,
                    Reference = request.BookingDetails.Activity.ID,
                    TypeInd = 3, // 3 = booking
                    LinkID = request.BookingDetails.ReferenceID.ToString(),
                    UserID = request.BookingRequest.UserId,
                    PcID = request.BookingRequest.PcIdForLogging,
                    SaleDueSiteID = request.BookingRequest.SiteIdForLogging,
                    SaleStatus = (byte)saleStatus,
                    DueDate = request.BookingDetails.StartDateTime.Date,
                    SaleRaisedSiteID = request.BookingDetails.Activity.SiteID,
                    SaleLinkId = saleLinkId,
                    LocationInd = request.BookingRequest.LocationInd,
                    AccountTypeInd = request.BookingRequest.AccountTypeInd,
                    AddToBasket = request.BookingRequest.AddToBasket
                };
                // A false result rolls back everything written so far, including the booking and
                // product rows.
                bool sucessfullyInsertedSaleInvoice = saleDetails.InsertSalesInvoice(insertSalesInvoiceRequest);

                if (!sucessfullyInsertedSaleInvoice)
                {
                    RollbackSqlTransaction();
                    return false;
                }

                // The reported invoice data is set again after a successful insert: zero price
                // reports ZeroPriced, anything else AmountOutstanding.
                request.BookingInfo.SalesInvoiceIds = new List<int>();
                request.BookingInfo.SalesInvoiceIds.Add(salesInvoiceId);
                request.BookingInfo.SalesInvoiceTotal = request.BookingDetails.Price;
                if (request.BookingDetails.Price == decimal.Zero)
                {
                    request.BookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.ZeroPriced;
                }
                else
                {
                    request.BookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.AmountOutstanding;
                }

                // counter numbers the invoice lines from 0 in product order.
                var counter = 0;
                foreach (Product prod in request.BookingDetails.Activity.ProductsList)
                {
                    // Each line carries its unit price and quantity. Under a subscription the unit
                    // price is 0 and the quantity stays.
                    decimal prodPrice = (decimal)prod.Price;
                    if (usesSubscription) //making price zero        
                    {
                        prodPrice = 0;
                    }
                    // The final argument 1 is passed on every activity invoice line.
                    if (!saleDetails.InsertInvoiceProducts(salesInvoiceId, prodPrice, prod.PricelevelID, counter++, prod.ProductID, prod.TaxCodeID, (decimal)prod.TaxRate, prod.TimeBandID, prod.Quantity, 1))
                    {
                        RollbackSqlTransaction();
                        return false;
                    }
                }
            }
            else
            {
                // With no invoice, salesInvoiceId 0 makes the member row's sale status null and
                // leaves the info with no IDs and a NotSet status.
                salesInvoiceId = 0;
                request.BookingInfo.SalesInvoiceIds.Clear();
                request.BookingInfo.SalesInvoiceTotal = null;
                request.BookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.NotSet;
            }

            // Fix to non members starting with hyphen. i.e. -Blogg,Joe
            if (request.BookingRequest.NonMemberInfo == null
                && !string.IsNullOrEmpty(request.BookingRequest.DisplayName) && request.BookingRequest.DisplayName.Contains(','))
            {
                // Splits the display name at its first comma: 'Last,First' gives last name 'Last'
                // and first name 'First', and ContactInfo is kept as Info. This runs only when no
                // NonMemberInfo came with the request, and the new object is set on the caller's
                // request.
                request.BookingRequest.NonMemberInfo = new NonMemberInfo()
                {
                    NonMemberLastName =
                        request.BookingRequest.DisplayName.Substring(0,
                            request.BookingRequest.DisplayName.IndexOf(',')),
                    NonMemberFirstName =
                        request.BookingRequest.DisplayName.Substring(
                            request.BookingRequest.DisplayName.IndexOf(',') + 1),
                    Info = request.BookingRequest.ContactInfo
                };
            }

            // PartySize 1 and Update false mean an activity booking always inserts a new member
            // row. ConfirmedInd and WaitingListInd keep the request type's defaults of 1 and 0.
            var insertOrUpdateBookingMembersRequest = new InsertOrUpdateBookingMembersRequest {
                NextSalesInvoiceId = salesInvoiceId,
                MemberId = request.Memberdetails.MemberId,
                NextBookingID = request.BookingDetails.ID,
                SubReference = subReference,
                NextBookingRefID = request.BookingDetails.ReferenceID,
                RecordAttendanceInd = recordAttendanceInd,
                SaleStatus = salesInvoiceId != 0 ? (int?) saleStatus : null,
                PartySize = 1,
                Update = false,
                IsBookOnly = request.BookingRequest.IsBookOnly,
                NonMemberInfo = request.BookingRequest.NonMemberInfo,
                UnverifiedBookingTime = request.BookingRequest.UnverifiedBookingTime,
                BookingInformation = request.BookingRequest.BookingInformation
            };

            // A failed member insert undoes the invoice, its lines and any new booking rows.
            if (!InsertOrUpdateBookingMembers(insertOrUpdateBookingMembersRequest))
            {
                RollbackSqlTransaction();
                return false;
            }
            else
            {
                // A counted subscription loses one use, so UsageRemaining 3 becomes 2; null or 0
                // leaves the subscription untouched.
                if (subsDetails != null && subsDetails.UsageRemaining != null && subsDetails.UsageRemaining > 0)
                {
                    subsDetails.UsageRemaining = subsDetails.UsageRemaining != null ? subsDetails.UsageRemaining - 1 : null;
                    if (!UpdateSubscriptionsUsageRemaining(subsDetails.SubTypeId, subsDetails.SubscriptionRef, subsDetails.MemberId, subsDetails.UsageRemaining))
                    {
                        RollbackSqlTransaction();
                        return false;
                    }
                }

                // The event log is built from this object.
                var eventLog = new EventLog(this);
                string details = string.Format("{0} {1} {2}", request.BookingDetails.ReferenceID, request.BookingDetails.Activity.ID, request.BookingDetails.StartDateTime.ToString("dd/MM/yyyy HH:mm:ss"));
                // The event is written only when MoveBooking has the value false. A null
                // MoveBooking writes no entry, and neither does a move.
                if (request.BookingRequest.MoveBooking != null && !request.BookingRequest.MoveBooking.Value)
                {
                    var logMessage = new DBEventLogMessage
                    {
                        SiteID = request.BookingRequest.SiteIdForLogging,
                        EventID = 55,
                        UserID = request.BookingRequest.UserId,
                        PcID = request.BookingRequest.PcIdForLogging,
                        MemberID = request.Memberdetails.MemberId,
                        BookingID = request.BookingDetails.ID,
                        Details = details,
                        TableName = string.Empty,
                        FieldName = string.Empty,
                        FieldFrom = string.Empty,
                        FieldTo = string.Empty
                    };
                    if (!eventLog.WriteEventLog(logMessage))
                    {
                        RollbackSqlTransaction();
                        return false;
                    }
                }
                // Runs inside the open transaction, before the commit.
                AssignLoyaltyPointsToSale(request.Memberdetails, request.BookingRequest.SiteIdForLogging, salesInvoiceId);

                // On a shared connection the commit is skipped here; isSharedConnection comes from
                // the base class.
                if (!isSharedConnection)
                {
                    CommitSqlTransaction();
                }

                return true;
            }
            }
            catch
            {
                // Rolls back and then rethrows, so CreateBooking's catch turns the exception into
                // an ExceptionOccured error.
                RollbackSqlTransaction();
                throw;
            }
        }
         
        /// <summary>
        /// Does nothing unless loyalty is enabled in the shared global configuration; otherwise it
        /// calculates points for the one sale.
        /// </summary>
        private void AssignLoyaltyPointsToSale(Member memberdetails, string siteIdForLogging, int nextSaleID)
        {
            SharedGlobalConfig sharedGlobalConfig = new SharedGlobalConfig();

            if (sharedGlobalConfig.IsLoyaltyEnabled())
            {
                LoyaltyPointHelper loyaltyPointHelper = new LoyaltyPointHelper(this);
                loyaltyPointHelper.CalculateLoyaltyPoints(nextSaleID, memberdetails.MemberId, siteIdForLogging, true, false);
            }
        }
        /// <summary>
        /// List form used by the course writer: one calculation per invoice ID, in list order, all
        /// with the same member and site.
        /// </summary>
        private void AssignLoyaltyPointsToSale(Member memberdetails, string siteIdForLogging, List<int> nextSaleIDs)
        {
            SharedGlobalConfig sharedGlobalConfig = new SharedGlobalConfig();

            if (sharedGlobalConfig.IsLoyaltyEnabled())
            {
                LoyaltyPointHelper loyaltyPointHelper = new LoyaltyPointHelper(this);
                foreach (var item in nextSaleIDs)
                {
                    loyaltyPointHelper.CalculateLoyaltyPoints(item, memberdetails.MemberId, siteIdForLogging, true, false);
                }
            }
        }

        /// <summary>
        /// Puts a class booking on the waiting list: one member row with ConfirmedInd 0 and
        /// WaitingListInd 1, no sale invoice, and an event log entry, committed together. A failed
        /// insert or log write rolls back and returns false. There is no catch, so an exception
        /// reaches CreateBooking's catch.
        /// </summary>
        private bool MakeClassWaitingListBooking(ClassWaitingListBookingRequest request)
        {
            // Same logging defaults as the other writers, applied to this request's own fields.
            if (request.PcIdForLogging < 0)
            {
                request.PcIdForLogging = PC_ID;
            }

            if (string.IsNullOrEmpty(request.SiteIdForLogging))
            {
                request.SiteIdForLogging = request.BookingDetails.Activity.SiteID;
            }

            // The transaction starts before the member insert and covers the log write.
            StartTransaction();

            // The booking ID and reference come from the class booking found earlier and the
            // reference CreateBooking drew.
            var bookingRequest = new InsertBookingMembersForWaitingListRequest
            {
                MemberId = request.MemberDetails.MemberId,
                NextBookingId = request.BookingDetails.ID,
                NextBookingRefId = request.BookingDetails.ReferenceID,
                IsBookOnly = request.IsBookOnly,
                BookingInformation = request.BookingInformation,
                MemberDetails = request.MemberDetails,
                NonMemberInfo = request.NonMemberInfo
            };
            // The insert helper catches its own exceptions and reports them as false.
            bool insertedBookingMembers = InsertBookingMembersForWaitingList(bookingRequest);

            if (!insertedBookingMembers)
            {
                RollbackSqlTransaction();
                return false;
            }

            // The event log is built from this object, and a separate event ID from the class
            // writer marks waiting-list entries.
            var eventLog = new EventLog(this);
            string details = string.Format("{0} {1} {2}", request.BookingDetails.ReferenceID, request.BookingDetails.Activity.ID, request.BookingDetails.StartDateTime.ToString("dd/MM/yyyy HH:mm:ss"));
            var logMessage = new DBEventLogMessage
            {
                SiteID = request.SiteIdForLogging,
                EventID = 56,
                UserID = request.UserId,
                PcID = request.PcIdForLogging,
                MemberID = request.MemberDetails.MemberId,
                BookingID = request.BookingDetails.ID,
                Details = details,
                TableName = string.Empty,
                FieldName = string.Empty,
                FieldFrom = string.Empty,
                FieldTo = string.Empty
            };
            if (!eventLog.WriteEventLog(logMessage))
            {
                RollbackSqlTransaction();
                return false;
            }

            // Commits unconditionally; this writer does not check isSharedConnection.
            CommitSqlTransaction();
            return true;
        }

        /// <summary>
        /// Adds the member to the waiting list of every course session that starts at or after
        /// FirstSessionDate, all under one newly drawn booking reference, then logs one entry per
        /// session. Sessions and the counter are read before the transaction starts. A failed row
        /// or log write rolls back, closes the connection and returns false.
        /// </summary>
        private bool MakeCourseWaitingListBooking(CourseWaitingListBookingRequest request)
        {
            if (request.PcIdForLogging < 0)
            {
                request.PcIdForLogging = PC_ID;
            }

            if (string.IsNullOrEmpty(request.SiteIdForLogging))
            {
                request.SiteIdForLogging = request.ActivityDetails.SiteID;
            }

            // Waiting-list rows carry no invoice, so 0 is sent as the invoice ID.
            int salesInvoiceId = 0;
            // Built with the same connection choice as the other writers.
            BookingSheetSlot bookingSheetSlot = null;
            if (_serverName == null)
            {
                bookingSheetSlot = new BookingSheetSlot(_waitingListsGloballyEnabled);
            }
            else
            {
                bookingSheetSlot = new BookingSheetSlot(_waitingListsGloballyEnabled, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }

            // Returns the injected ActivityData when set, otherwise a new object.
            IActivityData activityData = GetActivityData();
            List<CourseSession> sessions = activityData.GetAllCourseSessions(request.ActivityDetails.ID);
            List<Product> requiredProducts = bookingSheetSlot.GetBookingProducts(request.ActivityDetails.ID, request.FirstSessionDate);
            IEnumerable<Product> slotProdDetails = bookingSheetSlot.GetSlotsProductsDetails(request.ActivityDetails, request.FirstSessionDate, requiredProducts, request.MemberDetails, request.IsInfringing, false, null);
            var config = new SystemConfiguration(GetSystemConfigurationData());

            SaleInvoice.StatusInd saleStatus = SaleInvoice.StatusInd.Unpaid;
            // The reference drawn here is the one returned to CreateBooking through BookingInfo.
            int nextBooking = Convert.ToInt32(config.GetNextItemValue("NextBookingRef", request.ActivityDetails.SiteID, true));
            int subReference = 0;
            // Example: six weekly sessions with FirstSessionDate on the third give sessions three
            // to six, each getting its own row and log entry.
            List<CourseSession> sessionToAdd = sessions.Where(e => e.StartDateTime >= request.FirstSessionDate).ToList<CourseSession>();
            // The transaction starts only after all reads and the counter draw.
            StartTransaction();
            foreach (CourseSession session in sessionToAdd)
            {
                // Each row has invoice 0, Unpaid status, ConfirmedInd 0 and WaitingListInd 1.
                // Update follows PromoteFromWaitingList, which switches to the update procedure.
                var bookingRequest = new InsertOrUpdateBookingMembersRequest
                {
                    NextSalesInvoiceId = salesInvoiceId,
                    MemberId = request.MemberDetails.MemberId,
                    NextBookingID = session.Id,
                    SubReference = subReference,
                    NextBookingRefID = nextBooking,
                    RecordAttendanceInd = 0,
                    SaleStatus = (int?)saleStatus,
                    PartySize = 1,
                    Update = request.PromoteFromWaitingList,
                    IsBookOnly = request.IsBookOnly,
                    ConfirmedInd = 0,
                    WaitingListInd = 1,
                    BookingInformation = request.BookingInformation,
                    NonMemberInfo = request.NonMemberInfo
                };

                // The first failed session stops the loop, and the rollback undoes the rows
                // already written for earlier sessions.
                bool updatedBookingMembers = InsertOrUpdateBookingMembers(bookingRequest);

                if (!updatedBookingMembers)
                {
                    RollbackSqlTransaction();
                    CloseConnection();
                    return false;
                }
            }

            // One log entry per session, each carrying the session's own ID and start time.
            var eventLog = new EventLog(this);
            foreach (CourseSession session in sessionToAdd)
            {
                string details = string.Format("{0} {1} {2}", nextBooking.ToString(), request.ActivityDetails.ID, session.StartDateTime.ToString("dd/MM/yyyy HH:mm:ss"));
                int eventId = 56;
                var logMessage = new DBEventLogMessage
                {
                    SiteID = request.SiteIdForLogging,
                    EventID = eventId,
                    UserID = request.UserId,
                    PcID = request.PcIdForLogging,
                    MemberID = request.MemberDetails.MemberId,
                    BookingID = session.Id,
                    Details = details,
                    TableName = string.Empty,
                    FieldName = string.Empty,
                    FieldFrom = string.Empty,
                    FieldTo = string.Empty
                };
                if (!eventLog.WriteEventLog(logMessage))
                {
                    RollbackSqlTransaction();
                    CloseConnection();
                    return false;
                }
            }
            // The result is written to the BookingInfo on the request, which is the caller's
            // BookingInfo when one was given.
            request.BookingInfo = request.BookingInfo ?? new BookingInfo();
            request.BookingInfo.BookingRef = nextBooking;

            CommitSqlTransaction();
            return true;
        }

        /// <summary>
        /// Books a class, or a party into a party class. It draws an invoice ID, applies any
        /// subscription, and prices the slot's products, adding party add-ons when a party is
        /// booked. It then inserts the invoice and lines, the member row, party rows, any
        /// subscription decrement and an event log entry, commits and closes. Any failure returns
        /// false; the catch rolls back and closes rather than rethrowing.
        /// </summary>
        private bool MakeClassBooking(ClassBookingRequest request)
        {
            if (request.BookingRequest.PcIdForLogging < 0)
            {
                request.BookingRequest.PcIdForLogging = PC_ID;
            }

            if (string.IsNullOrEmpty(request.BookingRequest.SiteIdForLogging))
            {
                request.BookingRequest.SiteIdForLogging = request.BookingDetails.Activity.SiteID;
            }

            // Read before the transaction, with the same location and swipe-check rule as the
            // activity writer.
            byte recordAttendanceInd = GetRecordAttendanceInd(request.BookingDetails.Activity.ID, request.BookingDetails.StartDateTime, request.BookingRequest.LocationInd);

            try
            {
                // The transaction starts inside the try, so the catch below rolls it back on any
                // exception.
                StartTransaction();

                bool usesSubscription = false;
                int subReference = 0;

                int nextSalesInvoiceId;
                // Same payment method order as the activity writer: client value when not null,
                // then the setting, then CASH for an empty result.
                string paymentMethod = request.ConfigValues["WebPaymentMethod"];
                if (request.BookingRequest.PaymentMethodIdFromClient != null)
                {
                    paymentMethod = request.BookingRequest.PaymentMethodIdFromClient;
                }
                if (string.IsNullOrEmpty(paymentMethod))
                {
                    paymentMethod = DEFAULT_PAYMENT_METHOD;
                }
                SaleInvoice.StatusInd saleStatus = SaleInvoice.StatusInd.Unpaid;
                var config = new SystemConfiguration(GetSystemConfigurationData());

                // A new invoice ID is drawn on every call; unlike the activity writer, there is no
                // caller-supplied ID.
                nextSalesInvoiceId = Convert.ToInt32(config.GetNextItemValue("NextSalesInvoiceID", request.BookingDetails.Activity.SiteID, true));
                // SalesInvoiceIds is the list CreateBooking created, so the ID is added to it; the
                // list is replaced after the invoice insert.
                request.BookingInfo.SalesInvoiceIds.Add(nextSalesInvoiceId);
                request.BookingInfo.SalesInvoiceTotal = request.BookingDetails.Price;

                SubscriptionDetails subsDetails = null;

                // A non-party activity returns false outright for a party request; otherwise it
                // looks up a covering subscription as the activity writer does. Party activities
                // skip subscriptions.
                if (!request.BookingDetails.Activity.PartyInd)
                {
                    if (request.BookingRequest.PartyBookingDetails != null)
                    {
                        return false;
                    }
                    // The subscription is looked up for the member, activity and class start time.
                    subsDetails = request.BookingDetails.Activity.GetActivityUsedSubscription(request.Memberdetails.MemberId, request.BookingDetails.Activity.ID, request.BookingDetails.StartDateTime);

                    if (subsDetails != null && Convert.ToInt32(subsDetails.SubscriptionRef) > 0)
                    {
                        usesSubscription = true;
                        subReference = Convert.ToInt32(subsDetails.SubscriptionRef);
                        request.BookingDetails.Price = decimal.Zero; // Covered by subscription
                        request.BookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.PaidBySubscription;
                    }
                }

                // The sale helper is built from this object.
                var saleDetails = new SaleDetails(this);

                IEnumerable<Product> slotProducts = null;

                // Built with the same connection choice as the rest of the class.
                BookingSheetSlot bookingSheet = null;
                if (_serverName == null)
                    bookingSheet = new BookingSheetSlot(_waitingListsGloballyEnabled);
                else
                    bookingSheet = new BookingSheetSlot(_waitingListsGloballyEnabled, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);

                // Slot products come from BookingSheetSlot rather than from the activity's list,
                // and UpdateProductQuantityInfo then copies each one's quantity from the required
                // products.
                List<Product> requiredProducts = bookingSheet.GetBookingProducts(request.BookingDetails.Activity.ID, request.BookingDetails.StartDateTime);

                // Party pricing applies only when the activity is a party activity and party
                // details were given.
                var isPartyBooking = request.BookingDetails.Activity.PartyInd && request.BookingRequest.PartyBookingDetails != null;
                var getSlotsProductsDetailsRequest = new BookingSheetSlot.GetSlotsProductsDetailsRequest
                {
                    ActivityDetails = request.BookingDetails.Activity,
                    StartTime = request.BookingDetails.StartDateTime,
                    RequiredProducts = requiredProducts,
                    MemberDetails = request.Memberdetails,
                    IsInfringe = request.IsInfringing,
                    IsPartyBooking = isPartyBooking,
                    PartyBookingDetails = request.BookingRequest.PartyBookingDetails
                };
                // Party details go into the product lookup, so the returned products can include
                // add-on price levels.
                slotProducts = bookingSheet.GetSlotsProductsDetails(getSlotsProductsDetailsRequest);
                // A slot product missing from the required list gets quantity 0 and so adds
                // nothing to the total.
                UpdateProductQuantityInfo(slotProducts, requiredProducts);

                // Stays false for non-party bookings.
                bool multipleProducts = false;
                // The base total sums quantity × price over every slot product: 1 × 20 plus 2 × 5
                // gives 30. Party add-on amounts are added on top below.
                decimal activityTotalAmount = slotProducts.ToList().Sum(e => (decimal)e.Quantity * (decimal)e.Price);

                if (isPartyBooking)
                {
                    // True when the key bookee is included and there are fewer add-ons than
                    // non-resource slot products: 1 add-on against 2 such products gives true.
                    // When true, add-on people are charged one fewer, and the key bookee is not
                    // counted on add-on lines.
                    multipleProducts = request.BookingRequest.PartyBookingDetails.IncludeKeyBookee && (request.BookingRequest.PartyBookingDetails.Addons.Count()) < slotProducts.Count(x => x.Type != ProductType.Resource);

                    // Source of the per-price-level party limits.
                    MemberFacingConfig memberFacingConfig = new MemberFacingConfig();
                    Dictionary<string, int> partyBookingRestrictions = null;
                    // Limits are loaded unless the request asks to skip party validation; with no
                    // limits loaded, every add-on passes.
                    if (!request.BookingRequest.IgnorePartyBookingValidation)
                    {
                        partyBookingRestrictions = memberFacingConfig.GetPartyBookingPriceLevelRestrictions();
                    }

                    // Each add-on is checked and priced in order, and the first one that breaks a
                    // limit ends the booking.
                    foreach (var addon in request.BookingRequest.PartyBookingDetails.Addons)
                    {
                        // With limits loaded, an add-on whose price level has no limit entry fails
                        // the booking.
                        if (partyBookingRestrictions != null && !partyBookingRestrictions.Keys.Contains(addon.PriceLevelId))
                        {
                            return false;
                        }

                        // The key bookee counts towards an add-on's limit only when included and
                        // on the same price level, compared ignoring case.
                        bool includeBooker = request.BookingRequest.PartyBookingDetails.IncludeKeyBookee && string.Equals(request.Memberdetails.PriceLevelId, addon.PriceLevelId, StringComparison.InvariantCultureIgnoreCase);
                        if (partyBookingRestrictions != null)
                        {
                            if (!CheckPartyBookingPriceLevelRestrictions(includeBooker, partyBookingRestrictions, addon))
                            {
                                return false;
                            }
                        }

                        // The key bookee's level is the infringement level when infringing.
                        // Example with level-A products at 10: an included key bookee at A and an
                        // A add-on for 3 people add 30; without that match the add-on adds 10 × (3
                        // − 1) = 20; a 1-person add-on adds nothing.
                        string bookingPriceLevel = (request.IsInfringing) ? request.Memberdetails.InfringementPriceLevelID : request.Memberdetails.PriceLevelId;
                        // Products are matched to an add-on by exact price level ID.
                        IEnumerable<Product> slotProds = slotProducts.Where(p => p.PricelevelID == addon.PriceLevelId);
                        // In this branch the add-on's people count is charged in full, on top of
                        // the base total.
                        if (bookingPriceLevel == addon.PriceLevelId && request.BookingRequest.PartyBookingDetails.IncludeKeyBookee && !multipleProducts)
                        {
                            decimal addOnAmount = slotProds.ToList().Sum(e => (decimal)e.Quantity * (decimal)e.Price * (decimal)addon.NumberOfPeople);
                            activityTotalAmount = activityTotalAmount + addOnAmount;
                        }
                        else if (addon.NumberOfPeople > 1)
                        {
                            // One person of the add-on is already covered by the base total, so
                            // only the rest are charged.
                            decimal additionaPartyAmount = slotProds.ToList().Sum(e => (decimal)e.Quantity * (decimal)e.Price * (decimal)(addon.NumberOfPeople - 1));
                            activityTotalAmount = activityTotalAmount + additionaPartyAmount;
                        }
                    }
                    // The party total replaces the price CreateBooking computed from the
                    // activity's product list.
                    request.BookingDetails.Price = activityTotalAmount;
                }

                // A zero price, including one zeroed by a subscription, gives a Paid sale with the
                // DefaultPaymentMethod setting.
                if (request.BookingDetails.Price == decimal.Zero)
                {
                    paymentMethod = request.ConfigValues["DefaultPaymentMethod"];
                    saleStatus = SaleInvoice.StatusInd.Paid;
                    request.BookingInfo.SalesInvoiceIds = new List<int>();
                    request.BookingInfo.SalesInvoiceIds.Add(nextSalesInvoiceId);
                    request.BookingInfo.SalesInvoiceTotal = 0;
                    if (request.BookingInfo.SalesInvoiceStatus != BookingInfo.SalesInvoiceStatuses.PaidBySubscription)
                    {
                        request.BookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.ZeroPriced;
                    }
                }

                // For a priced booking without a subscription, the slot-product total replaces
                // CreateBooking's price: 14.50 from the activity list becomes 30 when the slot
                // products sum to 30.
                if (!usesSubscription && request.BookingDetails.Price != decimal.Zero)
                {
                    request.BookingDetails.Price = activityTotalAmount;
                }

                // SaleDueSiteID takes the logging site while SaleRaisedSiteID takes the activity's
                // site; SaleLinkId links the invoice to itself.
                var insertSalesInvoiceRequest = new SaleDetails.InsertSalesInvoiceRequest
                {
                    NextSalesInvoiceID = nextSalesInvoiceId,
                    PayingMemberID = request.Memberdetails.MemberId,
                    MemberID = request.Memberdetails.MemberId,
                    PaymentMethod = paymentMethod,
                    Price = request.BookingDetails.Price,
                    Reference = request.BookingDetails.Activity.ID,
                    TypeInd = 3, // 3 = booking,
                    LinkID = request.BookingDetails.ReferenceID.ToString(),
                    UserID = request.BookingRequest.UserId,
                    PcID = request.BookingRequest.PcIdForLogging,
                    SaleDueSiteID = request.BookingRequest.SiteIdForLogging,
                    SaleRaisedSiteID = request.BookingDetails.Activity.SiteID,
                    SaleStatus = (byte)saleStatus,
                    DueDate = request.BookingDetails.StartDateTime.Date,
                    SaleLinkId = nextSalesInvoiceId,
                    LocationInd = request.BookingRequest.LocationInd,
                    AccountTypeInd = request.BookingRequest.AccountTypeInd,
                    AddToBasket = request.BookingRequest.AddToBasket
                };
                // On failure the transaction is rolled back and the connection closed before
                // returning false.
                bool sucessfullyInsertedSalesInvoice = saleDetails.InsertSalesInvoice(insertSalesInvoiceRequest);

                if (!sucessfullyInsertedSalesInvoice)
                {
                    RollbackSqlTransaction();
                    CloseConnection();
                    return false;
                }

                // After the insert, the info reports the invoiced amount: ZeroPriced for zero,
                // AmountOutstanding otherwise.
                request.BookingInfo.SalesInvoiceIds = new List<int>();
                request.BookingInfo.SalesInvoiceIds.Add(nextSalesInvoiceId);
                request.BookingInfo.SalesInvoiceTotal = request.BookingDetails.Price;
                if (request.BookingDetails.Price == decimal.Zero)
                {
                    request.BookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.ZeroPriced;
                }
                else
                {
                    request.BookingInfo.SalesInvoiceStatus = BookingInfo.SalesInvoiceStatuses.AmountOutstanding;
                }

                var counter = 0;
                // Starts as the member's price level. In a party booking it becomes the level of
                // the last retail product not covered by an add-on, and it is used for the key
                // bookee's party row when not infringing.
                string bookeePriceLevel = request.Memberdetails.PriceLevelId;
                foreach (Product prodDetails in slotProducts)
                {
                    if (isPartyBooking)
                    {
                        // In a party booking, products at an add-on's price level are skipped here
                        // and written in the party loop below with the people count.
                        Addon currentAddon = request.BookingRequest.PartyBookingDetails.Addons.FirstOrDefault(p => p.PriceLevelId == prodDetails.PricelevelID);
                        if (currentAddon != null)
                        {
                            continue;
                        }

                        // Only retail products change the key bookee's level, and later ones
                        // overwrite earlier ones.
                        if (prodDetails.Type == Constants.ProductType.Retail)
                        {
                            bookeePriceLevel = prodDetails.PricelevelID;
                        }
                    }

                    // Under a subscription the unit price is 0 while the quantity stays.
                    decimal prodPrice = (decimal)prodDetails.Price;
                    if (usesSubscription) //making price zero        
                    {
                        prodPrice = 0;
                    }
                    // Non-add-on lines are written with a final argument of 1, one line per
                    // product.
                    if (!saleDetails.InsertInvoiceProducts(nextSalesInvoiceId, prodPrice, prodDetails.PricelevelID, counter++, prodDetails.ProductID, prodDetails.TaxCodeID, (decimal)prodDetails.TaxRate, prodDetails.TimeBandID, prodDetails.Quantity, 1))
                    {
                        RollbackSqlTransaction();
                        CloseConnection();
                        return false;
                    }
                }

                // Without party details the party size is 1 and the key bookee is included.
                int partySize = request.BookingRequest.PartyBookingDetails == null ? 1 : request.BookingRequest.PartyBookingDetails.PartySize;
                bool includeKeyBookee = request.BookingRequest.PartyBookingDetails == null || request.BookingRequest.PartyBookingDetails.IncludeKeyBookee;

                // A confirmed row that is not on a waiting list. Update follows
                // PromoteFromWaitingList, which switches to the update procedure for the member's
                // existing row.
                var insertOrUpdateBookingMembersRequest = new InsertOrUpdateBookingMembersRequest
                {
                    NextSalesInvoiceId = nextSalesInvoiceId,
                    MemberId = request.Memberdetails.MemberId,
                    NextBookingID = request.BookingDetails.ID,
                    SubReference = subReference,
                    NextBookingRefID = request.BookingDetails.ReferenceID,
                    RecordAttendanceInd = recordAttendanceInd,
                    SaleStatus = (int)saleStatus,
                    PartySize = partySize,
                    Update = request.PromoteFromWaitingList,
                    IsBookOnly = request.BookingRequest.IsBookOnly,
                    ConfirmedInd = 1,
                    WaitingListInd = 0,
                    NonMemberInfo = request.BookingRequest.NonMemberInfo,
                    IncludeKeyBookee = includeKeyBookee,

                    UnverifiedBookingTime = request.BookingRequest.UnverifiedBookingTime,
                    BookingInformation = request.BookingRequest.BookingInformation
                };

                bool updatedBookingMembers = InsertOrUpdateBookingMembers(insertOrUpdateBookingMembersRequest);

                if (!updatedBookingMembers)
                {
                    RollbackSqlTransaction();
                    CloseConnection();
                    return false;
                }

                // Party rows are written only after the member row succeeds.
                if (isPartyBooking)
                {
                    // One party row per add-on carries its people count.
                    foreach (Addon addon in request.BookingRequest.PartyBookingDetails.Addons)
                    {
                        if (!InsertBookingParty(request.BookingDetails.ReferenceID, addon.NumberOfPeople, false, addon.PriceLevelId, request.BookingDetails.ID))
                        {
                            RollbackSqlTransaction();
                            return false;
                        }
                    }

                    // When the key bookee is included, one more party row of size 1 is written,
                    // flagged as the key bookee.
                    if (request.BookingRequest.PartyBookingDetails.IncludeKeyBookee)
                    {
                        // The infringement level wins when infringing; otherwise the
                        // retail-derived bookee level is used.
                        string bookingPriceLevel = (request.IsInfringing) ? request.Memberdetails.InfringementPriceLevelID : bookeePriceLevel;
                        if (!InsertBookingParty(request.BookingDetails.ReferenceID, 1, request.BookingRequest.PartyBookingDetails.IncludeKeyBookee, bookingPriceLevel, request.BookingDetails.ID))
                        {
                            RollbackSqlTransaction();
                            return false;
                        }
                    }

                    // Add-on-level products get their invoice lines here, one per matching
                    // product.
                    foreach (Product prodDetails in slotProducts)
                    {
                        // Each product is matched to the first add-on at its price level.
                        Addon addon = request.BookingRequest.PartyBookingDetails.Addons.FirstOrDefault(p => p.PriceLevelId == prodDetails.PricelevelID);
                        if (addon != null)
                        {
                            decimal prodPrice = (decimal)prodDetails.Price;
                            if (usesSubscription) //making price zero        
                            {
                                prodPrice = 0;
                            }
                            int numberOfPeople = addon.NumberOfPeople;

                            if (request.BookingRequest.PartyBookingDetails.IncludeKeyBookee && !multipleProducts)
                            {
                                string bookingPriceLevel = (request.IsInfringing) ? request.Memberdetails.InfringementPriceLevelID : request.Memberdetails.PriceLevelId;
                                // The key bookee counts on a matching add-on line only when
                                // included and multipleProducts is false: a 3-person add-on then
                                // writes 4.
                                numberOfPeople = (addon.PriceLevelId == bookingPriceLevel) ? (numberOfPeople + 1) : numberOfPeople;
                            }
                            // The line is written at the add-on's price level with the people
                            // count as its final argument, and counter continues the numbering
                            // from the earlier lines.
                            if (!saleDetails.InsertInvoiceProducts(nextSalesInvoiceId, prodPrice, addon.PriceLevelId, counter++, prodDetails.ProductID, prodDetails.TaxCodeID, (decimal)prodDetails.TaxRate, prodDetails.TimeBandID, prodDetails.Quantity, numberOfPeople))
                            {
                                RollbackSqlTransaction();
                                CloseConnection();
                                return false;
                            }
                        }
                    }
                }

                // A counted subscription loses one use, so 3 becomes 2; null or 0 is left alone.
                if (subsDetails != null && subsDetails.UsageRemaining != null && subsDetails.UsageRemaining > 0)
                {
                    subsDetails.UsageRemaining = subsDetails.UsageRemaining != null ? subsDetails.UsageRemaining - 1 : null;
                    if (!UpdateSubscriptionsUsageRemaining(subsDetails.SubTypeId, subsDetails.SubscriptionRef, subsDetails.MemberId, subsDetails.UsageRemaining))
                    {
                        RollbackSqlTransaction();
                        CloseConnection();
                        return false;
                    }
                }

                // The event log is built from this object.
                var eventLog = new EventLog(this);
                string details = string.Format("{0} {1} {2}", request.BookingDetails.ReferenceID, request.BookingDetails.Activity.ID, request.BookingDetails.StartDateTime.ToString("dd/MM/yyyy HH:mm:ss"));
                // A promotion from the waiting list is logged with a different event ID.
                int eventId = 55;
                if (request.PromoteFromWaitingList)
                {
                    eventId = 61;
                }
                var logMessage = new DBEventLogMessage
                {
                    SiteID = request.BookingRequest.SiteIdForLogging,
                    EventID = eventId,
                    UserID = request.BookingRequest.UserId,
                    PcID = request.BookingRequest.PcIdForLogging,
                    MemberID = request.Memberdetails.MemberId,
                    BookingID = request.BookingDetails.ID,
                    Details = details,
                    TableName = string.Empty,
                    FieldName = string.Empty,
                    FieldFrom = string.Empty,
                    FieldTo = string.Empty
                };
                if (!eventLog.WriteEventLog(logMessage))
                {
                    RollbackSqlTransaction();
                    CloseConnection();
                    return false;
                }

                // Loyalty points are calculated inside the transaction before the commit, and the
                // connection is closed after it.
                AssignLoyaltyPointsToSale(request.Memberdetails, request.BookingRequest.SiteIdForLogging, nextSalesInvoiceId);
                CommitSqlTransaction();
                CloseConnection();
            }
            catch
            {
                // Exceptions are not rethrown here: the rollback runs and false is returned, which
                // CreateBooking reports as a save error.
                RollbackSqlTransaction();
                CloseConnection();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fails when an add-on's people, plus one for an included booker, exceed its price level's
        /// limit: a limit of 4 with 4 people and the booker gives 5 and fails. A price level
        /// missing from the dictionary passes here.
        /// </summary>
        private static bool CheckPartyBookingPriceLevelRestrictions(bool includeBookingMember, Dictionary<string, int> partyRestrictions, Addon addon)
        {
            int restirctedPeopleCount;
            if (partyRestrictions.TryGetValue(addon.PriceLevelId, out restirctedPeopleCount))
            {
                int totalPeople = addon.NumberOfPeople;
                if (includeBookingMember)
                {
                    totalPeople = totalPeople + 1;
                }
                if (restirctedPeopleCount < totalPeople)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Books every course session from FirstSessionDate on under one newly drawn booking
        /// reference. ProduceOneSale decides between one invoice for the whole course and one per
        /// session. It then writes a member row and an event log entry per session and calculates
        /// loyalty for all invoices. A failed step or an exception rolls back, closes the
        /// connection and returns false.
        /// </summary>
        private bool MakeCourseBooking(CourseBookingRequest request)
        {
            if (request.BookingRequest.PcIdForLogging < 0)
            {
                request.BookingRequest.PcIdForLogging = PC_ID;
            }

            if (string.IsNullOrEmpty(request.BookingRequest.SiteIdForLogging))
            {
                request.BookingRequest.SiteIdForLogging = request.Activity.SiteID;
            }

            // An empty or missing payment method is passed on as it is, and zero-priced courses
            // also keep this method; there is no CASH or DefaultPaymentMethod fallback here.
            string paymentMethod = request.ConfigValues["WebPaymentMethod"];
            if (request.BookingRequest.PaymentMethodIdFromClient != null)
            {
                paymentMethod = request.BookingRequest.PaymentMethodIdFromClient;
            }
            // Returns the injected ActivityData when set, otherwise a new object.
            IActivityData activityData = GetActivityData();
            List<CourseSession> sessions = activityData.GetAllCourseSessions(request.Activity.ID);

            bool usesSubscription = false;
            int subReference = 0;

            // Computed once for the first session and reused on every row of the one-sale route.
            byte recordAttendanceInd = GetRecordAttendanceInd(request.Activity.ID, request.FirstSessionDate, request.BookingRequest.LocationInd);

            try
            {
                // The transaction starts inside the try, so the catch below rolls it back.
                StartTransaction();

                if (!usesSubscription)
                {
                    // Built with the same connection choice as the rest of the class.
                    BookingSheetSlot bookingSheet = null;
                    if (_serverName == null)
                        bookingSheet = new BookingSheetSlot(_waitingListsGloballyEnabled);
                    else
                        bookingSheet = new BookingSheetSlot(_waitingListsGloballyEnabled, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                    // Required products for the first session are used to price every session.
                    List<Product> requiredProducts = bookingSheet.GetBookingProducts(request.Activity.ID, request.FirstSessionDate);

                    var getSlotsProductsDetailsRequest = new BookingSheetSlot.GetSlotsProductsDetailsRequest
                    {
                        ActivityDetails = request.Activity,
                        StartTime = request.FirstSessionDate,
                        RequiredProducts = requiredProducts,
                        MemberDetails = request.MemberDetails,
                        IsInfringe = request.IsInfringing
                    };
                    // The products are priced once, for the first session's start, member and
                    // infringement state.
                    IEnumerable<Product> slotProducts = bookingSheet.GetSlotsProductsDetails(getSlotsProductsDetailsRequest);

                    // Quantities come from the activity's product list, matched by ID; a product
                    // missing there gets quantity 0.
                    UpdateProductQuantityInfo(slotProducts, request.Activity.ProductsList);

                    var config = new SystemConfiguration(GetSystemConfigurationData());

                    // Per-session price: quantity × price summed over the slot products.
                    decimal bookingPrice = Convert.ToDecimal(slotProducts.Sum(e => e.Price * e.Quantity));

                    // The decimal compared against below is zero with one decimal place. Decimal
                    // equality ignores scale, so any zero price matches and the sale is marked
                    // Paid.
                    SaleInvoice.StatusInd saleStatus;
                    // Zero priced case
                    if (bookingPrice == new Decimal(0, 0, 0, false, 1))
                    {
                        saleStatus = SaleInvoice.StatusInd.Paid;
                    }
                    else
                    {
                        saleStatus = SaleInvoice.StatusInd.Unpaid;
                    }

                    // Collects every invoice ID raised, for the info and for the loyalty
                    // calculation.
                    var salesInvoiceIds = new List<int>();
                    // The reference drawn here is shared by all session rows and invoices and
                    // becomes CreateBooking's return value.
                    int nextBookingRef = Convert.ToInt32(config.GetNextItemValue("NextBookingRef", request.Activity.SiteID, true));
                    var saleDetails = new SaleDetails(this);

                    // Sessions starting at or after FirstSessionDate, in the order the data layer
                    // returned them.
                    List<CourseSession> courses = sessions.Where(e => e.StartDateTime >= request.FirstSessionDate).ToList<CourseSession>();

                    // One invoice for the course: at a per-session price of 12 over 5 sessions it
                    // totals 60, or 12 when ChargeProductOnce is set. The session list must hold
                    // at least one entry, because its first session's day is read for DueDate; an
                    // empty list throws into the catch.
                    if (request.Activity.ProduceOneSale)
                    {
                        decimal bookingAmount;
                        if (request.Activity.ChargeProductOnce)
                        {
                            bookingAmount = bookingPrice;
                        }
                        else
                        {
                            bookingAmount = bookingPrice * (decimal)courses.Count;
                        }

                        // A single invoice ID is drawn for the whole course.
                        int nextSalesInvoiceId = Convert.ToInt32(config.GetNextItemValue("NextSalesInvoiceID", request.Activity.SiteID, true));
                        salesInvoiceIds.Add(nextSalesInvoiceId);

                        // Both site fields take the activity's site here, unlike the class writer,
                        // which uses the logging site for SaleDueSiteID.
                        var insertSalesInvoiceRequest = new SaleDetails.InsertSalesInvoiceRequest
                        {
                            NextSalesInvoiceID = nextSalesInvoiceId,
                            PayingMemberID = request.MemberDetails.MemberId,
                            MemberID = request.MemberDetails.MemberId,
                            PaymentMethod = paymentMethod,
                            Price = bookingAmount,
                            Reference = request.Activity.ID,
                            TypeInd = 3,
                            LinkID = nextBookingRef.ToString(),
                            UserID = request.BookingRequest.UserId,
                            PcID = request.BookingRequest.PcIdForLogging,
                            SaleDueSiteID = request.Activity.SiteID,
                            SaleRaisedSiteID = request.Activity.SiteID,
                            SaleStatus = (byte)saleStatus,
                            DueDate = courses[0].StartDateTime.Date,
                            SaleLinkId = nextSalesInvoiceId,
                            LocationInd = request.BookingRequest.LocationInd,
                            AccountTypeInd = request.BookingRequest.AccountTypeInd,
                            AddToBasket = request.BookingRequest.AddToBasket
                        };
                        bool sucessfullyInsertedSalesInvoice = saleDetails.InsertSalesInvoice(insertSalesInvoiceRequest);

                        if (!sucessfullyInsertedSalesInvoice)
                        {
                            RollbackSqlTransaction();
                            CloseConnection();
                            return false;
                        }

                        // Line quantities scale by the same factor as the total: quantity 2 over 5
                        // sessions is written as 10.
                        int repeatProductCount;
                        if (request.Activity.ChargeProductOnce)
                        {
                            repeatProductCount = 1;
                        }
                        else
                        {
                            repeatProductCount = courses.Count;
                        }

                        // counter numbers the lines from 0 in product order.
                        int counter = 0;
                        foreach (Product prod in slotProducts)
                        {
                            // Lines keep the unit price; the scaled quantity carries the session
                            // count.
                            if (!saleDetails.InsertInvoiceProducts(nextSalesInvoiceId, (decimal)prod.Price, prod.PricelevelID, counter++, prod.ProductID, prod.TaxCodeID, (decimal)prod.TaxRate, prod.TimeBandID, prod.Quantity * repeatProductCount, 1))
                            {
                                RollbackSqlTransaction();
                                CloseConnection();
                                return false;
                            }
                        }

                        // Every session row points at the single invoice and the shared booking
                        // reference.
                        foreach (CourseSession courseSession in courses)
                        {
                            // Update follows PromoteFromWaitingList, so a promoted member's
                            // existing rows are updated session by session.
                            var courseBookingRequest = new InsertOrUpdateBookingMembersRequest
                            {
                                NextSalesInvoiceId = nextSalesInvoiceId,
                                MemberId = request.MemberDetails.MemberId,
                                NextBookingID = courseSession.Id,
                                SubReference = subReference,
                                NextBookingRefID = nextBookingRef,
                                RecordAttendanceInd = recordAttendanceInd,
                                SaleStatus = (int?)saleStatus,
                                PartySize = 1,
                                Update = request.PromoteFromWaitingList,
                                IsBookOnly = request.BookingRequest.IsBookOnly,
                                UnverifiedBookingTime = request.BookingRequest.UnverifiedBookingTime,
                                BookingInformation = request.BookingRequest.BookingInformation,
                                NonMemberInfo = request.BookingRequest.NonMemberInfo
                            };

                            bool updatedBookingMembers = InsertOrUpdateBookingMembers(courseBookingRequest);

                            if (!updatedBookingMembers)
                            {
                                RollbackSqlTransaction();
                                CloseConnection();
                                return false;
                            }
                        }

                        // The info reports the whole course amount.
                        request.BookingInfo.SalesInvoiceTotal = bookingAmount;
                    }
                    else
                    {
                        // One invoice per session, each at the per-session price and due on its
                        // session's day; the total starts at zero and accumulates, so 5 sessions
                        // at 12 report 60.
                        request.BookingInfo.SalesInvoiceTotal = decimal.Zero;

                        foreach (CourseSession courseSession in courses)
                        {
                            // A fresh invoice ID is drawn for each session.
                            int nextSalesInvoiceId = Convert.ToInt32(config.GetNextItemValue("NextSalesInvoiceID", request.Activity.SiteID, true));
                            salesInvoiceIds.Add(nextSalesInvoiceId);

                            var insertSalesInvoiceRequest = new SaleDetails.InsertSalesInvoiceRequest
                            {
                                NextSalesInvoiceID = nextSalesInvoiceId,
                                PayingMemberID = request.MemberDetails.MemberId,
                                MemberID = request.MemberDetails.MemberId,
                                PaymentMethod = paymentMethod,
                                Price = bookingPrice,
                                Reference = request.Activity.ID,
                                TypeInd = 3,
                                LinkID = nextBookingRef.ToString(),
                                UserID = request.BookingRequest.UserId,
                                PcID = request.BookingRequest.PcIdForLogging,
                                SaleDueSiteID = request.Activity.SiteID,
                                SaleRaisedSiteID = request.Activity.SiteID,
                                SaleStatus = (byte)saleStatus,
                                DueDate = courseSession.StartDateTime.Date,
                                SaleLinkId = nextSalesInvoiceId,
                                LocationInd = request.BookingRequest.LocationInd,
                                AccountTypeInd = request.BookingRequest.AccountTypeInd,
                                AddToBasket = request.BookingRequest.AddToBasket
                            };
                            bool sucessfullyInsertedSaleInvoice = saleDetails.InsertSalesInvoice(insertSalesInvoiceRequest);

                            if (!sucessfullyInsertedSaleInvoice)
                            {
                                RollbackSqlTransaction();
                                CloseConnection();
                                return false;
                            }

                            // Line numbering restarts at 0 for each session's invoice.
                            int counter = 0;
                            foreach (var prod in slotProducts)
                            {
                                // Per-session lines pass the unit price together with the
                                // quantity.
                                if (!saleDetails.InsertInvoiceProducts(nextSalesInvoiceId, (decimal)prod.Price, prod.PricelevelID, counter++, prod.ProductID, prod.TaxCodeID, (decimal)prod.TaxRate, prod.TimeBandID, prod.Quantity, 1))
                                {
                                    RollbackSqlTransaction();
                                    CloseConnection();
                                    return false;
                                }
                            }

                            // RecordAttendanceInd is fixed at 0 on this route, while the one-sale
                            // route uses the value computed for the first session.
                            var courseBookingRequest = new InsertOrUpdateBookingMembersRequest
                            {
                                NextSalesInvoiceId = nextSalesInvoiceId,
                                MemberId = request.MemberDetails.MemberId,
                                NextBookingID = courseSession.Id,
                                SubReference = subReference,
                                NextBookingRefID = nextBookingRef,
                                RecordAttendanceInd = 0,
                                SaleStatus = (int?)saleStatus,
                                PartySize = 1,
                                Update = request.PromoteFromWaitingList,
                                IsBookOnly = request.BookingRequest.IsBookOnly,
                                UnverifiedBookingTime = request.BookingRequest.UnverifiedBookingTime,
                                BookingInformation = request.BookingRequest.BookingInformation,
                                NonMemberInfo = request.BookingRequest.NonMemberInfo
                            };
                            bool updatedBookingMembers = InsertOrUpdateBookingMembers(courseBookingRequest);

                            if (!updatedBookingMembers)
                            {
                                RollbackSqlTransaction();
                                CloseConnection();
                                return false;
                            }

                            // Adds this session's price to the running total.
                            request.BookingInfo.SalesInvoiceTotal = request.BookingInfo.SalesInvoiceTotal + bookingPrice;
                        }
                    }

                    // The event log is built from this object.
                    var eventLog = new EventLog(this);
                    // One entry per session. A course transfer's event ID takes precedence over
                    // the promotion one because it is assigned last.
                    foreach (CourseSession courseSession in courses)
                    {
                        string details = string.Format("{0} {1} {2}", nextBookingRef.ToString(), request.Activity.ID, courseSession.StartDateTime.ToString("dd/MM/yyyy HH:mm:ss"));
                        int eventId = 55;
                        if (request.PromoteFromWaitingList)
                        {
                            eventId = 61;
                        }
                        // IsCourseTransfer comes from the course request, which CreateBooking
                        // copies from the booking request.
                        if (request.IsCourseTransfer)
                        {
                            eventId = 514;
                        }
                        var logMessage = new DBEventLogMessage
                        {
                            SiteID = request.BookingRequest.SiteIdForLogging,
                            EventID = eventId,
                            UserID = request.BookingRequest.UserId,
                            PcID = request.BookingRequest.PcIdForLogging,
                            MemberID = request.MemberDetails.MemberId,
                            BookingID = courseSession.Id,
                            Details = details,
                            TableName = string.Empty,
                            FieldName = string.Empty,
                            FieldFrom = string.Empty,
                            FieldTo = string.Empty
                        };
                        if (!eventLog.WriteEventLog(logMessage))
                        {
                            RollbackSqlTransaction();
                            CloseConnection();
                            return false;
                        }
                    }

                    // The info gets every invoice ID and the new reference, which CreateBooking
                    // returns as the course result.
                    request.BookingInfo.SalesInvoiceIds = salesInvoiceIds;
                    request.BookingInfo.BookingRef = nextBookingRef;
                    // Loyalty runs inside the transaction, once per invoice ID.
                    AssignLoyaltyPointsToSale(request.MemberDetails, request.BookingRequest.SiteIdForLogging, salesInvoiceIds);
                }

                // Committed and closed after all sessions, invoices and log entries are written.
                CommitSqlTransaction();
                CloseConnection();
            }
            catch
            {
                // Any exception rolls back, closes and reports false instead of propagating.
                RollbackSqlTransaction();
                CloseConnection();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns 1 only for bookings made from one of the two location indicators tested, and
        /// only when the stored procedure finds the activity within its swipe-check period for that
        /// start; every other case returns 0.
        /// </summary>
        private byte GetRecordAttendanceInd(string activityId, DateTime bookingDateTime, int locationInd)
        {
            // Exceptions are logged and rethrown.
            try
            {
                // Only applications at a site (Booker and Wellbeing Kiosk)
                if (locationInd == (int)SaleInvoice.LocationInd.BookerSoftware || locationInd == (int)SaleInvoice.LocationInd.WellbeingKioskSoftware)
                {
                    // The period check swallows its own errors and returns false, so a lookup
                    // failure yields 0 rather than an exception.
                    if (IsActivityWithinSwipeCheckPeriod(activityId, bookingDateTime))
                    {
                        return (byte)1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so a writer calling this before its transaction passes the
                // exception to its own caller.
                AppException.LogError("Error in GetRecordAttendanceInd", ex);
                throw;
            }

            return (byte)0;
        }

        /// <summary>
        /// Overwrites each product's Quantity with that of the product with the same ID in list. No
        /// match gives 0, and two matches make SingleOrDefault throw. The changes are made on the
        /// objects themselves, so they last only if enumerating populatedBookingsProducts yields
        /// the same objects each time.
        /// </summary>
        private void UpdateProductQuantityInfo(IEnumerable<Product> populatedBookingsProducts, List<Product> list)
        {
            int quantity = 0;

            foreach (var item in populatedBookingsProducts)
            {
                // Product IDs are compared exactly, with case.
                quantity = list.Where(q => q.ProductID == item.ProductID).Select(q => q.Quantity).SingleOrDefault();
                item.Quantity = quantity;
            }
        }

        /// <summary>
        /// With no server name a parameterless Subscription is used; otherwise it is built from
        /// GetSubscriptionData, which follows the explicit settings when no data object is set.
        /// </summary>
        private bool UpdateSubscriptionsUsageRemaining(string subTypeId, int subscriptionRef, int memberId, int? usageRemaining)
        {
            // The return value is whatever the subscription update reports; the writers roll back
            // when it is false.
            Subscription subs = null;
            if (_serverName == null)
                subs = new Subscription();
            else
                subs = new Subscription(GetSubscriptionData());
            return subs.UpdateSubscriptionsUsageRemaining(subTypeId, subscriptionRef, memberId, usageRemaining);
        }

        /// <summary>
        /// Runs the last checks before writing, in this order: a reservation needs a scheduled
        /// booking and, unless on the waiting-list route, must pass the member's class check; the
        /// entry point must admit the member; products must remain after repricing; purchase must
        /// be allowed unless overridden; and, when asked, the start must fall within the advance
        /// booking period. IsInfringing is written back to the request.
        /// </summary>
        internal bool CanBeBooked(CanBeBookedRequest request)
        {
            // The scheduled booking found by CreateBooking, or null for activities and unscheduled
            // reservations.
            var bookingDetails = request.BookingDetails;
            var activityDetails = request.ActivityDetails;

            if (ActivityDetails.ActivityType.Reservation == activityDetails.Type)
            {
                // A reservation without a scheduled booking fails with the activity ID and the
                // slot times in the message.
                if (bookingDetails == null)
                {
                    request.ErrorMessage = new ErrorMessage(CustomErrorMessages.NoReservationBookingDetailsForTimeSpan, new object[] { activityDetails.ID, request.StartDateTime, request.EndDateTime });
                    request.IsInfringing = false;
                    return false;
                }
                else // There is a class scheduled, but must check if the member already has a booking in the timespan provided
                {
                    var bookings = new Booking();

                    // Skipped on the waiting-list route. The Booking object, built with its
                    // default connection, receives the whole request.
                    if (request.CheckClassBookingForMember)
                    {
                        if (!bookings.CheckClassBookingForMember(request))
                        {
                            request.IsInfringing = false;
                            return false;
                        }
                    }
                }
            }

            // Filled by one of the two branches below.
            IEntryPoints entryPoints  = null;

            // Without an entry point ID the injected EntryPoints is used, or a new one for the
            // activity's site with a fixed entry point code.
            if (request.EntryPointId == null)
            {
                entryPoints = EntryPoints ?? new MeldaRen.Core.Buisness.EntryPoint.EntryPoints(activityDetails.SiteID, "!W00");
            }
            else
            {
                // With an ID, each data field is filled once if null and then reused by later
                // calls on this object.
                EntryPointsData = EntryPointsData ?? GetEntryPointsData();
                RestrictionsData = RestrictionsData ?? GetRestrictionsData();
                SaleInvoicesData = SaleInvoicesData ?? GetSaleInvoicesData();
                CorrespondencesData = CorrespondencesData ?? GetCorrespondencesData();
                MembersData = MembersData ?? GetMembersData();
                SubscriptionData = SubscriptionData ?? GetSubscriptionData();
                ProductData = ProductData ?? GetProductData();

                // A new EntryPoints is built for the given ID from those data objects.
                entryPoints = new MeldaRen.Core.Buisness.EntryPoint.EntryPoints(request.EntryPointId, EntryPointsData, RestrictionsData, SaleInvoicesData, MembersData, CorrespondencesData, SubscriptionData);
            }

            #region Ignore_unpaid_sales_infringements

            // Adds the unpaid-sales type to the checker's ignore list. With an injected
            // EntryPoints this change stays on that object for later calls.
            if (request.IgnoreUnpaidSalesInfringement)
            {
                entryPoints.InfringementIgnoreList.Add(EntrypointInfringementType.UnpaidSales);
            }

            #endregion

            // The start and end passed are the slot's times, not the requested ones.
            bool successfulEntry = entryPoints.CheckEntryPoint(request.MemberDetails, request.StartDateTime, request.EndDateTime, true, true, request.Facing, request.InfringeOnUnpaidSalesInBasket);

            // Read before the pass or fail test, so IsInfringing is set even when entry is
            // refused.
            request.IsInfringing = entryPoints.EntryStatus == EntrypointResponse.ChargeInfringment;

            // Fails on a false result or a DenyEntry status, with a message naming the site as 'ID
            // - description'.
            if (!successfulEntry || EntrypointResponse.DenyEntry == entryPoints.EntryStatus)
            {
                string siteInformation = activityDetails.SiteID + " - " + activityDetails.SiteDescription;
                request.ErrorMessage = new ErrorMessage(CustomErrorMessages.EntryPointRestrictionForSite, siteInformation);
                return false;
            }
            // A fresh ActivityDetails is used only to reprice the list.
            ActivityDetails activityDetailsObj = new ActivityDetails(GetProductData());
            // The activity's product list is replaced with products priced for this start, member,
            // infringement state and site; CreateBooking sums this list afterwards for the price.
            request.ActivityDetails.ProductsList = activityDetailsObj.PopulateProducts(request.ActivityDetails.ProductsList, request.StartDateTime, request.MemberDetails, request.IsInfringing, request.BookingSiteId);

            // No products left after repricing fails the booking with an entry point products
            // error.
            if (request.ActivityDetails.ProductsList == null || request.ActivityDetails.ProductsList.Count <= 0)
            {
                request.ErrorMessage = new ErrorMessage(CustomErrorMessages.EntryPointRestrictionForProducts, request.ActivityDetails.SiteID, string.Join(",", request.ActivityDetails.ProductsList.Select(q => q.ProductID).ToArray()));
                return false;
            }

            // The purchase check is skipped when the request overrides it, as CreateBooking does
            // for party bookings.
            if (!request.OverridePurchaseAllowed && !request.ActivityDetails.IsActivityPurchaseAllowed())
            {
                request.ErrorMessage = new ErrorMessage(CustomErrorMessages.MemberNotPermittedToBookActivityAtThisTime, new object[] { request.MemberDetails.MemberId, request.ActivityDetails.ID, request.StartDateTime.ToString("yyyy-MM-dd HH:mm") });
                return false;
            }

            // The period check uses the slot's price level when the slot reported one, else the
            // member's.
            if (request.ShallVerifyAdvanceBookingPeriod)
            {
                // Check the AdvanceBookingPeriod
                if (!IsValidAdvanceBookingPeriod(request.ActivityDetails.ID, request.ActivityDetails.SiteID, request.UsedPriceLevelId ?? request.MemberDetails.PriceLevelId, request.FutureBookingDays, request.StartDateTime))
                {
                    // A DateTimeFormat on the request replaces the yyyy-MM-dd HH:mm default in the
                    // message.
                    var startDateAsString = (string.IsNullOrEmpty(request.DateTimeFormat)) ? request.StartDateTime.ToString("yyyy-MM-dd HH:mm") : request.StartDateTime.ToString(request.DateTimeFormat);
                    request.ErrorMessage = new ErrorMessage(CustomErrorMessages.AdvanceBookingPeriod, startDateAsString);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The last bookable day is today plus the period minus one: with a 7-day period and today
        /// counted as day 1, a start on day 7 passes and one on day 8 fails. Only dates are
        /// compared, so the time of day does not matter.
        /// </summary>
        private bool IsValidAdvanceBookingPeriod(string activityId, string siteId, string priceLevelId, int? futureBookingDays, DateTime startDate)
        {
            bool returnValue = true;
            int advanceBookingPeriod = GetAdvanceBookingPeriod(activityId, siteId, priceLevelId, futureBookingDays);

            // A period of 0 puts the last bookable day at yesterday.
            var lastBookableDateTime = DateTime.Today.AddDays(advanceBookingPeriod - 1);

            if (startDate.Date > lastBookableDateTime.Date)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Picks the advance period. An activity restriction for this price level is used first,
        /// capped by futureBookingDays when that is positive and smaller. With no restriction, a
        /// positive futureBookingDays is used, else the site's period. Examples: restriction 14
        /// with futureBookingDays 7 gives 7, restriction 5 with 7 gives 5, and no restriction with
        /// null gives the site value.
        /// </summary>
        private int GetAdvanceBookingPeriod(string activityId, string siteId, string priceLevelId, int? futureBookingDays)
        {
            SlotHelper slotHelper = null;

            // Tests _dbName rather than _serverName; the constructors set both or neither.
            if (_dbName == null)
                slotHelper = new SlotHelper(new MeldaRen.Core.Data.Products(), new MeldaRen.Core.Data.Activities(), new MeldaRen.Core.Data.Subscriptions(), new MeldaRen.Core.Data.Members());
            else
                slotHelper = new SlotHelper(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);

            // Restrictions for the activity, filtered below by price level.
            List<ActivityRestriction> activityRestrictions = slotHelper.GetActivityRestrictions(activityId);
            // The site-wide period, used only when neither a restriction nor futureBookingDays
            // applies.
            int restrictedAdvanceBookingPeriod = slotHelper.GetActivityAdvanceBookingPeriod(siteId);
            int advanceBookingPeriod = 0;

            if (activityRestrictions != null && activityRestrictions.Count > 0)
            {
                // The price level and activity ID are matched ignoring case through
                // ToUpperIgnoreNull, taking the first match; a match with a blank price level is
                // ignored.
                ActivityRestriction restrictions = activityRestrictions.Where(e => e.PriceLevelID.ToUpperIgnoreNull() == priceLevelId.ToUpperIgnoreNull() && e.ActivityID.ToUpperIgnoreNull() == activityId.ToUpperIgnoreNull()).FirstOrDefault();
                if (restrictions != null && !string.IsNullOrEmpty(restrictions.PriceLevelID))
                {
                    advanceBookingPeriod = restrictions.ForwardBookingPeriod;
                }
            }

            // A restriction is capped only by a positive futureBookingDays that is smaller than
            // it.
            if (advanceBookingPeriod > 0 && futureBookingDays.HasValue && futureBookingDays.Value > 0 && advanceBookingPeriod > futureBookingDays.Value)
            {
                advanceBookingPeriod = futureBookingDays.Value;
            }
            else if (advanceBookingPeriod == 0)
            {
                // With no restriction, a positive futureBookingDays wins over the site's period.
                if (futureBookingDays.HasValue && futureBookingDays.Value > 0)
                {
                    advanceBookingPeriod = futureBookingDays.Value;
                }
                else
                {
                    advanceBookingPeriod = restrictedAdvanceBookingPeriod;
                }
            }
            return advanceBookingPeriod;
        }

        /// <summary>
        /// Looks up an existing booking for the slot through a Booking built with its default
        /// connection. CreateBooking treats a null result as no booking to join.
        /// </summary>
        private Booking GetBookingDetails(string activityId, string resourceProductId, string siteId, DateTime slotStartTime)
        {
            Booking booking = new Booking();
            Booking bookingInfo = booking.GetSlotBookingDetails(activityId, resourceProductId, slotStartTime, siteId);
            return bookingInfo;
        }

        /// <summary>
        /// Thin wrapper that supplies the activity's ID to the lookup.
        /// </summary>
        private Booking GetSlotBooking(ActivityDetails activityDetails, string resourceProductId, string siteId, DateTime slotStartTime)
        {
            Booking slotBooking = null;
            slotBooking = GetBookingDetails(activityDetails.ID, resourceProductId, siteId, slotStartTime);

            return slotBooking;
        }

        /// <summary>
        /// Inserts the booking row through GCUSP_InsertBookingsInfo. An exception, or fewer than
        /// one affected row, is logged with the activity and start time and returns false.
        /// </summary>
        private bool InsertBookingInfo(ActivityBookingRequest request)
        {
            // ResetParameters runs before each stored-procedure call in these helpers, followed by
            // the parameters for that call.
            ResetParameters();
            SetInputParameter("@ActivityID", SqlDbType.NVarChar, request.BookingRequest.ActivityId);
            SetInputParameter("@EndDateTime", SqlDbType.DateTime, request.BookingDetails.EndDateTime);
            SetInputParameter("@BookingID", SqlDbType.Int, request.BookingDetails.ID);
            // Each booking written here covers one slot and records the activity's MaxBookees.
            SetInputParameter("@MergedSlotCount", SqlDbType.Int, 1);
            SetInputParameter("@PCID", SqlDbType.Int, request.BookingRequest.PcIdForLogging);
            SetInputParameter("@StartDateTime", SqlDbType.DateTime, request.BookingDetails.StartDateTime);
            SetInputParameter("@UserID", SqlDbType.NVarChar, request.BookingRequest.UserId);
            SetInputParameter("@BookingDisplayName", SqlDbType.NVarChar, request.BookingDetails.DisplayName);
            SetInputParameter("@MaxBookee", SqlDbType.SmallInt, request.BookingDetails.Activity.MaxBookees);

            // Assigned by the procedure call; the check below needs at least one row.
            int rowsAffected;
            try
            {
                rowsAffected = ExecuteNonQuery("GCUSP_InsertBookingsInfo");
            }
            catch (Exception ex)
            {
                AppException.LogError(string.Format("Error (1) in InsertBookingInfo, activityId '{0}', startDateTime '{1}'", request.BookingDetails.Activity.ID, request.BookingDetails.StartDateTime), ex);
                return false;
            }

            // Zero affected rows counts as failure even without an exception.
            if (rowsAffected < 1)
            {
                AppException.LogError(string.Format("Error (2) in InsertBookingInfo, activityId '{0}', startDateTime '{1}',  rows affected: '{2}'", request.BookingDetails.Activity.ID, request.BookingDetails.StartDateTime, rowsAffected));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts a waiting-list member row with fixed values: invoice 0, ConfirmedInd 0,
        /// WaitingListInd 1, party size 1, subscription 0 and null sale status and account type.
        /// Non-member names and price level go in only for member ID 0, with nulls sent as empty
        /// strings. Success needs a non-null result that converts to a non-zero integer.
        /// </summary>
        private bool InsertBookingMembersForWaitingList(InsertBookingMembersForWaitingListRequest request)
        {
            ResetParameters();
            // No invoice exists for a waiting-list entry.
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, 0);
            SetInputParameter("@BookingID", SqlDbType.Int, request.NextBookingId);
            SetInputParameter("@BookingRef", SqlDbType.Int, request.NextBookingRefId);
            SetInputParameter("@MemberID", SqlDbType.Int, request.MemberId); // Keybookee
            SetInputParameter("@ConfirmedInd", SqlDbType.Int, 0);
            SetInputParameter("@SubsReference", SqlDbType.Int, 0);
            SetInputParameter("@PartySize", SqlDbType.SmallInt, 1);
            SetInputParameter("@AttendedInd", SqlDbType.TinyInt, 0);
            SetInputParameter("@SaleStatusInd", SqlDbType.TinyInt, System.DBNull.Value);
            SetInputParameter("@WaitingListInd", SqlDbType.TinyInt, 1);
            SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, System.DBNull.Value);
            // IsBookOnly is passed as the bool itself to a TinyInt parameter.
            SetInputParameter("@IsBookOnly", SqlDbType.TinyInt, request.IsBookOnly);          
                 
            // Sent only when present, with a 50-character size.
            if (request.BookingInformation != null)
            {
                SetInputParameter("@bookingInformation", SqlDbType.NVarChar, 50, request.BookingInformation);
            }

            // Sizes 25, 25 and 15 are given for the non-member fields.
            if (request.MemberId == 0 && request.NonMemberInfo != null)
            {
                SetInputParameter("@NonMemberFirstNames", SqlDbType.NVarChar, 25,
                    request.NonMemberInfo.NonMemberFirstName != null ? request.NonMemberInfo.NonMemberFirstName : string.Empty);
                SetInputParameter("@NonMemberLastName", SqlDbType.NVarChar, 25,
                    request.NonMemberInfo.NonMemberLastName != null ? request.NonMemberInfo.NonMemberLastName : string.Empty);
                SetInputParameter("@NonMemberPriceLevelID", SqlDbType.NVarChar, 15,
                    request.NonMemberInfo.NonMemberPriceLevel != null ? request.NonMemberInfo.NonMemberPriceLevel : string.Empty);
            }

            // Holds the procedure call's result, checked below.
            object returnValue = null;
            try
            {
                returnValue = ExecuteNonQuery("GCUSP_InsertBookingMembers");
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in InsertBookingMembersForWaitingList", ex);
                return false;
            }

            // Null, a database null, or a value converting to 0 all count as failure; a conversion
            // error is logged and also gives false.
            if (returnValue == null || returnValue is System.DBNull)
            {
                return false;
            }
            else
            {
                try
                {
                    if (Convert.ToInt32(returnValue) == 0)
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    AppException.LogError("Error in InsertBookingMembersForWaitingList", ex);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes one booking-member row through the update procedure when Update is set and the
        /// insert procedure otherwise, with the same parameters either way. Success needs a
        /// non-null result converting to a non-zero integer; exceptions are logged and give false.
        /// </summary>
        private bool InsertOrUpdateBookingMembers(InsertOrUpdateBookingMembersRequest request)
        {
            ResetParameters();
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, request.NextSalesInvoiceId);
            SetInputParameter("@BookingID", SqlDbType.Int, request.NextBookingID);
            SetInputParameter("@BookingRef", SqlDbType.Int, request.NextBookingRefID);
            SetInputParameter("@MemberID", SqlDbType.Int, request.MemberId); // Keybookee
            SetInputParameter("@ConfirmedInd", SqlDbType.Int, request.ConfirmedInd);
            SetInputParameter("@SubsReference", SqlDbType.Int, request.SubReference);
            SetInputParameter("@PartySize", SqlDbType.SmallInt, request.PartySize);
            SetInputParameter("@AttendedInd", SqlDbType.TinyInt, request.RecordAttendanceInd);
            // A null SaleStatus, as on the no-invoice activity path, is sent as a null parameter.
            if (request.SaleStatus != null)
            {
                SetInputParameter("@SaleStatusInd", SqlDbType.TinyInt, request.SaleStatus);
            }
            else
            {
                SetInputParameter("@SaleStatusInd", SqlDbType.TinyInt, null);
            }
            SetInputParameter("@IsBookOnly", SqlDbType.TinyInt, request.IsBookOnly ? 1 : 0);
            SetInputParameter("@WaitingListInd", SqlDbType.TinyInt, request.WaitingListInd);
            SetInputParameter("@UnverifiedBookingTime", SqlDbType.DateTime, request.UnverifiedBookingTime);

            // For a non-member, first names and Info default to empty strings, while the last name
            // and price level are sent as given.
            if (request.MemberId == 0 && request.NonMemberInfo != null)
            {
                SetInputParameter("@NonMemberFirstNames", SqlDbType.NVarChar, 25, request.NonMemberInfo.NonMemberFirstName ?? "");
                SetInputParameter("@NonMemberLastName", SqlDbType.NVarChar, 25, request.NonMemberInfo.NonMemberLastName);
                SetInputParameter("@NonMemberPriceLevelID", SqlDbType.NVarChar, 15, request.NonMemberInfo.NonMemberPriceLevel);
                SetInputParameter("@Info", SqlDbType.NVarChar, 50, request.NonMemberInfo.Info ?? "");
            }

            // True by default on the request type, so only a party booking without the key bookee
            // sends false.
            SetInputParameter("@includeKeyBookee", SqlDbType.TinyInt, request.IncludeKeyBookee);
            if (request.BookingInformation != null)
            {
                SetInputParameter("@bookingInformation", SqlDbType.NVarChar, 50, request.BookingInformation);
            }

            // Holds the procedure call's result, checked below.
            object returnValue = null;
            try
            {
                // Promotions from a waiting list reach the update procedure through this flag.
                if (request.Update)
                {
                    returnValue = ExecuteNonQuery("GCUSP_UpdateBookingMembers");
                }
                else
                {
                    returnValue = ExecuteNonQuery("GCUSP_InsertBookingMembers");
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in InsertOrUpdateBookingMembers", ex);
                return false;
            }

            // Null, a database null, or a value converting to 0 all count as failure.
            if (returnValue == null || returnValue is System.DBNull)
            {
                return false;
            }
            else
            {
                try
                {
                    if (Convert.ToInt32(returnValue) == 0)
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    AppException.LogError("Error in InsertOrUpdateBookingMembers", ex);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The scalar result is not used; the call succeeds unless the procedure throws, in which
        /// case the error is logged and false returned.
        /// </summary>
        private bool InsertBookingProducts(int nextBookingId, string productId, int quantity)
        {
            ResetParameters();
            SetInputParameter("@BookingID", SqlDbType.Int, nextBookingId);
            SetInputParameter("@ProductID", SqlDbType.NVarChar, productId);
            SetInputParameter("@Quantity", SqlDbType.Int, quantity);
            try
            {
                // Runs inside whatever transaction the calling writer started.
                ExecuteScalar("GCUSP_InsertBookingProducts");
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in InsertBookingProducts", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when the procedure returns nothing or a database null; exceptions are not
        /// caught here.
        /// </summary>
        public string GetSiteIdForBookingRef(int bookingRef)
        {
            ResetParameters();
            SetInputParameter("@BookingRef", SqlDbType.Int, bookingRef);
            string siteId = null;
            // The site code is converted to a string only when a real value came back.
            object siteCode = ExecuteScalar("GCUSP_GetSiteIdForBookingRef");
            if (siteCode != null && siteCode != DBNull.Value)
            {
                siteId = Convert.ToString(siteCode);
            }
            return siteId;
        }

        /// <summary>
        /// True when the procedure returns any row; errors are logged and treated as false.
        /// </summary>
        private bool IsActivityWithinSwipeCheckPeriod(string activityId, DateTime bookingStartDateTime)
        {
            ResetParameters();
            SetInputParameter("@ActivityId", SqlDbType.NVarChar, 15, activityId);
            SetInputParameter("@BookingStartDateTime", SqlDbType.DateTime, bookingStartDateTime);
            try
            {
                // Only the presence of rows matters, not their content.
                DataTable activityRows = ExecuteDataTable("GCUSP_IsActivityWithinSwipeCheckPeriod", CommandType.StoredProcedure);
                if (activityRows != null && activityRows.Rows.Count > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in IsActivityWithinSwipeCheckPeriod", ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Sets the input parameters on InsertBookingParty s_p. 
        /// </summary>
        /// <param name="partySize">Party size for the pricelevel</param>
        /// <param name="bookingRef">The booking reference number</param>
        /// <param name="keybookeeInd">Keybookee indicator (Yes or no)</param>
        /// <param name="priceLevelID">Price level Id</param>
        /// <returns>True if saved sucessfully otherwise return false</returns>
        public bool InsertBookingParty(int bookingRef, int partySize, bool keybookeeInd, string priceLevelID, int bookingID)
        {
            // Success only means no exception; the affected-row count is not checked.
            ResetParameters();
            SetInputParameter("@bookingRef", SqlDbType.Int, bookingRef);
            SetInputParameter("@partySize", SqlDbType.Int, partySize);
            SetInputParameter("@keybookeeInd", SqlDbType.Bit, keybookeeInd);
            SetInputParameter("@priceLevelID", SqlDbType.NVarChar, priceLevelID);
            SetInputParameter("@bookingID", SqlDbType.Int, bookingID);

            try
            {
                // Runs inside the class writer's transaction, so a false here leads to a rollback
                // there.
                ExecuteNonQuery("GCUSP_InsertBookingParty");
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in InsertBookingParty", ex);
                return false;
            }
            return true;
        }


        //Added for capture of all dependency objects
        internal ICorrespondencesData GetCorrespondencesData()
        {
            // Returns the field when set; otherwise a new Correspondences object per call, not
            // stored, using the explicit settings only when a server name was given.
            if (CorrespondencesData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.Correspondences();
                }
                else
                {
                    return new MeldaRen.Core.Data.Correspondences(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return CorrespondencesData;
            }
        }
        /// <summary>
        /// Same pattern for sale invoices: the field when set, otherwise a new unstored object on
        /// the chosen connection.
        /// </summary>
        internal ISaleInvoicesData GetSaleInvoicesData()
        {
            if (SaleInvoicesData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.SaleInvoices();
                }
                else
                {
                    return new MeldaRen.Core.Data.SaleInvoices(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return SaleInvoicesData;
            }
        }
        /// <summary>
        /// Same pattern for restrictions; CanBeBooked stores the result in RestrictionsData.
        /// </summary>
        internal IRestrictionsData GetRestrictionsData()
        {
            if (RestrictionsData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.Restrictions();
                }
                else
                {
                    return new MeldaRen.Core.Data.Restrictions(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return RestrictionsData;
            }
        }
        /// <summary>
        /// Same pattern for entry points; CanBeBooked stores the result in EntryPointsData.
        /// </summary>
        internal IEntryPointsData GetEntryPointsData()
        {
            if (EntryPointsData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.EntryPoints();
                }
                else
                {
                    return new MeldaRen.Core.Data.EntryPoints(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return EntryPointsData;
            }
        }
        /// <summary>
        /// Same pattern for subscriptions; CreateBooking stores the result in SubscriptionData.
        /// </summary>
        internal ISubscriptionData GetSubscriptionData()
        {
            if (SubscriptionData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.Subscriptions();
                }
                else
                {
                    return new MeldaRen.Core.Data.Subscriptions(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return SubscriptionData;
            }
        }
        /// <summary>
        /// Same pattern for members; CreateBooking stores the result in MembersData.
        /// </summary>
        internal IMembersData GetMembersData()
        {
            if (MembersData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.Members();
                }
                else
                {
                    return new MeldaRen.Core.Data.Members(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return MembersData;
            }
        }
        /// <summary>
        /// Same pattern for products; CreateBooking stores the result in ProductData.
        /// </summary>
        internal IProductData GetProductData()
        {
            if (ProductData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.Products();
                }
                else
                {
                    return new MeldaRen.Core.Data.Products(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return ProductData;
            }
        }
        /// <summary>
        /// Gives the same result as GetSaleInvoicesData; both read SaleInvoicesData and never write
        /// it.
        /// </summary>
        internal ISaleInvoicesData GetSalesInvoiceData()
        {
            if (SaleInvoicesData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.SaleInvoices();
                }
                else
                {
                    return new MeldaRen.Core.Data.SaleInvoices(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return SaleInvoicesData;
            }
        }
        /// <summary>
        /// Same pattern for activities, used by the course writers to read course sessions.
        /// </summary>
        internal IActivityData GetActivityData()
        {
            if (ActivityData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.Activities();
                }
                else
                {
                    return new MeldaRen.Core.Data.Activities(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return ActivityData;
            }
        }
        /// <summary>
        /// Same pattern for calendars.
        /// </summary>
        internal ICalendars GetCalendarData()
        {
            if (CalendarData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.Calendars();
                }
                else
                {
                    return new MeldaRen.Core.Data.Calendars(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return CalendarData;
            }
        }

        /// <summary>
        /// Falls back to GetProductData when no product data is passed; subscriptionData is passed
        /// on as given, even when null.
        /// </summary>
        internal ActivityDetails GetActivityDetails(string activityId, Data.IProductData productData, Data.ISubscriptionData subscriptionData)
        {
            productData = productData ?? GetProductData();
            if (_serverName == null)
            {
                return new ActivityDetails(activityId, productData, subscriptionData);
            }
            else
            {
                return new ActivityDetails(activityId, productData, subscriptionData, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
        }
        /// <summary>
        /// Unlike the other getters, a supplied object is stored in BookingsData, so later
        /// parameterless calls return it.
        /// </summary>
        internal IBookings GetBookingsData(MeldaRen.Core.Data.IBookings bookingsData)
        {
            if (bookingsData!= null)
                BookingsData = bookingsData;

            if (BookingsData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.Bookings();
                }
                else
                {
                    return new MeldaRen.Core.Data.Bookings(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return BookingsData;
            }
        }
        /// <summary>
        /// Returns BookingsData when set, otherwise a new unstored Bookings object on the chosen
        /// connection.
        /// </summary>
        internal IBookings GetBookingsData()
        {
            if (BookingsData == null)
            {
                if (_serverName == null)
                {
                    return new MeldaRen.Core.Data.Bookings();
                }
                else
                {
                    return new MeldaRen.Core.Data.Bookings(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return BookingsData;
            }
        }
      

        #region Helper Methods
        /// <summary>
        /// Returns _systemConfigurations when set, ignoring the site and IDs; otherwise it loads
        /// the named settings for the site on the chosen connection.
        /// </summary>
        internal SystemConfigurations GetSystemConfigurations(string siteID, params string[] SystemConfigurationIds)
        {
            if (_systemConfigurations == null)
            {
                if (_serverName == null)
                {
                    return new SystemConfigurations(siteID, SystemConfigurationIds);
                }
                else
                {
                    return new SystemConfigurations(siteID, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName, SystemConfigurationIds);
                }
            }
            else
            {
                return _systemConfigurations;
            }
        }
        #endregion

        #region Request objects

        /// <summary>
        /// Everything MakeActivityBooking needs. The writer changes BookingInfo and BookingRequest
        /// in place, so the caller sees those changes.
        /// </summary>
        public class ActivityBookingRequest
        {
            public BookingDetails BookingDetails { get; set; }
            public Member Memberdetails { get; set; }
            public SystemConfigurations ConfigValues { get; set; }
            public BookingInfo BookingInfo { get; set; }
            /// <summary>
            /// With these defaults an invoice is raised, because a new booking always gets one.
            /// </summary>
            public bool HasBookingRecords { get; set; } = false;
            /// <summary>
            /// A value of 1 also raises an invoice for a joined booking; CreateBooking sets this
            /// from the activity.
            /// </summary>
            public int PaymentTypeInd { get; set; } = 1;
            public BookingRequests.CreateBookingRequest BookingRequest { get; set; }
        }

        /// <summary>
        /// Holds the logging fields directly rather than a CreateBookingRequest, so the defaults
        /// MakeClassWaitingListBooking fills in stay on this object.
        /// </summary>
        private class ClassWaitingListBookingRequest
        {
            public BookingDetails BookingDetails { get; set; }
            public Member MemberDetails { get; set; }
            public string UserId { get; set; }
            public short PcIdForLogging { get; set; }
            public string SiteIdForLogging { get; set; }
            public bool IsBookOnly { get; set; }
            public string BookingInformation { get; set; }
            public NonMemberInfo NonMemberInfo { get; set; } = null;
        }

        /// <summary>
        /// Request for the course waiting-list writer, which reads its ActivityDetails, member and
        /// session date.
        /// </summary>
        private class CourseWaitingListBookingRequest
        {
            public ActivityDetails ActivityDetails { get; set; }
            public Member MemberDetails { get; set; }
            public bool IsInfringing { get; set; }
            public bool PromoteFromWaitingList { get; set; }
            public string UserId { get; set; }
            /// <summary>
            /// The caller's BookingInfo, which receives the reference the writer draws.
            /// </summary>
            public BookingInfo BookingInfo { get; set; }
            public short PcIdForLogging { get; set; }
            public string SiteIdForLogging { get; set; }
            public bool IsBookOnly { get; set; }
            public DateTime FirstSessionDate { get; set; }
            public string BookingInformation { get; set; }
            public NonMemberInfo NonMemberInfo { get; set; } = null;
        }

        /// <summary>
        /// BookingInfo and BookingRequest are shared with CreateBooking, so the writer's changes to
        /// logging fields and invoice data are visible to it.
        /// </summary>
        public class ClassBookingRequest
        {
            public BookingDetails BookingDetails { get; set; }
            public Member Memberdetails { get; set; }
            public SystemConfigurations ConfigValues { get; set; }
            public bool IsInfringing { get; set; }
            public bool PromoteFromWaitingList { get; set; }
            public BookingInfo BookingInfo { get; set; }
            public BookingRequests.CreateBookingRequest BookingRequest { get; set; }
        }

        /// <summary>
        /// FirstSessionDate is the first fetched slot's start, and sessions before it are not
        /// booked.
        /// </summary>
        public class CourseBookingRequest
        {
            public ActivityDetails Activity { get; set; }
            public Member MemberDetails { get; set; }
            public SystemConfigurations ConfigValues { get; set; }
            public bool IsInfringing { get; set; }
            public BookingInfo BookingInfo { get; set; }
            public bool PromoteFromWaitingList { get; set; }
            public DateTime FirstSessionDate { get; set; }
            public BookingRequests.CreateBookingRequest BookingRequest { get; set; }
            /// <summary>
            /// Switches the course event ID for every session logged.
            /// </summary>
            public bool IsCourseTransfer { get; set; }
        }

        /// <summary>
        /// Both input and output: CanBeBooked sets ErrorMessage and IsInfringing and replaces
        /// ActivityDetails.ProductsList.
        /// </summary>
        public class CanBeBookedRequest
        {
            public ActivityDetails ActivityDetails { get; set; }
            /// <summary>
            /// False unless the entry point check reports an infringement charge.
            /// </summary>
            public bool IsInfringing { get; set; } = false;
            public string BookingSiteId { get; set; }
            public DateTime StartDateTime { get; set; }
            public DateTime EndDateTime { get; set; }
            public Member MemberDetails { get; set; }
            public Booking BookingDetails { get; set; }
            public string[] ProductIdsForGroup { get; set; }
            public ErrorMessage ErrorMessage { get; set; }
            public bool CheckClassBookingForMember { get; set; }
            public string EntryPointId { get; set; }
            public bool PromoteFromWaitingList { get; set; }
            public ApplicationFacingType Facing { get; set; }
            /// <summary>
            /// Set for party bookings, which then skip the purchase-allowed check.
            /// </summary>
            public bool OverridePurchaseAllowed { get; set; } = false;
            public bool InfringeOnUnpaidSalesInBasket { get; set; }
            public int? FutureBookingDays { get; set; }
            public string DateTimeFormat { get; set; }
            public bool ShallVerifyAdvanceBookingPeriod { get; set; }
            public string UsedPriceLevelId { get; set; }
            /// <summary>
            /// When true, unpaid sales are added to the entry point checker's ignore list.
            /// </summary>
            public bool IgnoreUnpaidSalesInfringement { get; set; } = false;
        }

        /// <summary>
        /// Request for the waiting-list member insert; IsBookOnly is sent to a TinyInt parameter.
        /// </summary>
        private class InsertBookingMembersForWaitingListRequest
        {
            public int MemberId { get; set; }
            public long NextBookingId { get; set; }
            public int NextBookingRefId { get; set; }
            public bool IsBookOnly { get; set; }
            public string BookingInformation { get; set; }
            public Member MemberDetails { get; set; } = null;
            public NonMemberInfo NonMemberInfo { get; set; } = null;
        }

        /// <summary>
        /// Parameters for one booking-member row. The defaults describe a confirmed row that is not
        /// on a waiting list and includes the key bookee; the waiting-list writers override
        /// ConfirmedInd and WaitingListInd.
        /// </summary>
        public class InsertOrUpdateBookingMembersRequest
        {
            public int NextSalesInvoiceId { get; set; }
            public int MemberId { get; set; }
            public long NextBookingID { get; set; }
            public int SubReference { get; set; }
            public int NextBookingRefID { get; set; }
            public byte RecordAttendanceInd { get; set; }
            public int? SaleStatus { get; set; }
            /// <summary>
            /// 1 unless a waiting-list writer sets 0; the activity writer relies on this default.
            /// </summary>
            public int ConfirmedInd { get; set; } = 1;
            public int PartySize { get; set; }
            public bool Update { get; set; }
            public bool IsBookOnly { get; set; }
            public NonMemberInfo NonMemberInfo { get; set; } = null;
            /// <summary>
            /// Set to 1 only by the course waiting-list writer in this class.
            /// </summary>
            public int WaitingListInd { get; set; } = 0;
            /// <summary>
            /// Sent as the includeKeyBookee parameter; a party booking without the key bookee sets
            /// false.
            /// </summary>
            public bool IncludeKeyBookee { get; set; } = true;
            public DateTime? UnverifiedBookingTime { get; set; }
            public string BookingInformation { get; set; } = null;
        }
        #endregion
    }

}
