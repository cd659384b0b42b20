/*
 * Declares booking creation for a member on an activity at a start time, in two forms that each
 * return an int. The short form needs only a few arguments and leaves the rest optional. The long
 * form also returns an error message, booking info and a booking reference through out parameters
 * and takes extra controls over waiting lists and advance-booking checks. Both share the basket,
 * payment method, logging, location, account type, invoice, move and non-member options.
 */
using System;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses.Enums;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.HelperClasses
{
    public interface IBookingDetails
    {
        /// <summary>
        /// Only activity, start time, member and user are required; locationInd defaults to 3,
        /// accountTypeInd to 0, pcIdForLogging to -1, saleLinkId to 0 and the facing type to
        /// member-facing.
        /// </summary>
        int MakeBooking(string activityId, DateTime startDateTime, int memberId, string userId, string entryPointId = null,
                        bool addToBasket = false, string paymentMethodIdFromClient = null, short pcIdForLogging = -1,
                        string siteIdForLogging = null, string[] productIds = null, bool isBookOnly = false,
                        int advanceBookingPeriod = 0, int locationInd = 3,
                        int accountTypeInd = 0, int? nextSalesInvoiceID = null, bool? moveBooking = false,
                        ApplicationFacingType facingType = ApplicationFacingType.MemberFacing,
                        NonMemberInfo nonMemberInfo = null, int saleLinkId = 0,
                        string displayName = "", string contactInfo = "");

        /// <summary>
        /// Here productIds, entry point, basket, payment and logging arguments are required, and
        /// the trailing optional ones add a waiting-list override, advance-booking verification, a
        /// caller-supplied current time and party booking details. C# requires every implementation
        /// to assign all three out values before returning normally.
        /// </summary>
        int MakeBooking(string activityId, DateTime startDateTime, int memberId, string[] productIds, bool shouldBeFreeActivity,
                        out ErrorMessage errorMessage, out BookingInfo bookingInfo, string userId,
                        out int bookingRef, string entryPointId, bool addToBasket, string paymentMethodIdFromClient, short pcIdForLogging,
                        string siteIdForLogging, bool isBookOnly, int advanceBookingPeriod, int locationInd,
                        int accountTypeInd, int? nextSalesInvoiceID = null, bool? moveBooking = false,
                        ApplicationFacingType facingType = ApplicationFacingType.MemberFacing, bool infringeOnUnpaidSalesInBasket = true,
                        NonMemberInfo nonMemberInfo = null, int saleLinkId = 0, bool isWaitingListOverride = false,
                        string displayName = "", string contactInfo = "", int? futureBookingDays = null,
                        string dateTimeFormat = null, bool shallVerifyAdvanceBookingPeriod = false, DateTime? currentDateTime = null, PartyBooking partyBookingDetails = null);

    }
}
