/*
 * Declares slot lookup across a site group and several activities over a date range, plus the
 * restrictions of one activity.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Business;
using Constants = MeldaRen.Core.Constants;

namespace MeldaRen.Core.HelperClasses
{
    public interface ISlotHelper
    {
        /// <summary>
        /// Beyond the required filters, a caller may pass visibility and cut-off limits, facing
        /// type, a non-member price level, an anonymous-mode flag and a ProductObjectPool; the
        /// basket flag defaults to true.
        /// </summary>
        List<Slot> GetSlots(string siteGroupId, string[] activityIds, DateTime dateFrom, DateTime dateTo, int memberId, string entryPointId,
            Dictionary<string, string> entryPointIdsPerSite, bool produceResultsPerSite, int? futureDaysVisible = null, int? bookingCutOffPeriod = null,
            Constants.Booking.CutOffType? cutOffType = null, Constants.ApplicationFacingType facingType = Constants.ApplicationFacingType.MemberFacing,
            bool infringeOnUnpaidSalesInBasket = true, string nonMemberPriceLevelId = null, bool isAnonymousModeOn = false, ProductObjectPool pool = null);

        List<ActivityRestriction> GetActivityRestrictions(string activityId);
    }
}
