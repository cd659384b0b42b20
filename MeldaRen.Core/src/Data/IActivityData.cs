using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Data.DataEntities;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Summary description for Activities.
    /// </summary>
    public interface IActivityData
    {
        /// <summary>
        /// activityId defaults to null, in which case no activity id is passed.
        /// activitySetIdentifier is nullable.
        /// </summary>
        DataTable GetNotAvailableSlots(Guid? activitySetIdentifier, DateTime dateFrom, DateTime dateTo, int memberId, string activityId = null);

        DataTable GetDensityLimits(Guid? activitySetIdentifier, DateTime dateFrom, DateTime dateTo, string activityId = null);

        DataSet GetActivityDetailsList(Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo);

        /// <summary>
        /// Returns nothing; the activities are stored under activitySetIdentifier.
        /// </summary>
        void GetActivities(string[] activityIds, Guid activitySetIdentifier);

        /// <summary>
        /// Drops the set stored under activitySetIdentifier.
        /// </summary>
        void DeleteActivitySet(Guid activitySetIdentifier);

        DataTable ClassAvailability(ClassAvailabilityRequest req);

        /// <summary>
        /// midnightOffset is optional and defaults to null.
        /// </summary>
        DataTable ClassAvailability(string activityId, int memberId, string priceLevelId, DateTime? startDateTime,
                                          DateTime? endDateTime, string excludeDays, int activityTimeSpan,
                                          int? midnightOffset = null);

        /// <summary>
        /// The extended overload adds includeMemberBooked and webBookableOnly. currentDate,
        /// midnightOffset and showBeyondForwardBookingPeriod are optional.
        /// </summary>
        DataTable ClassAvailability(string activityId, int memberId, string priceLevelId, DateTime? startDateTime,
                                          DateTime? endDateTime, string excludeDays, int activityTimeSpan, bool includeMemberBooked,
                                          bool webBookableOnly, DateTime? currentDate=null, int? midnightOffset = null, bool showBeyondForwardBookingPeriod = false);


        /// <summary>
        /// The parameter is spelled activiytId in this and the next method.
        /// </summary>
        IList<ActivityBookableTimes> GetBookableTimes(string activiytId, DateTime dateTimeFrom, DateTime dateTimeTo);

        DataTable GetActivityInfoById(string activiytId);

        DataTable GetRestrictions(string activityId);

        /// <summary>
        /// Get advance booking period in days for current site
        /// </summary>
        /// <param name="siteId"></param>
        /// <returns></returns>
        int GetDefaultAdvancePeriod(string siteId);

        /// <summary>
        /// Get list of Activities based on the current SiteId
        /// </summary>
        /// <param name="siteId"></param>
        /// <returns></returns>
        List<ActivityBySiteID> GetActivitiesBySiteId(string siteId);

        /// <summary>
        /// dateTime is nullable. pricelevelId and siteGroupId are optional and default to null.
        /// </summary>
        List<ActivityBySiteID> GetActivities(string siteId, string activityTypeGroup, string bookingSheetId, 
                                             string activityDescription, DateTime? dateTime, string pricelevelId = null,
                                             string siteGroupId = null);

        /// <summary>
        /// Returns a list of available courses withing a free search period for a the given site
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="freeSearchPeriod"></param>
        /// <param name="tolerance"></param>
        /// <param name="activityTypeGroup"></param>
        /// <param name="bookingSheetId"></param>
        /// <param name="activityDescription"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        List<DataEntities.Course> GetAvailableCoursesByFreeSearchPeriod(string siteId, int freeSearchPeriod, int tolerance, string activityTypeGroup, string bookingSheetId,
                                                    string activityDescription, DateTime? dateTime, DateTime? currentDateTime = null);

        /// <summary>
        /// Returns a list of all course sessions for the given activity ignoring the availabilty of the sessions
        /// </summary>
        /// <param name="activityId"></param>
        /// <returns></returns>
        List<CourseSession> GetAllCourseSessions(string activityId);
    }
}
