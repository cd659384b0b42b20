using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using static MeldaRen.Core.Transport.BookingInfo;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Business
{
    /// <summary>
    /// A list of bookings that is also the entry point for booking queries; most methods open their
    /// own data object and ignore the list contents.
    /// </summary>
    public class Bookings : List<Buisness.Booking>, IBookings, IBaseDataObject
    {
        #region For Public class and unit tests

        /// <summary>
        /// Can be set directly, so tests can supply a data object before GetBookingsData is called.
        /// </summary>
        internal Data.Bookings BookingsData { get; set; }

        /// <summary>
        /// Get the Bookings Data;
        /// </summary>
        /// <returns></returns>
        internal Data.Bookings GetBookingsData()
        {
            // Created on first use and reused afterwards; with no server name the default
            // connection is used, otherwise the stored credentials.
            if (this.BookingsData == null)
            {
                if (String.IsNullOrEmpty(this._serverName))
                {
                    this.BookingsData = new MeldaRen.Core.Data.Bookings();
                }
                else
                {
                    this.BookingsData = new Data.Bookings(this._dbName, this._serverName, this._userId
                        , this._password, this._useTrustedSecurity, _applicationName);
                }
            }

            return this.BookingsData;
        }

        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;

        /// <summary>
        /// Stores connection details for GetBookingsData; only GetMyBookingsWithInvoiceDetail goes
        /// through that method, the other calls ignore these values.
        /// </summary>
        public Bookings(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            this._dbName = dbName;
            this._serverName = serverName;
            this._userId = userId;
            this._password = password;
            this._useTrustedSecurity = useTrustedSecurity;
            this._applicationName = applicationName;
        }

        public string DbName
        {
            get { return this._dbName; }
        }

        public string ServerName
        {
            get { return this._serverName; }
        }

        #endregion

        public Bookings()
        {
        }

        /// <summary>
        /// Fills the list with the bookings for one activity at the selected date and time, using
        /// the default connection.
        /// </summary>
        public Bookings(string activityId, DateTime selectedDateTime)
        {
            var bookings = new Data.Bookings();
            var bookingsData = bookings.GetBookingsByActivityIDAndSelectedDateTime(activityId, selectedDateTime);

            foreach (var data in bookingsData)
            {
                this.Add(new Buisness.Booking(data));
            }
        }

        /// <summary>
        /// This is used to populate the bookings for a specific user.
        /// </summary>
        /// <param name="memberId">Members ID for selection of Bookings</param>
        /// <param name="futureOnly">Flage for only future Booking.</param>
        public Bookings(int memberId, bool futureOnly)
        {
            var data = new Data.Bookings();
            var bookings = data.GetMemberBookings(memberId, futureOnly);

            foreach (var bookingData in bookings)
            {
                this.Add(new Buisness.Booking(bookingData));
            }
        }

        public List<RecentBookings> GetRecentBookings(int memberId)
        {
            var data = new Data.Bookings();
            return data.GetRecentBookings(memberId);
        }

        /// <summary>
        /// GetBookingUsedSubscription
        /// Get Booking Used Subscription based on the user's subscription and activity subscriptions
        /// </summary>
        /// <param name="activityId"></param>
        /// <param name="bookedStartDateTime"></param>
        /// <param name="memberDetails"></param>
        /// <returns></returns>
        public Buisness.Subscription GetBookingUsedSubscription(string activityId, DateTime bookedStartDateTime, Buisness.Member memberDetails)
        {
            if (memberDetails == null || String.IsNullOrEmpty(activityId))
                return null;

            var activities = new Buisness.Activities();
            var activitySubs = activities.GetActivitySubscriptions(activityId);
            if (activitySubs == null)
            {
                return null;
            }

            if (activitySubs.Rows.Count <= 0)
            {
                return null;
            }

            var memberSubs = new Buisness.Subscription();

            // Rows with MaximumUsage 0 are tried first, before the usage-limited subscriptions.
            var activityCountable = activitySubs.Select("MaximumUsage = 0");

            foreach (var activitySubRow in activityCountable)
            {
                // Matches on subscription type id; activity subscription types the member does not
                // hold are skipped.
                var memberSubscription =
                    memberDetails.MemberSubscriptions.Find(
                        canIdSub => canIdSub.SubTypeId.Equals(Convert.ToString(activitySubRow["SubTypeID"])));

                if (memberSubscription == null)
                {
                    continue;
                }

                // Checked against the booking's date only, so the time of day plays no part.
                memberSubscription.CanSubPayForBooking = memberSubs.GetMemberSubscriptionReference(memberDetails.MemberId,
                    memberSubscription.SubTypeId, bookedStartDateTime.Date);

                // Only a positive reference counts as able to pay; zero or negative moves on to
                // the next one.
                if (memberSubscription.CanSubPayForBooking > 0)
                {
                    return memberSubscription;
                }
            }

            // Second pass over the member's subscriptions that match the activity subscriptions
            // under the usage rules; may be null.
            var memberUsageSub = memberDetails.MemberSubscriptions.filterMemberUsageSubsOnActivitySubs(activitySubs);
            if (memberUsageSub != null)
            {
                foreach (var subscription in memberUsageSub)
                {
                    subscription.CanSubPayForBooking = memberSubs.GetMemberSubscriptionReference(memberDetails.MemberId,
                        subscription.SubTypeId, bookedStartDateTime.Date);

                    if (subscription.CanSubPayForBooking > 0)
                    {
                        return subscription;
                    }
                }
            }
            return null;
        }

        public bool IsActivityBookingAvailable(List<string> productIdList, DateTime startDatetime, DateTime endDateTime)
        {
            var bookings = new Data.Bookings();
            return bookings.IsActivityBookingAvailable(productIdList, startDatetime, endDateTime);
        }

        public bool IsPartyBookingAvailable(List<string> productIdList, DateTime startDatetime, DateTime endDateTime, int partySize)
        {
            var bookings = new Data.Bookings();
            return bookings.IsPartyBookingAvailable(productIdList, startDatetime, endDateTime, partySize);
        }

        /// <summary>
        /// Return a list of basic booking information for a member's bookings along with a detail of the associated products.
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="earliestStart"></param>
        /// <param name="bookingId">optionally limit result to one specific booking</param>
        /// <returns></returns>
        public List<BookingProduct> GetMemberBookingsWithProducts(int memberId, DateTime earliestStart, int? bookingId = null)
        {
            using (var i = new Data.Bookings())
            {
                return i.GetMemberBookingsWithProducts(memberId, earliestStart, bookingId);
            }
        }


        /// <summary>
        /// Retrieve bookings for a given resource
        /// </summary>
        /// <param name="resourceIds">Array of resourceIds to select bookings from. WARNING: Using an empty or null array will select bookings for all resources</param>
        /// <param name="resourceGroupIds">Array of resourceIds to select bookings from. WARNING: Using an empty or null array will select bookings for all resources</param>
        /// <param name="fromDate">Booking selection start date</param>
        /// <param name="toDate">Booking selection end date</param>
        /// <returns>A collection of Booking instances</returns>
        internal IList<Transport.ResultObjects.Booking> GetBookingsForResourcesAndDates(string[] resourceIds, string[] resourceGroupIds, DateTime fromDate, DateTime toDate)
        {
            using (var b = new Data.Bookings())
            {
                return b.GetBookingsForResourcesAndDates(resourceIds, resourceGroupIds, fromDate, toDate);
            }
        }


        /// <summary>
        /// Retrieve the full booking details for a given resource
        /// </summary>
        /// <param name="resourceIds">Array of resourceIds to select bookings from. WARNING: Using an empty or null array will select bookings for all resources</param>
        /// <param name="resourceGroupIds">Array of resourceIds to select bookings from. WARNING: Using an empty or null array will select bookings for all resources</param>
        /// <param name="fromDate">Booking selection start date</param>
        /// <param name="toDate">Booking selection end date</param>
        /// <returns>A collection of Booking instances</returns>
        internal IList<Transport.ResultObjects.Booking> GetBookingsForResourcesAndDatesFullDetail(string[] resourceIds, string[] resourceGroupIds, DateTime fromDate, DateTime toDate)
        {
            using (var b = new Data.Bookings())
            {
                return b.GetBookingsForResourcesAndDatesFullDetail(resourceIds, resourceGroupIds, fromDate, toDate);
            }
        }

        public enum BookingTimeRange { All, FutureOnly, PresentAndFuture, DateRange };

        /// <summary>
        /// futureOnly false means all bookings, not a date range.
        /// </summary>
        public IList<BookingWithInvoiceDetails> GetMemberBookingsWithInvoiceDetail(int memberId, bool futureOnly, bool webBookableOnly = false)
        {
            var d = futureOnly ? BookingTimeRange.FutureOnly : BookingTimeRange.All;
            using (var i = new Data.Bookings())
            {
                return i.GetMemberBookingsWithInvoiceDetail(memberId, d, webBookableOnly);
            }
        }

        public IList<BookingWithInvoiceDetails> GetMemberBookingsWithInvoiceDetail(int memberId, BookingTimeRange timeRange, bool webBookableOnly = false, bool returnPartyBookings = true)
        {
            using (var i = new Data.Bookings())
            {
                return i.GetMemberBookingsWithInvoiceDetail(memberId, timeRange, webBookableOnly, returnPartyBookings);
            }
        }

        public IList<BookingWithInvoiceDetails> GetMemberBookingsWithInvoiceDetail(int memberId, DateTime from, DateTime to, bool webBookableOnly = false, bool returnPartyBookings = true)
        {
            using (var i = new Data.Bookings())
            {
                return i.GetMemberBookingsWithInvoiceDetail(memberId, from, to, webBookableOnly, returnPartyBookings);
            }
        }


        public List<MemberBasketItems> GetMyBookingsWithInvoiceDetail(int memberId, DateTime startDateTime, DateTime endDateTime, string name, string contactInfo, DateTime? bookingDate, int bookingReference, string siteId)
        {
            // Unlike the other calls this uses GetBookingsData, so a test-supplied or
            // credential-built data object is used and disposed here.
            using (var dataAccess = GetBookingsData())
            {
                this.BookingsData = null;
                return dataAccess.GetMyBookingsWithInvoiceDetail(memberId, startDateTime, endDateTime, name, contactInfo, bookingDate, bookingReference, siteId);
            }
        }

        public List<BookingProductWithSalesDetails> GetMemberBookingsWithProductsAndSalesDetails(int memberId, DateTime earliestStart, int? bookingId = null)
        {
            using (var i = new Data.Bookings())
            {
                return i.GetMemberBookingsWithProductsWithSaleDetail(memberId, earliestStart, bookingId);
            }
        }


        public List<PartyBookingDetails> GetPartyBookingsWithoutBookingID(int memberId)
        {
            using (var i = new Data.Bookings())
            {
                return i.GetPartyBookingsWithoutBookingID(memberId);
            }
        }

        public List<PartyBookingDetails> GetPartyBookingDetails(int memberId, int bookingId, string siteId = null)
        {
            using (var i = new Data.Bookings())
            {
                return i.GetPartyBookingDetails(memberId, bookingId, siteId);
            }
        }

        public DataTable GetBookingDetails(int bookingId)
        {
            using (var i = new Data.Bookings())
            {
                return i.GetBookingDetails(bookingId);
            }
        }
    }
}
