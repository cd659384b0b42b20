using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport.ResultObjects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// class that will hold the result of the booking after the booking is complete
    /// </summary>
    [DataContract()]
    public class BookingInfo
    {
        /// <summary>
        /// Only DataMember properties go over the wire; SalesInvoiceIds, SalesInvoiceTotal,
        /// SalesInvoiceStatus, BookingRef and TaxBreakdown are not serialized.
        /// </summary>
        private int _bookingId;
        private int _errorCode;
        private string _errorMessage;

        [DataMember]
        public int BookingId
        {
            get
            {
                return _bookingId;
            }
            set
            {
                _bookingId = value;
            }
        }

        public List<int> SalesInvoiceIds { get; set; }

        public decimal? SalesInvoiceTotal { get; set; }

        public SalesInvoiceStatuses? SalesInvoiceStatus { get; set; }

        [DataMember]
        public int ErrorCode
        {
            get
            {
                return _errorCode;
            }
            set
            {
                _errorCode = value;
            }
        }

        [DataMember]
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
            }
        }

        [DataMember]
        public BookingStatuses BookingStatus { get; set; }

        /// <summary>
        /// DefaultValue is metadata only; the property still starts at 0 unless set.
        /// </summary>
        [DataMember]
        [DefaultValue(-1)]
        public int WaitingListCount { get; set; }

        [DataMember]
        [DefaultValue(0)]
        public int WaitingListPosition { get; set; }

        public int BookingRef { get; set; }

        public List<TaxDetail> TaxBreakdown { get; set; }

        /// <summary>
        /// Returned states of a booking.
        /// </summary>
        public enum BookingStatuses
        {
            /// <summary>
            /// Unknown booking state
            /// </summary>
            NotSet = 0,
            /// <summary>
            /// Booking created successfully.
            /// </summary>
            Booked,
            /// <summary>
            /// Person is on the waiting list for the session/resources they have booked.
            /// </summary>
            BookedOnWaitingList
        }

        /// <summary>
        /// Returned states of a sales invoice.
        /// </summary>
        public enum SalesInvoiceStatuses
        {
            /// <summary>
            /// Unknown sales invoice state
            /// </summary>
            NotSet = 0,
            /// <summary>
            /// Invoice zero priced.
            /// </summary>
            ZeroPriced = 1,
            /// <summary>
            /// Invoice waiting for payment.
            /// </summary>
            AmountOutstanding = 2,
            /// <summary>
            /// Booking was made by subscriptions.
            /// </summary>
            PaidBySubscription = 3,
            /// <summary>
            /// Invoice attempt failed.
            /// </summary>
            BookingFailed = 4,
            /// <summary>
            /// Mirrors BookingStatuses.BookedOnWaitingList for the invoice side.
            /// </summary>
            BookedOnWaitingList = 5,
            /// <summary>
            /// Invoice paid for.
            /// </summary>
            Paid = 6,
            /// <summary>
            /// Booking paid for as a part of a Usage Subscription
            /// </summary>
            PaidByUsageSubscription = 7
        }
    }
}
