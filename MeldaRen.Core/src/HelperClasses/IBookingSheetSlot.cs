/*
 * Declares two slot queries over a date range, one for a single activity and member, and one for
 * several activities with optional member, cut-off and product filters.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.HelperClasses
{
    public interface IBookingSheetSlot
    {
        /// <summary>
        /// entryPointId defaults to null, and futureBookingDays and bookingId both default to -1.
        /// </summary>
        List<BookingSheetSlot> GetAvailableSlots(string activityId, DateTime userSelectedStartDateTime,
                                        DateTime userSelectedEndDateTime, int memberId, string entryPointId = null,
                                        int futureBookingDays = -1, int bookingId = -1);

        /// <summary>
        /// memberId is nullable here, and productIds is a params array, so products can be listed
        /// after the named options.
        /// </summary>
        List<Slot> GetAvailableBookableSlots(string[] activityIds, DateTime startDate, DateTime endDate, int? memberId, int? futureBookingDays = -1,
            int? bookingCutOffTime = null, int? cutOffType = null, IActivityDetails activityDetails = null, params string[] productIds);
    }
}
