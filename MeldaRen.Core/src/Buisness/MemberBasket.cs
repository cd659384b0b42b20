/*
 * Provides the business-layer operations on a member's basket, such as adding and removing sales,
 * booking slots, discounts and payments, by delegating to data-access objects that each Get...Data
 * helper creates on first use and caches on the instance. The six-argument constructor is the only
 * one that stores the database settings. While the stored server name is null, every helper uses
 * the data classes' parameterless constructors; otherwise it passes the stored settings on. Each
 * payment method first validates every invoice or receipt and throws one combined exception if any
 * fail. The pay methods then create cashless accounts when asked and process the web payment. On a
 * positive receipt id they add zero-amount allocations for zero-total invoices and remove each
 * invoice from the basket. ApplyBasketDiscount either updates the discount on an existing invoice
 * or inserts a new two-line discount sale and records the discount against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses;

using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Data.BaseObjects;


namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Data objects are cached per instance, so repeated calls on one MemberBasket reuse the same
    /// data objects rather than creating new ones for each call.
    /// </summary>
    public class MemberBasket : IBusinessMemberBasket, IBaseDataObject, IBookAndPay
    {
        #region Fields


        /// <summary>
        /// Set by the single-argument constructor or created on first use by GetMemberBasketData.
        /// Unlike the other data objects, it has no public property, so it can only be injected
        /// through the constructor.
        /// </summary>
        private IMemberBasket _memberBasketData;


        /// <summary>
        /// _dbName through _applicationName are assigned together only by the six-argument
        /// constructor. With the other constructors they keep their defaults: null for the strings
        /// and false for the flag.
        /// </summary>
        private string _dbName;


        /// <summary>
        /// In every Get...Data helper this field alone chooses between the default and the
        /// configured constructor. The payment methods instead test _dbName when creating
        /// WebPayments and CashlessAccount.
        /// </summary>
        private string _serverName;


        private string _userId;


        private string _password;


        private bool _useTrustedSecurity;


        private string _applicationName;

        

        #endregion

        #region Properties

        


        /// <summary>
        /// Public setter lets a caller supply a bookings object in advance. GetBookingData returns
        /// an assigned value unchanged and creates one only while this is null.
        /// </summary>
        public IBookings BookingsData { get; set; }

        /// <summary>
        /// Same injection rule as BookingsData, applied by GetSaleInvoicesData.
        /// </summary>
        public ISaleInvoicesData SaleInvoicesData { get; set; }

        /// <summary>
        /// Same injection rule, applied by GetSalesHistoryData. ApplyBasketDiscount reads the
        /// member basket through it.
        /// </summary>
        public ISalesHistoryHelper SalesHistoryHelperData { get; set; }

        /// <summary>
        /// Same injection rule, applied by GetSalesDetailsData. ApplyBasketDiscount inserts new
        /// discount sales through it.
        /// </summary>
        public ISaleDetails SaleDetailsData { get; set; }

        #endregion

        #region IBaseMemberBasket Members


        /// <summary>
        /// Lazily creates sale-details data unless the SaleDetailsData property was already
        /// assigned. An assigned instance is never replaced.
        /// </summary>
        internal ISaleDetails GetSalesDetailsData()
        {
            // The check on _serverName means a set _dbName with a null server name still gets the
            // parameterless constructor.
            if (SaleDetailsData == null)
            {
                // Use default constructor
                if (_serverName == null)
                    SaleDetailsData = new SaleDetails();
                else
                    SaleDetailsData = new SaleDetails(_dbName, _serverName, _userId, _password,
                                                             _useTrustedSecurity, _applicationName);
            }
            return SaleDetailsData;
        }
        /// <summary>
        /// Follows the same rule as GetSalesDetailsData: the helper is created only while
        /// SalesHistoryHelperData is null.
        /// </summary>
        internal ISalesHistoryHelper GetSalesHistoryData()
        {
            if (SalesHistoryHelperData == null)
            {
                // Use default constructor
                if (_serverName == null)
                    SalesHistoryHelperData = new SalesHistoryHelper();
                else
                    SalesHistoryHelperData = new SalesHistoryHelper(_dbName, _serverName, _userId, _password,
                                                             _useTrustedSecurity, _applicationName);
            }
            return SalesHistoryHelperData;
        }
        /// <summary>
        /// Same lazy pattern as the helpers above, but the cache is the private field. An object
        /// passed to the single-argument constructor is used as-is.
        /// </summary>
        internal IMemberBasket GetMemberBasketData()
        {
            if (_memberBasketData == null)
            {
                // Use default constructor
                if (_serverName == null)
                    _memberBasketData = new Data.MemberBasket();
                else
                    _memberBasketData = new Data.MemberBasket(_dbName, _serverName, _userId, _password,
                                                             _useTrustedSecurity, _applicationName);
            }
            return _memberBasketData;
        }
        /// <summary>
        /// Used by both pay methods to retrieve invoices and insert zero-amount receipt
        /// allocations.
        /// </summary>
        internal ISaleInvoicesData GetSaleInvoicesData()
        {
            if (SaleInvoicesData == null)
            {
                // Use default constructor
                if (_serverName == null)
                    SaleInvoicesData = new Data.SaleInvoices();
                else
                    SaleInvoicesData = new Data.SaleInvoices(_dbName, _serverName, _userId, _password,
                                                             _useTrustedSecurity, _applicationName);
            }
            return SaleInvoicesData;
        }
        /// <summary>
        /// Used only by DeleteWithCleanUp, which wraps the result in a Booking.
        /// </summary>
        internal IBookings GetBookingData()
        {
            if (BookingsData == null)
            {
                // Use default constructor
                if (_serverName == null)
                    BookingsData = new Data.Bookings();
                else
                    BookingsData = new Data.Bookings(_dbName, _serverName, _userId, _password,
                                                                 _useTrustedSecurity, _applicationName);
            }
            return BookingsData;
        }

        /// <summary>
        /// No settings are stored, so every data object created later uses its parameterless
        /// constructor.
        /// </summary>
        public MemberBasket()
        {

        }
        /// <summary>
        /// Only the basket data object is injected. The other data objects are still created with
        /// parameterless constructors, because _serverName stays null.
        /// </summary>
        public MemberBasket(IMemberBasket memberBasketData)
        {
            _memberBasketData = memberBasketData;
        }

        /// <summary>
        /// Only stores the settings; no data object is created until a Get...Data helper first
        /// runs.
        /// </summary>
        public MemberBasket(string dbName, string serverName, string userId, string password,
                                                                 bool useTrustedSecurity, string applicationName)
        {

            _dbName = dbName;
            _serverName = serverName;

            _userId = userId;
            _password = password;

            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Direct pass-through to the basket data object, with no result returned.
        /// </summary>
        public void UpdateDiscountLinkIds(int memberId, int pcId)
        {
            IMemberBasket memberBasketData = GetMemberBasketData();

            memberBasketData.UpdateDiscountLinkIds(memberId, pcId);
        }

        /// <summary>
        /// Returns the list from the data layer's GetSalesIds unchanged.
        /// </summary>
        public System.Collections.Generic.List<int> GetPromotedSalesIds(int memberId)
        {
            IMemberBasket memberBasketData = GetMemberBasketData();

            return memberBasketData.GetSalesIds(memberId);
        }

        public bool Add(int memberId, int salesInvoiceId, int pcId)
        {
            IMemberBasket memberBasketData = GetMemberBasketData();

            return memberBasketData.Add(memberId, salesInvoiceId, 0);
        }

        public bool Delete(int memberId, int salesInvoiceId)
        {
            IMemberBasket memberBasketData = GetMemberBasketData();

            return memberBasketData.Delete(memberId, salesInvoiceId);
        }

        public bool DeleteCourseFromBasket(int bookingRef)
        {
            IMemberBasket memberBasketData = GetMemberBasketData();

            return memberBasketData.DeleteCourseFromBasket(bookingRef);
        }



        public bool ValidateMemberBasketSalesInvoiceID(int memberId, int salesInvoiceId)
        {
            IMemberBasket memberBasketData = GetMemberBasketData();

            return memberBasketData.ValidateMemberBasketSalesInvoiceID(memberId, salesInvoiceId);
        }

        /// <summary>
        /// Removes a booking by cancelling it rather than deleting a basket row. A Booking built
        /// over the bookings data object runs CancelBooking as staff-facing, with the remaining
        /// options fixed. The returned bool and message come straight from CancelBooking.
        /// </summary>
        public bool DeleteWithCleanUp(int memberId, int bookingId, bool returnUsage, string userId, string appId, int pcId, out ErrorMessage message, 
            bool useFinancials, string siteIdForLogging, 
            int? cancellationCutOffPeriod = null, bool returnPastBookings = false, int? bookingRef = null)
        {
            IBookings bookingData = GetBookingData();
            var myBooking = new Booking(bookingData);
            // Receives the voucher id that CancelBooking reports; it is not passed back to the
            // caller.
            int returnVoucherId;
            return myBooking.CancelBooking(memberId, bookingId, returnUsage, userId, appId, pcId, out message, useFinancials, 
                siteIdForLogging, cancellationCutOffPeriod, null, null, false, false, null, true, null, out returnVoucherId,
                ApplicationFacingType.StaffFacing, true, bookingRef, true);
        }


        /// <summary>
        /// Reports failure through errorMessage instead of throwing, but only for SqlAppException;
        /// any other exception propagates to the caller.
        /// </summary>
        public bool DeleteProductSale(int memberId, int salesInvoiceId, string userId, string siteId, int pcId, 
                                                    bool deleteSalesInvoices, out string errorMessage)
        {
            var memberBasketData = GetMemberBasketData();
            // Stays empty on success, and also when the data layer returns false without throwing.
            errorMessage = string.Empty;
            // Remains false when a SqlAppException is caught, because the assignment inside try
            // never completes.
            var status = false;
            try
            {
                status = memberBasketData.DeleteProductSale(memberId, salesInvoiceId,
                                                               siteId, userId,
                                                               pcId, deleteSalesInvoices);
            }
            catch (SqlAppException obj)
            {
                // ToLower makes the comparison case-insensitive, so "Invalid Sales Status" is also
                // rewritten to "Sale is already updated". Any other SqlAppException message is
                // passed through as-is.
                if (obj.Message.ToLower() == "invalid sales status")
                    errorMessage = "Sale is already updated";
                else
                    errorMessage = obj.Message;
            }

            return status;
        }


        /// <summary>
        /// Same flow and error mapping as DeleteProductSale, but calls DeleteSubscriptionSale on
        /// the data layer.
        /// </summary>
        public bool DeleteSubscriptionSale(int memberId, int salesInvoiceId, string userId, string siteId, int pcId,
                                                    bool deleteSalesInvoices, out string errorMessage)
        {
            var memberBasketData = GetMemberBasketData();
            errorMessage = string.Empty;
            var status = false;
            try
            {
                status = memberBasketData.DeleteSubscriptionSale(memberId, salesInvoiceId, 
                                                               siteId, userId,
                                                               pcId, deleteSalesInvoices);
            }
            catch (SqlAppException obj)
            {
                if (obj.Message.ToLower() == "invalid sales status")
                    errorMessage = "Sale is already updated";
                else
                    errorMessage = obj.Message;
            }

            return status;
        }

        /// <summary>
        /// Public two-argument overload. The private seven-argument overload of the same name below
        /// handles discount lines.
        /// </summary>
        public bool UpdateProductQuantity(int salesInvoiceId, int updatedQuantity)
        {
            var memberBasketData = GetMemberBasketData();

            var status = false;

            status = memberBasketData.UpdateProductQuantity(salesInvoiceId, updatedQuantity);

            return status;
        }

        /// <summary>
        /// Returns the data layer's result. The local default of false is always overwritten before
        /// it is returned.
        /// </summary>
        public bool UpdateProductAmount(int salesInvoiceId, decimal updatedAmount, decimal updatedTotal)
        {
            var memberBasketData = GetMemberBasketData();

            var status = false;

            status = memberBasketData.UpdateProductAmount(salesInvoiceId, updatedAmount, updatedTotal);

            return status;
        }


        /// <summary>
        /// Calls the request overload of GetClassBookAndPayQuick on the concrete Data.MemberBasket
        /// type, so it relies on the basket object being that class.
        /// </summary>
        public System.Collections.Generic.List<BookingSheetSlot> GetClassBookAndPay(Transport.QueryObjects.ClassBookAndPayRequest request)
        {
            var memberBasketData = GetMemberBasketData() as Data.MemberBasket;
            var classesWithPlausiblePLO = memberBasketData.GetClassBookAndPayQuick(request);
            return classesWithPlausiblePLO;

        }

        /// <summary>
        /// Older overload that passes each filter value separately to the interface version of
        /// GetClassBookAndPayQuick.
        /// </summary>
        [System.Obsolete("Use public List<BookingSheetSlot> GetClassBookAndPay(ClassBookAndPayRequest request)")]
        public System.Collections.Generic.List<BookingSheetSlot> GetClassBookAndPay(int memberId, string siteId, string activityTypeGroup,
                                    string bookingSheetId, string activityDescription, DateTime? dateTime,
                                    string priceLevelId, int advBookingPeriod, bool isInfringed = true, DateTime? endDateTime = null, string activityId = null, bool isAnonymousMode = false)
        {
            var memberBasketData = GetMemberBasketData();
            System.Collections.Generic.List<BookingSheetSlot> classesWithPlausiblePLO =null;
            classesWithPlausiblePLO = memberBasketData.GetClassBookAndPayQuick(memberId, siteId, activityTypeGroup,
                                             bookingSheetId, activityDescription, dateTime, priceLevelId, advBookingPeriod, isInfringed, endDateTime, activityId, isAnonymousMode);
            return classesWithPlausiblePLO;
        }


        /// <summary>
        /// Returns the data layer's list for the member as-is.
        /// </summary>
        public System.Collections.Generic.List<PLOClass> GetPLOClasses(int memberId)
        {
            var memberBasketData = GetMemberBasketData();
            System.Collections.Generic.List<PLOClass> ploClasses = null;
            ploClasses = memberBasketData.GetPLOClasses(memberId);

            return ploClasses;
        }

        public int AddUnpaidSalesToBasket(int memberid, int pcId)
        {
            var memberBasketData = GetMemberBasketData();
            return memberBasketData.AddUnpaidSalesToBasket(memberid,0);
        }

        /// <summary>
        /// Forwards both member ids and the PC id unchanged to the data layer.
        /// </summary>
        public bool TransferMemberBasketForSales(int payingMemberId, int basketMemberId, int pcId)
        {
            var memberBasketData = GetMemberBasketData();
            return memberBasketData.TransferMemberBasketForSales(payingMemberId, basketMemberId, pcId);
        }

        /// <summary>
        /// Only items whose PromotionAmount is negative are processed. For each one, the item's
        /// Total is reduced and the discount is written through UpdateProductQuantityForDiscount.
        /// ToList copies the filtered items first, so the Total changes made in the loop do not
        /// alter the set being iterated.
        /// </summary>
        public void ApplyDiscountsOnInvoices(System.Collections.Generic.List<MemberBasketItems> basketItems)
        {
            foreach (MemberBasketItems item in basketItems.Where(c => c.PromotionAmount < 0).ToList())
            {
                // Adds the negative promotion to the item in the caller's list. Example: Total 30
                // with PromotionAmount -6 becomes 24.
                item.Total = item.Total + item.PromotionAmount;
                // A PromotionFrequency of 0 makes this decimal division throw
                // DivideByZeroException before any update for that item.
                decimal singleDiscountAmount = item.PromotionAmount/item.PromotionFrequency;
                // Worked example with ProductAmount 10, PromotionFrequency 2 and PromotionAmount
                // -6. The new invoice total is 24, the discount line price is 10*2 - 6 = 14 and
                // the discount amount is 6. The fixed-discount flag is true only when DiscType is
                // Fix.
                UpdateProductQuantity(item.SalesInvoiceId, item.Total, item.PromotionFrequency,
                                      item.ProductAmount*item.PromotionFrequency - (-1)*item.PromotionAmount,
                                      (-1)*item.PromotionAmount, item.DiscountId, item.DiscType == Transport.DiscountType.Fix);
            }
        }

        /// <summary>
        /// Private overload distinguished by its parameter list. Its result is ignored by
        /// ApplyDiscountsOnInvoices.
        /// </summary>
        bool UpdateProductQuantity(int salesInvoiceId, decimal updatedSalesInvoiceTotal, int discountItemQuantity,
            decimal discountItemPrice, decimal discountAmount, int discountId, bool isFixedDiscount)
        {
            var memberBasketData = GetMemberBasketData();

            var status = false;

            status = memberBasketData.UpdateProductQuantityForDiscount(salesInvoiceId, updatedSalesInvoiceTotal, discountItemQuantity,
                                            discountItemPrice, discountAmount, discountId, isFixedDiscount);

            return status;
        }

        /// <summary>
        /// Records cash payment in SalesReceipt and SalesReceiptAllocations
        /// </summary>
        /// <param name="salesInvoiceIds">SalesInvoiceId to Pay</param>
        /// <param name="paymentMethodId">PaymentMethodId to use for the payment. NULL for CASH</param>
        /// <param name="memberId">MemberId for the invoices which are being balanced</param>
        /// <param name="pcId">PC Inserting this record</param>
        /// <param name="siteId">Site from which record is being recorded</param>
        /// <param name="userId">User posting this transaction</param>
        /// <param name="locationInd">Location that the member is at while performing this transaction.</param>
        /// <param name="message">Error message</param>
        /// <param name="typeInd">SalesReceipt Receipttype indicator</param>
        /// <param name="linkId">SalesReceipt Link ID indicator</param>
        /// <param name="paymentSessionId">PaymentSessiondId created internally for this cash transaction</param>
        /// <param name="salesReceiptId">SalesReceiptID generated for the last payment inserted in the WebPayment table</param>
        /// <param name="includeInvoicingSales">Include Member Related Account(s)</param>
        /// <param name="accountTypeInd">AccountTypeInd of </param>
        public bool PayInvoicesViaManualPaymentMethod(System.Collections.Generic.List<int> salesInvoiceIds,
            string paymentMethodId, int memberId, int pcId, string siteId,
            string userId, int locationInd, out string message,out string paymentSessionId, out int salesReceiptId,
            int typeInd = 3, int linkId = 0, bool includeInvoicingSales = false,
            int accountTypeInd = 0, bool isCashlessProduct = false, ApplicationFacingType facingType = ApplicationFacingType.MemberFacing)
        {
            //// Generate the paymentSessionId here
            paymentSessionId = Guid.NewGuid().ToString();
            // Always built with the stored settings, even when they are null after a parameterless
            // construction.
            var paymentManagerHelper = new PaymentManagerHelper(_dbName, _serverName, _userId, _password, _useTrustedSecurity,
                                                                _applicationName);
            // Accumulates the validation failures; it is empty when every invoice passes.
            message = string.Empty;
            // Every invoice is validated even after an earlier one fails, so the caller gets all
            // problems in one exception. An empty list passes straight through.
            foreach (var salesInvoiceId in salesInvoiceIds)
            try
            {
                paymentManagerHelper.ValidateInvoiceForPayment(salesInvoiceId, memberId);
            }
            catch(Exception e)
            {
                // Each failure is appended with a trailing "|". For example, failures A and B give
                // "A|B|".
                message = message + e.Message + "|";
            }

            if (!string.IsNullOrEmpty(message))
            {
                // Removes the final separator, so "A|B|" becomes "A|B". At this point no payment
                // has been prepared or processed.
                throw new Exception(message.Remove(message.Length - 1));
            }

            string onlineAuthId;
            // Prepares payments for the invoices under the new paymentSessionId. GetMemberPayments
            // and ProcessWebPayment later look up the same session id.
            var url = paymentManagerHelper.PreparePayments(paymentSessionId, siteId, memberId, false, true,
                                                           salesInvoiceIds, string.Empty, string.Empty, string.Empty,
                                                           "PLUS2",  string.Empty, string.Empty,
                                                              paymentMethodId, null, out onlineAuthId);
            WebPayments webPayment;
            // Here _dbName, not _serverName, selects between the configured and the parameterless
            // WebPayments constructor.
            if (!string.IsNullOrEmpty(_dbName))
            {
                webPayment = new WebPayments(_dbName, _serverName,
                                                                _userId, _password, _useTrustedSecurity, _applicationName);
            }
            else
            {
                webPayment = new WebPayments();
            }
            var sharedGlobalConfig = new SharedGlobalConfig();
            // Cashless accounts are created only when the caller marks the product as cashless and
            // the shared configuration enables cashless for this facing type.
            if (isCashlessProduct && sharedGlobalConfig.IsCashlessEnabled(facingType))
            {
                var cashlessPaymentMethod = sharedGlobalConfig.CashlessPaymentMethod();
                // Falls back to the caller's paymentMethodId when the configured cashless method
                // is null or empty.
                if (string.IsNullOrEmpty(cashlessPaymentMethod))
                {
                    cashlessPaymentMethod = paymentMethodId;
                }
                var taccount = !string.IsNullOrEmpty(_dbName)
                                   ? new CashlessAccount(_dbName, _serverName, _userId, _password, _useTrustedSecurity,
                                                         _applicationName)
                                   : new CashlessAccount();
                // Reads back the payments recorded under this session to find the members they are
                // for.
                var payments = webPayment.GetMemberPayments(-1, paymentSessionId, true, false, false, 0);
                var memberList = new List<int>();
                // Collects distinct non-null ForMemberID values. Example: 5, null, 5, 7 gives 5,
                // 7.
                foreach (var webPayment1 in payments)
                {
                    if (webPayment1.ForMemberID != null && !memberList.Contains((int)webPayment1.ForMemberID))
                        memberList.Add((int)webPayment1.ForMemberID);
                }
                foreach (var toMemberId in memberList)
                {
                    taccount.CreateCashlessAccount(toMemberId, 0, 0, 0, cashlessPaymentMethod);
                }
                // The paying member always gets an account as well. If that member is also in
                // memberList, CreateCashlessAccount is called twice for the same id.
                taccount.CreateCashlessAccount(memberId, 0, 0, 0, cashlessPaymentMethod);
            }
            // Processes the session as paid with "0" as the auth id. The out argument overwrites
            // the validation message, and a receipt id above 0 is the success signal used below.
            salesReceiptId = webPayment.ProcessWebPayment(siteId, memberId, paymentSessionId, "0", true, WebPaymentInd.Paid,
                                            paymentMethodId, userId, pcId,
                                            string.Empty, out message, locationInd, typeInd: typeInd, linkId: linkId,
                                              includeInvoicingSales: includeInvoicingSales,
                                              accountTypeInd: accountTypeInd
                                              );

            var isReceiptInserted = salesReceiptId > 0 ? true : false;
            var saleInvoiceData = GetSaleInvoicesData();
            // With no receipt, no allocation is added and nothing is removed from the basket.
            if (isReceiptInserted)
            {
                foreach (int salesInvoiceId in salesInvoiceIds)
                {
                    var salesInvoiceDetails = saleInvoiceData.Retrieve(salesInvoiceId);

                    // Zero-total invoices are given an explicit zero-amount allocation to the new
                    // receipt. Only results in the Loaded state qualify.
                    if (salesInvoiceDetails.DataState == Transport.DataState.Loaded &&  salesInvoiceDetails.Total == 0.0m)
                    {
                        var allocation = new Data.DataEntities.SalesReceiptsAllocations()
                                    {
                                        AmountAllocated = 0.0m,
                                        DateAllocated = DateTime.Now,
                                        PCID = pcId,
                                        SalesInvoiceID = salesInvoiceId,
                                        SalesReceiptID = salesReceiptId,
                                        UserID = userId
                                    };
                        saleInvoiceData.InsertSalesReceiptAllocation(allocation);
                    }

                    // Every paid invoice, zero-total or not, is removed from the basket after the
                    // receipt exists.
                    Delete(memberId, salesInvoiceId);
                }
            }

            return isReceiptInserted;
        }
        /// <summary>
        /// Builds a payment-manager URL for a new session. Unlike GetOnlineAuthPaymentManagerUrl,
        /// no invoices are validated or passed, and message is always returned empty.
        /// </summary>
        public string GetOnlineAuthPaymentManagerUrlWithoutChecks(string paymentMethodId, int memberId, int pcId, 
            string siteId, string userId, int locationInd, string returnUrl, string cancelUrl, string postbackUrl,
            string preferredPaymentProvider, string paymentManagerBaseUrl, string paymentManagerAppId, string additionalQueryStringItems,
            out string message, out string paymentSessionId, int typeInd)
        {
            paymentSessionId = System.Guid.NewGuid().ToString();
            var paymentManagerHelper = new PaymentManagerHelper(_dbName, _serverName, _userId, _password,
                                                                _useTrustedSecurity,
                                                                _applicationName);
            message = string.Empty;
            var url = paymentManagerHelper.PrepareUrlWithoutChecks(paymentSessionId, siteId,
                             memberId, true, false, returnUrl, cancelUrl, postbackUrl,
                             preferredPaymentProvider, paymentManagerBaseUrl, paymentManagerAppId, paymentMethodId,
                             additionalQueryStringItems);

            return url;
        }
        /// <summary>
        /// Validates all invoices in the same way as the manual pay path, then prepares the
        /// session. The returned paymentSessionId and onlineAuthId are the values
        /// PayInvoicesViaOnlineAuthPaymentMethod takes.
        /// </summary>
        public string GetOnlineAuthPaymentManagerUrl(System.Collections.Generic.List<int> salesInvoiceIds, string paymentMethodId, int memberId, int pcId,
            string siteId, string userId, int locationInd, string returnUrl, string cancelUrl, string postbackUrl,
            string preferredPaymentProvider, string paymentManagerBaseUrl, string paymentManagerAppId, string additionalQueryStringItems,
            out string message, out string paymentSessionId, int typeInd, out string onlineAuthId)
        {
            paymentSessionId = System.Guid.NewGuid().ToString();
            var paymentManagerHelper = new PaymentManagerHelper(_dbName, _serverName, _userId, _password,
                                                                _useTrustedSecurity,
                                                                _applicationName);
            message = string.Empty;
            foreach (var salesInvoiceId in salesInvoiceIds)
                try
                {
                    paymentManagerHelper.ValidateInvoiceForPayment(salesInvoiceId, memberId);
                }
                catch(Exception e)
                {
                    message = message + e.Message + "|";
                }

            if (!string.IsNullOrEmpty(message))
            {
                // Throws the joined validation failures without their trailing "|", before
                // PreparePayments is called.
                throw new Exception(message.Remove(message.Length - 1));
            }

            // Passes true, false for the two flags where the manual pay path passes false, true,
            // and also passes the caller's URLs and provider settings.
            var url = paymentManagerHelper.PreparePayments(paymentSessionId, siteId,
                             memberId, true, false, salesInvoiceIds, returnUrl, cancelUrl, postbackUrl,
                             preferredPaymentProvider, paymentManagerBaseUrl, paymentManagerAppId, paymentMethodId,
                             additionalQueryStringItems, out onlineAuthId);

            return url;

        }
        /// <summary>
        /// Refund variant: it validates sales receipts instead of invoices, using
        /// ValidateReceiptForRefund with the same "|" aggregation, then prepares a refund session.
        /// </summary>
        public string GetOnlineAuthPaymentManagerUrlForRefund(System.Collections.Generic.List<int> salesReceiptIds, string paymentMethodId, int memberId, int pcId,
            string siteId, string userId, int locationInd, string returnUrl, string cancelUrl, string postbackUrl,
            string preferredPaymentProvider, string paymentManagerBaseUrl, string paymentManagerAppId, string additionalQueryStringItems,
            out string message, out string paymentSessionId, int typeInd, out string onlineAuthId)
        {
            paymentSessionId = System.Guid.NewGuid().ToString();
            var paymentManagerHelper = new PaymentManagerHelper(_dbName, _serverName, _userId, _password,
                                                                _useTrustedSecurity,
                                                                _applicationName);
            message = string.Empty;

            foreach (var salesReceiptId in salesReceiptIds)
                try
                {
                    paymentManagerHelper.ValidateReceiptForRefund(salesReceiptId, memberId);
                }
                catch (Exception e)
                {
                    message = message + e.Message + "|";
                }

            if (!string.IsNullOrEmpty(message))
            {
                // Any receipt failing validation stops the call before PreparePaymentsForRefund
                // runs.
                throw new Exception(message.Remove(message.Length - 1));
            }

            var url = paymentManagerHelper.PreparePaymentsForRefund(paymentSessionId, siteId,
                             memberId, true, false, salesReceiptIds, returnUrl, cancelUrl, postbackUrl,
                             preferredPaymentProvider, paymentManagerBaseUrl, paymentManagerAppId, paymentMethodId,
                             additionalQueryStringItems, out onlineAuthId);

            return url;

        }
        /// <param name="paymentSessionId">The paymentSessionId received as a response to the paymentManager URL</param>
        /// <param name="salesInvoiceIds">SalesInvoiceId to Pay</param>
        /// <param name="paymentMethodId">PaymentMethodId to use for the payment. NULL for CASH</param>
        /// <param name="memberId">MemberId for the invoices which are being balanced</param>
        /// <param name="pcId">PC Inserting this record</param>
        /// <param name="siteId">Site from which record is being recorded</param>
        /// <param name="userId">User posting this transaction</param>
        /// <param name="locationInd">Location that the member is at while performing this transaction.</param>
        /// <param name="message">Error message</param>
        /// <param name="typeInd">SalesReceipt Receipttype indicator</param>
        /// <param name="salesReceiptId">SalesReceiptID generated for the last payment inserted in the WebPayment table</param>
        /// <param name="linkId">SalesReceipt Link ID indicator</param>
        /// <param name="includeInvoicingSales">Include Member Related Account(s)</param>
        /// <param name="accountTypeInd">AccountTypeInd of </param>
        /// <param name="payOffSelectedInvoicesOnly">Has to be set to true if the payments need to be applied for ONLY the invoices passed</param>
        public bool PayInvoicesViaOnlineAuthPaymentMethod(string paymentSessionId, System.Collections.Generic.List<int> salesInvoiceIds,
            string paymentMethodId, int memberId, int pcId, string siteId,
            string userId, int locationInd, out string message, int typeInd, string onlineAuthID, out int salesReceiptId,
            int linkId = 0, bool includeInvoicingSales = false,
            int accountTypeInd = 0, bool payOffSelectedInvoicesOnly = false, bool isCashlessProduct = false, ApplicationFacingType facingType = ApplicationFacingType.MemberFacing)
        {
        
            // Created before validation and chosen by _dbName, as in the manual path.
            var webPayments = !string.IsNullOrEmpty(_dbName) ? new WebPayments(_dbName, _serverName,_userId, _password, _useTrustedSecurity, _applicationName) : new WebPayments();
            var paymentManagerHelper = new PaymentManagerHelper(_dbName, _serverName, _userId, _password,
                                                                _useTrustedSecurity,
                                                                _applicationName);
            message = string.Empty;
            // Same all-invoices validation and combined exception as in the manual path.
            foreach (var salesInvoiceId in salesInvoiceIds)
                try
                {
                    paymentManagerHelper.ValidateInvoiceForPayment(salesInvoiceId, memberId);
                }
                catch(Exception e)
                {
                    message = message + e.Message + "|";
                }
            if (!string.IsNullOrEmpty(message))
            {
                throw new Exception(message.Remove(message.Length - 1));
            }
            var sharedGlobalConfig = new SharedGlobalConfig();
            // Same cashless-account creation as the manual path, driven by the payments recorded
            // under the caller's paymentSessionId.
            if (isCashlessProduct && sharedGlobalConfig.IsCashlessEnabled(facingType))
            {
                var cashlessPaymentMethod = sharedGlobalConfig.CashlessPaymentMethod();
                if (string.IsNullOrEmpty(cashlessPaymentMethod))
                {
                    cashlessPaymentMethod = paymentMethodId;
                }
                var taccount = !string.IsNullOrEmpty(_dbName)
                                   ? new CashlessAccount(_dbName, _serverName, _userId, _password, _useTrustedSecurity,
                                                         _applicationName)
                                   : new CashlessAccount();
                var payments = webPayments.GetMemberPayments(-1, paymentSessionId, true, false, false, 0);
                var memberList = new List<int>();
                foreach (var webPayment in payments)
                {
                    if (webPayment.ForMemberID != null && !memberList.Contains((int)webPayment.ForMemberID))
                        memberList.Add((int)webPayment.ForMemberID);
                }
                foreach (var toMemberId in memberList)
                {
                    taccount.CreateCashlessAccount(toMemberId, 0, 0, 0, cashlessPaymentMethod);
                }
                taccount.CreateCashlessAccount(memberId, 0, 0, 0, cashlessPaymentMethod);
            }

            // Passes the onlineAuthID received from the payment manager where the manual path
            // passes "0". The invoice list is passed only when payOffSelectedInvoicesOnly is true;
            // otherwise null is sent.
            salesReceiptId = webPayments.ProcessWebPayment(siteId, memberId, paymentSessionId, onlineAuthID, true, WebPaymentInd.Paid,
                                           paymentMethodId, userId, pcId,
                                            string.Empty, out message, locationInd, typeInd: typeInd, linkId: linkId,
                                             includeInvoicingSales: includeInvoicingSales,
                                             accountTypeInd: accountTypeInd,
                                              salesInvoiceIds: (payOffSelectedInvoicesOnly ? salesInvoiceIds : null)
                                              );

            // Success means a receipt id above 0. Only then are allocations added and the basket
            // cleaned up.
            var isReceiptInserted = salesReceiptId > 0 ? true : false;
            var saleInvoiceData = GetSaleInvoicesData();
            if (isReceiptInserted)
            {
                foreach (var salesInvoiceId in salesInvoiceIds)
                {
                    var salesInvoiceDetails = saleInvoiceData.Retrieve(salesInvoiceId);
                    // Same rule as the manual path: an invoice that loads with a total of exactly
                    // 0 gets a zero-amount allocation to the new receipt.
                    if (salesInvoiceDetails.DataState == Transport.DataState.Loaded && salesInvoiceDetails.Total == 0.0M)
                    {
                        var allocation = new Data.DataEntities.SalesReceiptsAllocations()
                        {
                            AmountAllocated = 0.0M,
                            DateAllocated = DateTime.Now,
                            PCID = pcId,
                            SalesInvoiceID = salesInvoiceId,
                            SalesReceiptID = salesReceiptId,
                            UserID = userId
                        };
                        saleInvoiceData.InsertSalesReceiptAllocation(allocation);

                    }

                    // Delete records from MemberBasket
                    Delete(memberId, salesInvoiceId);
                }
            }

            return isReceiptInserted;
        }
        /// <summary>
        /// Applies basket discount by running the same code as  for inserting a new sale –
        /// i.e. uses SaleDetails.InsertSalesInvoiceAndSalesInvoiceProducts, but also inserts a discount line in the basket.
        /// </summary>
        public int ApplyBasketDiscount(Transport.ApplyBasketDiscountRequest request)
        {
            // Obtained before the branch, although only the insert branch below reads it.
            var memberBasketHelperData = GetSalesHistoryData();

            // A positive SalesInvoiceId takes the update path: UpdateDiscountAmounts is called on
            // that invoice and its bool result is mapped to 1 or 0.
            if (request.SalesInvoiceId > 0)
            {
                var memberBasketData = GetMemberBasketData();

                return (memberBasketData.UpdateDiscountAmounts(request.SalesInvoiceId, request.DiscountAmount)) ? 1 : 0;
            }
            else
            {
                
                var memberBasketHelperSalesData = GetSalesDetailsData();

                // The member's current basket supplies the product whose tax and time-band details
                // the discount lines copy.
                var memberBasketDetails = memberBasketHelperData.GetMemberBasket(request.MemberId, request.PcId, request.PartyBookingIndicator);

                Transport.ResultObjects.MemberBasketItems productObject = null;

                // With no ProductId, the first basket item that has any product is used. Otherwise
                // the match ignores case through ToLower.
                if (string.IsNullOrEmpty(request.ProductId))
                {
                    productObject = memberBasketDetails.FirstOrDefault(p => p.ProductId != null);
                }
                else
                {
                    productObject =
                        memberBasketDetails.FirstOrDefault(p => p.ProductId != null && p.ProductId.ToLower() == request.ProductId.ToLower());
                }
                // If no basket item matches, nothing is inserted and the method returns 0.
                if (productObject != null)
                {

                    // Builds two lines for the same product: one at the discount amount with
                    // quantity 1, and one priced 0 with quantity -1. Example: DiscountAmount 5
                    // gives (5, 1) and (0, -1), so the quantities net to zero.
                    var productDetailsForDiscountInsert = new SaleDetails.SoldProduct[2];
                    productDetailsForDiscountInsert[0] = new SaleDetails.SoldProduct();
                    productDetailsForDiscountInsert[0].Id = productObject.ProductId;
                    productDetailsForDiscountInsert[0].Price = request.DiscountAmount;
                    productDetailsForDiscountInsert[0].Quantity = 1;
                    productDetailsForDiscountInsert[0].TaxRate = productObject.TaxRate;
                    productDetailsForDiscountInsert[0].CalculatedPriceLevel = request.PriceLevel;
                    productDetailsForDiscountInsert[0].TaxCodeId = productObject.TaxCodeId;
                    productDetailsForDiscountInsert[0].TimeBandId = productObject.TimeBandId;

                    productDetailsForDiscountInsert[1] = new SaleDetails.SoldProduct();
                    productDetailsForDiscountInsert[1].Id = productObject.ProductId;
                    productDetailsForDiscountInsert[1].Price = 0.0m;
                    productDetailsForDiscountInsert[1].Quantity = -1;
                    productDetailsForDiscountInsert[1].TaxRate = productObject.TaxRate;
                    productDetailsForDiscountInsert[1].CalculatedPriceLevel = request.PriceLevel;
                    productDetailsForDiscountInsert[1].TaxCodeId = productObject.TaxCodeId;
                    productDetailsForDiscountInsert[1].TimeBandId = productObject.TimeBandId;

                    // Null TypeOfDiscount gives the generic text; Value and Percentage get their
                    // own texts; any other parsed value falls back to generic. Enum.Parse is
                    // case-sensitive and throws ArgumentException for a name not in
                    // TypeOfDiscount.
                    var discountValue = request.TypeOfDiscount == null ? "POS Basket Discount" : ((TypeOfDiscount)Enum.Parse(typeof(TypeOfDiscount), request.TypeOfDiscount)) == TypeOfDiscount.Value
                        ? "POS Basket Value Discount"
                        : ((TypeOfDiscount)Enum.Parse(typeof(TypeOfDiscount), request.TypeOfDiscount)) == TypeOfDiscount.Percentage
                            ? "POS Basket Percentage Discount" : "POS Basket Discount";
                    
                    // A SaleLinkId above 0 overrides whichever text was chosen above with the
                    // item-discount text.
                    if (request.SaleLinkId != null && request.SaleLinkId > 0)
                    {
                        discountValue = "POS Item Discount";
                    }

                    // SiteId is passed for both site arguments. The new invoice id must be above 0
                    // for the discount record to be inserted.
                    var salesInvoiceId = memberBasketHelperSalesData.InsertSalesInvoiceAndSalesInvoiceProducts(productDetailsForDiscountInsert,
                        request.MemberId, request.PcId, request.SiteId, request.SiteId, request.DiscountAmount, discountValue, DateTime.Now, request.UserId,
                        null, null, 3, 0, true, null, request.SaleLinkId, null);

                    if (salesInvoiceId > 0)
                    {
                        var memberBasketData = GetMemberBasketData();

                        // Links the discount percentage and reason code to the new invoice. The
                        // bool result is mapped to 1 or 0.
                        return memberBasketData.InsertSalesInvoiceDiscounts(request.MemberId, salesInvoiceId,
                                                                            request.DiscountPercentage,
                                                                            request.ReasonCodeId) ? 1 : 0;
                    }
                }

                // Reached when no basket item matched or the invoice insert returned 0 or less.
                return 0;
                
            }
        }

        #endregion
        #region IBaseDataObject Members

        /// <summary>
        /// Returns the stored value, which is null when the instance was built without settings.
        /// </summary>
        public string DbName
        {
            get { return _dbName; }
        }

        public string ServerName
        {
            get { return _serverName; }
        }

        #endregion
    }
}
