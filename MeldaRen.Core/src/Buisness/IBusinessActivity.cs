/*
 * Declares course lookups and class availability queries that return DataTable rows, extending the
 * base data object contract.
 */
namespace MeldaRen.Core.Buisness
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using MeldaRen.Core.Data;
    using MeldaRen.Core.Data.BaseObjects;
    using MeldaRen.Core.Data.DataEntities;
    using MeldaRen.Core.Transport.QueryObjects;
    using Constants;
    using MeldaRen.Core.Errors;

    public interface IBusinessActivity : IBaseDataObject
    {
        /// <summary>
        /// Takes member, price level, site and search tolerances plus nullable start and end dates;
        /// facing type and the unpaid basket flag have no defaults, so every caller sets them.
        /// </summary>
        List<Data.DataEntities.Course> GetAvailableCourses(int memberId, string priceLevelId, string siteId, int freeSearchPeriod, int tolerance, string entryPointId, string activityTypeGroup, string bookingSheetId, string activityDescription, DateTime? dateTime, DateTime? endDateTime, ApplicationFacingType facing, bool infringeOnUnpaidSalesInBasket);

        /// <summary>
        /// currentDateTime and midnightOffset default to null and showBeyondForwardBookingPeriod to
        /// false; any call to this overload produces an obsolete warning.
        /// </summary>
        [Obsolete("'ClassAvailability(...)' is deprecated, please use 'ClassAvailability(ClassAvailabilityRequest req)' instead.")]
        DataTable ClassAvailability(string activityId, int memberId, string priceLevelId, DateTime? startDateTime, DateTime? endDateTime, List<int> excludeDays, int timeSpan, bool includeMemberBooked, bool webBookableOnly, DateTime? currentDateTime = null, int? midnightOffset = null, bool showBeyondForwardBookingPeriod = false);

        DataTable ClassAvailability(ClassAvailabilityRequest req);
    }
}
