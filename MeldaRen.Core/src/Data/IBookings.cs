using System;
using System.Data.SqlClient;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport;
using System.Data;
using System.Collections.Generic;
using MeldaRen.Core.Constants.SaleInvoice;
using MeldaRen.Core.Buisness;
using static MeldaRen.Core.Business.Bookings;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Transport.QueryObjects;
using BookingProduct = MeldaRen.Core.Business.BookingProduct;
using TransportProductDetails = MeldaRen.Core.Transport.ProductDetails;
using Product = MeldaRen.Core.Buisness.Product;
using ProductRestrictions = MeldaRen.Core.Buisness.ProductRestrictions;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Summary description for Bookings.
    /// </summary>
    public interface IBookings  
    {
        /// <summary>
        /// Cancels a booking from a member 
        /// </summary>
        /// <returns>
        /// 0 - Success <br />
        /// 1 - Failure
        /// </returns>
        int CancelActivityBooking(int bookingRef, int pcID, int bookingID, int saleID, bool returnUsage, string userId, bool useFinancials, string siteIdForLogging, int? refundId = null, bool? moveBooking = false, string paymentMethodId = null );

        /// <summary>
        /// Moves Activity Bookings for Member 
        /// </summary>    
        /// <param name="moveBooking"></param>
        /// <param name="bookingData"></param>
        /// <param name="nonMemberInfo"></param>
        /// <returns> Moved BookingId.</returns>
        MoveBookingResponse MoveActivityBooking(MoveBooking moveBooking, DataRow bookingData, NonMemberInfo nonMemberInfo);
        
        /// <summary>
        /// Moves Activity Bookings for Member for Activities with MaxBookees > 1
        /// </summary>
        /// <param name="moveBookings"></param>
        /// <returns></returns>
        MoveBookingResponse MoveActivityBookingForActivitiesMaxBookeesGreaterThanOne(List<MoveBooking> moveBookings, List<DataRow> bookingDatas, List<bool> listOfIsMemberAlreadyCancelled, List<NonMemberInfo> listOfNonMemberInfo, List<bool> listOfAddToBasket);

        /// <summary>
        /// Cancels a booking from a member 
        /// </summary>
        /// <returns>
        /// 0 - Success <br />
        /// 1 - Failure
        /// </returns>
        int CancelClassBooking(int bookingRef, int pcID, int bookingID, int saleID, bool returnUsage, string userId, bool useFinancials, string siteIdForLogging, int? refundId = null, string paymentMethodId = null, bool isHostedAndRefunded = false);

        /// <summary>
        /// A request-object overload of CancelClassBooking.
        /// </summary>
        int CancelClassBooking(CancelClassBookingRequest request);

        /// <param name="bookingRef"></param>
        /// <param name="memberId"></param>
        /// <param name="bookingId"></param>
        /// <param name="returnUsage"></param>
        /// <param name="SaleInvoices"></param>
        /// <param name="pcID"></param>
        /// <param name="userId"></param>
        /// <param name="useFinancials"></param>
        /// <param name="siteIdForLogging"></param>
        /// <param name="refundId">When a member is identified as dishonoured, a refund might be desired to the member. If this identifier is not null, then should inform the DB to produce either a Credit note (then null) or a refund. The latter will produce a sales receipt affiliated to the same SalesInvoice instance, and prime the member/operator app to produce the correct UI and printed ticket.</param>
        /// <param name="bookingIds">If not null or empty, comma-delimited bookingIds, then batch cancel, else without.</param>
        /// <param name="deleteInvoices"> If true, invoices are deleted and bookings cancelled in DB.</param>
        /// <param name="bookingCancelFrom">The date from which the batch cancellation is to be carried out.</param>
        /// <param name="chargeProductsOnceInd"> 0 = multiple bookings should be allowed (partic and standardres), 1 = once only allowed (studio)/mutually exclusive, singular.</param>
        /// <param name="produceOneInvoiceInd"> 0 = multiple bookings or multiple bookees should be allowed (partic and standardres), 1 = one invoice only allowed (package).</param>
        /// <param name="statusInd"></param>
        /// <returns></returns>
        bool CancelCourseBookingTransactionLess(int bookingRef, int memberId, int bookingId, bool returnUsage, List<int> SaleInvoices,
            int pcID, string userId, bool useFinancials, string siteIdForLogging, int? refundId = null, string bookingIds = null, bool deleteInvoices = false,
            string activityId = null, DateTime? bookingCancelFrom = null, byte? chargeProductsOnceInd = null, byte? produceOneInvoiceInd = null,
            StatusInd statusInd = StatusInd.Unpaid, int receiptId = 0, string paymentMethodId = null);

        /// <summary>
        /// Cancels the booking for a single course.
        /// </summary>
        /// <param name="bookingRef">The booking ref.</param>
        /// <param name="memberId">The member id.</param>
        /// <param name="bookingId">The booking id.</param>
        /// <param name="returnUsage">if set to <c>true</c> [return usage].</param>
        /// <param name="SaleInvoices">The sale invoices.</param>
        /// <param name="pcID">The pc ID.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="useFinancials">if set to <c>true</c> [use financials].</param>
        /// <param name="siteIdForLogging">The site id for logging.</param>
        /// <returns></returns>
        bool CancelCourseBooking(int bookingRef, int memberId, int bookingId, bool returnUsage, List<int> SaleInvoices,
                                          int pcID, string userId, bool useFinancials, string siteIdForLogging);

        /// <summary>
        /// Takes bookingRef and memberID and returns an int result.
        /// </summary>
        int CancelWaitingList(int bookingRef, int memberID);

        /// <param name="dishonour"></param>
        /// <param name="bookingID"></param>
        /// <returns></returns>
        bool DishonourBooking(Dishonour dishonour, int bookingID, int cancellationRef, int memberID, string userID, int pcID,
            string cancellationComments = null, bool noChargeInd = false, bool lateCancellation = false, byte dishonourTypeInd = 0);

        /// <param name="bookingID"></param>
        /// <returns></returns>
        string GetActivityIDForBookingID(int bookingID);

        /// <param name="cancellationId"></param>
        /// <returns></returns>
        DataTable GetBookingCancellationDetial(int cancellationId);

        /// <summary>
        /// Returns a booking details at the time specified
        /// </summary>
        /// <param name="activityId">The activity Id to search the bookings for</param>
        /// <param name="selectedDateTime">The date/time to look for</param>
        /// <returns></returns>
        BookingDetails GetBookingByActivityAndDate(string activityId, DateTime selectedDateTime);

        /// <summary>
        /// Returns a booking details at the time specified
        /// </summary>
        /// <param name="activityId">The activity Id to search the bookings for</param>
        /// <param name="selectedDateTime">The date/time to look for</param>
        /// <returns></returns>
        BookingDetails GetBookingByActivityAndDate(string activityId, DateTime selectedDateTime, string siteId);

        /// <param name="invoiceID"></param>
        /// <returns></returns>
        BookingConfirmResult GetBookingConfirmationDetails(int invoiceID);

        /// <summary>
        /// Get booking confirmation details for a individual/class booking
        /// </summary>
        /// <param name="bookingIds">The bookingId or invoiceId :=> is take from db via the getter</param>
        /// <param name="memberId">the member is used to determine whether member is office/non-booking member</param>
        /// <returns></returns>
        List<BookingConfirmResult> GetBookingConfirmationDetails(string bookingIds, int memberId);

        /// <param name="bookingID"></param>
        /// <returns></returns>
        DataTable GetBookingDetails(int bookingID);

        /// <param name="bookingID"></param>
        /// <param name="memberID"></param>
        /// <returns></returns>
        DataTable GetBookingDetails(int bookingID, int memberID);

        /// <summary>
        /// Returns a booking details at the time specified
        /// </summary>
        /// <param name="bookingId">The booking Id to search the bookings for</param>
        /// <param name="selectedDateTime">The date/time to look for</param>
        /// <returns></returns>
        BookingDetails GetBookingDetailsOnIdAndDate(int bookingId, DateTime selectedDateTime, int memberId, string bookingSiteId, bool includeWaitingListInBookeesCount);

        /// <summary>
        /// Returns a booking details on by sale Invoice ID
        /// </summary>
        /// <param name="saleInvoiceID">The sale invoice Id to search the bookings for</param>
        /// <returns></returns>
        BookingDetails GetBookingDetailsOnInvoiceID(int saleInvoiceID);

        /// <summary>
        /// Returns the course sessions for one member and activity.
        /// </summary>
        List<MemberCourseSessions> GetCourseSessionForMember(int memberId, string activityId);

        /// <param name="memberId"></param>
        /// <param name="priceLevelId"></param>
        /// <param name="activityId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        SqlDataReader GetBookingGridInfo(int memberId, string priceLevelId, string activityId, DateTime startDate, DateTime endDate);

        /// <param name="activityID"></param>
        /// <returns></returns>
        List<BookingDetails> GetBookingsByActivityIDAndSelectedDateTime(string activityID, DateTime selectedDateTime);

        /// <summary>
        /// Counts bookings matching bookingID, bookingRef and memberID.
        /// </summary>
        int GetBookingsCount(int bookingID, int bookingRef, int memberID);

        /// <param name="activityID"></param>
        /// <returns></returns>
        DataTable GetDishonourDetails(string activityID);

        /// <summary>
        /// The count is limited to the fromDateTime to toDateTime window.
        /// </summary>
        int GetMemberActivityBookingsCount(int memberID, string activityID, DateTime fromDateTime, DateTime toDateTime);

        DataTable GetMemberBookingProvidedActivityAndTimeFrame(int memberId, DateTime slotStartTime, DateTime slotEndTime, string activityId);

        List<BookingDetails> GetMemberBookings(int memberId, bool futureOnly);

        int GetMemberBookingsCount(int memberID, DateTime fromDateTime, DateTime toDateTime);

        /// <summary>
        /// Takes BookingTimeRange, not a bool, despite the name futureOnly. webBookableOnly
        /// defaults to false and returnPartyBookings to true.
        /// </summary>
        IList<BookingWithInvoiceDetails> GetMemberBookingsWithInvoiceDetail(int memberId, BookingTimeRange futureOnly, bool webBookableOnly = false, bool returnPartyBookings = true);

        List<RecentBookings> GetRecentBookings(int memberId);

        /// <summary>
        /// Returns the number of remaining spaces as an int.
        /// </summary>
        int GetRemainingSpaces(int bookingID);

        int GetWaitingListCount(int bookingID);

        int GetWaitingListPosition(int memberID, int bookingID);


        /// <summary>
        /// Checks every product in productIdList across the given time range.
        /// </summary>
        bool IsActivityBookingAvailable(List<String> productIdList, DateTime startDatetime, DateTime endDateTime);

        /// <summary>
        /// As the method above, with a partySize that must also fit.
        /// </summary>
        bool IsPartyBookingAvailable(List<String> productIdList, DateTime startDatetime, DateTime endDateTime, int partySize);

        /// <summary>
        /// Sets the same attended flag on every id passed, and returns an int.
        /// </summary>
        int UpdateBookingAttendance(int memberId, IEnumerable<int> bookingIds, bool isAttended);

        /// <summary>
        /// filterUnpaid is passed as an int; returnPastBookings defaults to false.
        /// </summary>
        DataTable ViewBookings(int memberID, int bookingID, int filterUnpaid, string appId, bool returnPastBookings = false);

        List<Product> GetBookingProducts(string activityId, DateTime startDateTime);
        /// <summary>
        /// This overload also takes product details and restriction lists.
        /// </summary>
        List<Product> GetBookingProducts(string activityId, DateTime startDateTime, List<TransportProductDetails> detailsList, List<ProductRestrictions> restrictionsList);

        /// <summary>
        /// BookingId is optional; when null, no booking id is passed.
        /// </summary>
        List<BookingProduct> GetMemberBookingsWithProducts(int memberId, DateTime earliestStart, int? BookingId = null);


        List<BasicBookingDetails> GetBookingDetailsFromBookingRef(int bookingRef);

        List<BookingDetails> GetListBookingByActivityAndDate(string activityId, DateTime selectedDateTime, string siteId);

        /// <summary>
        /// Finds a single slot by activity, resource product, start time and site.
        /// </summary>
        BookingDetails GetSlotBooking(string activityId, string resourceProductId, DateTime startDateTime, string siteId); 

        List<BookedMember> GetBookedMembers(int bookingId);

        /// <summary>
        /// Returns a bool from updating the record for salesInvoiceId.
        /// </summary>
        bool UpdateUnverifiedDateTime(int salesInvoiceId);

        /// <summary>
        /// Takes the cancellationRef produced by the dishonour.
        /// </summary>
        bool RevertDishonourBooking(int cancellationRef);

        bool SaveBookingRestrictions(BookingRestrictionsModel model);

        BookingRestrictionsModel GetBookingRestrictions(string appId);

        /// <summary>
        /// Looks up bookings from the barcode string of a booking reference.
        /// </summary>
        List<BasicBookingDetails> GetBookingDetailsFromBookingRefBarcode(string bookingRefBarcode);
        List<PartyBookingDetails> GetPartyBookingsWithoutBookingID(int memberId);

        /// <summary>
        /// siteId is optional and defaults to null.
        /// </summary>
        List<PartyBookingDetails> GetPartyBookingDetails(int memberId, int bookingId, string siteId = null);
        bool CancelTransferredCourseBooking(CancelTransferredCourseBookingRequest request);
    }
}
