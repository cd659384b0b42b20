namespace MeldaRen.Core.Transport.QueryObjects
{
    using Constants;
    using Data.DataEntities;
    using System;
    using System.Linq;

    /// <summary>
    /// This class represents all Booking Request types.
    /// </summary>
    public static class BookingRequests
    {
        /// <summary>
        /// Create Booking Request is the request object that provides all the parameters required for booking.
        /// Member, who is going to book, must have sufficent balance or must have a valid payment method available 
        /// for immediate payment and booking process.
        /// Backwards compatibility: In case only an Activity id and Member id is provide otherwise values are defaulted.
        /// The PointOfContactId and SeatId (if no seat is required) must be provided.
        /// IsBookOnly true means that payment is not required and booking will be created internally.
        /// AdvanceBookingPeriod must be provided to define how far ahead booking is allowed. The period 
        /// defines the number of days that could be added to current date to determine final booking date.
        /// Payment method id is a key to related payment method from Payment Methods Table.
        /// Location indicator defaulted to Point of Sale.
        /// Account type indicator defaulted to credit
        /// SITE when passed in request it is used for logging otherwise default ids are used.
        /// NextSalesInvoiceID provides an override to default Generator counter
        /// set MoveBooking = true when finalising a Move booking.
        /// Facing type param allows firstly to override booking validations where facing type could be Device and also to enable Activity filtering by Member or User Groups
        /// Set InfringeOnUnpaidSalesInBasket = false if you want to override the standard validation which prevents a member from booking if they have
        /// unpaid sales in the basket.
        /// If facingType = Kiosk_Booking then the nonMemberInfo may also be supplied - SaleLinkId is supplied by the service!!
        /// </summary>
        public class CreateBookingRequest
        {
            #region BookingPublicProperties
            /// <summary>
            /// 	Gets or sets ActivityId.
            /// </summary>
            public string ActivityId
            {
                // Kept as a string id, unlike MemberId, which is numeric.
                get;
                set;
            }

            /// <summary>
            /// 	Gets or sets StartDateTime.
            /// </summary>
            public DateTime StartDateTime
            {
                // The session start being booked; combined with AdvanceBookingPeriod to decide how
                // far ahead booking is allowed.
                get;
                set;
            }

            /// <summary>
            /// 	Gets or sets MemberId.
            /// </summary>
            public int MemberId
            {
                get;
                set;
            }

            /// <summary>
            /// 	Gets or sets ProductIds.
            /// </summary>
            public string[] ProductIds
            {
                // Null or empty means no extra products are added to the booking.
                get;
                set;
            }

            /// <summary>
            /// 	Gets or sets ShouldBeFreeActivity.
            /// </summary>
            public bool ShouldBeFreeActivity
            {
                get;
                set;
            }

            /// <summary>
            /// 	Gets or sets UserId.
            /// </summary>
            public string UserId
            {
                get;
                set;
            }

            /// <summary>
            /// 	Gets or sets Point of Contact ID for the Booking.
            /// </summary>
            public string EntryPointId
            {
                get;
                set;
            }

            /// <summary>
            /// 	Gets or sets whether the Booking should be added to the member's basket or be processed instantly.
            /// </summary>
            public bool AddToBasket
            {
                get;
                set;
            }

            /// <summary>
            /// Null means no payment method was chosen by the client; it starts unset for every new
            /// request.
            /// </summary>
            private string _paymentMethodIdFromClient = null;
            /// <summary>
            /// 	Gets or sets ID of the Payment Method to be used when booking is created (where applicable).
            /// </summary>
            public string PaymentMethodIdFromClient
            {
                get
                {
                    return this._paymentMethodIdFromClient;
                }

                set
                {
                    this._paymentMethodIdFromClient = value;
                }
            }

            /// <summary>
            /// -1 marks "not provided", so the service falls back to the default PC Id for logging;
            /// a real PC Id is expected to be zero or greater.
            /// </summary>
            private short _pcIdForLogging = -1;
            /// <summary>
            /// 	Gets or sets a value for PC Id to be used for logging. If not provided default PC Id is used.
            /// </summary>
            public short PcIdForLogging
            {
                get
                {
                    return this._pcIdForLogging;
                }

                set
                {
                    this._pcIdForLogging = value;
                }
            }

            /// <summary>
            /// 	Gets or sets a system value for Site Id to be used for logging. If not provided default Site Id is used.
            /// </summary>
            public string SiteIdForLogging
            {
                get;
                set;
            }

            /// <summary>
            /// 	Gets or sets value specifying whether performing a Book Only operation or Book and Pay operation e.g. creating a Booking and legging it to the member's 
            /// account or creating a Booking and creating sales and receipts if payment methods are available.
            /// </summary>
            public bool IsBookOnly
            {
                get;
                set;
            }

            /// <summary>
            /// 	Gets or sets a value for Advance Booking Period for the Booking.
            /// </summary>
            public int AdvanceBookingPeriod
            {
                // Number of days added to the current date to find the last bookable date, e.g. 7
                // on the 1st allows bookings up to the 8th.
                get;
                set;
            }

            /// <summary>
            /// Starts at 3, the Point of Sale location, so callers that set only ActivityId and
            /// MemberId still get a location.
            /// </summary>
            private int _locationInd = 3;
            /// <summary>
            /// 	Gets or sets indicator of the Location the Booking was created, e.g. Reception, Call Centre, Web.
            /// </summary>
            public int LocationInd
            {
                get
                {
                    return this._locationInd;
                }

                set
                {
                    this._locationInd = value;
                }
            }

            /// <summary>
            /// Starts at 0, the credit account type described in the class summary, unless the
            /// caller sets another value.
            /// </summary>
            private int _accountTypeInd = 0;
            /// <summary>
            /// 	Gets or sets indicator of the Account Type the Booking was created, e.g. Cash, Credit.
            /// </summary>
            public int AccountTypeInd
            {
                get
                {
                    return this._accountTypeInd;
                }

                set
                {
                    this._accountTypeInd = value;
                }
            }

            /// <summary>
            /// 	Gets or sets id of the next Sales Invoice to be created, used to override the number generator counter as required.
            /// </summary>
            public int? NextSalesInvoiceID
            {
                // Null keeps the normal invoice number generator; a value replaces the next
                // counter value for this booking only.
                get;
                set;
            }

            /// <summary>
            /// 	Gets or sets a value whether this is a move request or normal create booking request.
            /// </summary>
            public bool? MoveBooking
            {
                // Nullable so "not stated" can be told apart from an explicit false; set true only
                // when finalising a move.
                get;
                set;
            }

            /// <summary>
            /// 	Gets or sets a value used to identify the application type to determine validation rules etc.
            /// </summary>
            public ApplicationFacingType FacingType
            {
                // Drives which validation rules apply; Device facing can bypass booking
                // validations, and Kiosk_Booking is the only facing that allows NonMemberInfo.
                get;
                set;
            }

            /// <summary>
            /// Party booking validation runs unless a caller opts out by setting this to true.
            /// </summary>
            private bool _ignorePartyBookingValidation = false;
            /// <summary>
            /// Gets or sets a value indicating whether to validate party bookings
            /// </summary>
            public bool IgnorePartyBookingValidation
            {
                get
                {
                    return this._ignorePartyBookingValidation;
                }

                set
                {
                    this._ignorePartyBookingValidation = value;
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether to validate Unpaid sales that are in the Shopping Basket.
            /// </summary>
            public bool InfringeOnUnpaidSalesInBasket
            {
                // Left false by default, so callers that want the unpaid-basket check must set it
                // explicitly; false overrides the standard check.
                get;
                set;
            }

            /// <summary>
            /// Starts false, so the unpaid sales infringement applies unless a caller turns it off.
            /// </summary>
            private bool _ignoreUnpaidSalesInfringement = false;
            /// <summary>
            /// Separate from InfringeOnUnpaidSalesInBasket; both flags exist and are set
            /// independently.
            /// </summary>
            public bool IgnoreUnpaidSalesInfringement
            {
                get
                {
                    return _ignoreUnpaidSalesInfringement;
                }

                set
                {
                    _ignoreUnpaidSalesInfringement = value;
                }
            }

            /// <summary>
            /// Gets or sets a reference to a Non Member Info object for a non member booking. 
            /// This will only be non null if facingType = ApplicationFacingType.Kiosk_Booking
            /// </summary>
            public NonMemberInfo NonMemberInfo { get; set; }

            /// <summary>
            /// Gets or sets the SaleLinkId.
            /// </summary>
            public int SaleLinkId { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether whether the member is on the waiting list for activity and could book in to the activity.
            /// </summary>
            public bool IsWaitingListOverride { get; set; }

            /// <summary>
            /// Gets or sets the BookingDisplayName that will be recorded.
            /// </summary>
            public string DisplayName { get; set; }

            /// <summary>
            /// Contact Information, currently is store for MemberNonNonMemberBookingInfo
            /// </summary>
            public string ContactInfo { get; set; }

            /// <summary>
            /// Future Booking Days parameter used for calculating Booking Date to be attached to a booking.
            /// </summary>
            public int? FutureBookingDays { get; set; }

            /// <summary>
            /// Gets or sets the DateTimeFormat to be used in the message body of the response.
            /// </summary>
            public string DateTimeFormat { get; set; }

            /// <summary>
            /// Always validate indicator, if true the the Reg and Book Online ind will be checked int he Facing Type object.
            /// </summary>
            public bool ShallVerifyAdvanceBookingPeriod { get; set; }

            /// <summary>
            /// 	Gets or set the current system date. 
            /// This allows the client to provide a datetime rather than using the application server time (which is mandatory!).
            /// </summary>
            public DateTime? CurrentDateTime { get; set; }

            /// <summary>
            /// Null unless the booking is a party booking.
            /// </summary>
            private PartyBooking _partyBookingDetails = null;
            /// <summary>
            /// Gets or sets the PartyBooking detials.
            /// </summary>
            public PartyBooking PartyBookingDetails
            {
                get
                {
                    return this._partyBookingDetails;
                }
                set
                {
                    this._partyBookingDetails = value;
                }
            }

            /// <summary>
            /// Hidden from debugger views; the value is still reachable through
            /// UnverifiedBookingTime.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private DateTime? _unverifiedBookingTime;
            /// <summary>
            /// Gets or sets the unverified booking time.
            /// </summary>
            public DateTime? UnverifiedBookingTime
            {
                get
                {
                    return _unverifiedBookingTime;
                }
                set
                {
                    _unverifiedBookingTime = value;
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether this booking is a course transfer booking.
            /// </summary>
            public bool IsCourseTransfer { get; set; }

            /// <summary>
            /// Gets or sets the Booking Information
            /// </summary>
            public string BookingInformation { get; set; }

            #endregion
        }
    }
}
