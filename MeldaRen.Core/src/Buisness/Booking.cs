/*
 * Represents one booking slot and carries out booking operations through an IBookings data layer.
 * GetBookingData creates that layer lazily from an injected instance, from stored connection
 * settings or from a default constructor. Cancelling runs in a fixed order: a prerequisite step
 * loads and validates the booking row and stores it in _bookingPrerequisite, then CancelBooking
 * reads it, applies any dishonour and dispatches by activity type. On failure it reverts the
 * dishonour, and on success it removes loyalty points. Moves run the same prerequisite step for
 * each booked member, and pricing filters activity products by resource group, checks subscription
 * and entry point rules, then sums the prices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data;
using System.Xml.Serialization;
using System.Data.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Data;
using MeldaRen.Core.Buisness.EntryPoint;
using MeldaRen.Core.Business;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Data.DataEntities;
using ActivityType = MeldaRen.Core.Constants.Activity.ActivityType;
using BookingDetails = MeldaRen.Core.Transport.BookingDetails;
using IBookings = MeldaRen.Core.Data.IBookings;
using EventLog = MeldaRen.Core.Utilities.EventLog;
using EntryPoints = MeldaRen.Core.Buisness.EntryPoint.EntryPoints;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// XmlSerializer writes this type under a root element named Booking in the given XML
    /// namespace.
    /// </summary>
    [XmlRoot("Booking", Namespace = "MeldaRen.Core.Buisness")]
    public class Booking : Buisness.BaseObjects.BaseBusinessObject, IBooking
    {
        #region Member Variables

        /// <summary>
        /// Backing fields for the public properties. Reset clears only _activityId through
        /// _bookingDisplayName; the description, site, party, attendance and reference fields keep
        /// whatever they held.
        /// </summary>
        private string _activityId;
        private string _comments;       
        private DateTime _EndDateTime;
        private int _BookingId;
        private Int16 _MaxBookees;
        private Int16 _MergedSlotCount;
        private Int16 _MinBookes;
        private int _PCID;
        private DateTime _StartDateTime;
        private string _UserID;
        private string _bookingDisplayName;
        private string _description;
        private bool _isAttended;
        private string _siteId;
        private string _secondLanguageDescription;
        private string _siteDescription;
        private string _secondLanguageSiteDescription;
        private bool _isPartyBooking;
        /// <summary>
        /// _bookingRef is neither cleared by Reset nor copied by Setdetails, so it changes only
        /// through the BookingRef setter.
        /// </summary>
        private int _bookingRef;
        /// <summary>
        /// Holds the row and activity type stored by the latest successful prerequisite call,
        /// either ApplyCancelBookingPrerequisites or ApplyCourseTransferCancelBookingPrerequisites.
        /// Callers read it right after that call succeeds. A later successful call on the same
        /// instance replaces it, and a failed call leaves the previous value in place.
        /// </summary>
        private BookingPrerequisite _bookingPrerequisite;

        /// <summary>
        /// Connection settings, set only by the six-argument constructor. GetBookingData treats a
        /// null _serverName as meaning no settings were given and then builds the data layer with
        /// its default constructor.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;

        /// <summary>
        /// When true, GetBookingsActions does not add ReservationRestriction for rows whose type
        /// column is 1. Only CancelBooking(CancelBookingDetail) assigns it, and the value then
        /// stays on the instance for any later cancellation made through the same object.
        /// </summary>
        private bool _overrideBookingRestriction = false;

        #endregion

        #region Properties
        public string ActivityID
        {
            get { return _activityId; }
            set { _activityId = value; }
        }
        public string Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }
        public DateTime EndDateTime
        {
            get { return _EndDateTime; }
            set { _EndDateTime = value; }
        }
        /// <summary>
        /// Exposed as Int32 over the int field _BookingId. The parameterless GetBookedMembers
        /// overload queries by this value.
        /// </summary>
        public Int32 BookingId
        {
            get { return _BookingId; }
            set { _BookingId = value; }
        }
        public Int16 MaxBookees
        {
            get { return _MaxBookees; }
            set { _MaxBookees = value; }
        }
        public Int16 MergedSlotCount
        {
            get { return _MergedSlotCount; }
            set { _MergedSlotCount = value; }
        }
        /// <summary>
        /// MinBookes and MaxBookees are Int16, matching the values copied to and from
        /// BookingDetails in Setdetails and GetDetails.
        /// </summary>
        public Int16 MinBookes
        {
            get { return _MinBookes; }
            set { _MinBookes = value; }
        }
        public Int32 PCID
        {
            get { return _PCID; }
            set { _PCID = value; }
        }
        public DateTime StartDateTime
        {
            get { return _StartDateTime; }
            set { _StartDateTime = value; }
        }
        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }
        public string BookingDisplayName
        {
            get { return _bookingDisplayName; }
            set { _bookingDisplayName = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public string SecondLanguageDescription
        {
            get { return _secondLanguageDescription; }
            set { _secondLanguageDescription = value; }
        }
        public bool IsAttended
        {
            get { return _isAttended; }
            set { _isAttended = value; }
        }
        public string SiteId
        {
            get { return _siteId; }
            set { _siteId = value; }
        }
        public string SiteDescription
        {
            get { return _siteDescription; }
            set { _siteDescription = value; }
        }
        public string SecondLanguageSiteDescription
        {
            get { return _secondLanguageSiteDescription; }
            set { _secondLanguageSiteDescription = value; }
        }
        public bool IsPartyBooking
        {
            get { return _isPartyBooking; }
            set { _isPartyBooking = value; }
        }
        public int BookingRef
        {
            get { return _bookingRef; }
            set { _bookingRef = value; }
        }

        /// <summary>
        /// Gets or sets the waiting list position of booking
        /// </summary>
        public int WaitingListPosition { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Reset gives the string fields empty strings rather than null. BookingsData stays null,
        /// so the first data call falls back to a default data layer.
        /// </summary>
        public Booking()
        {
            Reset();
        }

        /// <summary>
        /// Same as the default constructor but keeps the given id, so GetBookedMembers() can then
        /// query that booking.
        /// </summary>
        public Booking(Int32 id)
        {
            Reset();
            this._BookingId = id;
        }
        /// <summary>
        /// Booking constructor.
        /// </summary>
        /// <param name="details">Initial Booking</param>
        public Booking(BookingDetails details)
        {
            // Copies the slot fields with Setdetails and does not call Reset. details must not be
            // null, because Setdetails reads its members directly. BookingRef is not copied and
            // stays 0.
            Setdetails(details);
        }//Booking()

        /// <summary>
        /// Injects the data layer, so every method that goes through GetBookingData or the
        /// BookingsData ?? new Data.Bookings() pattern uses it. Reset is not called, so the string
        /// fields start as null.
        /// </summary>
        public Booking(IBookings bookingsData)
        {
            this.BookingsData = bookingsData;
        }

        public Booking(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            // Only stores the settings; the data layer is created on the first GetBookingData
            // call. Reset is not called here either, so the string fields start as null.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Get Bookings data with default parameters in the constructor or parameters values set in the constructor
        /// </summary>
        /// <returns></returns>
        internal IBookings GetBookingData()
        {
            if (this.BookingsData == null)
            {
                if (_serverName == null)
                {
                    this.BookingsData = new Data.Bookings();
                }
                else
                {
                    BookingsData = new Data.Bookings(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            return BookingsData;
        }

        /// <summary>
        /// Sets the data layer for Bookings, this is not for consumption by frontend apps as it is set up but for unit testing purposes only.
        /// </summary>
        public IBookings BookingsData
        {
            // Assigning this replaces whatever GetBookingData cached. Set it before the first data
            // call to make every GetBookingData-based method use it.
            get;
            set;
        }
        /// <summary>
        /// Resets all the Booking values.
        /// </summary>
        public void Reset()
        {
            // Puts the slot fields back to empty strings, zeros and default DateTime values, which
            // equal DateTime.MinValue.
            _activityId = string.Empty;
            _comments = string.Empty;
            _EndDateTime = new DateTime();
            _BookingId = 0;
            _MaxBookees = 0;
            _MergedSlotCount = 0;
            _MinBookes = 0;
            _PCID = 0;
            _StartDateTime = new DateTime();
            _UserID = string.Empty;
            _bookingDisplayName = string.Empty;
        }//Reset()

        #endregion

        #region Public Methods

        /// <summary>
        /// The bookingIds string is handed to the data layer unchanged; its expected format is
        /// decided there.
        /// </summary>
        public List<BookingConfirmResult> GetBookingConfirmationDetails(string bookingIds, int memberId)
        {
            IBookings bookingData = GetBookingData();
            List<BookingConfirmResult> result = bookingData.GetBookingConfirmationDetails(bookingIds, memberId);
            return result;
        }

        /// <summary>
        /// Gets booking confirmation details from invoice id
        /// </summary>
        /// <param name="invoiceId">Invoice id</param>
        /// <returns>Booking confirmation details</returns>
        public BookingConfirmResult GetBookingConfirmationDetails(int invoiceId)
        {
            // Single-invoice variant that returns whatever the data layer gives for the invoice
            // id, without further checks.
            IBookings bookingData = GetBookingData();
            BookingConfirmResult result = bookingData.GetBookingConfirmationDetails(invoiceId);
            return result;
        }

        /// <summary>
        /// Builds plain text for each confirmation result: a reference line with the confirmed
        /// state, then a line with description, start, duration and site, a blank line, an optional
        /// total and an optional party breakdown. Month names and currency follow the current
        /// thread culture. For example, a confirmed result with ref 123 starts with "Reference :
        /// 123 (Confirmed)". An empty result list gives an empty string.
        /// </summary>
        public string GetBookingConfirmationDetailsAsDisplayString(string bookingIds, int memberId, bool IncludePartyBookingDetails = false, string memberName = null)
        {
            List<BookingConfirmResult> results = GetBookingConfirmationDetails(bookingIds, memberId);
            StringBuilder stringResult = new StringBuilder();
            foreach (var result in results)
            {
                stringResult.AppendFormat("Reference : {0} ({1})", result.BookingRef, ConfirmedIndDisplay(result.ConfirmedInd));
                stringResult.AppendLine();
                // The date pattern puts two spaces between the year and the time and uses the
                // 24-hour clock.
                stringResult.AppendFormat("{0}, {1} ({2} minutes) at {3}", result.Description, result.startDate.ToString("dd MMMM yyyy  HH:mm"), result.Duration, result.SiteDescription);
                stringResult.AppendLine();
                stringResult.AppendLine();
                // might be null if site is not configured as a cafe site
                if (result.BookingTotal.HasValue)
                {
                    // {0:C} formats the nullable total with the current culture's currency symbol
                    // and decimals.
                    stringResult.AppendFormat("Total: {0:C}", result.BookingTotal);
                    stringResult.AppendLine();
                    stringResult.AppendLine();
                }

                // The breakdown costs one more data query per party result. It is skipped for
                // non-party results even when the flag is set, and a null or empty breakdown adds
                // nothing.
                if (IncludePartyBookingDetails && result.PartyInd)
                {
                    string partyBookingString = GetPartyBookingDetails(result, memberId, memberName);

                    if (!string.IsNullOrEmpty(partyBookingString))
                    {
                        stringResult.Append(partyBookingString);
                    }
                }
            }
            return stringResult.ToString();
        }

        /// <summary>
        /// Gets party booking details for confirmation email.
        /// </summary>
        /// <param name="booking">Booking details</param>
        /// <param name="memberId">Member Id</param>
        /// <param name="memberName">Member Name</param>
        /// <returns>Party booking details</returns>
        private string GetPartyBookingDetails(BookingConfirmResult booking, int memberId, string memberName)
        {
            // Queries the party rows for the member, booking and site through a new Data.Bookings
            // rather than GetBookingData, so an injected BookingsData is not used here. Returns
            // null when there are no rows or when CreatePartyBookingBreakdown finds only
            // key-bookee rows.
            string partyBookingDetails = null;
            Data.Bookings tBookings = new Data.Bookings();
            List<AdditionalPartyDetails> myPartyBookings = tBookings.GetPartyDetails(memberId, booking.BookingID, booking.SiteID);
            if (myPartyBookings != null && myPartyBookings.Count() != 0)
            {
                partyBookingDetails = CreatePartyBookingBreakdown(myPartyBookings, memberName);
            }
            return partyBookingDetails;
        }

        /// <summary>
        /// Generates a string with party booking details
        /// </summary>
        /// <param name="partyBookings">List of party booking details</param>
        /// <param name="memberName">Member Name</param>
        /// <returns>Party booking details</returns>
        private string CreatePartyBookingBreakdown(List<AdditionalPartyDetails> partyBookings, string memberName)
        {
            // Returns null unless at least one row is a guest, meaning KeyBookeeInd is false.
            // Otherwise the text starts with the key booker's line "memberName - cost", where cost
            // is PriceLevelCost times Quantity. One line per guest follows, sorted by Description,
            // and the text ends with two line breaks. Example: a key booker with cost 10 and
            // quantity 1, plus a guest "Child" with quantity 2 at 5.50, give "Name - 10.00" and
            // then "2 x Child - 11.00", with amounts in the current currency format.
            if (!partyBookings.Any(p => !p.KeyBookeeInd))
            {
                return null;
            }
            // Deferred query: the guests are filtered and sorted only when the foreach below
            // enumerates them.
            IEnumerable<AdditionalPartyDetails> partyBookingsForBuild = partyBookings.Where(p => !p.KeyBookeeInd);
            // order it.
            var ordered = partyBookingsForBuild.OrderBy(o => o.Description);
            StringBuilder details = new StringBuilder();
            // Only the first key-bookee row is shown. If none exists, no booker line is written
            // and the text begins with the line break before the first guest.
            AdditionalPartyDetails myKeyBooker = partyBookings.FirstOrDefault(p => p.KeyBookeeInd == true);
            if (myKeyBooker != null)
            {
                details.AppendFormat("{0} - {1}", memberName, (myKeyBooker.PriceLevelCost * myKeyBooker.Quantity).ToString("C"));
            }
            // display it.
            foreach (var guest in ordered)
            {
                details.AppendLine();
                details.AppendFormat("{0} x {1} - {2}", guest.Quantity, guest.Description, (guest.Quantity * guest.PriceLevelCost).ToString("C"));
            }
            details.AppendLine();
            details.AppendLine();
            return details.ToString();
        }

        /// <summary>
        /// This method gets booking confirmation details to display in second language in email.
        /// </summary>
        /// <param name="bookingIds">Booking Ids</param>
        /// <param name="memberId">Member Id</param>
        /// <param name="culture">Culture name</param>
        /// <returns>Booking confirmation details to display in second language</returns>
        public string GetBookingConfirmationDetailsAsDisplayString2ndLang(string bookingIds, int memberId, string culture, bool IncludePartyBookingDetails = false, string memberName = null)
        {
            // Uses the same layout as GetBookingConfirmationDetailsAsDisplayString. Here the
            // labels come from Email resource strings for the given culture, the date uses that
            // culture's month names, and the site uses SiteDescriptionSecondLanguage.
            // CultureInfo.CreateSpecificCulture throws CultureNotFoundException for a name it does
            // not know, before any data is fetched.
            CultureInfo cultInfo = CultureInfo.CreateSpecificCulture(culture);

            List<BookingConfirmResult> results = GetBookingConfirmationDetails(bookingIds, memberId);
            StringBuilder stringResult = new StringBuilder();
            foreach (var result in results)
            {
                // The three parts are the resource text for Reference, the booking ref and the
                // localised confirmed state. ConfirmedIndDisplay2ndLang builds the CultureInfo
                // again from the same name for each result.
                stringResult.AppendFormat("{0} : {1} ({2})",
                    Email.GetResourceString("Reference", cultInfo), result.BookingRef,
                    ConfirmedIndDisplay2ndLang(result.ConfirmedInd, culture));
                stringResult.AppendLine();
                stringResult.AppendFormat("{0}, {1} - ({2} {3}) {4} {5}", result.Description,
                    result.startDate.ToString("dd MMMM yyyy  HH:mm", cultInfo),
                    result.Duration, Email.GetResourceString("Minutes", cultInfo),
                    Email.GetResourceString("At", cultInfo),
                    result.SiteDescriptionSecondLanguage);
                stringResult.AppendLine();
                stringResult.AppendLine();
                // might be null if site is not configured as a cafe site
                if (result.BookingTotal.HasValue)
                {
                    // The currency in {1:C} comes from the current thread culture, because
                    // AppendFormat is called without a format provider. Only the date and the
                    // resource texts use cultInfo.
                    stringResult.AppendFormat("{0}: {1:C}",
                        Email.GetResourceString("Total", cultInfo), result.BookingTotal);
                    stringResult.AppendLine();
                    stringResult.AppendLine();
                }

                // The party breakdown text is not localised: CreatePartyBookingBreakdown uses
                // fixed separators and current-culture currency.
                if (IncludePartyBookingDetails && result.PartyInd)
                {
                    string partyBookingString = GetPartyBookingDetails(result, memberId, memberName);

                    if (!string.IsNullOrEmpty(partyBookingString))
                    {
                        stringResult.Append(partyBookingString);
                    }
                }
            }
            return stringResult.ToString();
        }

        /// <summary>
        /// The data layer returns an open reader. BookingGridResult reads it in its constructor,
        /// and the reader is closed only after that constructor returns.
        /// </summary>
        public BookingGridResult GetBookingGridInfo(int memberId, string priceLevelId, string activityId, DateTime startDate, DateTime endDate)
        {
            IBookings bookingData = GetBookingData();
            var reader = bookingData.GetBookingGridInfo(memberId, priceLevelId, activityId, startDate, endDate);
            BookingGridResult result = new BookingGridResult(reader);
            reader.Close();
            return result;
        }

        /// <summary>
        /// Confirm Indicator Display string conversion method
        /// </summary>
        public string ConfirmedIndDisplay(bool confirmedInd)
        {
            // Returns fixed English words; the localised variant is ConfirmedIndDisplay2ndLang.
            return confirmedInd ? "Confirmed" : "Unconfirmed";
        }

        /// <summary>
        /// Confirm Indicator Display string conversion method
        /// </summary>
        /// <param name="confirmedInd">Confirmed Indicator</param>
        /// <param name="culture">Culture</param>
        /// <returns>Confirm Indicator Display string</returns>
        public string ConfirmedIndDisplay2ndLang(bool confirmedInd, string culture)
        {
            // Creates a CultureInfo from the name on every call and looks up the Confirmed or
            // Unconfirmed resource for it.
            CultureInfo cultInfo = CultureInfo.CreateSpecificCulture(culture);

            return confirmedInd ? Email.GetResourceString("Confirmed", cultInfo) : Email.GetResourceString("Unconfirmed", cultInfo);
        }

        /// <summary>
        /// Returns the raw count from the data layer; CanBookIntoSpace treats 0 or less as full.
        /// </summary>
        public int GetRemainingSpaces(int bookingId)
        {
            IBookings bookingData = GetBookingData();
            int result = bookingData.GetRemainingSpaces(bookingId);
            return result;
        }

        /// <summary>
        /// Gets the count of waiting list for a booking
        /// </summary>
        /// <param name="bookingId">Booking id</param>
        /// <returns>Count of waiting list for a booking</returns>
        public int GetWaitingListCount(int bookingId)
        {
            // Used by CanBookIntoSpace to subtract queued members from the free spaces.
            IBookings bookingData = GetBookingData();
            int result = bookingData.GetWaitingListCount(bookingId);
            return result;
        }

        /// <summary>
        /// Gets the position in waiting list for a booking and a member
        /// </summary>
        /// <param name="memberId">Member Id</param>
        /// <param name="bookingId">Booking Id</param>
        /// <returns>Position in waiting list</returns>
        public int GetWaitingListPosition(int memberId, int bookingId)
        {
            // Returns the data layer's value unchanged; how a member with no position is reported
            // is decided there.
            IBookings bookingData = GetBookingData();
            int result = bookingData.GetWaitingListPosition(memberId, bookingId);
            return result;
        }

        /// <summary>
        /// Returns whether waiting list should be used
        /// </summary>
        /// <returns>Returns whether waiting list should be used</returns>
        public bool ShouldUseWaitingList(int bookingId, bool isWaitingListActivity)
        {
            // Returns true only for a waiting-list activity whose free spaces are gone or all
            // claimed by the queue. Example: remaining 2 and waiting list 2 make CanBookIntoSpace
            // false, so the member goes on the waiting list. For other activities it returns false
            // without any data call.
            if (!isWaitingListActivity)
                return false;

            bool canBook = !CanBookIntoSpace(bookingId) & isWaitingListActivity;

            return canBook;
        }

        /// <summary>
        /// Checks whether the availability is for someone else with remaining spaces taking into consideration the waiting list count
        /// </summary>
        /// <returns>Returns true if it's free for someone else i.e waiting list does not take the remaining spaces beyond 0</returns>
        public bool CanBookIntoSpace(int bookingId)
        {
            // A space counts as bookable only if the free spaces exceed the waiting-list length.
            // Examples: remaining 3 and waiting 2 give 1, so true; remaining 3 and waiting 3 give
            // 0, so false; remaining 0 returns false without asking for the waiting-list count.
            int remaining = GetRemainingSpaces(bookingId);
            // This flag is true when no space remains, which ends the check early.
            bool availableSpaces = remaining <= 0;

            if (availableSpaces)
            {
                return false;
            }

            int waitingListCount = GetWaitingListCount(bookingId);
            bool canBookIntoSpace = remaining - waitingListCount > 0;

            if (!canBookIntoSpace)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cancels waiting list for a member and booking
        /// </summary>
        /// <param name="bookingRef">Booking ref</param>
        /// <param name="memberId">Member Id</param>
        /// <returns>True if successful</returns>
        public bool CancelWaitingList(int bookingRef, int memberId)
        {
            // The data layer returns a count. Any value of zero or less, such as when no entry
            // matched, is reported as false.
            IBookings bookingData = GetBookingData();
            int retVal = bookingData.CancelWaitingList(bookingRef, memberId);
            if (retVal <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Loads the member's bookings for the booking id and returns one row. When a positive
        /// bookingRef is given, it returns the row whose BookingRef text equals it. Otherwise, or
        /// when no row matches, it returns the first row. Returns null when the table is null or
        /// empty. filterUnpaid becomes the flag 1 or -1 for the data layer, which takes memberId
        /// before bookingId.
        /// </summary>
        private DataRow ViewBookings(int bookingId, int memberId, bool filterUnpaid, string appId, bool returnPastBookings, int? bookingRef = null)
        {
            IBookings bookingData = GetBookingData();
            DataTable dtBookings = bookingData.ViewBookings(memberId, bookingId, filterUnpaid ? 1 : -1, appId, returnPastBookings);
            if (dtBookings != null && dtBookings.Rows != null && dtBookings.Rows.Count > 0)
            {
                if (bookingRef.HasValue && bookingRef.Value > 0)
                {
                    for (int i = 0; i < dtBookings.Rows.Count; i++)
                    {
                        // Compared as strings, so a ref of 123 matches a column value whose text
                        // is "123".
                        if (dtBookings.Rows[i]["BookingRef"].ToString() == bookingRef.ToString())
                        {
                            return dtBookings.Rows[i];
                        }
                    }
                }
                return dtBookings.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// Validates booking cancellation.
        /// </summary>
        /// <param name="bookingRow">Booking row</param>
        /// <param name="bookingId">Booking id</param>
        /// <param name="memberId">Member id</param>
        /// <param name="errorMessage">Error message to return incase validation fails</param>
        /// <param name="cancellationCutOffPeriod">Cancellation cut off period in minutes to override what is on the booking.</param>
        /// <returns>Validation result</returns>
        public bool ValidateBookingCancellation(DataRow bookingRow, int bookingId, int memberId, out ErrorMessage errorMessage, int? cancellationCutOffPeriod, ApplicationFacingType facingType)
        {
            // Runs the checks in a fixed order and returns at the first one that decides. The
            // order is: missing row, cut-off override (allows), inside the cut-off, paid, part
            // paid, cannot cancel, reservation restriction, then a paid invoice for courses.
            // errorMessage is null on success and describes the first failing rule otherwise.
            // cancellationCutOffPeriod, in minutes, replaces the row's WebCancelCutOffPeriod both
            // in the flags and in the message.
            if (bookingRow == null)
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.BookingNotFound, bookingId, memberId);
                return false;
            }

            BookingActions actions = GetBookingsActions(bookingRow, cancellationCutOffPeriod, facingType);
            // The cancancel column is read as a byte, and only the value 1 counts as allowed.
            bool isCourse = bookingRow["CourseInd"].ToBool();
            bool canCancel = bookingRow["cancancel"].ToByte() == 1;

            // dont care about cancel cut off if the user is authorised to do so.
            if (BookingActions.OverrideCutOffPeriod == (actions & BookingActions.OverrideCutOffPeriod))
            {
                // With this flag the cut-off, payment, reservation and course checks below are all
                // bypassed.
                errorMessage = null;
                return true;
            }

            // Remove the read only flag.
            actions = actions & ~BookingActions.ReadOnlyCancellation;

            if (BookingActions.WithinCutOffPeriod == (actions & BookingActions.WithinCutOffPeriod))
            {
                // Reports the same minutes GetBookingsActions compared against: the override if
                // given, else the row's WebCancelCutOffPeriod.
                int cafeCutOffPeriod = cancellationCutOffPeriod.HasValue ? cancellationCutOffPeriod.Value : bookingRow["WebCancelCutOffPeriod"].ToInt();


                errorMessage = new ErrorMessage(CustomErrorMessages.WithinCutOffPeriod, cafeCutOffPeriod);
                return false;
            }

            if (BookingActions.PaidRestriction == (actions & BookingActions.PaidRestriction))
            {
                // A paid booking can still be cancelled when PaidByNonUsagesSub reads as the
                // string "1". That returns success at once, so the later checks, including the
                // course invoice check, are skipped.
                if (bookingRow["PaidByNonUsagesSub"].GetObjectValue<string>() == "1")
                {
                    errorMessage = null;
                    return true;
                }
                else
                {
                    errorMessage = new ErrorMessage(CustomErrorMessages.BookingAlreadyPaidFor);
                    return false;
                }
            }

            // This flag is set for the PartPaid, PartCredited and Paid_PartCredited invoice
            // states.
            if (BookingActions.PartPaidRestriction == (actions & BookingActions.PartPaidRestriction))
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.BookingPartiallyPaidFor);
                return false;
            }

            if (BookingActions.CanNotCancel == (actions & BookingActions.CanNotCancel))
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.CanNotAction);
                return false;
            }

            // If the product is setup to only allow staff to cancel it and the member is not staff, deny the action.
            if (BookingActions.ReservationRestriction == (actions & BookingActions.ReservationRestriction) && !canCancel)
            {
                // ReservationRestriction comes from a row whose type is 1 while
                // _overrideBookingRestriction is false. A cancancel value of 1 still lets such a
                // booking through.
                errorMessage = new ErrorMessage(CustomErrorMessages.ReservationRestriction);
                return false;
            }

            // For courses, the invoices for the row's bookingRef and the member are narrowed by
            // DueAfter with today's date, and any paid one among them blocks the cancellation.
            if (isCourse)
            {
                int bookingRef = bookingRow["bookingRef"].ToInt();
                SaleInvoices saleInvoice = new SaleInvoices(bookingRef, memberId, Constants.SaleInvoice.TypeInd.SalesInvoice);
                saleInvoice.DueAfter(DateTime.Now.Date);

                if (saleInvoice.AnyPaid())
                {
                    errorMessage = new ErrorMessage(CustomErrorMessages.CourseInvoicePaid);
                    return false;
                }
            }

            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Get Booking Actions to see whether the member is able to cancel the booking.
        /// </summary>
        /// <param name="booking">Booking to be cancelled</param>
        /// <param name="cancellationCutOffPeriod">Cancellation cut off period in minutes to override what is on the booking.</param>
        private BookingActions GetBookingsActions(DataRow drBooking, int? cancellationCutOffPeriod, ApplicationFacingType facingType)
        {
            // Turns the booking row into BookingActions flags. The start time is shifted by
            // BookingGracePeriod minus TimeDiffMinutesEastOfDB, in minutes, and compared with now.
            // Member-facing requests inside the cut-off get WithinCutOffPeriod and skip the
            // invoice checks; otherwise the invoice state adds PaidRestriction, PaidFree or
            // PartPaidRestriction. Type 1 adds ReservationRestriction unless overridden, and
            // WaitingListInd 1 adds WaitingList.
            BookingActions restricted = BookingActions.None;

            bool isWaitingList = drBooking["WaitingListInd"].ToInt() == 1;
            double bookingPrice = drBooking["Total"].ToDouble();
            int bookingType = drBooking["type"].ToInt();
            // An override of 0 is still a value and replaces the row's setting; only null falls
            // back to WebCancelCutOffPeriod.
            int bookingCancellationCutoff = cancellationCutOffPeriod.HasValue ? cancellationCutOffPeriod.Value : drBooking["WebCancelCutOffPeriod"].ToInt();
            DateTime bookingStartDate = drBooking["StartDateTime"].ToDateTime();
            // Convert.ToInt32 throws InvalidCastException on DBNull, so UsedSubRef and StatusInd
            // must hold values in the row.
            var subRef = Convert.ToInt32(drBooking["UsedSubRef"]);
            var statusInd = Convert.ToInt32(drBooking["StatusInd"]);

            //Get the GracePeriod and TimeDiff Minutes - IT4282
            int dBGracePeriod = (drBooking["BookingGracePeriod"].IsNotNull() ? Convert.ToInt32(drBooking["BookingGracePeriod"]) : 0);
            // A null grace period or time difference counts as 0 minutes.
            int dBTimeDiff = (drBooking["TimeDiffMinutesEastOfDB"].IsNotNull() ? Convert.ToInt32(drBooking["TimeDiffMinutesEastOfDB"]) : 0);

            // Example: a grace of 15 and a time difference of 60 give -45, so a 10:00 start is
            // judged as 09:15. A zero result leaves the start as it is.
            int timeDiff = dBGracePeriod - dBTimeDiff;

            if (timeDiff != 0)
            {
                bookingStartDate = bookingStartDate.AddMinutes(timeDiff);
            }

            // A positive used subscription ref makes the status Paid regardless of StatusInd.
            var invoiceStatus = GetInvoiceStatus(subRef, statusInd);

            // This is negative for bookings that have already started, so with any non-negative
            // cut-off a member-facing cancel of a past booking falls inside the cut-off.
            TimeSpan bookingTime = bookingStartDate.Subtract(System.DateTime.Now);

            if (bookingType == 1 && !_overrideBookingRestriction)
                restricted = restricted | BookingActions.ReservationRestriction;

            int webCutOff = bookingCancellationCutoff;

            // need to know if this belongs to a waiting list?
            if (isWaitingList)
            {
                restricted = restricted | BookingActions.WaitingList;
            }

            // at this point we need to check if this is being cancelled by a webby or a member.
            if (facingType == ApplicationFacingType.MemberFacing && (bookingTime.TotalMinutes <= webCutOff))
            {
                // Example: a cut-off of 60 and an adjusted start 45 minutes away give 45 <= 60, so
                // the flag is set. Staff-facing requests never receive this flag and always reach
                // the invoice switch.
                restricted = restricted | BookingActions.WithinCutOffPeriod;
            }
            else
            {
                // Unpaid and any other status add no payment flag.
                switch (invoiceStatus)
                {
                    case SaleInvoiceStatus.Paid:
                        if (bookingPrice > 0)
                        {
                            restricted = restricted | BookingActions.PaidRestriction;
                        }
                        else
                        {
                            restricted = restricted | BookingActions.PaidFree;
                        }
                        break;
                    case SaleInvoiceStatus.PartPaid:
                        restricted = restricted | BookingActions.PartPaidRestriction;
                        break;
                    case SaleInvoiceStatus.PartCredited:
                    case SaleInvoiceStatus.Paid_PartCredited:
                        restricted = restricted | BookingActions.PartPaidRestriction;
                        break;
                }
            }

            return restricted;
        }

        /// <summary>
        /// Returns false when there is no rule, the rule's display type is None, the start time
        /// cannot be converted, or the row is a waiting-list entry. Otherwise a dishonour applies
        /// once now is at or after the start minus CancellationPeriod hours. Example: a start at
        /// 18:00 with a period of 24 means it applies from 18:00 the previous day onward.
        /// </summary>
        internal bool IsDishonourAvailable(Dishonour dishounorRule, DataRow bookingRow)
        {
            DateTime startDateTime = DateTime.MinValue;

            if (dishounorRule == null) return false;
            if (dishounorRule.DisplayType == Dishonour.DishonourDisplayTypes.None) return false;

            try
            {
                // Only InvalidCastException and FormatException are caught; each is logged and
                // treated as no dishonour.
                startDateTime = Convert.ToDateTime(bookingRow["StartDateTime"]);
            }
            catch (InvalidCastException ex)
            {
                AppException.LogError("Error in IsDishonourAvailable", ex);
                return false;
            }
            catch (FormatException ex)
            {
                AppException.LogError("Error in IsDishonourAvailable", ex);
                return false;
            }

            // A null WaitingListInd counts as false; Convert.ToBoolean treats any non-zero number
            // as true.
            bool waitingListInd = bookingRow["WaitingListInd"].IsNotNull() ? Convert.ToBoolean(bookingRow["WaitingListInd"]) : false;
            if (waitingListInd) { return false; }

            // Check if the start date minus the dishonour period are less than today
            return System.DateTime.Now >= startDateTime.AddHours(dishounorRule.CancellationPeriod * -1);
        }

        /// <summary>
        /// Passes the member and activity to the data layer and returns its session list unchanged.
        /// </summary>
        public List<MemberCourseSessions> GetCourseSessionForMember(int memberId, string activityId)
        {
            IBookings bookingData = GetBookingData();
            return bookingData.GetCourseSessionForMember(memberId, activityId);
        }

        /// <summary>
        /// Creates a dishonour record for the booking when dishonourAttached is true, and returns
        /// false only when that data call fails. Returns true with cancellationRefNo 0 when the
        /// booking details are missing or no dishonour is attached. The rule is found from the
        /// activity, start time, member, price level and site. A new cancellation ref is taken from
        /// the NextCancellationRef counter before the record is written, and it is returned only on
        /// success.
        /// </summary>
        internal bool ApplyDishonour(int bookingId, int memberId, string currentSite, string priceLevelId, int pcID, string webUserID, string cancellationComments, bool noChargeInd, bool dishonourAttached, out int cancellationRefNo)
        {
            cancellationRefNo = 0;
            // Uses the injected data layer if there is one, else a new default one; the connection
            // settings are not used here.
            IBookings bookings = BookingsData ?? new Data.Bookings();
            // get the bookings activity id
            string activityId = bookings.GetActivityIDForBookingID(bookingId);

            DataTable dtBookingDetails = bookings.GetBookingDetails(bookingId, memberId);

            SystemConfiguration config = new SystemConfiguration();

            if (dtBookingDetails != null && dtBookingDetails.Rows != null && dtBookingDetails.Rows.Count > 0)
            {
                DataRow booking = dtBookingDetails.Rows[0];

                DateTime startDateTime = dtBookingDetails.Rows[0]["StartDateTime"].ToDateTime();

                // This SP will give us the relevant dishonour rule, if there is one.
                Dishonour rule = new Dishonour();
                Dishonour dishounor = rule.PopulateActivityDishonourSettings(activityId, startDateTime, memberId, priceLevelId, currentSite);

                bool dishonourAvailable = false;
                
                if (dishonourAttached)
                {
                    // If there is a dishonour rule for this activity, make one.
                    dishonourAvailable = IsDishonourAvailable(dishounor, booking);

                    // Check if there is a fee
                    decimal cancellationFee = GetCancellationFee(dishounor);
                    // A fee of zero passes this check, so a rule without products still writes the
                    // record.
                    if (cancellationFee >= 0)
                    {
                        byte chargeInd = 0;
                        // When the rule exists but is not yet applicable, chargeInd becomes 2 and
                        // noChargeInd is forced to true. Otherwise chargeInd stays 0 and
                        // noChargeInd keeps the caller's value.
                        if (!dishonourAvailable && dishounor.DisplayType != Dishonour.DishonourDisplayTypes.None)
                        {
                            chargeInd = 2;
                            noChargeInd = true;
                        }

                        // The counter value is taken even if DishonourBooking then fails.
                        int cancellationId = Convert.ToInt32(config.GetNextItemValue("NextCancellationRef", currentSite, true));
                        int pcId = pcID;
                        if (!bookings.DishonourBooking(dishounor, bookingId, cancellationId, memberId, webUserID, pcId, cancellationComments, noChargeInd, dishonourAvailable, chargeInd))
                        {
                            return false;
                        }
                        else
                        {
                            cancellationRefNo = cancellationId;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns zero when there is no rule or the rule has no products; otherwise it returns the
        /// rule's ChargePrice.
        /// </summary>
        private decimal GetCancellationFee(Dishonour dishounor)
        {
            decimal fee;
            fee = new decimal();
            if (dishounor == null || dishounor.Products == null || dishounor.Products.Count <= 0)
            {
                return fee;
            }
            fee = dishounor.ChargePrice;
            return fee;
        }

        /// <summary>
        /// A positive usedSubRef means Paid. Otherwise the integer is cast to SaleInvoiceStatus.
        /// The cast accepts any integer, and values that name no member fall through the switch in
        /// GetBookingsActions without adding a flag.
        /// </summary>
        private SaleInvoiceStatus GetInvoiceStatus(int usedSubRef, int saleStatus)
        {
            SaleInvoiceStatus status = SaleInvoiceStatus.Unpaid;

            // Check if the sub Ref is not null
            if (usedSubRef > 0)
                return SaleInvoiceStatus.Paid;

            try
            {
                status = (SaleInvoiceStatus)saleStatus;
            }
            catch (InvalidCastException ex)
            {
                AppException.LogError("Error in GetInvoiceStatus", ex);
            }
            catch (FormatException ex)
            {
                AppException.LogError("Error in GetInvoiceStatus", ex);
            }

            return status;
        }

        /// <summary>
        /// Makes one data query per member. A member is marked Booked when a row comes back for the
        /// activity in the time frame, and NotBooked when the table is null or empty. A member id
        /// listed twice makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public Dictionary<int, BookingStatus> GetMemberBookingProvidedActivityAndTimeFrame(List<int> members, DateTime slotStartTime, DateTime slotEndTime, string activityId)
        {
            IBookings bookingData = GetBookingData();
            var results = new Dictionary<int, BookingStatus>();
            foreach (int member in members)
            {
                DataTable memberBooking = bookingData.GetMemberBookingProvidedActivityAndTimeFrame(member, slotStartTime, slotEndTime, activityId);
                if (memberBooking == null || memberBooking.Rows.Count == 0)
                {
                    results.Add(member, BookingStatus.NotBooked);
                }
                else
                {
                    results.Add(member, BookingStatus.Booked);
                }
            }
            return results;
        }

        /// <summary>
        /// Member-facing shortcut. PCID comes from the app config key pcid, with 0 as the default
        /// argument. Validations run, financials and transactions are on, and loyalty points are
        /// removed. The cancellation ref produced by the full overload is discarded.
        /// </summary>
        public bool CancelBooking(int memberId, int bookingId, bool returnUsage, string webUserId, string appId, out ErrorMessage message)
        {
            int pcId = new AppConfigHelper().GetWebConfigValue<int>("pcid", appId, 0);
            int cancellationRefNo;
            return CancelBooking(memberId, bookingId, returnUsage, webUserId, appId, pcId, out message, true, null, null, null, null, true, false, null, false, null, out cancellationRefNo, ApplicationFacingType.MemberFacing);
        }

        /// <summary>
        /// Sets _overrideBookingRestriction from the request and resolves a missing booking id from
        /// the booking ref. It then reads PCID from config for the app and runs the
        /// CancelBookingDetails overload with member-facing defaults. A ref that is not a number
        /// makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public bool CancelBooking(CancelBookingDetail bookingDetail, out ErrorMessage message)
        {
            _overrideBookingRestriction = bookingDetail.OverrideBookingRestriction;

            if (bookingDetail.BookingId == 0 && !string.IsNullOrEmpty(bookingDetail.BookingRef))
            {
                //Need to fetch booking id from booking ref, if booking id is zero, and booking ref is not empty
                Data.Bookings bookingData = new Data.Bookings();
                // Uses a new Data.Bookings directly. One ref can cover several members, so the row
                // for the requesting member is picked. No rows, or no row for that member, gives
                // BookingNotFound.
                List<BasicBookingDetails> bd = bookingData.GetBookingDetailsFromBookingRef(Convert.ToInt32(bookingDetail.BookingRef));
                if (bd.Count == 0)
                {
                    message = new ErrorMessage(CustomErrorMessages.BookingNotFound, bookingDetail.BookingRef, bookingDetail.MemberId);
                    return false;

                }

                BasicBookingDetails memberBooking = bd.Where(d => d.MemberID == bookingDetail.MemberId).FirstOrDefault();
                if (memberBooking == null)
                {
                    message = new ErrorMessage(CustomErrorMessages.BookingNotFound, bookingDetail.BookingRef, bookingDetail.MemberId);
                    return false;
                }

                // Writes the resolved id back into the caller's object.
                bookingDetail.BookingId = memberBooking.BookingID;
            }
            int pcId = new AppConfigHelper().GetWebConfigValue<int>("pcid", bookingDetail.AppId, 0);

            // Passing the ref on lets ViewBookings pick the matching row, and makes the main
            // overload use this ref instead of the row's BookingRef.
            CancelBookingDetails cancellationDetail = new CancelBookingDetails
            {
                MemberId = bookingDetail.MemberId,
                BookingId = bookingDetail.BookingId,
                ReturnUsage = bookingDetail.ReturnUsage,
                WebUserId = bookingDetail.WebUserId,
                AppId = bookingDetail.AppId,
                PcId = pcId,
                UseFinancials = true,
                SiteIdForLogging = null,
                CancellationCutOffPeriod = null,
                RefundId = null,
                BookingIds = null,
                UseTransactions = true,
                OverrideLateCancellation = false,
                CancellationComments = null,
                SkipValidations = false,
                BookingCancelFrom = null,
                FacingType = ApplicationFacingType.MemberFacing,
                BookingRefParam = string.IsNullOrEmpty(bookingDetail.BookingRef) ? (int?)null : Convert.ToInt32(bookingDetail.BookingRef)
            };

            //Cancelling booking
            var result = CancelBooking(cancellationDetail);
            message = result.Message;

            return result.CancelBookingSuccessful;
        }

        /// <summary>
        /// Wraps the full overload in a BookingCancelled. The message parameter is not out, so
        /// whatever the caller passes is overwritten locally, and the outcome is returned in
        /// ErrMessage instead.
        /// </summary>
        public BookingCancelled CancelBooking(int memberId, int bookingId, bool returnUsage, string webUserId, string appId,
            int pcId, ErrorMessage message, bool useFinancials = true, string siteIdForLogging = null, int? cancellationCutOffPeriod = null,
            int? refundId = null, string bookingIds = null, bool useTransactions = true, bool overrideLateCancellation = false,
            string cancellationComments = null, bool skipValidations = false, DateTime? bookingCancelFrom = null, ApplicationFacingType facingType = ApplicationFacingType.MemberFacing, bool returnPastBookings = false, int? bookingRef = null, bool removeLoyaltyPoints = true)
        {
            int cancellationRefNo;
            bool retVal = CancelBooking(memberId, bookingId, returnUsage, webUserId, appId,
                pcId, out message, useFinancials, siteIdForLogging, cancellationCutOffPeriod,
                refundId, bookingIds, useTransactions, overrideLateCancellation,
                cancellationComments, skipValidations, bookingCancelFrom, out cancellationRefNo, facingType, returnPastBookings, bookingRef, removeLoyaltyPoints);

            BookingCancelled bookingCancelled = new BookingCancelled
            {
                SuccessfullyCancelled = retVal,
                CancellationRefNo = cancellationRefNo,
                ErrMessage = message

            };
            return bookingCancelled;
        }

        /// <summary>
        /// Moves an activity booking to another activity
        /// </summary>
        /// <param name="moveBooking">Move booking details</param>
        /// <returns>Booking Cancelled ,if booking is succefully dsplace</returns>        
        public BookingCancelled MoveActivityBooking(MoveBooking moveBooking, ApplicationFacingType facingType, bool returnPastBookings)
        {
            // Loads the target activity. When it allows more than one bookee, every member booked
            // on the source booking is moved together; otherwise MoveActivityBookingNormal moves
            // the single booking. Members are ordered by SalesInvoiceId, ascending when
            // PaymentTypeInd is 1 and descending otherwise, and that order fixes the order of all
            // per-member lists sent to the data layer. The first failed prerequisite returns a
            // result holding only that error, and a null data response returns null.
            var toActivity = new HelperClasses.ActivityDetails(moveBooking.MoveToBooking.ActivityId);
            toActivity.PopulateActivityDetails();

            // These are parallel lists: entry i of each one refers to the same booked member.
            var CancelBookingResult = new List<BookingCancelled>();
            var dtBookingResult = new List<DataRow>();
            var moveActivityResponse = new MoveBookingResponse();

            var cancellationMessages = new List<ErrorMessage>();
            var cancellationRefNoList = new List<int>();

            var moveBookings = new List<MoveBooking>();
            var listIsMemberAlreadyCancelled = new List<bool>();
            var listOfNonMemberInfo = new List<NonMemberInfo>();
            var listOfAddToBasket = new List<bool>();
            var memberId = moveBooking.MoveFromBooking.MemberId;
            var bookingRef = moveBooking.MoveFromBooking.BookingRef;            
            if (toActivity.MaxBookees > 1) 
            {
                //Assuming booking rows for the activity is more that 1
                var bookingData = GetBookingData();
                var fromBooking = moveBooking.MoveFromBooking;
                var bookedMembers = bookingData.GetBookedMembers(fromBooking.BookingId);
                if (toActivity.PaymentTypeInd == 1) //Payment type - Pay Now
                {
                    bookedMembers = bookedMembers.OrderBy(s => s.SalesInvoiceId).ToList();
                }
                else // Pay Later
                {
                    bookedMembers = bookedMembers.OrderByDescending(s => s.SalesInvoiceId).ToList();
                }

                if (bookedMembers != null && bookedMembers.Count > 0)
                {
                    // Stops at the first member whose prerequisites fail. The rows of earlier
                    // members stay collected, but nothing is moved.
                    ApplyCancelBookingPrerequistiesOnListOfMembers(fromBooking, bookedMembers, facingType, returnPastBookings, cancellationRefNoList, cancellationMessages, CancelBookingResult, dtBookingResult);
                    if (CancelBookingResult.Count > 0)
                    {
                        return CancelBookingResult[0];
                    }

                    CreateParamsForMoveBooking(moveBooking, toActivity, bookedMembers, moveBookings, listIsMemberAlreadyCancelled, listOfNonMemberInfo, listOfAddToBasket, memberId, bookingRef);

                    MoveBookingResponse result = bookingData.MoveActivityBookingForActivitiesMaxBookeesGreaterThanOne(moveBookings, dtBookingResult, listIsMemberAlreadyCancelled, listOfNonMemberInfo, listOfAddToBasket);
                    if (result == null)
                    {
                        return null;
                    }
                    else
                    {
                        moveActivityResponse = result;
                    }

                }
                // The returned ref and message are those of the first booked member in the chosen
                // order.
                var moveActivityBookingResult = new BookingCancelled()
                {
                    SuccessfullyCancelled = moveActivityResponse.IsBookingCancelled,
                    CancellationRefNo = cancellationRefNoList[0],
                    NewBoookingId = moveActivityResponse.NewBookingId,
                    ErrMessage = cancellationMessages[0]
                };

                return moveActivityBookingResult;                
            }
            else
            {
                return MoveActivityBookingNormal(moveBooking, facingType, returnPastBookings);
            }
        }
        
        /// <summary>
        /// Builds one MoveBooking per booked member from copies of the request's from and to parts,
        /// so the shared request is not changed. Each member adds one entry to every parallel list.
        /// Member id 0 entries get NonMemberInfo from the booked row, while members get null. Only
        /// the entry whose member id and booking ref both match the initiator is marked for the
        /// basket.
        /// </summary>
        private void CreateParamsForMoveBooking(MoveBooking moveBooking, ActivityDetails activityDetails, List<BookedMember> bookedMembers, List<MoveBooking> moveBookings, List<bool> listOfIsMemberAlreadyCancelled, List<NonMemberInfo> listOfNonMemberInfo, List<bool> listOfAddToBasket, int initiatorMemberId, string initiatorBookingRef)
        {
            for (int i = 0; i < bookedMembers.Count; i++)
            {               
                bool isMemberAlreadyCancelled = false;
                MoveBooking detailPerBooking = new MoveBooking();          
                
                detailPerBooking.MoveFromBooking = moveBooking.MoveFromBooking.CreateCopy();
                detailPerBooking.MoveToBooking = moveBooking.MoveToBooking.CreateCopy();
                detailPerBooking.FacingType = moveBooking.FacingType;
                
                detailPerBooking.MoveFromBooking.MemberId = bookedMembers[i].ID;
                detailPerBooking.MoveFromBooking.BookingRef = Convert.ToString(bookedMembers[i].BookingRef);

                detailPerBooking.MoveToBooking.MemberId = bookedMembers[i].ID;
                               
                // For pay-later targets (PaymentTypeInd 0), the member is flagged as already
                // cancelled when SalesInvoiceId has a value of zero or less. A null id leaves the
                // flag false.
                if (activityDetails.PaymentTypeInd == 0)//For Pay Later
                {
                    
                    if (bookedMembers[i].SalesInvoiceId != null && (bookedMembers[i].SalesInvoiceId == null || bookedMembers[i].SalesInvoiceId <= 0))
                    {
                        isMemberAlreadyCancelled = true;
                    }
                }
                
                NonMemberInfo nonMemberInfo = null;
                if (detailPerBooking.MoveFromBooking.MemberId == 0)
                {
                    nonMemberInfo = new NonMemberInfo
                    {
                        NonMemberFirstName = (!string.IsNullOrEmpty(bookedMembers[i].FirstNames) ? bookedMembers[i].FirstNames : string.Empty),
                        NonMemberLastName = bookedMembers[i].LastName,
                        NonMemberPriceLevel = bookedMembers[i].NonMemberPriceLevelId,
                    };
                }

                moveBookings.Add(detailPerBooking);
                listOfIsMemberAlreadyCancelled.Add(isMemberAlreadyCancelled);
                listOfNonMemberInfo.Add(nonMemberInfo);                
                // The initiator's ref is a string, so the member's ref is compared by its text,
                // for example 123 against "123".
                if(initiatorMemberId == bookedMembers[i].ID && initiatorBookingRef == bookedMembers[i].BookingRef.ToString())
                {
                    listOfAddToBasket.Add(true);
                }
                else
                {
                    listOfAddToBasket.Add(false);
                }
            }
        }

        /// <summary>
        /// Runs ApplyCancelBookingPrerequisites for each booked member on the source booking.
        /// Validations are skipped for a member when the request says so or when its SalesStatusInd
        /// equals 2. Each member's cancellation ref and message are appended before the result is
        /// checked. On the first failure an error-only BookingCancelled is added and the loop
        /// stops, so the lists can be shorter than the member list.
        /// </summary>
        private void ApplyCancelBookingPrerequistiesOnListOfMembers(CancelBookingRequest fromBooking, List<BookedMember> bookedMembers, ApplicationFacingType facingType, bool returnPastBookings, List<int> listOfCancellationRefNo, List<ErrorMessage> listOfErrorMessage, List<BookingCancelled> listOfBookingCancelledError, List<DataRow> listOfDataBookings)
        {
            foreach (var bookedMember in bookedMembers)
            {
                int cancellationRefNo;
                ErrorMessage errorMessage;

                bool skipValidations = fromBooking.SkipValidations;
                
                if (bookedMember.SalesStatusInd != null && bookedMember.SalesStatusInd == 2)
                {
                    skipValidations = true;
                }

                bool applyCancelPrerequisitie = ApplyCancelBookingPrerequisites(bookedMember.ID, fromBooking.BookingId, true, fromBooking.UserId, fromBooking.AppId, fromBooking.PcId, out errorMessage, false, fromBooking.SiteId, null, null, fromBooking.BookingIds, false, fromBooking.OverrideLateCancellation, fromBooking.CancellationComments, skipValidations, fromBooking.BookingCancelFrom, out cancellationRefNo, facingType, returnPastBookings);
                BookingCancelled res = null;
                listOfCancellationRefNo.Add(cancellationRefNo);
                listOfErrorMessage.Add(errorMessage);

                if (applyCancelPrerequisitie == false)
                {
                    res = new BookingCancelled {                        
                        ErrMessage = errorMessage
                    };
                    listOfBookingCancelledError.Add(res);
                    break;
                }
                // This must be read now, because the next member's prerequisite call replaces
                // _bookingPrerequisite.
                listOfDataBookings.Add(_bookingPrerequisite.DataBookings);
            }
        }

        /// <summary>
        /// Moves a single booking. It validates the booking as a cancellation, skipping validations
        /// when StatusInd equals 2, and takes the row saved by the prerequisite step. When the
        /// member id is 0 it supplies NonMemberInfo from the first booked member, then asks the
        /// data layer to move the booking. Returns an error-only result when the prerequisites
        /// fail, and null when the data layer returns null.
        /// </summary>
        private BookingCancelled MoveActivityBookingNormal(MoveBooking moveBooking, ApplicationFacingType facingType, bool returnPastBookings)
        {            
            int cancellationRefNo;
            ErrorMessage errorMessage;            

            var bookingData = GetBookingData();
            var fromBooking = moveBooking.MoveFromBooking;                        

            bool skipValidations = fromBooking.SkipValidations;

            if (fromBooking.StatusInd == 2)
            {
                skipValidations = true;
            }

            bool applyCancelPrerequisitie = ApplyCancelBookingPrerequisites(fromBooking.MemberId, fromBooking.BookingId, true, fromBooking.UserId, fromBooking.AppId, fromBooking.PcId, out errorMessage, false, fromBooking.SiteId, null, null, fromBooking.BookingIds, false, fromBooking.OverrideLateCancellation, fromBooking.CancellationComments, skipValidations, fromBooking.BookingCancelFrom, out cancellationRefNo, facingType, returnPastBookings);

            BookingCancelled result = null;

            if (!applyCancelPrerequisitie)
            {                                
                result = new BookingCancelled
                {                     
                    ErrMessage = errorMessage
                };               
                return result;
            }

            // This is valid only because the prerequisite call above has just succeeded on this
            // instance.
            DataRow dtBookings = _bookingPrerequisite.DataBookings;                       

            var bookedMembers = bookingData.GetBookedMembers(fromBooking.BookingId);

            NonMemberInfo nonMemberInfo = null;

            if (fromBooking.MemberId == 0 && bookedMembers != null && bookedMembers.Count > 0)
            {                
                nonMemberInfo = new NonMemberInfo();
                nonMemberInfo.NonMemberFirstName = (!string.IsNullOrEmpty(bookedMembers.FirstOrDefault().FirstNames) ? bookedMembers.FirstOrDefault().FirstNames : string.Empty);
                nonMemberInfo.NonMemberLastName = bookedMembers.FirstOrDefault().LastName;
                nonMemberInfo.NonMemberPriceLevel = bookedMembers.FirstOrDefault().NonMemberPriceLevelId;                
            }

            MoveBookingResponse response = bookingData.MoveActivityBooking(moveBooking, dtBookings, nonMemberInfo);

            if (response == null)
            {
                return null;
            }

            result = new BookingCancelled()
            {
                SuccessfullyCancelled = response.IsBookingCancelled,
                CancellationRefNo = cancellationRefNo,
                NewBoookingId = response.NewBookingId,
                ErrMessage = errorMessage
            };

            return result;
        }

        /// <summary>
        /// Course-transfer version of ApplyCancelBookingPrerequisites. It reads its inputs from the
        /// request and writes Message and CancellationRefNo back into it. It always records the
        /// booking type as Courses, whatever the row's Type column holds. On success,
        /// request.Message stays as the fresh empty ErrorMessage.
        /// </summary>
        private bool ApplyCourseTransferCancelBookingPrerequisites(ApplyCourseTransferCancelBookingPrerequisitesRequest request)
        {
            request.CancellationRefNo = 0;
            request.Message = new ErrorMessage();

            DataRow dtBookings = ViewBookings(request.BookingId, request.MemberId, false, request.AppId, request.ReturnPastBookings, request.BookingRef);

            if (dtBookings == null)
            {
                request.Message = new ErrorMessage(CustomErrorMessages.BookingNotFound, request.BookingId, request.MemberId);
                return false;
            }


            if (!request.SkipValidations)
            {
                ErrorMessage message;
                if (!ValidateBookingCancellation(dtBookings, request.BookingId, request.MemberId, out message, request.CancellationCutOffPeriod, request.FacingType))
                {
                    request.Message = message;
                    return false;
                }
            }

            ActivityType bookingType = ActivityType.Courses;
            _bookingPrerequisite = new BookingPrerequisite { BookingType = bookingType, DataBookings = dtBookings };

            return true;
        }


        /// <summary>
        /// Loads the booking row, matching bookingRef when one is given, and runs
        /// ValidateBookingCancellation unless skipValidations is set. On success it stores the row
        /// and its activity type in _bookingPrerequisite. cancellationRefNo is always set to 0
        /// here. message starts as an empty ErrorMessage; it becomes null after a successful
        /// validation and stays empty when validation is skipped.
        /// </summary>
        private bool ApplyCancelBookingPrerequisites(int memberId, int bookingId, bool returnUsage, string webUserId, string appId, int pcId, out ErrorMessage message, bool useFinancials, string siteIdForLogging, int? cancellationCutOffPeriod, int? refundId, string bookingIds, bool useTransactions, bool overrideLateCancellation, string cancellationComments, bool skipValidations, DateTime? bookingCancelFrom, out int cancellationRefNo, ApplicationFacingType facingType, bool returnPastBookings, int? bookingRef = null)
        {
            cancellationRefNo = 0;
            message = new ErrorMessage();

            DataRow dtBookings = ViewBookings(bookingId, memberId, false, appId, returnPastBookings, bookingRef);

            if (dtBookings == null)
            {
                message = new ErrorMessage(CustomErrorMessages.BookingNotFound, bookingId, memberId);
                return false;
            }


            if (!skipValidations)
            {
                if (!ValidateBookingCancellation(dtBookings, bookingId, memberId, out message, cancellationCutOffPeriod, facingType))
                {
                    return false;
                }
            }

            // The Type column is converted to ActivityType, then replaced by Courses when
            // CourseInd reads as the text "1".
            ActivityType bookingType = dtBookings["Type"].ToEnum<ActivityType>();
            bool isCourse = dtBookings["CourseInd"].ToString() == "1";
            if (isCourse)
                bookingType = ActivityType.Courses;

            _bookingPrerequisite = new BookingPrerequisite { BookingType = bookingType, DataBookings = dtBookings };

            return true;

        }


        /// <summary>
        /// Full cancellation. The steps are: prerequisites, reading the stored row, the
        /// loyalty-point decision, the site check, dishonour, then a cancel call chosen by activity
        /// type. On failure an applied dishonour is reverted; on success loyalty points are removed
        /// when requested. message carries the failure reason. cancellationRefNo is the dishonour
        /// ref, or 0 when none was created or it was reverted.
        /// </summary>
        public bool CancelBooking(int memberId, int bookingId, bool returnUsage, string webUserId, string appId, int pcId, out ErrorMessage message, bool useFinancials, string siteIdForLogging, int? cancellationCutOffPeriod, int? refundId, string bookingIds, bool useTransactions, bool overrideLateCancellation, string cancellationComments, bool skipValidations, DateTime? bookingCancelFrom, out int cancellationRefNo, ApplicationFacingType facingType, bool returnPastBookings = false, int? bookingRefParam = null, bool removeLoyaltyPoints = true)
        {
            cancellationRefNo = 0;
            IBookings bookingData = GetBookingData();
            int bookingRef = 0;

            bool isValidationSuccessful = ApplyCancelBookingPrerequisites(memberId, bookingId, returnUsage, webUserId, appId, pcId, out message, useFinancials, siteIdForLogging, cancellationCutOffPeriod, refundId, bookingIds, useTransactions, overrideLateCancellation, cancellationComments, skipValidations, bookingCancelFrom, out cancellationRefNo, facingType, returnPastBookings, bookingRefParam);

            if (!isValidationSuccessful)
            {
                // A failure without a coded message (null, or Code 0) gets a generic text, so
                // callers always receive a reason.
                if (message == null || message.Code == 0)
                {
                    message = new ErrorMessage { Message = "Booking pre-requisites not met" };
                }
                return false;
            }

            // This was set by the prerequisite call that has just succeeded on this instance.
            DataRow dtBookings = _bookingPrerequisite.DataBookings;

            // An explicit ref takes precedence over the row's BookingRef.
            bookingRef = bookingRefParam == null ? dtBookings["BookingRef"].ToInt() : (int)bookingRefParam;

            ActivityType bookingType = dtBookings["Type"].ToEnum<ActivityType>();
            int saleId = dtBookings["SalesInvoiceID"].ToInt();
            string siteId = dtBookings["SiteId"].IsNotNull() ? Convert.ToString(dtBookings["SiteId"]) : string.Empty;
            string priceLevelId = dtBookings["PriceLevelId"].IsNotNull() ? Convert.ToString(dtBookings["PriceLevelId"]) : string.Empty;
            // DBNull turns into an empty string, so a null or blank DishonourRuleID means there is
            // no rule.
            bool dishonourRuleExists = dtBookings["DishonourRuleID"].ToString().Trim() != "";
            // Convert.ToByte throws on DBNull, so these indicator columns must hold values.
            byte chargeProductsOnceInd = Convert.ToByte(dtBookings["ChargeProductsOnceInd"]);
            byte produceOneInvoiceInd = Convert.ToByte(dtBookings["ProduceOneInvoiceInd"]);
            string activityId = Convert.ToString(dtBookings["ActivityId"]);
            bool isCourse = dtBookings["CourseInd"].ToString() == "1";
            int waitingListInd = dtBookings["WaitingListInd"].ToInt();

            // Example: with removeLoyaltyPoints false and a sale invoice totalling 0 that awarded
            // 50 points, removal is switched on for exactly 50 points. With a non-zero total and
            // false, no points are removed. The invoice is loaded in every case.
            int? loyaltyPointsAwarded = null;
            {
                var invoice = new SaleInvoice(saleId);

                if (invoice.Total == 0.0M && !removeLoyaltyPoints)
                {
                    removeLoyaltyPoints = true;
                    loyaltyPointsAwarded = invoice.LoyaltyPoints;
                }
            }

            if (isCourse)
                bookingType = ActivityType.Courses;

            // Checked before the dishonour step, so no cancellation ref is taken for a booking
            // without a site.
            if (string.IsNullOrEmpty(siteId))
            {
                message = new ErrorMessage(CustomErrorMessages.SiteNotFound);
                return false;
            }

            // overrideLateCancellation is passed as ApplyDishonour's noChargeInd. The out value
            // replaces the 0 set by the prerequisites.
            if (!ApplyDishonour(bookingId, memberId, siteId, priceLevelId, pcId, webUserId, cancellationComments, overrideLateCancellation, dishonourRuleExists, out cancellationRefNo))
            {
                message = new ErrorMessage(CustomErrorMessages.CouldNotDishonour);
                return false;
            }

            // Logging falls back to the booking's own site.
            if (string.IsNullOrEmpty(siteIdForLogging))
            {
                siteIdForLogging = siteId;
            }

            // get ready for execution
            bool retVal = false;
            switch (bookingType)
            {
                case ActivityType.Activities:
                    // The data layer returns a count; only a positive value means success.
                    if (bookingData.CancelActivityBooking(bookingRef, pcId, bookingId, saleId, returnUsage, webUserId, useFinancials, siteIdForLogging, refundId, moveBooking: false) > 0)
                    {
                        retVal = true;
                    }
                    else
                    {
                        message = new ErrorMessage(CustomErrorMessages.CancelActivityFailed);
                        retVal = false;
                    }
                    break;
                case ActivityType.Classes:
                    // Class cancellations carry the same values in a request object, and success
                    // again means a positive count.
                    CancelClassBookingRequest classBooking = new CancelClassBookingRequest(bookingRef, pcId, bookingId, saleId, returnUsage, webUserId, useFinancials, siteIdForLogging, refundId);
                    if (bookingData.CancelClassBooking(classBooking) > 0)
                    {
                        retVal = true;
                    }
                    else
                    {
                        message = new ErrorMessage(CustomErrorMessages.CancelClassFailed);
                        retVal = false;
                    }
                    break;
                case ActivityType.Courses:

                    // Loads the member's sales invoices for the booking ref. With none, and a
                    // waiting-list row, the member is only taken off the waiting list. Otherwise
                    // the invoices are adjusted and the course booking is cancelled.
                    var invoices = new SaleInvoices(bookingRef, memberId, Constants.SaleInvoice.TypeInd.SalesInvoice);


                    if (invoices.Count == 0 && waitingListInd == 1)
                    {
                        var activityDetails = new HelperClasses.BookingDetails(true);

                        IActivityData activityData = activityDetails.GetActivityData();

                        var courseList = activityData.GetAllCourseSessions(activityId).ToList();
                        // Keeps the sessions starting on or after bookingCancelFrom. When
                        // bookingCancelFrom is null, every lifted comparison is false, so the list
                        // is empty, no waiting-list removal happens and retVal stays false.
                        var reducedList = courseList.Where(e => e.StartDateTime >= bookingCancelFrom).ToList();

                        if (reducedList != null && reducedList.Count > 0)
                        {
                            // canceling bookings from an earlier course. Probably deferrals - remove position from our waiting list table
                            retVal = bookingData.CancelWaitingList(bookingRef, memberId) > 0;
                        }

                        // Writes one event log entry per remaining session. A single failed write
                        // turns the result into a failure and stops the loop.
                        if (retVal)
                        {
                            EventLog eventLog = new EventLog();
                            foreach (var item in reducedList)
                            {
                                // The comment text is the ref, the activity id and the session
                                // start in dd/MM/yyyy HH:mm:ss, separated by spaces.
                                string comments = string.Format("{0} {1} {2}", bookingRef.ToString(), activityId, item.StartDateTime.ToString("dd/MM/yyyy HH:mm:ss"));
                                const int operatorEventTypeID = (int)Constants.SystemDefines.OperatorEventType.BookingWaitingListRemove;
                                if (!eventLog.WriteEventLog(siteIdForLogging, operatorEventTypeID, webUserId, pcId, memberId, item.Id, comments, string.Empty, string.Empty, string.Empty, string.Empty))
                                {
                                    retVal = false;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // get all the attached sales
                        // remove any void transactions, we dont have to worry about them, they havent been taken yet.
                        // If it's a credit note we don't care about it here, it's a control not a transaction. It will be cancelled when running the CreditNote spSV_CreditInvoice
                        invoices.RemoveVoidAndCreditSales();


                        // The invoices.First() call just below throws InvalidOperationException
                        // when no invoice survives RemoveVoidAndCreditSales, so at least one real
                        // sale invoice is needed on this path.
                        bool dueFromZeroDays = false;
                        // check the zero days thing. dont forget if its a free invoice it should be zero days.
                        // if the invoice payment status is not paid or its less than 0 we add a z to it, 
                        // if it is paid and its total is greater than 0 it get greyed out on the ui. 
                        var firstInvoice = invoices.First();
                        // Zero-days handling applies only without financials. Either every invoice
                        // is unpaid, or the first invoice is paid with a zero total; in both cases
                        // the first invoice must also be raised today or later. Example: all
                        // unpaid and raised today gives true, while raised yesterday gives false.
                        if (!useFinancials)
                        {
                            if (!invoices.Any(e => e.StatusInd != Constants.SaleInvoice.StatusInd.Unpaid))
                            {
                                // there is not a paid transaction add
                                if (firstInvoice.RaisedDate.Date >= DateTime.Today)
                                {
                                    dueFromZeroDays = true;
                                }
                            }
                            else if (firstInvoice.StatusInd == Constants.SaleInvoice.StatusInd.Paid && firstInvoice.Total == 0.0M)
                            {
                                if (firstInvoice.RaisedDate.Date >= DateTime.Today)
                                {
                                    dueFromZeroDays = true;
                                }
                            }
                        }


                        // If it's a credit note we don't care about it here, it's a control not a transaction. It will be cancelled when running the CreditNote spSV_CreditInvoice
                        // if we are using transactions lets update the due date however.
                        if (!dueFromZeroDays & useTransactions)
                        {
                            // Runs unless zero-days applies or transactions are off. The
                            // cancel-from date below can then set another due date on top of this
                            // one.
                            invoices.DueFrom(DateTime.Today);
                        }

                        // Reduced to midnight so that only the date reaches DueFrom and the data
                        // layer.
                        if (bookingCancelFrom != null)
                            bookingCancelFrom = new DateTime(bookingCancelFrom.Value.Year, bookingCancelFrom.Value.Month, bookingCancelFrom.Value.Day);

                        if (produceOneInvoiceInd == 0)
                        {
                            if (bookingCancelFrom != null)
                            {
                                // Runs only when ProduceOneInvoiceInd is 0. It comes after the
                                // call with today's date, so this date is applied last.
                                invoices.DueFrom(Convert.ToDateTime(bookingCancelFrom));
                            }
                        }

                        // The transactional path sends only the invoice ids and core identifiers.
                        // The transaction-less path also sends the refund, booking ids, zero-days
                        // flag, cancel-from date, invoice indicators and the first invoice's
                        // status.
                        if (useTransactions)
                        {

                            retVal = bookingData.CancelCourseBooking(bookingRef, memberId, bookingId, returnUsage, invoices.Select(invoice => invoice.ID).ToList(), pcId, webUserId, useFinancials, siteIdForLogging);
                        }
                        else
                        {
                            //Only to be used for removal of course paid for with a previous course, 
                            retVal = bookingData.CancelCourseBookingTransactionLess(bookingRef, memberId, bookingId, returnUsage, invoices.Select(invoice => invoice.ID).ToList(), pcId, webUserId, useFinancials, siteIdForLogging, refundId, bookingIds, dueFromZeroDays, activityId, bookingCancelFrom, chargeProductsOnceInd, produceOneInvoiceInd, firstInvoice.StatusInd, 0, null);
                        }
                    }

                    if (!retVal)
                    {
                        message = new ErrorMessage(CustomErrorMessages.CancelCourseFailed);
                    }

                    break;

                default:
                    // Any other activity type stops the cancellation with an exception that names
                    // the type.
                    throw new Exception("Unknown Booking Type " + bookingType);
            }

            if (!retVal)
            {
                // cancellationRefNo is reset to 0 only when the revert succeeds, so a failed
                // revert leaves the ref visible to the caller.
                if (cancellationRefNo > 0)
                {
                    //revert dishonour.
                    if (RevertDishonour(cancellationRefNo))
                    {
                        //set to zero.
                        cancellationRefNo = 0;
                    }
                }
            }
            else
            {
                // Loyalty removal runs only after a successful cancel. It uses the explicit point
                // count when the zero-total rule set one.
                if (removeLoyaltyPoints)
                {
                    RemoveLoyaltyPoints(memberId, bookingId, webUserId, pcId, saleId, siteId, loyaltyPointsAwarded);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads the member's balance first, then removes the invoice's points through
        /// LoyaltyPointHelper: all of them, or exactly awardedLoyaltyPoints when that is given. An
        /// operator event is logged when the helper reports a count. Example: a balance of 30 with
        /// 50 points removed logs "Attempted to remove 50 points ... actually removed 30", with 80
        /// as the value argument and the helper's event id.
        /// </summary>
        private void RemoveLoyaltyPoints(int memberId, int bookingId, string webUserId, int pcId, int saleInvoiceId, string siteId, int? awardedLoyaltyPoints )
        {
            var memberCurrentPoints = new Member(memberId).LoyaltyPoints;

            var loyalty = new HelperClasses.LoyaltyPointHelper();
            var loyaltyEventID = 0;

            var loyaltyPointsRemoved = awardedLoyaltyPoints.HasValue
                ? loyalty.RemoveMemberLoyaltyPoints(saleInvoiceId, memberId, siteId, out loyaltyEventID, loyaltyPointsToRemove: awardedLoyaltyPoints)
                : loyalty.RemoveMemberLoyaltyPoints(saleInvoiceId, memberId, siteId, out loyaltyEventID);

            if (loyaltyPointsRemoved.HasValue)
            {
                // Takes the smaller of the balance and the removal count, for example min(30, 50)
                // = 30.
                int removedPoints = memberCurrentPoints < loyaltyPointsRemoved.Value ? memberCurrentPoints : loyaltyPointsRemoved.Value;
                var comments = "Attempted to remove " + loyaltyPointsRemoved.Value + " points from sales invoice " + saleInvoiceId + " actually removed " + removedPoints;

                new EventLog().WriteEventLog(siteId, Convert.ToInt32(SystemDefines.OperatorEventType.LoyaltyPointAwarded), webUserId, pcId, memberId, bookingId, comments, "Payment", "Loyalty Points", (removedPoints + loyaltyPointsRemoved.Value).ToString(), loyaltyEventID.ToString());
            }
        }

        /// <summary>
        /// Returns the data layer's result. CancelBooking and CancelTransferredCourseBooking clear
        /// their ref only when this is true.
        /// </summary>
        public bool RevertDishonour(int cancellationRefNo)
        {
            IBookings bookingData = GetBookingData();
            return bookingData.RevertDishonourBooking(cancellationRefNo);
        }

        /// <summary>
        /// Get Booking cancellation details for cancellation reference number
        /// </summary>
        /// <param name="cancellationId"></param>
        /// <returns>Booking Cancellation details for cancellation ref no</returns>
        public BookingCancelled GetBookingCancellationDetial(int cancellationId)
        {
            // Fills the result from the first row. When no row exists, it returns an error whose
            // message reads "Cancellation reference not found", with SuccessfullyCancelled false
            // and the requested id echoed back. On success, SuccessfullyCancelled keeps its
            // default.
            IBookings bookingData = BookingsData ?? new Data.Bookings();
            DataTable dtBookings = bookingData.GetBookingCancellationDetial(cancellationId);
            BookingCancelled cancellationDetials = new BookingCancelled();

            if (dtBookings != null && dtBookings.Rows.Count > 0)
            {
                cancellationDetials.CancellationRefNo = Convert.ToInt32(dtBookings.Rows[0]["CancellationRefNo"]);
                cancellationDetials.MemberId = Convert.ToInt32(dtBookings.Rows[0]["MemberID"]);
                cancellationDetials.MemberName = dtBookings.Rows[0]["MemberName"].ToString();
                cancellationDetials.CancelDateTime = Convert.ToDateTime(dtBookings.Rows[0]["CancelDateTime"]);
                cancellationDetials.Activity = dtBookings.Rows[0]["ActivityDesc"].ToString();
                cancellationDetials.Location = dtBookings.Rows[0]["location"].ToString();
                cancellationDetials.SiteName = dtBookings.Rows[0]["SiteName"].ToString();
                cancellationDetials.CancellationComments = dtBookings.Rows[0]["CancelComments"].ToString();
            }
            else
            {
                ErrorMessage errorMessage = new ErrorMessage(CustomErrorMessages.CustomErrorMessage, cancellationId);
                errorMessage.Message = "Cancellation reference not found";
                cancellationDetials.ErrMessage = errorMessage;
                cancellationDetials.SuccessfullyCancelled = false;
                cancellationDetials.CancellationRefNo = cancellationId;
            }

            return cancellationDetials;
        }

        /// <summary>
        /// True only when the client asks for it and the app's ReturnUsageOnCancel setting is
        /// non-zero, with 0 as the default argument. Example: a client value of true with a setting
        /// of 0 gives false.
        /// </summary>
        public bool GetReturnUsageOnCancelSetting(bool returnUsageFromClient, string appId)
        {
            int returnUsageOnCancel = new AppConfigHelper().GetWebConfigValue<int>("ReturnUsageOnCancel", appId, 0);

            bool returnValue = returnUsageFromClient && Convert.ToBoolean(returnUsageOnCancel);
            return returnValue;
        }

        /// <summary>
        /// Cancels directly by activity type, without validation, dishonour, waiting-list or
        /// loyalty handling. An empty userId is replaced by a fixed default string. Course invoices
        /// are narrowed by DueAfter with today's date before the cancel. Types other than the three
        /// listed return false.
        /// </summary>
        public bool CancelBooking(ActivityType bookingType, int bookingRef, int memberId, int pcId, int bookingId, int saleId, bool returnUsage, string userId = null, bool useFinancials = true, string siteIdForLogging = null)
        {
            IBookings bookingData = BookingsData ?? new Data.Bookings();
            bool result = false;
            int val = 0;
            string userIdDef = "11000";

            if (string.IsNullOrEmpty(userId))
            {
                userId = userIdDef;
            }

            switch (bookingType)
            {
                case ActivityType.Activities:
                    val = bookingData.CancelActivityBooking(bookingRef, pcId, bookingId, saleId, returnUsage, userId, useFinancials, siteIdForLogging, moveBooking: false);
                    result = (val > 0) ? true : false;
                    break;
                case ActivityType.Classes:
                    CancelClassBookingRequest request = new CancelClassBookingRequest(bookingRef, pcId, bookingId, saleId, returnUsage, userId, useFinancials, siteIdForLogging);
                    val = bookingData.CancelClassBooking(request);
                    result = (val > 0) ? true : false;
                    break;
                case ActivityType.Courses:
                    SaleInvoices invoices = new SaleInvoices(bookingRef, memberId, Constants.SaleInvoice.TypeInd.SalesInvoice);
                    invoices.DueAfter(DateTime.Now.Date);
                    result = bookingData.CancelCourseBooking(bookingRef, memberId, bookingId, returnUsage, invoices.Select(invoice => invoice.ID).ToList(), pcId, userId, useFinancials, siteIdForLogging);
                    break;
            }
            return result;
        }

        /// <summary>
        ///  Get the Booking Price for the activityId with some validations
        ///  call it before create booking
        /// </summary>
        /// <param name="activiytId">Unique key of Activity</param>
        /// <param name="choosenBookDateTime">Booking date</param>
        /// <param name="memberID">Member Id</param>
        /// <returns>Return Booking Price</returns>
        public decimal? RetrieveBookingPrice(string activiytId, DateTime choosenBookDateTime, int memberId)
        {
            // Loads the activity and its products for the chosen time, and returns the price from
            // the private overload while discarding the error flags. Errors are logged and
            // rethrown.
            decimal? bookingPrice = null;
            try
            {
                Activity activity = GetActivityInfo(activiytId);
                if (activity != null)
                {
                    List<ActivityProduct> activityProducts = GetActivityProductsForBooking(activity.ID, choosenBookDateTime);
                    BookingErrorType errorType = BookingErrorType.NotSet;
                    bookingPrice = RetrieveBookingPrice(activity, activityProducts, choosenBookDateTime, memberId, ref errorType, null);
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in RetrieveBookingPrice (1)", ex);
                throw ex;
            }

            return bookingPrice;
        }

        /// <summary>
        ///  Get the Booking Price for the activityId with some validations
        ///  call it before create booking
        /// </summary>
        /// <param name="activiytId">Unique key of Activity</param>
        /// <param name="choosenBookDateTime">Booking date</param>
        /// <param name="memberID">Member Id</param>
        /// <param name="productIdsFromGroup">Specific Products which need to retrieve price</param>
        /// <returns>Booking Error infomation, price and more</returns>
        public BookingPriceInfo RetrieveBookingPriceInfoForProduct(string activiytId, DateTime choosenBookDateTime, int memberId, string[] productIdsFromGroup)
        {
            // Works like RetrieveBookingPrice, but also returns the activity type, a readable
            // message built from the error flags, and whether the activity is a party booking.
            // productIdsFromGroup chooses which grouped products are priced.
            BookingPriceInfo bookingPriceInfo = new BookingPriceInfo();
            try
            {
                Activity activity = GetActivityInfo(activiytId);
                if (activity != null)
                {
                    List<ActivityProduct> activityProducts = GetActivityProductsForBooking(activity.ID, choosenBookDateTime);
                    BookingErrorType errorType = BookingErrorType.NotSet;
                    bookingPriceInfo.Price = RetrieveBookingPrice(activity, activityProducts, choosenBookDateTime, memberId, ref errorType, productIdsFromGroup);
                    bookingPriceInfo.ActivityType = activity.Type;
                    bookingPriceInfo.ErrorMessage = PrepareBookingError(errorType, activityProducts, productIdsFromGroup);
                    bookingPriceInfo.BookingPriceInfoDetail = new BookingPriceInfoDetails
                    {
                        IsPartyBooking = Convert.ToBoolean(activity.PartyInd)
                    };
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in RetrieveBookingPriceInfoForProduct", ex);
                throw ex;
            }

            return bookingPriceInfo;
        }

        /// <summary>
        /// This method returns the error message when product outlined by product group is not selected 
        /// and forces the choice to end user
        /// </summary>
        /// <param name="activityProducts">Activity Products</param>
        /// <returns>Error Message</returns>
        public string ReturnProductGroupError(List<ActivityProduct> activityProducts)
        {
            // Lists the products of each resource group so the user can choose one. Example: P1
            // and P2 in group G1 add "G1 => P1,P2..". The heading has no line break, so the first
            // group follows the colon directly, and each group line ends with one. Distinct is
            // case-sensitive, while the product match ignores case.
            StringBuilder errorMessage = new StringBuilder("Select one of the product from the following product group(s) :");
            var productsWithGroupes = activityProducts.Where(s => !string.IsNullOrEmpty(s.ResourceGroupId));
            var distinctGroups = productsWithGroupes.Select(s => s.ResourceGroupId).Distinct();

            foreach (string rgId in distinctGroups)
            {
                var listProductId = activityProducts.Where(s => s.ResourceGroupId != null && string.Compare(s.ResourceGroupId.ToUpper(), rgId.ToUpper()) == 0).Select(s => s.ProductId);
                if (listProductId != null && listProductId.Any())
                {
                    var productStr = string.Join(",", listProductId.ToArray());
                    errorMessage.AppendLine(rgId + " => " + productStr + "..");
                }
            }

            return errorMessage.ToString();
        }

        /// <summary>
        /// Returns the Activity object after LoadActivityInfo. It is never null, even when nothing
        /// was loaded for the id.
        /// </summary>
        private Activity GetActivityInfo(string activiytId)
        {
            Activity activityInfo = new Activity();
            activityInfo.LoadActivityInfo(activiytId);
            return activityInfo;
        }

        /// <summary>
        /// Uses the injected data layer or a new default one, without caching it.
        /// </summary>
        public int GetMemberBookingsCount(int memberId, DateTime fromDateTime, DateTime toDateTime)
        {
            IBookings bookingData = BookingsData ?? new Data.Bookings();
            return bookingData.GetMemberBookingsCount(memberId, fromDateTime, toDateTime);
        }

        /// <summary>
        /// Same data-layer choice as GetMemberBookingsCount, filtered to one activity.
        /// </summary>
        public int GetMemberActivityBookingsCount(int memberID, string activityID, DateTime fromDateTime, DateTime toDateTime)
        {
            IBookings bookingData = BookingsData ?? new Data.Bookings();
            return bookingData.GetMemberActivityBookingsCount(memberID, activityID, fromDateTime, toDateTime);            
        }

        /// <summary>
        /// Passes the invoice id through to the data layer and returns its details unchanged.
        /// </summary>
        public BookingDetails GetBookingDetailsOnInvoiceID(int saleInvoiceID)
        {
            IBookings bookingData = GetBookingData();
            return bookingData.GetBookingDetailsOnInvoiceID(saleInvoiceID);
        }
        /// <summary>
        /// Get Bookings count based on bookingId or banking reference.
        /// </summary>
        /// <param name="bookingId">Booking ID for which bookings needs to be counted</param>
        /// <param name="bookingRef">Booking reference for the booking ID for which bookings needs to be counted</param>
        /// <param name="memberId">Member ID</param>
        /// <returns>Returns bookings count</returns>
        public int GetBookingsCount(int bookingId, int bookingRef, int memberId)
        {
            // Counts through the injected data layer or a new default one; how bookingId and
            // bookingRef combine is decided there.
            IBookings bookingData = BookingsData ?? new Data.Bookings();
            return bookingData.GetBookingsCount(bookingId, bookingRef, memberId);
        }

        /// <summary>
        /// Get the Booking details for the passed activityId and the DateTime
        /// </summary>
        /// <param name="activiytId">ActivityId for which Booking details are required</param>
        /// <param name="choosenBookDateTime">Start Date Time for which booking details are required</param>
        /// <param name="sitiId">Site id of the booking.</param>
        /// <returns>Booking details</returns>
        public Booking GetBookingDetails(string activityId, DateTime selectedDateTime, string siteId)
        {
            // Returns null when no slot is found or its DataState is not Loaded; otherwise a
            // Booking built from the details.
            IBookings bookingData = GetBookingData();
            BookingDetails bDetails = bookingData.GetBookingByActivityAndDate(activityId, selectedDateTime, siteId);

            if (bDetails == null || bDetails.DataState != DataState.Loaded)
            {
                return null;
            }
            else
            {
                return new Booking(bDetails);
            }
        }

        /// <summary>
        /// Get the Chooose Course Booking details for the passed activityId, Resource Product Id and the StartDateTime
        /// </summary>
        /// <param name="activiytId">ActivityId for which Booking details are required</param>
        /// <param name="resourceProductId">Resource Product Id for which booking details are required</param>
        /// <param name="startDateTime">Start Date Time for which booking details are required</param>
        /// <param name="sitiId">Site id of the booking.</param>
        /// <returns>Booking details</returns>
        public Booking GetSlotBookingDetails(string activityId, string resourceProductId, DateTime startDateTime, string siteId)
        {
            // Follows the same pattern as GetBookingDetails, keyed by resource product instead.
            IBookings bookingData = GetBookingData();
            BookingDetails bDetails = bookingData.GetSlotBooking(activityId, resourceProductId, startDateTime, siteId);

            if (bDetails == null || bDetails.DataState != DataState.Loaded)
            {
                return null;
            }
            else
            {
                return new Booking(bDetails);
            }
        }

        /// <summary>
        /// Get the Booking details for the passed activity Id and the SelectedDateTime
        /// </summary>
        /// <param name="activityId">ActivityId for which Booking details are required</param>
        /// <param name="selectedDateTime">Date Time for which booking details are required</param>
        /// <param name="siteId">Site id of the booking.</param>
        /// <returns>List of bookings</returns>
        public List<Booking> GetListBookingDetails(string activityId, DateTime selectedDateTime, string siteId)
        {
            // Null from the data layer gives null, and an empty list gives an empty list. Each
            // element is wrapped in a new Booking without a data layer.
            IBookings bookingData = GetBookingData();
            List<BookingDetails> bookingList = bookingData.GetListBookingByActivityAndDate(activityId, selectedDateTime, siteId);

            if (bookingList == null)
            {
                return null;
            }
            else
            {
                List<Booking> bookingsToReturn = new List<Booking>();

                foreach (BookingDetails b in bookingList)
                {
                    bookingsToReturn.Add(new Booking(b));
                }

                return bookingsToReturn;
            }
        }

        /// <summary>
        /// Get the Booking details for the passed activityId and the DateTime
        /// </summary>
        /// <param name="activiytId">ActivityId for which Booking details are required</param>
        /// <param name="choosenBookDateTime">Start Date Time for which booking details are required</param>
        /// <returns>Booking details</returns>
        public Booking GetBookingDetails(string activityId, DateTime selectedDateTime)
        {
            // Site-less variant of GetBookingDetails, with the same null rules.
            IBookings bookingData = GetBookingData();
            BookingDetails bDetails = bookingData.GetBookingByActivityAndDate(activityId, selectedDateTime);

            if (bDetails == null || bDetails.DataState != DataState.Loaded)
            {
                return null;
            }
            else
            {
                return new Booking(bDetails);
            }
        }

        /// <summary>
        /// This method checks the capacity of the class/course and member's current bookings
        /// to ensure that member is not already a booking for the class/course.
        /// If everything is right, it returns true; otherwise returns appropriate error message.
        /// </summary>
        /// <param name="bookingId">Booking Id</param>
        /// <param name="selectedDateTime">Class/Course DateTime member chosen</param>
        /// <param name="memberId">Member whoelse the check is performed for.</param>
        /// <param name="bookingSiteId">Booking Site Id</param>
        /// <return>RetVal</return>
        [Obsolete("This method is deprecated. Use CheckClassBookingForMember(CanBeBookedRequest request) instead.")]
        public bool CheckClassBookingForMember(int bookingId, DateTime selectedDateTime, int memberId, string bookingSiteId, out ErrorMessage errorMessage, bool includeWaitingListInBookeesCount)
        {
            // Returns false with NoSlotsInTimeSpanSpecified when no booking matches the id, date,
            // member and site. Returns false with ActivityFull when BookeesCount has reached
            // MaxBookees, for example 10 of 10. includeWaitingListInBookeesCount is passed on to
            // the data layer.
            IBookings bookingData = GetBookingData();

            BookingDetails bookingDetails = bookingData.GetBookingDetailsOnIdAndDate(bookingId, selectedDateTime, memberId, bookingSiteId, includeWaitingListInBookeesCount);
            if (bookingDetails == null)
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.NoSlotsInTimeSpanSpecified, selectedDateTime, "end");
                return false;
            }
            else if (bookingDetails.BookeesCount >= bookingDetails.MaxBookees)
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.ActivityFull, bookingDetails.ActivityId);
                return false;
            }

            errorMessage = null;
            return true;
        }

        /// <summary>
        /// This method checks the capacity of the class/course and member's current bookings
        /// to ensure that member is not already a booking for the class/course.
        /// If everything is right, it returns true; otherwise returns appropriate error message.
        /// </summary>
        /// <param name="memberBookingCheckRequest">Member Booking Check Request</param>
        /// <return>RetVal</return>
        public bool CheckClassBookingForMember(HelperClasses.BookingDetails.CanBeBookedRequest request)
        {
            // Makes the same checks as the obsolete overload and writes the message into
            // request.ErrorMessage, which is null on success. The waiting-list flag sent to the
            // data layer is the inverse of PromoteFromWaitingList, so a promotion check passes
            // false.
            IBookings bookingData = GetBookingData();

            BookingDetails bookingDetails = bookingData.GetBookingDetailsOnIdAndDate(request.BookingDetails.BookingId, request.StartDateTime, request.MemberDetails.MemberId, request.BookingSiteId, !request.PromoteFromWaitingList);
            if (bookingDetails == null)
            {
                request.ErrorMessage = new ErrorMessage(CustomErrorMessages.NoSlotsInTimeSpanSpecified, request.StartDateTime, "end");
                return false;
            }
            else if (bookingDetails.BookeesCount >= bookingDetails.MaxBookees)
            {
                request.ErrorMessage = new ErrorMessage(CustomErrorMessages.ActivityFull, bookingDetails.ActivityId);
                return false;
            }

            request.ErrorMessage = null;
            return true;
        }

        /// <summary>
        /// Looks up the booking's activity and first details row, finds the dishonour rule for that
        /// start time, member, price level and site, and applies IsDishonourAvailable. Returns
        /// false when no details row exists.
        /// </summary>
        public bool IsDishonourAvailable(int bookingId, int memberId, string currentSite, string priceLevelId, int pcID, string webUserId)
        {
            IBookings bookings = BookingsData ?? new Data.Bookings();
            // get the bookings activity id
            string activityId = bookings.GetActivityIDForBookingID(bookingId);

            DataTable dtBookingDetails = bookings.GetBookingDetails(bookingId, memberId);
            bool dishonourAvailable = false;

            if (dtBookingDetails != null && dtBookingDetails.Rows != null && dtBookingDetails.Rows.Count > 0)
            {
                DataRow booking = dtBookingDetails.Rows[0];

                DateTime startDateTime = dtBookingDetails.Rows[0]["StartDateTime"].ToDateTime();

                // This SP will give us the relevant dishonour rule, if there is one.
                Dishonour rule = new Dishonour();
                Dishonour dishounor = rule.PopulateActivityDishonourSettings(activityId, startDateTime, memberId, priceLevelId, currentSite);

                // If there is a dishonour rule for this activity, make one.
                dishonourAvailable = IsDishonourAvailable(dishounor, booking);
            }

            return dishonourAvailable;
        }

        /// <summary>
        /// Copies the slot and display fields from details, including the inherited _dataState and
        /// WaitingListPosition. BookingRef is not copied.
        /// </summary>
        private void Setdetails(BookingDetails details)
        {
            _activityId = details.ActivityId;
            _comments = details.Comments;
            _EndDateTime = details.EndDateTime;
            _BookingId = details.BookingId;
            _MaxBookees = details.MaxBookees;
            _MergedSlotCount = details.MergedSlotCount;
            _MinBookes = details.MinBookes;
            _PCID = details.PCID;
            _StartDateTime = details.StartDateTime;
            _UserID = details.UserID;
            _bookingDisplayName = details.BookingDisplayName;
            _description = details.Description;
            _isAttended = details.IsAttended;
            _siteId = details.SiteID;
            _dataState = details.DataState;
            _secondLanguageDescription = details.SecondLanguageDescription;
            _siteDescription = details.SiteDescription;
            _secondLanguageSiteDescription = details.SecondLanguageSiteDescription;
            _isPartyBooking = details.IsPartyBooking;
            WaitingListPosition = details.WaitingListPosition;

        }
        /// <summary>
        /// Builds BookingDetails only from the fields Reset covers. Description, site, party,
        /// attendance and waiting-list values are not copied back.
        /// </summary>
        private BookingDetails GetDetails()
        {
            BookingDetails details = new BookingDetails();
            details.ActivityId = _activityId;
            details.Comments = _comments;
            details.EndDateTime = _EndDateTime;
            details.BookingId = _BookingId;
            details.MaxBookees = _MaxBookees;
            details.MergedSlotCount = _MergedSlotCount;
            details.MinBookes = _MinBookes;
            details.PCID = _PCID;
            details.StartDateTime = _StartDateTime;
            details.UserID = _UserID;
            details.BookingDisplayName = _bookingDisplayName;
            return details;
        }

        /// <summary>
        /// Chooses which products to price. Products without a resource group are included whenever
        /// a list is returned. Grouped products are included only as chosen: with no selection, a
        /// single grouped product is taken automatically, while two or more make the method return
        /// null. With a selection, every product whose id is listed is included. Example: P1 and P2
        /// in G1 plus ungrouped P3 give null with no selection, and P2 plus P3 with selection P2.
        /// </summary>
        private List<ActivityProduct> FilterProducts(List<ActivityProduct> activityProducts, string[] productIdsFromGroup)
        {
            List<ActivityProduct> productsToProcess = new List<ActivityProduct>();

            if (activityProducts != null && activityProducts.Count() > 0)
            {
                //Any cases needs to filter products?
                //1. check any products that have resource group id is not null or empty
                //2. filter & add the product if passed product id from the group.
                var productWithResourceGroup = activityProducts.Where(w => !string.IsNullOrEmpty(w.ResourceGroupId));
                //If any products in the group but passed product list validation. return no results;
                if (productWithResourceGroup != null && productWithResourceGroup.Any())
                {
                    if (productIdsFromGroup == null || productIdsFromGroup.Count() == 0)
                    {
                        //If it doesn't have any product in the passed product list, and it only has one 
                        //product to be chargable, apply it automatically.
                        if (productWithResourceGroup.Count() == 1)
                        {
                            productsToProcess.AddRange(productWithResourceGroup);
                        }
                        else
                        {
                            //If it doesn't have any product in the passed product list, and it has >= 2 
                            //chargable product in the group, we cannot charge it. It has to obtain it from the user
                            return null;
                        }
                    }
                    else
                    {
                        productsToProcess.AddRange(activityProducts.Where(w => productIdsFromGroup.Contains(w.ProductId)));
                    }
                }//if
            }//if

            //Process the charge for non-productgroup activity products
            productsToProcess.AddRange(activityProducts.Where(w => string.IsNullOrEmpty(w.ResourceGroupId)));

            return productsToProcess;
        }

        /// <summary>
        /// Reads all products of the activity through a new Data.Activities, with no date filter.
        /// </summary>
        public List<ActivityProduct> GetActivityProducts(string activiytId)
        {
            Data.Activities activityData = new Data.Activities();
            return activityData.GetActivityProducts(activiytId);
        }

        /// <summary>
        /// Returns the products valid for the activity at the chosen time, read through a new
        /// Data.Activities.
        /// </summary>
        private List<ActivityProduct> GetActivityProductsForBooking(string activiytId, DateTime choosenBookDateTime)
        {
            Data.Activities activityData = new Data.Activities();
            return activityData.GetActivityProductsForBooking(activiytId, choosenBookDateTime);
        }


        /// <summary>
        /// Searches members by the id as text with the other criteria empty, and returns the first
        /// match or null.
        /// </summary>
        private MemberDetails GetMemberDetails(int memberId)
        {
            Data.Members memberData = new Data.Members();
            List<MemberDetails> members = memberData.GetMembersByDetails(memberId.ToString(), string.Empty, string.Empty);
            if (members != null && members.Count > 0)
                return members.FirstOrDefault();
            else
                return null;
        }

        /// <summary>
        /// This is an iterator, so nothing is fetched until the sequence is enumerated, and each
        /// enumeration fetches again. ReturnBookingPrice enumerates it once in All and again in
        /// Sum. When the entry point result is ChargeInfringment, the member's infringement price
        /// level is used and the infringement flag is passed.
        /// </summary>
        private IEnumerable<Product> GetProductDetails(DateTime choosenBookDateTime, MemberDetails memberDetails, List<ActivityProduct> activityProducts, Activity activityInfo, EntrypointResponse entryPointResult)
        {
            string priceLevelId = memberDetails.priceLevelId;
            bool chargeInfringement = false;

            if (entryPointResult == EntrypointResponse.ChargeInfringment)
            {
                chargeInfringement = true;
                priceLevelId = memberDetails.InfringementPriceLevelID;
            }

            Product product = new Product();
            foreach (ActivityProduct ap in activityProducts)
            {
                yield return product.GetProductDetailsOnOverride(ap.ProductId, ap.ResourceQuantity, priceLevelId, choosenBookDateTime, memberDetails.MemberId, chargeInfringement, activityInfo.SiteID);
            }
        }

        /// <summary>
        /// Runs the entry point check for the member over the booking window, from the chosen start
        /// to the start plus the activity's duration, at the activity's site with the booking
        /// ignore lists set. Exceptions are logged and rethrown with their original stack.
        /// </summary>
        private EntrypointResponse GetEntryPointResult(Member memberDetails, Activity activityInfo, DateTime choosenBookDateTime)
        {
            EntrypointResponse response = EntrypointResponse.None;
            try
            {
                EntryPoints entryPoints = new EntryPoints(activityInfo.SiteID, EntryPoint.EntryPoint.GetSwipeDecoderPrefix(SwipeType.Connect, 0));
                entryPoints.InfringementIgnoreList.SetIgnoreListForBooking();
                entryPoints.RestrictionIgnoreList.SetIgnoreListForBooking();
                entryPoints.CheckEntryPoint(memberDetails, choosenBookDateTime, GetEndDateTime(choosenBookDateTime, activityInfo.Duration), false);
                response = entryPoints.EntryStatus;
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetEntryPointResult", ex);
                throw;
            }

            return response;
        }

        /// <summary>
        /// The duration is in minutes; for example 10:00 plus 45 gives 10:45.
        /// </summary>
        private DateTime GetEndDateTime(DateTime choosenBookDateTime, int duration)
        {
            return choosenBookDateTime.AddMinutes(duration);
        }

        /// <summary>
        /// Returns null when products is null or any product does not allow purchase. Otherwise it
        /// sums Quantity times Price as a double and converts the result to decimal. Example: 2 x
        /// 5.5 and 1 x 3 give 14. An empty sequence passes All and sums to 0.
        /// </summary>
        private decimal? ReturnBookingPrice(IEnumerable<Product> products)
        {
            double? totalPrice = null;

            if (products != null && products.All(a => a.PurchaseAllowed))
            {
                totalPrice = products.Sum(s => s.Quantity * s.Price);
            }

            if (totalPrice.HasValue)
            {
                return Convert.ToDecimal(totalPrice);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Adds one line per set flag in a fixed order: subscription, product group, entry point,
        /// general. NotSet gives an empty string.
        /// </summary>
        private string PrepareBookingError(BookingErrorType errorType, List<ActivityProduct> activityProducts, string[] productIdsFromGroup)
        {
            StringBuilder errorMessage = new StringBuilder();

            if (BookingErrorType.SubscriptionUsageError == (BookingErrorType.SubscriptionUsageError & errorType))
            {
                errorMessage.Append("Subscription is paying for this booking.\r\n");
            }

            if (BookingErrorType.ProductGroupError == (BookingErrorType.ProductGroupError & errorType))
            {
                errorMessage.Append(ReturnProductGroupError(activityProducts));
                errorMessage.Append("\r\n");
            }

            if (BookingErrorType.EntryPointError == (BookingErrorType.EntryPointError & errorType))
            {
                errorMessage.Append("Entry point is not allowed.\r\n");
            }

            if (BookingErrorType.GeneralError == (BookingErrorType.GeneralError & errorType))
            {
                errorMessage.Append("The member may not book this activity at this time. Check Price Level, Member Status, Product Price and Calendars\r\n");
            }

            return errorMessage.ToString();
        }

        /// <summary>
        /// Collects blocking conditions as flags: a subscription able to pay for the booking, a
        /// product group with no selection, and a DenyEntry result. entryPointResult is returned by
        /// ref so pricing can switch to the infringement price level. GeneralError is never set
        /// here.
        /// </summary>
        public BookingErrorType CheckBookingTypeError(Member memberDetails, Activity activityInfo, DateTime choosenDateTime, string[] productIdsFromGroup, List<ActivityProduct> activityProducts, ref EntrypointResponse entryPointResult)
        {
            BookingErrorType typeFlag = BookingErrorType.NotSet;
            // Business.Bookings is a separate class from this Buisness.Booking; it supplies the
            // subscription used for the activity and time.
            Business.Bookings bkData = new MeldaRen.Core.Business.Bookings();
            Subscription subscription = bkData.GetBookingUsedSubscription(activityInfo.ID, choosenDateTime, memberDetails);

            if (subscription != null && subscription.CanSubPayForBooking > 0)
            {
                typeFlag = typeFlag | BookingErrorType.SubscriptionUsageError;
            }

            if (!CheckProductGroupError(productIdsFromGroup, activityProducts))
            {
                typeFlag = typeFlag | BookingErrorType.ProductGroupError;
            }

            entryPointResult = GetEntryPointResult(memberDetails, activityInfo, choosenDateTime);
            if (entryPointResult == EntrypointResponse.DenyEntry)
            {
                typeFlag = typeFlag | BookingErrorType.EntryPointError;
            }

            return typeFlag;
        }

        /// <summary>
        /// Returns false only when at least one product has a resource group and no product ids
        /// were chosen; true means there is no group error.
        /// </summary>
        public bool CheckProductGroupError(string[] productIdsFromGroup, List<ActivityProduct> activityProducts)
        {
            var productWithResourceGroup = activityProducts.Where(w => !string.IsNullOrEmpty(w.ResourceGroupId));

            if (productWithResourceGroup != null && productWithResourceGroup.Any())
            {
                if (productIdsFromGroup == null || !productIdsFromGroup.Any())
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Get the booked members for the booking
        /// </summary>
        /// <returns>Booked members</returns>
        internal List<BookedMember> GetBookedMembers()
        {
            // Queries by this instance's _BookingId through a new Data.Bookings that is disposed
            // afterwards, rather than through the injected data layer.
            using (Data.Bookings bookingData = new Data.Bookings())
                return bookingData.GetBookedMembers(this._BookingId);
        }

        /// <summary>
        /// Get the booked members for the booking
        /// </summary>
        /// <returns>Booked members</returns>
        public List<BookedMember> GetBookedMembers(int bookingId)
        {
            // Runs the same query for any booking id, again through a new Data.Bookings that is
            // disposed afterwards.
            using (Data.Bookings bookingData = new Data.Bookings())
                return bookingData.GetBookedMembers(bookingId);
        }

        /// <summary>
        /// Gets the booked members for a booking ref.
        /// </summary>
        /// <param name="bookingRef">Booking ref for which to fetch the booked members.</param>
        /// <returns>List of booked members.</returns>
        public List<BookedMember> GetBookedMembersByBookingRef(int bookingRef)
        {
            // Looks up by booking ref through a new Data.Bookings that is disposed afterwards, so
            // an injected layer is not used.
            using (Data.Bookings bookingData = new Data.Bookings())
                return bookingData.GetBookedMembersByBookingRef(bookingRef);
        }

        /// <summary>
        /// Prices a booking for a member. A missing activity, an unknown member or no products give
        /// GeneralError and null. Any flag from CheckBookingTypeError stops pricing and is returned
        /// as errorType. Otherwise the products are filtered, priced with the entry point result
        /// and summed, and a null sum becomes GeneralError. errorType is overwritten rather than
        /// combined with the caller's value.
        /// </summary>
        private decimal? RetrieveBookingPrice(Activity activity, List<ActivityProduct> activityProducts, DateTime choosenBookDateTime, int memberId, ref BookingErrorType errorType, string[] productIds)
        {
            decimal? bookingPrice = null;

            try
            {
                if (activity == null)
                {
                    errorType = BookingErrorType.GeneralError;
                    return bookingPrice;
                }

                MemberDetails memberDetails = GetMemberDetails(memberId);

                if (memberDetails != null && activityProducts != null && activityProducts.Count > 0)
                {
                    Member memberData = new Member(memberDetails);

                    EntrypointResponse estatus = EntrypointResponse.None;

                    errorType = CheckBookingTypeError(memberData, activity, choosenBookDateTime, productIds, activityProducts, ref estatus);
                    if (errorType == BookingErrorType.NotSet)
                    {
                        List<ActivityProduct> productsToProcess = FilterProducts(activityProducts, productIds);
                        if (productsToProcess != null || productsToProcess.Count > 0)
                        {
                            IEnumerable<Product> productss = GetProductDetails(choosenBookDateTime, memberDetails, productsToProcess, activity, estatus);
                            bookingPrice = ReturnBookingPrice(productss);
                        }

                        //Something went wrong, we could not able to process booking price.
                        if (!bookingPrice.HasValue)
                        {
                            errorType = BookingErrorType.GeneralError;
                        }
                    }
                }
                else
                {
                    errorType = BookingErrorType.GeneralError;
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in RetrieveBookingPrice (2)", ex);
                throw ex;
            }

            return bookingPrice;
        }

        /// <summary>
        /// Get the Booking and its products for the provided start date time and activityId.
        /// This contains the product details and its total available for booking.
        /// call initaly to display the total for the booking and may return if user chnage the seating.
        /// Note: you need to call the RemainingAvailabilty Method to check whether the booking has remaining spaces left.
        /// </summary>
        /// <param name="activityId">unique code to fetch Booking have the associated activity</param>
        /// <param name="startDateTime">unique date to fetch the specific Booking by the date</param>
        /// <returns>Booking Object with available products (single or with group).</returns>
        public List<Product> GetBookingProducts(string activityId, DateTime startDateTime)
        {
            // Pass-through to the data layer; remaining capacity is not checked here.
            IBookings bookingData = GetBookingData();
            return bookingData.GetBookingProducts(activityId, startDateTime);
        }

        /// <summary>
        /// Get the Booking and its products for the provided start date time and activityId.
        /// This contains the product details and its total available for booking.
        /// call initaly to display the total for the booking and may return if user chnage the seating.
        /// Note: you need to call the RemainingAvailabilty Method to check whether the booking has remaining spaces left.
        /// </summary>
        /// <param name="activityId">unique code to fetch Booking have the associated activity</param>
        /// <param name="startDateTime">unique date to fetch the specific Booking by the date</param>
        /// <returns>Booking Object with available products (single or with group).</returns>
        public List<Product> GetBookingProducts(string activityId, DateTime startDateTime, List<ProductDetails> detailsList, List<ProductRestrictions> restrictionsList)
        {
            // Passes the caller's product details and restriction lists through to the data layer.
            IBookings bookingData = GetBookingData();
            return bookingData.GetBookingProducts(activityId, startDateTime, detailsList, restrictionsList);
        }

        /// <summary>
        /// Updates Unverified Date Time
        /// </summary>
        public bool UpdateUnverifiedDateTime(int salesInvoiceId)
        {
            // Returns the data layer's success flag for the invoice unchanged.
            IBookings bookingData = GetBookingData();
            return bookingData.UpdateUnverifiedDateTime(salesInvoiceId);
        }

        /// <summary>
        /// Cancels the booking/s and applies all the necessary refunds, removes credit notes, waivers etc. and either credits or returns the usage of subscriptions.
        /// migrate it from the old CancelBooking(CancelBookingdetail cancel, ....)
        /// </summary>
        /// <param name="cancelBookingDetails">Details which are needed for the cancellation</param>
        /// <returns>Object with the details of the cancellation/cancellations</returns>
        public CancelBookingResult CancelBooking(CancelBookingDetails cancelBookingDetails)
        {
            // Unpacks the request into the full CancelBooking overload and returns its flag,
            // message and cancellation ref together.
            int cancellationRefNo;
            ErrorMessage message;

            bool success = CancelBooking(cancelBookingDetails.MemberId, cancelBookingDetails.BookingId, cancelBookingDetails.ReturnUsage, cancelBookingDetails.WebUserId,
                cancelBookingDetails.AppId, cancelBookingDetails.PcId, out message, cancelBookingDetails.UseFinancials, cancelBookingDetails.SiteIdForLogging,
                cancelBookingDetails.CancellationCutOffPeriod, cancelBookingDetails.RefundId, cancelBookingDetails.BookingIds, cancelBookingDetails.UseTransactions,
                cancelBookingDetails.OverrideLateCancellation, cancelBookingDetails.CancellationComments, cancelBookingDetails.SkipValidations,
                cancelBookingDetails.BookingCancelFrom, out cancellationRefNo, cancelBookingDetails.FacingType, cancelBookingDetails.ReturnPastBookings, cancelBookingDetails.BookingRefParam, cancelBookingDetails.RemoveLoyaltyPoints);

            CancelBookingResult cancelBookingResult = new CancelBookingResult
            {
                CancellationRefNo = cancellationRefNo,
                Message = message,
                CancelBookingSuccessful = success
            };

            return cancelBookingResult;
        }

        /// <summary>
        /// Cancels a transferred course booking. It validates the booking as a course, records the
        /// original invoice's status and id, and loads the sale invoices linked to the booking ref.
        /// It then adjusts due dates as the main course path does and sends one request to the data
        /// layer. No dishonour is applied. On success, the new and credit-note invoice ids filled
        /// in by the data layer and the source ref are copied to the result, and loyalty points
        /// follow the same zero-total rule as CancelBooking.
        /// </summary>
        public CancelTransferredCourseBookingResult CancelTransferredCourseBooking(CancelBookingDetails cancelBookingDetails)
        {
            DateTime? bookingCancelFrom = cancelBookingDetails.BookingCancelFrom;
            bool removeLoyaltyPoints = cancelBookingDetails.RemoveLoyaltyPoints;
            bool success = false;
            int cancellationRefNo = 0;
            ErrorMessage message = null;

            CancelTransferredCourseBookingResult cancelBookingResult = new CancelTransferredCourseBookingResult();
            IBookings bookingData = GetBookingData();
            int bookingRef = 0;

            ApplyCourseTransferCancelBookingPrerequisitesRequest prerequest = new ApplyCourseTransferCancelBookingPrerequisitesRequest
            {
                MemberId = cancelBookingDetails.MemberId,
                BookingId = cancelBookingDetails.BookingId,
                ReturnUsage = cancelBookingDetails.ReturnUsage,
                WebUserId = cancelBookingDetails.WebUserId,
                AppId = cancelBookingDetails.AppId,
                PcId = cancelBookingDetails.PcId,
                Message = message,
                UseFinancials = cancelBookingDetails.UseFinancials,
                SiteIdForLogging = cancelBookingDetails.SiteIdForLogging,
                CancellationCutOffPeriod = cancelBookingDetails.CancellationCutOffPeriod,
                RefundId = cancelBookingDetails.RefundId,
                BookingIds = cancelBookingDetails.BookingIds,
                UseTransactions = cancelBookingDetails.UseTransactions,
                OverrideLateCancellation = cancelBookingDetails.OverrideLateCancellation,
                CancellationComments = cancelBookingDetails.CancellationComments,
                SkipValidations = cancelBookingDetails.SkipValidations,
                BookingCancelFrom = bookingCancelFrom,
                CancellationRefNo = cancellationRefNo,
                FacingType = cancelBookingDetails.FacingType,
                ReturnPastBookings = cancelBookingDetails.ReturnPastBookings,
                BookingRef = cancelBookingDetails.BookingRefParam
            };
            bool isValidationSuccessful = ApplyCourseTransferCancelBookingPrerequisites(prerequest);
            message = prerequest.Message;
            // The prerequisite step sets this to 0.
            cancellationRefNo = prerequest.CancellationRefNo;

            if (!isValidationSuccessful)
            {
                if (message == null || message.Code == 0)
                {
                    message = new ErrorMessage { Message = "Course Transfer Cancel Booking pre-requisites not met" };
                }
                cancelBookingResult.Message = message;
                cancelBookingResult.CancelBookingSuccessful = false;

                return cancelBookingResult;
            }

            DataRow dtBookings = _bookingPrerequisite.DataBookings;

            // An explicit ref takes precedence over the row's BookingRef.
            bookingRef = cancelBookingDetails.BookingRefParam == null ? dtBookings["BookingRef"].ToInt() : (int)cancelBookingDetails.BookingRefParam;

            int saleId = dtBookings["SalesInvoiceID"].ToInt();
            string siteId = dtBookings["SiteId"].IsNotNull() ? Convert.ToString(dtBookings["SiteId"]) : string.Empty;
            byte chargeProductsOnceInd = Convert.ToByte(dtBookings["ChargeProductsOnceInd"]);
            byte produceOneInvoiceInd = Convert.ToByte(dtBookings["ProduceOneInvoiceInd"]);
            string activityId = Convert.ToString(dtBookings["ActivityId"]);
            int waitingListInd = dtBookings["WaitingListInd"].ToInt();

            int? loyaltyPointsAwarded = null;
            var originalInvoice = new SaleInvoice(saleId);

            // Same rule as CancelBooking: a zero-total invoice switches removal on for exactly the
            // awarded points.
            if (originalInvoice.Total == 0.0M && !removeLoyaltyPoints)
            {
                removeLoyaltyPoints = true;
                loyaltyPointsAwarded = originalInvoice.LoyaltyPoints;
            }
            // Recorded before the site check, so these values are present even on a failed result.
            cancelBookingResult.OriginalInvoiceStatusInd = originalInvoice.StatusInd;
            cancelBookingResult.OriginalSalesInvoiceId = originalInvoice.ID;

            if (string.IsNullOrEmpty(siteId))
            {
                message = new ErrorMessage(CustomErrorMessages.SiteNotFound);
                cancelBookingResult.Message = message;
                cancelBookingResult.CancelBookingSuccessful = false;

                return cancelBookingResult;
            }

            if (string.IsNullOrEmpty(cancelBookingDetails.SiteIdForLogging))
            {
                // Fills the caller's object with the booking's site when no logging site was
                // given.
                cancelBookingDetails.SiteIdForLogging = siteId;
            }

            SaleInvoices invoices = new SaleInvoices();
            // Invoice ids come from a lookup by the booking ref as link id, then their details are
            // loaded and wrapped. The Data.SaleInvoices instance is disposed afterwards.
            using (var saleInvoice = new Data.SaleInvoices())
            {
                List<int> bookingRefs = new List<int> { bookingRef };
                List<int> salesInvoiceIds = saleInvoice.GetSalesInvoiceIdsByLinkIds(bookingRefs, false,
                    (byte)Constants.SaleInvoice.TypeInd.SalesInvoice, false);
                List<SaleInvoiceDetails> saleInvoiceDetails = saleInvoice.GetInvoiceListDetails(salesInvoiceIds);
                foreach (var invoiceDetails in saleInvoiceDetails)
                {
                    invoices.Add(new SaleInvoice(invoiceDetails));
                }
            }

            invoices.RemoveVoidAndCreditSales();
            bool dueFromZeroDays = false;
            // First throws InvalidOperationException when no invoice survives, so the booking ref
            // needs at least one real sale invoice.
            var firstInvoice = invoices.First();

            // Same zero-days rule as the main course path: without financials, either all invoices
            // are unpaid or the first is paid with a zero total, and the first must be raised
            // today or later.
            if (!cancelBookingDetails.UseFinancials)
            {
                if (!invoices.Any(e => e.StatusInd != Constants.SaleInvoice.StatusInd.Unpaid))
                {
                    if (firstInvoice.RaisedDate.Date >= DateTime.Today)
                    {
                        dueFromZeroDays = true;
                    }
                }
                else if (firstInvoice.StatusInd == Constants.SaleInvoice.StatusInd.Paid && firstInvoice.Total == 0.0M)
                {
                    if (firstInvoice.RaisedDate.Date >= DateTime.Today)
                    {
                        dueFromZeroDays = true;
                    }
                }
            }

            if (!dueFromZeroDays && cancelBookingDetails.UseTransactions)
            {
                invoices.DueFrom(DateTime.Today);
            }

            if (bookingCancelFrom != null)
                bookingCancelFrom = new DateTime(bookingCancelFrom.Value.Year, bookingCancelFrom.Value.Month, bookingCancelFrom.Value.Day);

            // The cancel-from date, already cut to midnight, sets the due date last when
            // ProduceOneInvoiceInd is 0.
            if (produceOneInvoiceInd == 0 && bookingCancelFrom != null)
            {
                invoices.DueFrom(Convert.ToDateTime(bookingCancelFrom));
            }

            List<int> invoiceIds = invoices.Select(invoice => invoice.ID).ToList();


            // DeleteInvoices carries the zero-days result. NewSaleInvoices and CreditNoteInvoices
            // start empty and are read back from the request after the call.
            CancelTransferredCourseBookingRequest request = new CancelTransferredCourseBookingRequest
            {
                BookingRef = bookingRef,
                MemberId = cancelBookingDetails.MemberId,
                BookingId = cancelBookingDetails.BookingId,
                ReturnUsage = cancelBookingDetails.ReturnUsage,
                SaleInvoices = invoiceIds,
                PcId = cancelBookingDetails.PcId,
                UserId = cancelBookingDetails.WebUserId,
                UseFinancials = cancelBookingDetails.UseFinancials,
                SiteIdForLogging = cancelBookingDetails.SiteIdForLogging,
                RefundId = cancelBookingDetails.RefundId,
                BookingIds = cancelBookingDetails.BookingIds,
                DeleteInvoices = dueFromZeroDays,
                ActivityId = activityId,
                BookingCancelFrom = bookingCancelFrom,
                ChargeProductsOnceInd = chargeProductsOnceInd,
                ProduceOneInvoiceInd = produceOneInvoiceInd,
                StatusInd = firstInvoice.StatusInd,
                NewSaleInvoices = new List<int>(),
                CreditNoteInvoices = new List<int>(),
                PaymentMethodId = originalInvoice.PaymentMethodId
            };
            success = bookingData.CancelTransferredCourseBooking(request);
            if (success)
            {
                cancelBookingResult.NewSaleInvoices = request.NewSaleInvoices;
                cancelBookingResult.FromBookingRef = request.BookingRef;
                cancelBookingResult.CreditNoteInvoices = request.CreditNoteInvoices;
            }

            if (!success)
            {
                // Any data-layer failure on this path is reported as CancelCourseFailed.
                message = new ErrorMessage(CustomErrorMessages.CancelCourseFailed);
                if (cancellationRefNo > 0)
                {
                    //revert dishonour.
                    if (RevertDishonour(cancellationRefNo))
                    {
                        //set to zero.
                        cancellationRefNo = 0;
                    }
                }
            }
            else
            {
                if (removeLoyaltyPoints)
                {
                    RemoveLoyaltyPoints(cancelBookingDetails.MemberId, cancelBookingDetails.BookingId, cancelBookingDetails.WebUserId, cancelBookingDetails.PcId, saleId, siteId, loyaltyPointsAwarded);
                }
            }

            cancelBookingResult.CancellationRefNo = cancellationRefNo;
            cancelBookingResult.Message = message;
            cancelBookingResult.CancelBookingSuccessful = success;

            return cancelBookingResult;
        }

        #endregion

        /// <summary>
        /// The flag values are powers of two, so they combine with | and are tested with &amp;. For
        /// example, EntryPointError | ProductGroupError is 3, and PrepareBookingError reports both.
        /// </summary>
        [Flags]
        public enum BookingErrorType
        {
            NotSet = 0,
            EntryPointError = 1,
            ProductGroupError = 2,
            GeneralError = 4,
            SubscriptionUsageError = 8,
        }
    }    
}
