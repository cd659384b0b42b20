namespace MeldaRen.Core.Buisness
{
	using System.Collections.Generic;
	using System.Data.SqlClient;

	using MeldaRen.Core.Data;
	using MeldaRen.Core.Data.BaseObjects;
	using MeldaRen.Core.Data.DataEntities;
	using MeldaRen.Core.Errors;
	using MeldaRen.Core.HelperClasses;
	using MeldaRen.Core.Transport;
	using MeldaRen.Core.Transport.ResultObjects;
	using System;
	using Constants;

	/// <summary>
	/// Basket operations work per member; most calls take pcId or siteId for logging.
	/// </summary>
	public interface IBusinessMemberBasket : IBaseDataObject
	{
		/// <summary>
		/// Update links to related discounts within the member's basket. Related means that a discount was applied at the BE as a result of a
		/// sale being added that relates to it.
		/// This call should be made when displaying items in the basket and if members info is refreshed by calling RequestInformation member.
		/// </summary>
		/// <param name="memberId"></param>
		/// <param name="pcId">The PC that received the request.</param>
		void UpdateDiscountLinkIds(int memberId, int pcId);

		/// <summary>
		/// Adds a Sales Invoice to the member's basket.
		/// </summary>
		/// <param name="memberId">ID of the member who this basket item belongs to.</param>
		/// <param name="salesInvoiceId">ID of the Sales Invoice to add to the basket.</param>
		/// <param name="pcId">ID of the PC making the request.</param>
		/// <returns>True if the operation finished with no errors, this does not mean that <paramref name="salesInvoiceId"/> was added to the basket, only that there we no exceptions 
		/// e.g. validations were successful when trying to add it.</returns>
		bool Add(int memberId, int salesInvoiceId, int pcId);

		/// <summary>
		/// Delete a Sales Invoice (and related SalesPromotion/SalesDecline/SalesLink) from the member's basket.
		/// </summary>
		/// <param name="memberId">ID of the member who is performing this operation i.e. the member who's basket will have the item deleted from it.</param>
		/// <param name="salesInvoiceId">ID of the Sales Invoice to delete from the basket.</param>
		/// <returns>True if the operation finished successfully.</returns>
		bool Delete(int memberId, int salesInvoiceId);

		/// <summary>
		/// Deletes a booking from the member's basket, this is used when deleting a booking that is still in the basket e.g. when cancelling a booking because a members
		/// object does not have the booking id in its BookedActivities property and the MemberBasketItems list is used instead.
		/// The function uses Booking service DeleteBooking function and then it does clean up via function Delete() above.
		/// </summary>
		/// <param name="memberId">ID of the member that is issuing this request.</param>
		/// <param name="bookingId">ID of the booking to delete from the basket.</param>
		/// <param name="returnUsage">Flag specifying whether to return usage e.g. if the booking was created via a usage based subscription and needs to be deleted restoring usage to the related subscription.</param>
		/// <param name="userId">ID of the user that is initiating this request (can be null).</param>
		/// <param name="appId">ID of the application on whose behalf this request is performed.</param>
		/// <param name="pcId">ID of the PC that is making this request.</param>
		/// <param name="message">If the function fails an error message will be returned via this object: ErrorMessage.</param>
		/// <param name="useFinancials">Indicate whether to perform financial operations.</param>
		/// <param name="siteIdForLogging">System site to use if the value is not yet configured in SiteID Default keys in AppConfiguration table.</param>
		/// <param name="cancellationCutOffPeriod">Period in hours that a user should use to cancel the booking. This comes from BookingCancellationCutOff table, set it to 24 to represent
		/// whole day or booking time if not defined then no cutoff period is applied and cancellation is done regardless of the date.</param>
		/// <param name="returnPastBookings">Indicates whether to include past bookings in the returned member object. Only relevant for a relevant facingType 
		/// where an exception is raised if the booking date is past date.</param>
		/// <param name="bookingRef">Specific bookingRef that the booking is staisfying.</param>
		/// <returns>True if the operation finished successfully (the returned status of this function make sense only if calling code will check it, otherwise if function fails an exception will be raised.</returns>
		bool DeleteWithCleanUp(int memberId, int bookingId, bool returnUsage, string userId, string appId, int pcId, out ErrorMessage message, bool useFinancials, string siteIdForLogging, int? cancellationCutOffPeriod = null, bool returnPastBookings = false, int? bookingRef = null);

		/// <summary>
		/// Delete a Product sale from the member's basket.
		/// </summary>             
		/// <param name="memberId">ID of the member whose basket an item shall be removed from.</param>
		/// <param name="salesInvoiceId">ID of the sales invoice to remove from the basket.</param>
		/// <param name="userId">ID of the user who is performing this operation, used for logging.</param>
		/// <param name="siteId">Site ID of where this operation is being performed, used for logging.</param>
		/// <param name="pcId">PC ID of the client’s PC, used for logging.</param>
		/// <param name="deleteSalesInvoices">Indicates whether to delete related sales invoices.</param>
		/// <param name="errorMessage">This is used as OUT parameter when the function fails to do its job.</param>
		/// <returns>True if the invoice deleted successfully and relevant sales data are ready for payment.</returns>
		bool DeleteProductSale(int memberId, int salesInvoiceId, string userId, string siteId, int pcId, bool deleteSalesInvoices, out string errorMessage);

		/// <summary>
		/// Delete a Product sale from the member's basket.
		/// </summary>             
		/// <param name="memberId">ID of the member whose basket an item shall be removed from.</param>
		/// <param name="salesInvoiceId">ID of the sales invoice to remove from the basket.</param>
		/// <param name="userId">ID of the user who is performing this operation, used for logging.</param>
		/// <param name="siteId">Site ID of where this operation is being performed, used for logging.</param>
		/// <param name="pcId">PC ID of the client’s PC, used for logging.</param>
		/// <param name="deleteSalesInvoices">Indicates whether to delete related sales invoices.</param>
		/// <param name="errorMessage">This is used as OUT parameter when the function fails to do its job.</param>
		/// <returns>True if the invoice deleted successfully and relevant sales data are ready for payment.</returns>
		bool DeleteSubscriptionSale(int memberId, int salesInvoiceId, string userId, string siteId, int pcId, bool deleteSalesInvoices, out string errorMessage);

		/// <summary>
		/// Updates product quantity for the sales invoice provided.
		/// </summary>
		bool UpdateProductQuantity(int salesInvoiceId, int updatedQuantity);

		/// <summary>
		/// Removes a course by bookingRef, so every session under that reference is affected.
		/// </summary>
		bool DeleteCourseFromBasket(int bookingRef);

		/// <summary>
		/// AddUnpaidSalesToBasket adds related unpaid (outstanding) sales to the basket.
		/// The function will add a booking to the member's basket along with all related sales such as activity products, such as admissions,
		/// the added booking activity itself and the course that is booked (course lineage maps with activity essentially).
		/// The member must be in same site as the charge is generated for otherwise the basket will raise a restriction.
		/// </summary>
		int AddUnpaidSalesToBasket(int memberid, int pcId);

		/// <summary>
		/// Pay Sales Invoices via a manual payment method.
		/// Note that naming usage convention is still for invoices but the invoices passed to this function are receipts
		/// Older usage of the function when invoices were used prior to it being a receipts payment
		/// User MUST HAVE PAY_INVOICE permission otherwise this function will return false and its value must be
		/// interpreted as: 'An error has occurred whilst paying the sales via the Manual Payment Method [...] but it could just well be that the user is not permitted i.e. ensure the users has the pay_invoices permission' 
		/// </summary>
		/// <param name="salesInvoiceIds">The list of invoice ids to pay. This could be 1 to many</param>
		/// <param name="paymentMethodId">The payment method id. This must be non-null</param>
		/// <param name="memberId">MemberId for the member making the payment. this must be non-null.</param>
		/// <param name="pcId">The pcId for the PC taking the payment. This is used for logging.</param>
		/// <param name="siteId">The site id for the PC taking the payment. This is used for logging.</param>
		/// <param name="userId">The wbu id of the user for the PC taking the payment. This is used for logging.</param>
		/// <param name="locationInd">The Location Indicator - typically point of sale (3), could be one where user has rights to access to this e.g. reception (2), fitness (4) or call centre (2). This is used to return the relevant unpaid sales in the payment</param>
		/// <param name="message">Error message is returned if applicable e.g. return false</param>
		/// <param name="sessionId">Can be used for getting related sales. Use the service overload to return the actual sales receipts that were paid. If populated then the receipts returned are not used for refund. see partno for user example</param>
		/// <param name="salesReceiptId">Id of the sales reciept created for this payment. This can be used to create a refund. use the service overload to return the actual sales receipts that were paid. If populated then the receipts returned are not used for refund. see partno for user example</param>
		/// <param name="includeInvoicingSales">If true then current sales such as direct debit sales are also included for the payment</param>
		/// <param name="accountTypeId">The account type indicator - given that we can only pay by manual payment methods, this is not used!</param>
		/// <param name="typeInd">A indicator showing what type of sales invoice types are synonymous with the parameter ids. right now only credit and tab (1 and 2). if 0 is passed then everything is paid so that the typeInd arg is obsolete</param>
		/// <param name="isCashlessProduct">A flag indicating whether it is cashless product or not.  This is used in process via member basket item</param>
		/// <returns>True if successful and false if not - namely some error has occurred in attempting to pay!</returns>
		bool PayInvoicesViaManualPaymentMethod(List<int> salesInvoiceIds, string paymentMethodId, int memberId, int pcId, string siteId, string userId, int locationInd, out string message, out string sessionId, out int salesReceiptId, int typeInd, int linkId, bool includeInvoicingSales = false, int accountTypeId = 0, bool isCashlessProduct = false, ApplicationFacingType facingType = ApplicationFacingType.MemberFacing);

		/// <summary>
		/// isAnonymousMode and the trailing optional filters default so that most callers pass only
		/// the leading arguments.
		/// </summary>
		List<MeldaRen.Core.HelperClasses.BookingSheetSlot> GetClassBookAndPay(int memberid, string siteID, string activityTypeGroup, string bookingSheetId, string activityDescription, DateTime? dateTime, string priceLevelId, int advBookingPeriod, bool isInfringed = true, DateTime? endDateTime = null, string activityId = null, bool isAnonymousMode = false);

		/// <summary>
		/// Returns the PLO classes for the given member.
		/// </summary>
		List<PLOClass> GetPLOClasses(int memberId);

		/// <summary>
		/// Returns a URL to the payment manager page; paymentSessionId and onlineAuthId come back
		/// as out values, and the session id is later passed to
		/// PayInvoicesViaOnlineAuthPaymentMethod.
		/// </summary>
		string GetOnlineAuthPaymentManagerUrl(List<int> salesInvoiceIds, string paymentMethodId, int memberId, int pcId, string siteId, string userId, int locationInd, string returnUrl, string cancelUrl, string postbackUrl, string preferredPaymentProvider, string paymentManagerBaseUrl, string paymentManagerAppId, string additionalQueryStringItems, out string message, out string paymentSessionId, int typeInd, out string onlineAuthId);

		/// <summary>
		/// Refund form of the URL call; it takes sales receipt ids, not invoice ids.
		/// </summary>
		string GetOnlineAuthPaymentManagerUrlForRefund(List<int> salesReceiptIds, string paymentMethodId, int memberId, int pcId, string siteId, string userId, int locationInd, string returnUrl, string cancelUrl, string postbackUrl, string preferredPaymentProvider, string paymentManagerBaseUrl, string paymentManagerAppId, string additionalQueryStringItems, out string message, out string paymentSessionId, int typeInd, out string onlineAuthId);

		/// <summary>
		/// Takes no invoice list, so it is not tied to specific sales.
		/// </summary>
		string GetOnlineAuthPaymentManagerUrlWithoutChecks(string paymentMethodId, int memberId, int pcId, string siteId, string userId, int locationInd, string returnUrl, string cancelUrl, string postbackUrl, string preferredPaymentProvider, string paymentManagerBaseUrl, string paymentManagerAppId, string additionalQueryStringItems, out string message, out string paymentSessionId, int typeInd);

		/// <summary>
		/// Pay Sales Invoices via an online payment method.
		/// User MUST HAVE PAY_INVOICE permission otherwise this function will return false and its value must be
		/// interpreted as: 'An error has occurred whilst paying the sales via the Online AuthPayment Method [...] but it could just well be that the user is not permitted i.e. ensure the users has the pay_invoices permission' 
		/// </summary>
		/// <param name="paymentSessionId">Session ID obtained from the PaymentManager's Payment Page</param>
		/// <param name="salesInvoiceIds">The list of invoice ids to pay. This could be 1 to many</param>
		/// <param name="paymentMethodId">The payment method id. This must be non-null</param>
		/// <param name="memberId">MemberId for the member making the payment. this must be non-null.</param>
		/// <param name="pcId">The pcId for the PC taking the payment. This is used for logging.</param>
		/// <param name="siteId">The site id for the PC taking the payment. This is used for logging.</param>
		/// <param name="userId">The wbu id of the user for the PC taking the payment. This is used for logging.</param>
		/// <param name="locationInd">The Location Indicator - typically point of sale (3), could be one where user has rights to access to this e.g. reception (2), fitness (4) or call centre (2). This is used to return the relevant unpaid sales in the payment</param>
		/// <param name="message">Error message is returned if applicable e.g. return false</param>
		/// <param name="typeInd">A indicator showing what type of sales invoice types are synonymous with the parameter ids. right now only credit and tab (1 and 2). if 0 is passed then everything is paid so that the typeInd arg is obsolete</param>
		/// <param name="onlineAuthID">ID that is returned from the paymenManager when posting back to a PaymentMethod</param>
		/// <param name="salesReceiptId">Id of the sales reciept created for this payment. This can be used to create a refund. use the service overload to return the actual sales receipts that were paid. If populated then the receipts returned are not used for refund. see partno for user example</param>
		/// <param name="linkId">Specify an api link id to attach to the resulting sales</param>
		/// <param name="includeInvoicingSales">If true then current sales such as direct debit sales are also included for the payment</param>
		/// <param name="accountTypeId">The account type indicator - given that we can only pay by manual payment methods, this is not used!</param>
		/// <param name="payOffSelectedInvoicesOnly">Indicates whether to pay off selected invoices only or not.  If this flag is 'true' member's all unpaid
		/// sales will be considered for payment</param>
		/// <param name="isCashlessProduct">A flag indicating whether it is cashless product or not.  This is used in process via member basket item</param>
		/// <returns>True if successful and false if not - namely some error has occurred in attempting to pay!</returns>
		bool PayInvoicesViaOnlineAuthPaymentMethod(string paymentSessionId, List<int> salesInvoiceIds, string paymentMethodId, int memberId, int pcId, string siteId, string userId, int locationInd, out string message, int typeInd, string onlineAuthID, out int salesReceiptId, int linkId = 0, bool includeInvoicingSales = false, int accountTypeId = 0, bool payOffSelectedInvoicesOnly = false, bool isCashlessProduct = false, ApplicationFacingType facingType = ApplicationFacingType.MemberFacing);

		/// <summary>
		/// Returns IDs of the promoted Sales that have been seen to the member
		/// </summary>
		/// <param name="memberId">Member ID of the member whose promoted sale IDs need to be returned.</param>
		/// <returns>A list of int representing Promoted Sales  Invoice IDs.</returns>
		List<int> GetPromotedSalesIds(int memberId);

		/// <summary>
		/// Works on the given basket items rather than loading them by member.
		/// </summary>
		void ApplyDiscountsOnInvoices(List<MemberBasketItems> basketItems);

		/// <summary>
		/// Returns an int status or id from applying the discount.
		/// </summary>
		int ApplyBasketDiscount(ApplyBasketDiscountRequest request);

		/// <summary>
		/// Transfers basket of the paying member to the basket member
		/// </summary>
		bool TransferMemberBasketForSales(int payingMemberId, int basketMemberId, int pcId);
    }
}
