/*
 * Turns raw card swipes into members and decides what happens at an entry point. A swipe can be
 * resolved in several ways: by member card id, by the reference of a product bought that day, by a
 * subscription reference, or by a booking reference or barcode. Each of these ends in the numeric
 * GetMember lookup. Entry points are resolved from a definition string or a "$panel:slave:site"
 * form. They are then checked either for the member or, when the member id is 0, for the
 * non-member reference taken from the swipe. SellProducts depends on call order: it first runs the
 * string CheckEntryPoint, then GetProductPrices reads the EntryStatus left on that checked entry
 * to pick a price level. The log helper is created in the constructor; the config helper is
 * created lazily and then shared by the sale and event-log code.
 */
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Buisness.EntryPoint;
using static MeldaRen.Core.Buisness.Product;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using SoldProduct = MeldaRen.Core.HelperClasses.SaleDetails.SoldProduct;
using EntryPoints = MeldaRen.Core.Buisness.EntryPoint.EntryPoints;
using ProductWithPrice = MeldaRen.Core.Buisness.Product.ProductWithPrice;
using Members = MeldaRen.Core.Data.Members;
using Attendance = MeldaRen.Core.Buisness.Attendance;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using AccessControl.Models;

namespace AccessControl.Helpers
{
    public class MemberHelper
    {
        #region properties

        /// <summary>
        /// Created on first use by SellProducts or WriteToPlus2EventLog and then reused for the
        /// rest of this instance's life.
        /// </summary>
        private ApplicationConfigHelper _config { get; set; }

        private LogHelper logHelper { get; set; }

        #endregion

        public MemberHelper()
        {
            // The property has no initializer, so this always creates the logger; every method
            // logs through it, so it must exist before any other call.
            logHelper = logHelper ?? new LogHelper();
        }
        /// <summary>
        /// Returns null with "Invalid member swipe" when the card id is blank or the lookup finds
        /// no member or a deleted one; on success errorMessage is empty and a new Member is built
        /// from the id alone.
        /// </summary>
        public Member GetMember(string cardId, out string errorMessage)
        {
            errorMessage = "";

            if (String.IsNullOrWhiteSpace(cardId))
            {
                logHelper.Warning.Log("Empty/Invalid Card ID");
                errorMessage = "Invalid member swipe";
                return null;
            }

            var memberObject = new Members();
             MemberDetails member = memberObject.RetrieveOrDieTrying(cardId);

             if (member == null || member.DataState == DataState.Deleted)
             {
                 logHelper.Warning.Log("Invalid Card ID - " + cardId);
                 errorMessage = "Invalid member swipe";
                 return null;
             }

             return new Member(member.MemberId);
        }

        /// <summary>
        /// Looks up by numeric member id and logs a warning on a missing or deleted member. It sets
        /// no error text, so callers using it must handle a null result themselves.
        /// </summary>
        public Member GetMember(int id)
        {
            var memberObject = new Members();

            MemberDetails member = memberObject.Retrieve(id);

            if (member == null || member.DataState == DataState.Deleted)
            {
                logHelper.Warning.Log("Invalid Member ID - " + id);
                return null;
            }

            return new Member(member.MemberId);

        }

        /// <summary>
        /// Records attendance with an explicit quantity and does not check the entry point's
        /// RecordAttendance flag, unlike the card-id overload further down.
        /// </summary>
        public void RecordAttendance(int memberId, EntryPoints entry, int qty)
        {
            Attendance memberAttendance = new Attendance();
            memberAttendance.RecordAttendanceAgainstEntryPoint(memberId, entry.Entrypoint.EntryPointId, qty);
            logHelper.Info.Log(string.Format("Attendance recorded at entrypoint {0}, member id {1}, quantity {2}", entry.Entrypoint.EntryPointId, memberId, qty));
        }

        /// <summary>
        /// The card id must parse as a long, and the purchase must exist and have been raised
        /// today. If the purchase is valid but the member is missing or deleted, this returns null
        /// while errorMsg stays empty, so callers must test the result, not just the message.
        /// </summary>
        public Member GetMemberProductRef(string cardId, EntryPoints entryPoint, out string errorMsg)
        {
            Member member = null;
            long productSwipeId = 0;
            errorMsg = "";

            if (long.TryParse(cardId, out productSwipeId))
            {
                var productObj = new MeldaRen.Core.Data.Products();
                ProductSwipeDetails productSwipe = productObj.GetProductSwipe(productSwipeId);
                if (productSwipe != null)
                {
                    // Only the calendar day is compared: a purchase raised at 23:59 yesterday is
                    // rejected at 00:01 today as "Purchase expired".
                    if (productSwipe.RaisedDate.Date == DateTime.Today)
                    {
                        member = GetMember(productSwipe.MemberId);
                    }
                    else
                    {
                        logHelper.Info.Log(string.Format("Product not purchased today for ref {0}, member {1}", productSwipeId, productSwipe.MemberId));
                        errorMsg = "Purchase expired";
                    }
                }
                else
                {
                    logHelper.Info.Log(string.Format("Product purchase not found ref {0}", productSwipeId));
                    errorMsg = "Purchase not found";
                }
            }
            else
            {
                logHelper.Warning.Log(string.Format("Invalid purchase card id {0}", cardId));
                errorMsg = "Invalid product swipe";
            }

            return member;
        }

        public byte[] GetMemberPicture(int id)
        {
            // Uses the Read database prefix for the picture lookup and returns whatever bytes that
            // lookup gives.
            var memberObj = new Members(BaseDataObject.DatabasePrefix.Read);
            return memberObj.RetrieveMemberPicture(id);
        }

        /// <summary>
        /// Resolves a subscription swipe; the id must parse as an int, the subscription must be
        /// dated for today and it must have usages left. On each failure, member stays null and
        /// errorMsg names the reason.
        /// </summary>
        public Member GetMemberSubscriptionRef(string cardId, EntryPoints entryPoint, out string errorMsg)
        {
            Member member = null;
            int subscriptionSwipeId = 0;
            errorMsg = "";

            if (int.TryParse(cardId, out subscriptionSwipeId))
            {
                var subscriptions = new Subscriptions();
                SubscriptionSwipeDetails subsSwipe = subscriptions.GetSubscriptionSwipeDetails(subscriptionSwipeId);
                if (subsSwipe != null)
                {
                    // Both bounds are inclusive, so a subscription whose EndDate is today is still
                    // accepted today.
                    if (subsSwipe.StartDate <= DateTime.Today && subsSwipe.EndDate >= DateTime.Today)
                    {
                        // A MaximumUsage of 0 is accepted whatever UsageRemaining holds. Otherwise
                        // at least one usage must remain: maximum 10 with 0 remaining gives
                        // "Usages expired".
                        if (subsSwipe.MaximumUsage == 0 || subsSwipe.UsageRemaining > 0)
                        {
                            member = GetMember(subsSwipe.MemberId);
                        }
                        else
                        {
                            logHelper.Info.Log(string.Format("No subscription usages left for ref {0}, member {1}", subscriptionSwipeId, subsSwipe.MemberId));
                            errorMsg = "Usages expired";
                        }
                    }
                    else
                    {
                        logHelper.Info.Log(string.Format("Subscription expired for ref {0}, member {1}", subscriptionSwipeId, subsSwipe.MemberId));
                        errorMsg = "Subscription expired";
                    }
                }
                else
                {
                    logHelper.Info.Log(string.Format("Subscription not found ref {0}", subscriptionSwipeId));
                    errorMsg = "Subscription not found";
                }
            }
            else
            {
                logHelper.Warning.Log(string.Format("Invalid subscription card id {0}", cardId));
                errorMsg = "Invalid subscription swipe";
            }

            return member;
        }

        /// <summary>
        /// Consumes one usage of a capped subscription. It returns false without writing anything
        /// for an unparsable id, a missing subscription, a MaximumUsage of 0 or no usages left.
        /// Dates are not rechecked here.
        /// </summary>
        public Boolean UpdateSubscriptionUsage(string cardId, string siteId)
        {
            int subscriptionSwipeId = 0;
            if (int.TryParse(cardId, out subscriptionSwipeId))
            {
                var subsObj = new Subscriptions();
                SubscriptionSwipeDetails subsSwipe = subsObj.GetSubscriptionSwipeDetails(subscriptionSwipeId);
                if (subsSwipe != null && subsSwipe.MaximumUsage > 0 && subsSwipe.UsageRemaining > 0)
                {
                    // The pre-decrement lowers the in-memory count and passes the new value, so 3
                    // remaining is stored as 2.
                    bool response = subsObj.UpdateSubscriptionsUsageRemaining(subsSwipe.SubTypeId, subscriptionSwipeId, subsSwipe.MemberId, --subsSwipe.UsageRemaining);
                    // An event is written only when the update succeeded and a site was given. The
                    // details text is the upper-cased subscription type followed by " (-1)".
                    if (response && siteId != null)
                    {
                        string strDetails = subsSwipe.SubTypeId.ToUpper() + " (-1)";                       
                        WriteToPlus2EventLog(8, siteId, subsSwipe.MemberId, strDetails);                                                                                             
                    }
                    return response;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries the card id as a numeric booking reference first and falls back to a barcode
        /// lookup with the raw string. The member is returned only if some booking's time window
        /// covers the current moment.
        /// </summary>
        public Member GetMemberBookingRef(string cardId, EntryPoints entryPoint, out string errorMsg)
        {
            Member member = null;
            int bookingRef = 0;
            errorMsg = "";

            List<BasicBookingDetails> bookings = null;
            if (int.TryParse(cardId, out bookingRef))
            {
                bookings = GetBookingFromRef(bookingRef);
            }

            // Also covers non-numeric card ids, for which bookings is still null because the
            // numeric lookup never ran.
            if (bookings == null || bookings.Count() == 0)
            {               
                bookings = GetBookingFromRefBarcode(cardId);
            }

            if (bookings == null || bookings.Count() == 0)
            {
                logHelper.Warning.Log(string.Format("Invalid booking card id {0}", cardId));
                errorMsg = "No valid bookings found";
                return member;
            }

            if (bookings != null)
            {
                errorMsg = "No valid bookings found";
                foreach (BasicBookingDetails booking in bookings)
                {
                    // The accepted window is widened by the entry point's grace periods: a
                    // 10:00–11:00 booking with 15 and 10 minutes of grace is valid from 9:45 up
                    // to, but not including, 11:10.
                    DateTime minBookingStartTime = booking.StartDate.AddMinutes(-entryPoint.Entrypoint.BookingSwipeGracePeriod);
                    DateTime maxBookingEndTime = booking.EndDate.AddMinutes(entryPoint.Entrypoint.BookingExitGracePeriod);

                    // The member is resolved once, from the first booking, and reused for the rest
                    // of the loop.
                    member = member ?? GetMember(booking.MemberID);

                    // A member id of 0 marks a non-member booking, so the names come from the
                    // booking's non-member fields.
                    if (booking.MemberID == 0)
                    {
                        member.FirstNames = booking.NonMemberFirstNames;
                        member.LastName = booking.NonMemberLastName;
                    }

                    // The first booking whose window covers now clears the error and ends the
                    // loop; if none does, the error survives and the member is discarded below.
                    if (DateTime.Now >= minBookingStartTime && DateTime.Now < maxBookingEndTime)
                    {
                        errorMsg = "";
                        break;
                    }
                }
            }
            else
            {
                errorMsg = "No bookings found";
            }

            if (!string.IsNullOrEmpty(errorMsg))
            {
                logHelper.Info.Log(string.Format("No bookings found for card id {0}", bookingRef));
                member = null;
            }
            return member;
        }

        /// <summary>
        /// Thin wrapper over the booking store's numeric-reference lookup.
        /// </summary>
        public List<BasicBookingDetails> GetBookingFromRef(int bookingRef)
        {
            IBookings bookingObj = new Bookings();
            return bookingObj.GetBookingDetailsFromBookingRef(bookingRef);
        }

        /// <summary>
        /// Receives the raw card string, because barcodes need not be numeric.
        /// </summary>
        internal List<BasicBookingDetails> GetBookingFromRefBarcode(string bookingRefBarcode)
        {
            IBookings bookingObj = new Bookings();
            return bookingObj.GetBookingDetailsFromBookingRefBarcode(bookingRefBarcode);
        }

        /// <summary>
        /// A leading "$" means "$panel:slave" with an optional ":site". For example "$3:12:ABC"
        /// looks up panel 3, slave 12 and site "ABC". Parts that fail to parse stay 0. Any other
        /// string is used directly as the entry point definition.
        /// </summary>
        public EntryPoints GetEntryPoint(string entryPoint)
        {
            string entryPointDef;
            if (entryPoint.StartsWith("$"))
            {
                int slaveNo = 0;
                int accessPanel = 0;
                string site = null;
                string[] entryPointParts = entryPoint.Substring(1).Split(new char[] { ':' });
                int.TryParse(entryPointParts[0], out accessPanel);
                int.TryParse(entryPointParts[1], out slaveNo);
                if (entryPointParts.Length >= 3)
                {
                    site = entryPointParts[2];
                }
                var entryPointsStoreObj = new MeldaRen.Core.Data.EntryPoints();
                entryPointDef = entryPointsStoreObj.RetrieveByPrefixAndSlaveNo(accessPanel, slaveNo, site);
            }
            else
            {
                entryPointDef = entryPoint;
            }

            try
            {
                // An empty definition, for example when no entry point matches the panel and
                // slave, gives null without logging.
                if (String.IsNullOrEmpty(entryPointDef))
                {
                    return null;
                }
                var entry = new EntryPoints(entryPointDef);
                return entry;
            }
            catch (Exception ex)
            {
                logHelper.Error.Log(string.Format("Invalid entry point {0} specified: {1}", entryPoint, ex.ToString()));
                return null;
            }
        }

        /// <summary>
        /// Runs the member check but returns the EntryPoints object rather than the check result,
        /// so callers such as SellProducts read the outcome from its state. Any exception is logged
        /// and gives null.
        /// </summary>
        public EntryPoints CheckEntryPoint(Member member, string entryPoint, EntrypointAccessedByType access, out int? usedSubscriptionRef)
        {
            usedSubscriptionRef = null;
            try
            {
                var entry = new EntryPoints(entryPoint);
                 var responses = entry.CheckEntryPoint(member, DateTime.Now, DateTime.Now, true, false, ApplicationFacingType.Keyboardless, true, access, out usedSubscriptionRef);
                 return entry;
            }
            catch (Exception ex)
            {
                logHelper.Error.Log(string.Format("Invalid entry point {0} for member {1}: {2}", entryPoint, member.MemberId, ex.ToString()));
                return null;
            }
        }

        /// <summary>
        /// Returns the allow/deny result. For member id 0 the swipe is checked as a non-member:
        /// only the reference matching the swipe type is set, and the others stay null.
        /// </summary>
        public bool CheckEntryPoint(Member member, EntryPoints entryPoint, SwipeHelper swiper, EntrypointAccessedByType access, out int? usedSubscriptionRef)
        {
            usedSubscriptionRef = null;
            try
            {
                if (member.MemberId == 0)
                {
                    int? subscriptionRef = null;
                    long? productId = null;
                    int? bookingRef = null;
                    
                    switch (swiper.SwipeType)
                    {
                        case SwipeTypes.Booking:
                            // Long booking barcodes are cut down to the reference by
                            // ExtractBookingRef.
                            int bookingReference = ExtractBookingRef(swiper.CardIdWithoutPrefix);
                            bookingRef = bookingReference;
                            break;
                        case SwipeTypes.Subscription:
                            int subscriptionReference = 0;
                            // An unparsable reference becomes 0 because TryParse writes 0 on
                            // failure.
                            int.TryParse(swiper.CardIdWithoutPrefix, out subscriptionReference);
                            subscriptionRef = subscriptionReference;
                            break;
                        case SwipeTypes.Product:
                            long productReference = 0;
                            long.TryParse(swiper.CardIdWithoutPrefix, out productReference);
                            productId = productReference;
                            break;

                    }

                    // On this path usedSubscriptionRef stays null, since only the member check can
                    // set it.
                    return entryPoint.CheckAllEntryPointsForNonMember(subscriptionRef, productId, bookingRef, DateTime.Now, DateTime.Now, true, ApplicationFacingType.Keyboardless);
                }
                else
                {
                    var responses = entryPoint.CheckEntryPoint(member, DateTime.Now, DateTime.Now, true, false, ApplicationFacingType.Keyboardless, true, access, out usedSubscriptionRef);
                    return responses;
                }
            }
            catch (Exception ex)
            {
                logHelper.Error.Log(string.Format("Error checking entry point {0} for member {1}: {2}", entryPoint.Entrypoint.EntryPointId, member.MemberId, ex.ToString()));
                return false;
            }
        }

        /// <summary>
        /// Edits entry.Responses in place, and the changes stay with the caller. The four
        /// membership response types are removed unconditionally, so they never block the result.
        /// It returns true only when an overridable machine, trainer-area or not-allowed response
        /// was present and no deny remains afterwards.
        /// </summary>
        public bool CheckIfEntryPointCanBeOverwritten(ref MeldaRen.Core.Buisness.EntryPoint.EntryPoints entry)
        {
            entry.Responses.RemoveAll(rsp => rsp.Type == EntrypointInfringementResponseType.MembershipGracePeriodExpired);
            entry.Responses.RemoveAll(rsp => rsp.Type == EntrypointInfringementResponseType.MembershipInvalid);
            entry.Responses.RemoveAll(rsp => rsp.Type == EntrypointInfringementResponseType.MembershipUsageGracePeriodExpired);
            entry.Responses.RemoveAll(rsp => rsp.Type == EntrypointInfringementResponseType.MembershipUsagesExceeded);

            // The null and true checks together admit only ApplyInfringement == false; such a
            // response must also not be a deny.
            if (entry.Responses.Any(rsp =>
                (rsp.Type == EntrypointInfringementResponseType.MachineNotAllowedForClassificationTypeAndScope && rsp.ApplyInfringement != null && rsp.ApplyInfringement != true && rsp.IsDeny == false)
                || (rsp.Type == EntrypointInfringementResponseType.NoStaffAttendanceAndMachineNotAllowedForClassificationTypeAndScopeForMinimumOf && rsp.ApplyInfringement != null && rsp.ApplyInfringement != true && rsp.IsDeny == false)
                || (rsp.Type == EntrypointInfringementResponseType.NoSuchTrainingSessionExistForMemberNowTheyAreTryingToAccessAreaRestrictedToTrainers && rsp.ApplyInfringement != null && rsp.ApplyInfringement != true && rsp.IsDeny == false)
                || (rsp.Type == EntrypointInfringementResponseType.MemberIsNotAllowedEntry && rsp.ApplyInfringement != null && rsp.ApplyInfringement != true && rsp.IsDeny == false)))
            {
                // All responses of these four types are removed, including deny ones of the same
                // type, once one overridable instance was found.
                entry.Responses.RemoveAll(rsp => rsp.Type == EntrypointInfringementResponseType.MachineNotAllowedForClassificationTypeAndScope);
                entry.Responses.RemoveAll(rsp => rsp.Type == EntrypointInfringementResponseType.NoStaffAttendanceAndMachineNotAllowedForClassificationTypeAndScopeForMinimumOf);
                entry.Responses.RemoveAll(rsp => rsp.Type == EntrypointInfringementResponseType.NoSuchTrainingSessionExistForMemberNowTheyAreTryingToAccessAreaRestrictedToTrainers);
                entry.Responses.RemoveAll(rsp => rsp.Type == EntrypointInfringementResponseType.MemberIsNotAllowedEntry);

                // Example: an overridable MemberIsNotAllowedEntry plus a deny of another type
                // leaves that deny in place, so the result is false.
                if (entry.Responses.Count(rsp => rsp.IsDeny == true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns -1 when the entry point check threw, 0 when no prices came back or nothing could
        /// be sold, and otherwise the result of the invoice insert.
        /// </summary>
        public int SellProducts(Member member, string[] productIds, string entryPointId, EntrypointAccessedByType access)
        {
            int? usedSubscriptionRef;
            EntryPoints entry = CheckEntryPoint(member, entryPointId, access, out usedSubscriptionRef);

            if (entry == null)
            {
                return -1;
            }

            IList<ProductWithPrice> productPrices = GetProductPrices(productIds, entry, member);

            if (productPrices == null || productPrices.Count == 0)
            {
                return 0;
            }

            List<SoldProduct> soldProductsList = new List<SoldProduct>();
            decimal grandTotal = 0;
            // Iterates the requested ids rather than the price list, so a repeated id (matched
            // case-insensitively) adds another line of quantity 1. For example, "A" and "a" at
            // 5.00 give two lines and a total of 10.00. Ids with no price are skipped silently.
            foreach (string productId in productIds)
            {
                 var product = productPrices.FirstOrDefault(p => p.ProductID.ToLower() == productId.ToLower());
                if (product != null)
                {
                    // A product that is priced but not allowed for purchase is logged and left off
                    // the invoice, while the rest of the sale goes ahead.
                    if (!product.IsPurchaseAllowed)
                    {
                        string strError = string.Format("Product {0} cannot be purchased for member {1} at entrypoint {2}", product.ProductID, member.MemberId, entryPointId);
                        logHelper.Warning.Log(strError);
                        continue;
                    }

                    var productSaleDetail = new SoldProduct
                    {
                        CalculatedPriceLevel = product.CalculatedPriceLevel,
                        Id = product.ProductID,
                        Price = product.Price,
                        Quantity = 1,
                        TaxCodeId = product.TaxCodeId,
                        TaxRate = product.TaxRate,
                        TimeBandId = product.TimeBandId
                    };

                    grandTotal += (productSaleDetail.Price * productSaleDetail.Quantity);
                    soldProductsList.Add(productSaleDetail);
                }
            }

            if (soldProductsList.Count > 0)
            {
                // The PC id, user id and payment method are read per site from configuration; the
                // PC id must convert to an int.
                _config = _config ?? new ApplicationConfigHelper();
                int pcId = Convert.ToInt32(_config.GetPropertyValue("GeneralSettings", "PCID", entry.Entrypoint.SiteId));
                string siteId = entry.Entrypoint.SiteId;
                string cashupId = "";
                string userId = _config.GetPropertyValue("GeneralSettings", "UserId", entry.Entrypoint.SiteId);
                string paymentMethod = _config.GetPropertyValue("QuestionSettings", "PaymentMethod", entry.Entrypoint.SiteId);

                // The sale object is disposed once the insert returns; the site id is passed twice
                // and the cash-up id is empty.
                using (var salesDetailsObject = new MeldaRen.Core.HelperClasses.SaleDetails())
                {
                    return salesDetailsObject.InsertSalesInvoiceAndSalesInvoiceProducts(soldProductsList.ToArray(), member.MemberId, pcId, siteId, siteId, grandTotal, cashupId, DateTime.Now, userId, paymentMethod, null);
                }
            }

            return 0;
        }

        /// <summary>
        /// Picks the price level from the checked entry's status. A deny gives null, so
        /// SellProducts returns 0. An infringement uses the member's infringement price level and
        /// passes member id -1 to the price lookup. Any other status leaves the price level empty.
        /// </summary>
        private IList<ProductWithPrice> GetProductPrices(string[] productIds, EntryPoints entryPoint, Member member)
        {
            DateTime minuteTimestamp = DateTime.Now;
            // The time is cut to the whole minute, so 14:37:52 is priced as 14:37:00.
            minuteTimestamp = new DateTime(minuteTimestamp.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
            string priceLevelId = string.Empty;
            bool isInfringementPrice = false;

            int memberId = member.MemberId;
            switch (entryPoint.EntryStatus)
            {
                case EntrypointResponse.Deny:
                    return null;
                case EntrypointResponse.AllowWithInfringement:
                    isInfringementPrice = true;
                    priceLevelId = member.InfringementPriceLevelID;
                    memberId = -1;
                    break;
                case EntrypointResponse.Allow:
                    priceLevelId = member.PriceLevelId;
                    break;
            }

            IList<ProductWithPrice> productPrices = null;
            try
            {
                productPrices = new ProductsWithPriceDetails(isInfringementPrice).GetMultipleProductsPriceDetail(memberId, productIds.ToList(),
                        priceLevelId, minuteTimestamp, entryPoint.Entrypoint.SiteId);
            }
            catch (Exception ex)
            {
                string productId = "";
                if (productIds.Length > 0)
                {
                    productId = productIds[0];
                }

                logHelper.Error.Log(String.Format("Error getting price for product {0} for member {1}: {2}", productId, member.MemberId, ex.ToString()));
            }

            return productPrices;
        }

        /// <summary>
        /// Card-based attendance is written only when the entry point is set to record attendance.
        /// </summary>
        public void RecordAttendance(Member member, EntryPoints entry, string cardId)
        {
            if (entry.Entrypoint.RecordAttendance)
            {
                Attendance memberAttendance = new Attendance();
                memberAttendance.RecordAttendanceAgainstEntryPoint(member.MemberId, entry.Entrypoint.EntryPointId, cardId);
                logHelper.Info.Log(string.Format("Attendance recorded at entrypoint {0}, card id {1}, member id {2}", entry.Entrypoint.EntryPointId, cardId, member.MemberId));
            }
        }

        /// <summary>
        /// Returns whether the swipe should be blocked; isDuplicate separately reports whether a
        /// duplicate was seen. A DuplicateSwipeDuration of 0 or less turns the check off.
        /// </summary>
        public bool CheckDuplicateSwipe(Member member, EntryPoints entry, string cardId, ref bool isDuplicate)
        {
            isDuplicate = false;
            if (entry.Entrypoint.DuplicateSwipeDuration > 0)
            {
                var entryPointObject = new MeldaRen.Core.Data.EntryPoints();
                // Scope 0 limits the search to this entry point; any other scope passes a null id.
                // ApplyToAllCardIDs passes the member id, and otherwise 0.
                string strEntryPointId = entry.Entrypoint.DuplicateSwipeScope == 0 ? entry.Entrypoint.EntryPointId : null;
                if (entryPointObject.CheckIfDuplicateSwipe(strEntryPointId, (entry.Entrypoint.ApplyToAllCardIDs ? member.MemberId : 0), cardId, entry.Entrypoint.DuplicateSwipeDuration))
                {
                    isDuplicate = true;
                    logHelper.Warning.Log(string.Format("Duplicate swipe at entrypoint {0}, card id {1}, member id {2}", entry.Entrypoint.EntryPointId, cardId, member.MemberId));
                    // A duplicate at an entry point that opens doors for duplicates sets
                    // isDuplicate but returns false, so entry is not blocked.
                    return !entry.Entrypoint.OpenDoorsForDuplicateSwipes;
                }
            }
            return false;
        }

        internal List<SiteModel> GetSites()
        {
            var sitesObj = new MeldaRen.Core.Data.Sites();

            var sites = sitesObj.GetAllSites();

            // The second-language description gets the same text as the main description.
            List<SiteModel> lstSites = sites.Select(s => new SiteModel()
            {
                SiteId = s.Id,
                SiteDescription = s.Description,
                SiteSecondLanguageDescription = s.Description
            }).ToList();

            return lstSites;
        }

        internal List<EntryPointModel> GetEntryPoints(string siteId)
        {
            var sitesObj = new MeldaRen.Core.Data.Sites();
            List<MeldaRen.Core.HelperClasses.Sites> theSites = sitesObj.GetAllSites();
            var entryPointObj = new MeldaRen.Core.Data.EntryPoints();
            var entryPoints = entryPointObj.GetAllEntryPoints();

            // A null or empty siteId returns every entry point. Otherwise sites are matched
            // case-insensitively, while the site description lookup uses exact id equality and
            // gives null when nothing matches.
            List<EntryPointModel> lstEntryPoints = entryPoints.Where(p => string.IsNullOrEmpty(siteId) || p.SiteId.ToLower() == siteId.ToLower())
                .Select(p => new EntryPointModel()
                {
                    id = p.Id,
                    description = p.Description,
                    siteId = p.SiteId,
                    siteDescription = theSites.Where(s => s.Id == p.SiteId).Select(x => x.Description).FirstOrDefault()
                }).ToList();

            return lstEntryPoints;
        }

        /// <summary>
        /// Fills the PC id and user id from configuration for the site; an empty PC id becomes 0.
        /// The remaining fields are passed as 0 or empty strings.
        /// </summary>
        internal void WriteToPlus2EventLog(int eventId, string siteId, int memberId, string details)
        {
            var eventLog = new global::MeldaRen.Core.Data.EventLog();

            _config = _config ?? new ApplicationConfigHelper();
            string strPcId = _config.GetPropertyValue("GeneralSettings", "PCID", siteId);
            int pcId = 0;
            if (!string.IsNullOrEmpty(strPcId))
            {
                pcId = Convert.ToInt32(strPcId);
            }
            string userId = _config.GetPropertyValue("GeneralSettings", "UserId", siteId);
            
            eventLog.WriteEventLog(siteId, eventId, userId, pcId, memberId, 0, details, "", "", "", "");           
        }

        /// <summary>
        /// Ids longer than 10 characters lose their last 4 before parsing. For example,
        /// "00012345670042" becomes "0001234567", which is 1234567. Shorter ids are parsed whole,
        /// and a failed parse gives 0.
        /// </summary>
        internal int ExtractBookingRef(string cardIdWithoutPrefix)
        {
            int bookingRef;

            if (cardIdWithoutPrefix.Length > 10)
            {
                int.TryParse(cardIdWithoutPrefix.Substring(0, cardIdWithoutPrefix.Length - 4), out bookingRef);
            }
            else
            {
                int.TryParse(cardIdWithoutPrefix, out bookingRef);
            }

            return bookingRef;            
        }
    }
}
