/*
 * Declares booking operations: reading details by sales invoice, listing booked members by booking
 * id or booking reference, cancelling and moving bookings, reading a cancellation, fetching course
 * sessions and bookable products, and checking dishonour availability.
 */
namespace MeldaRen.Core.Buisness
{
    using System;
    using System.Collections.Generic;
    using MeldaRen.Core.Data;
    using MeldaRen.Core.Data.BaseObjects;
    using MeldaRen.Core.Transport;
    using MeldaRen.Core.Transport.QueryObjects;
    using MeldaRen.Core.Transport.ResultObjects;
    using MeldaRen.Core.Errors;
    using Constants;
    using MeldaRen.Core.Data.DataEntities;

    public interface IBooking
    {
        BookingDetails GetBookingDetailsOnInvoiceID(int saleInvoiceID);

        bool IsDishonourAvailable(int bookingId, int memberId, string currentSite, string priceLevelId, int pcID, string webUserID);

        List<MemberCourseSessions> GetCourseSessionForMember(int memberId, string activityId);

        /// <summary>
        /// Only the first seven arguments are required; the rest default, e.g. financials and
        /// transactions on, validations not skipped, late cancellation not overridden, loyalty
        /// points removed, member-facing, and past bookings excluded.
        /// </summary>
        BookingCancelled CancelBooking(int memberId, int bookingId, bool returnUsage, string webUserId, string appId, int pcId, ErrorMessage message, bool useFinancials = true, string siteIdForLogging = null, int? cancellationCutOffPeriod = null, int? refundId = null, string bookingIds = null, bool useTransactions = true, bool overrideLateCancellation = false, string cancellationComments = null, bool skipValidations = false, DateTime? bookingCancelFrom = null, ApplicationFacingType facingType = ApplicationFacingType.MemberFacing, bool returnPastBookings = false, int? bookingRef=null, bool removeLoyaltyPoints=true);

        BookingCancelled GetBookingCancellationDetial(int cancellationId);

        /// <summary>
        /// Unlike CancelBooking, the facing type and past-booking flag have no defaults here, so
        /// every caller must supply them.
        /// </summary>
        BookingCancelled MoveActivityBooking(MoveBooking moveBooking, ApplicationFacingType facingType, bool returnPastBookings);

        List<BookedMember> GetBookedMembers(int bookingId);

        List<BookedMember> GetBookedMembersByBookingRef(int bookingRef);

		/// <summary>
		/// This fuller overload also takes product details and restrictions lists; the two-argument
		/// overload below takes only the activity and start time.
		/// </summary>
		List<Product> GetBookingProducts(string activityId, DateTime startDateTime, List<ProductDetails> detailsList, List<ProductRestrictions> restrictionsList);

		/// <summary>
		/// Simplified function in case only need normal operation to return available products e.g non of the functionality provided in overload is required.
		/// </summary>
		List<Product> GetBookingProducts(string activityId, DateTime startDateTime);

        /// <summary>
        /// Keyed by sales invoice id and returns a bool result.
        /// </summary>
        bool UpdateUnverifiedDateTime(int salesInvoiceId);
    }
}
