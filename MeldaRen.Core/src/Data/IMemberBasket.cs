/*
 * Declares member basket operations keyed by member id and sales invoice id. They cover adding,
 * validating and deleting lines, adjusting quantities, amounts and discounts, transferring baskets
 * between members, and listing bookable classes. Most calls report their outcome as a bool.
 */
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
    public interface IMemberBasket : IBaseDataObject
    {
        bool Delete(int memberId, int salesInvoiceId);
        bool Add(int memberId, int salesInvoiceId, int pcId);
        bool ValidateMemberBasketSalesInvoiceID(int memberId, int salesInvoiceId);
        /// <summary>
        /// Takes site, user and pcid in addition to the ids, plus a deleteSalesInvoices flag.
        /// DeleteSubscriptionSale has the same parameter shape.
        /// </summary>
        bool DeleteProductSale(int memberId, int salesInvoiceId, string siteId, string userId, int pcid, bool deleteSalesInvoices);
        bool UpdateProductQuantity(int salesInvoiceId, int updatedQuantity);
        bool DeleteCourseFromBasket(int bookingRef);
        /// <summary>
        /// Returns an int, unlike the bool-returning add and delete calls.
        /// </summary>
        int AddUnpaidSalesToBasket(int memberid, int pcId);
        /// <summary>
        /// dateTime is nullable. The optional trailing parameters are isInfringed, which defaults
        /// to true, and endDateTime and activityId, which default to null.
        /// </summary>
        List<BookingSheetSlot> GetClassBookAndPay(int memberid, string siteID, string activityTypeGroup, string bookingSheetId, string activityDescription, DateTime? dateTime, string priceLevelId, int advBookingPeriod, bool isInfringed = true, DateTime? endDateTime = null, string activityId = null);
        /// <summary>
        /// Same parameters and defaults as GetClassBookAndPay, plus isAnonymousMode, which defaults
        /// to false.
        /// </summary>
        List<BookingSheetSlot> GetClassBookAndPayQuick(int memberid, string siteID, string activityTypeGroup, string bookingSheetId, string activityDescription, DateTime? dateTime, string priceLevelId, int advBookingPeriod, bool isInfringed = true, DateTime? endDateTime = null, string activityId = null, bool isAnonymousMode = false);
        List<PLOClass> GetPLOClasses(int memberId);
        List<PLOClass> GetPLOClasses(int memberId, string activityId);
        List<int> GetSalesIds(int memberId);
        bool UpdateProductAmount(int salesInvoiceId, decimal amount, decimal total);
        /// <summary>
        /// Carries the discount line's quantity, price, amount and id together with the new total.
        /// isFixDiscount marks the discount as fixed or not.
        /// </summary>
        bool UpdateProductQuantityForDiscount(int salesInvoiceId, decimal total, int discountItemQuantity, decimal discountItemPrice, decimal discountAmount, int discountId, bool isFixDiscount);
        void UpdateDiscountLinkIds(int memberId, int pcId);
        /// <summary>
        /// reasonCodeId is optional and nullable.
        /// </summary>
        bool InsertSalesInvoiceDiscounts(int memberId, int salesInvoiceId, decimal discountPercentage, int? reasonCodeId = null);
        bool UpdateDiscountAmounts(int salesInvoiceId, decimal discountAmount);
        /// <summary>
        /// Both transfer variants take the paying member, the basket member and pcId in the same
        /// order and return a bool.
        /// </summary>
        bool TransferMemberBasket(int payingMemberId, int basketMemberId, int pcId);
        bool TransferMemberBasketForSales(int payingMemberId, int basketMemberId, int pcId);
        bool DeleteSubscriptionSale(int memberId, int salesInvoiceId, string siteId, string userId, int pcId, bool deleteSalesInvoices);
    }
}
