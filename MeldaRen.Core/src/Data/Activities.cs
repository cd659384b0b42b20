using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants.Activity;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Data.Map;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Data access class for activities, classes, courses and their sessions, products and availability.
    /// </summary>
    public class Activities : BaseDataObject, IActivityData
    {

        #region Constant Parameters
        
        #region Activity Result Set Constants

        public const string ActivityId = "ID";
        public const string Description = "Description";
        public const string SecondLanguageDescription = "SecondLanguageDescription";
        public const string OriginalStartTime = "OriginalStartTime";
        public const string OriginalStartDate = "OriginalStartDate";
        public const string OriginalEndDate = "OriginalEndDate";
        public const string ChargeProductsOnceInd = "ChargeProductsOnceInd";
        public const string ActivityType = "ActivityType";

        #endregion

        #endregion //Constant Parameters

        #region Constructors

        /// <summary>
        /// Function to pass the db name and server name to construct the Activities class.
        /// </summary>
        /// <param name="dbName">DB Name.</param>
        /// <param name="serverName">Server Name.</param>
        public Activities(string dbName, string serverName)
            : base(dbName, serverName)
        {

        }

        /// <summary>
        /// Empty constructor. To be used only in locations where DB name and Server name are not 
        /// needed. Using the default constructor to connect to the DB would result in exception
        /// </summary>
        public Activities()
        {
        }

        public Activities(string dbName, string serverName, string userId, string password,  bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
		{

		}

        #endregion //Constructors

        #region Methods

        /// <summary>
        /// Function to get activities for a given site based on member.
        /// </summary>
        /// <param name="siteId">Site id of activity.</param>
        /// <param name="memberId">Member id of activity.</param>
        /// <param name="timeSpan">time span value.</param>
        /// <returns>Activity result based on member and site.</returns>
        public List<ActivityResults> GetAllActivities(string siteId, int memberId, int timeSpan)
        {
            // An empty group ID and web-bookable-only are passed on to the full overload.
            return GetAllActivities(siteId, memberId, "", true, timeSpan);
        }
        /// <summary>
        /// Function to get activities for a given site.
        /// </summary>
        /// <param name="siteId">siteID from which to find activities.</param>
        /// <returns>Activity result based on sites.</returns>
        public List<ActivityBySiteID> GetActivitiesBySiteId(string siteId)
        {
            ResetParameters();

            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);

            return ActivitesBySiteIDMap.Map(ExecuteDataTable("GCUSP_GetActivitiesBySite", CommandType.StoredProcedure));
        }


		public List<ActivitiesAtSite> GetActivitiesForActivityGroup(string siteId, bool webBookableOnly = true)
		{
			List<ActivitiesAtSite> actSitesList = new List<ActivitiesAtSite>();

			ResetParameters();
			// -1 is sent as the member ID, together with a null site turned into an empty string.
			SetInputParameter("@MemberID", SqlDbType.Int, -1);
			SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId ?? "");
			SetInputParameter("@WebBookableOnly", SqlDbType.Bit, webBookableOnly);

			var rdr = ExecuteStoredProc("GCUSP_GetActivities");

			while (rdr.Read())
			{
				actSitesList.Add(new ActivitiesAtSite
				{
					ActivityID = Convert.ToString(rdr[ActivityId]),
					SiteID = Convert.ToString(rdr["SiteID"]),
                    ActivityGroupID = Convert.ToString(rdr["ActivityGroupID"])
				});
			}
			rdr.Close();
			return actSitesList;
		}

        public List<ActivityBySiteID> GetActivities(string siteId, string activityTypeGroup, string bookingSheetId, string activityDescription,
            DateTime? dateTime, string priceLevelId = null,string siteGroupId =null)
        {
            ResetParameters();

            // Empty filters are left out entirely rather than sent as empty strings, so the
            // procedure's defaults decide what "no filter" means.
            if (!string.IsNullOrEmpty(siteId))
                SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);

            if (!string.IsNullOrEmpty(activityTypeGroup))
                SetInputParameter("@ActivityTypeGroupId", SqlDbType.NVarChar, activityTypeGroup);

            if (!string.IsNullOrEmpty(bookingSheetId))
                SetInputParameter("@ResourceProductGroupId", SqlDbType.NVarChar, bookingSheetId);

            if (!string.IsNullOrEmpty(activityDescription))
                SetInputParameter("@ActivityDescription", SqlDbType.NVarChar, activityDescription);

            if (dateTime.HasValue)
            {
                SetInputParameter("@DateTime", SqlDbType.DateTime, dateTime);
            }

            if (!string.IsNullOrEmpty(priceLevelId))
            {
                SetInputParameter("@PriceLevelId", SqlDbType.NVarChar, priceLevelId);
            }

            if (!string.IsNullOrEmpty(siteGroupId))
                SetInputParameter("@SiteGroupId", SqlDbType.NVarChar, siteGroupId);

            return ActivitesBySiteIDMap.Map(ExecuteDataTable("GCUSP_GetActivitiesBySite", CommandType.StoredProcedure));
        }

        public List<DataEntities.Course> GetAvailableCoursesByFreeSearchPeriod(string siteId, int freeSearchPeriod, int tolerance, string activityTypeGroup, string bookingSheetId, 
            string activityDescription, DateTime? dateTime,DateTime? currentDateTime=null)
        {
            ResetParameters();

            SetInputParameter("@SiteId", SqlDbType.NVarChar, siteId);
            SetInputParameter("@ActivityTimeSpanDays", SqlDbType.Int , freeSearchPeriod);
            SetInputParameter("@Tolerance", SqlDbType.Int , tolerance);            

            if (!string.IsNullOrEmpty(activityTypeGroup))
                SetInputParameter("@ActivityTypeGroupId", SqlDbType.NVarChar, activityTypeGroup);

            if (!string.IsNullOrEmpty(bookingSheetId))
                SetInputParameter("@ResourceProductGroupId", SqlDbType.NVarChar, bookingSheetId);

            if (!string.IsNullOrEmpty(activityDescription))
                SetInputParameter("@ActivityDescription", SqlDbType.NVarChar, activityDescription);

            if (dateTime.HasValue)
            {
                SetInputParameter("@DateTime", SqlDbType.DateTime, dateTime);
            }          

            // The current time is sent only when given, so otherwise the procedure's own clock
            // applies.
            if (currentDateTime.HasValue)
            {
                SetInputParameter("@CurrentDateTime", SqlDbType.DateTime, currentDateTime.Value);
            }

            return CoursesMap.Map(ExecuteDataTable("GCUSP_GetAvailableCourses", CommandType.StoredProcedure));
        }
        
        public List<CourseSession> GetAllCourseSessions(string activityId)
        {
            ResetParameters();

            SetInputParameter("@ActivityId", SqlDbType.NVarChar, activityId);

            return CourseSessionMap.Map(ExecuteDataTable("GCUSP_GetAllCourseSessions", CommandType.StoredProcedure));
        }

        /// <summary>
        /// Function to get the avaiable classes for a give activity based on different parameters supplied.
        /// This overload will only return the table that the legacy Connect uses.
        /// </summary>
        /// <param name="activityId">Identifier for the activity.</param>
        /// <param name="memberId">ID of the member making the booking</param>
        /// <param name="priceLevelId">ID of the price level to be used.</param>
        /// <param name="startDateTime">Start date of the session.</param>
        /// <param name="endDateTime">End date of the session.</param>
        /// <param name="excludeDays">Comma-separated list of days to exclude form the search. Can also contain other markers like Blockout, Free-Forward, etc</param>
        /// <param name="activityTimeSpan">Timespan for the search starting from the current date.</param>
        /// <param name="midnightOffset">Site MidnightOffset in minutes from UTC.</param>
        /// <returns>DataTable containing the list of available classes.</returns>
        [Obsolete("'ClassAvailability(...)' is deprecated, please use 'ClassAvailability(ClassAvailabilityRequest req)' instead.")]
        public DataTable ClassAvailability(string activityId, int memberId, string priceLevelId, DateTime? startDateTime,
           DateTime? endDateTime, string excludeDays, int activityTimeSpan, int? midnightOffset = null)
        {
            // The legacy overload always asks for the legacy output format and hides sessions
            // beyond the forward booking period.
            var req = new ClassAvailabilityRequest
            {
                ActivityId = activityId,
                MemberId = memberId,
                PriceLevelId = priceLevelId,
                StartDateTime = startDateTime,
                EndDateTime = endDateTime,
                ExcludedDays = excludeDays,
                TimeSpan = activityTimeSpan,
                MidnightOffset = midnightOffset,
                ShowBeyondForwardBookingPeriod = false,
                UseLegacyOutputFormat = true
            };

            var dtbl = ClassAvailability(req);

            return dtbl;
        }

        /// <summary>
        /// Function to get the avaiable classes for a give activity based on different parameters supplied.
        /// </summary>
        /// <param name="activityId">Identifier for the activity.</param>
        /// <param name="memberId">ID of the member making the booking</param>
        /// <param name="priceLevelId">ID of the price level to be used.</param>
        /// <param name="startDateTime">Start date of the session.</param>
        /// <param name="endDateTime">End date of the session.</param>
        /// <param name="excludeDays">Comma-separated list of days to exclude form the search. Can also contain other markers like Blockout, Free-Forward, etc</param>
        /// <param name="activityTimeSpan">Timespan for the search starting from the current date.</param>
        /// <param name="includeMemberBooked"></param>
        /// <param name="webBookableOnly"></param>
        /// <param name="currentDate"></param>
        /// <param name="midnightOffset">Site MidnightOffset in minutes from UTC.</param>
        /// <returns>DataTable containing the list of available classes.</returns>
        [Obsolete("'ClassAvailability(...)' is deprecated, please use 'ClassAvailability(ClassAvailabilityRequest req)' instead.")]
        public DataTable ClassAvailability(string activityId, int memberId, string priceLevelId, DateTime? startDateTime,
           DateTime? endDateTime, string excludeDays, int activityTimeSpan, bool includeMemberBooked, bool webBookableOnly,
           DateTime? currentDate = null, int? midnightOffset = null, bool showBeyondForwardBookingPeriod = false)
        {
            // Unlike the shorter overload, this one keeps the default output format unless the
            // request type defaults it otherwise.
            var req = new ClassAvailabilityRequest
            {
                ActivityId = activityId,
                MemberId = memberId,
                PriceLevelId = priceLevelId,
                StartDateTime = startDateTime,
                EndDateTime = endDateTime,
                ExcludedDays = excludeDays,
                TimeSpan = activityTimeSpan,
                IncludeMemberBooked = includeMemberBooked,
                WebBookableOnly = webBookableOnly,
                CurrentDateTime = currentDate,
                MidnightOffset = midnightOffset,
                ShowBeyondForwardBookingPeriod = showBeyondForwardBookingPeriod
            };

            var dtbl = ClassAvailability(req);

            return dtbl;
        }

        /// <summary>
        /// Function to get the avaiable classes for a given activity based on the supplied request information.
        /// </summary>
        /// <param name="req">Request object containing information necessary to obtain activity session information.</param>
        /// <returns>DataTable containing the list of available classes.</returns>
        public DataTable ClassAvailability(ClassAvailabilityRequest req)
        {
            ResetParameters();
            
            // The activity and price level IDs are declared as 15 characters, so longer values are
            // cut to that size by the parameter.
            SetInputParameter("@ActivityId", SqlDbType.NVarChar, 15, req.ActivityId);
            SetInputParameter("@MemberId", SqlDbType.Int, req.MemberId);
            SetInputParameter("@priceLevelId", SqlDbType.NVarChar, 15, req.PriceLevelId);
            // Null start and end dates go through GetSafeNullableDateTime before being sent as
            // DateTime parameters.
            SetInputParameter("@StartDateTime", SqlDbType.DateTime, GetSafeNullableDateTime(req.StartDateTime));
            SetInputParameter("@EndDateTime", SqlDbType.DateTime, GetSafeNullableDateTime(req.EndDateTime));
            // The excluded-days list is declared as 300 characters and may hold markers as well as
            // day names.
            SetInputParameter("@ExcludeDays", SqlDbType.NVarChar, 300, req.ExcludedDays);
            SetInputParameter("@ActivityTimeSpan", SqlDbType.Int, req.TimeSpan);
            // The flags are sent as 1 or 0 to match the Bit type.
            SetInputParameter("@IncludeMemberBooked", SqlDbType.Bit, req.IncludeMemberBooked ? 1 : 0);
            SetInputParameter("@WebBookableOnly", SqlDbType.Bit, req.WebBookableOnly ? 1 : 0);
            SetInputParameter("@UseLegacyOutputFormat", SqlDbType.Bit, req.UseLegacyOutputFormat ? 1 : 0);
            SetInputParameter("@DisplayAllCourseSessions", SqlDbType.Bit, req.DisplayAllCourseSessions ? 1 : 0);

            // The current time is sent only when the caller overrides it. Otherwise the
            // procedure's default for @CurrentDateTime applies.
            if (req.CurrentDateTime.HasValue)
            {
                SetInputParameter("@CurrentDateTime", SqlDbType.DateTime, req.CurrentDateTime.Value);
            }

            if (req.MidnightOffset.HasValue)
            {
                // Unlike the integer @MidnightOffset in the session methods, this one is sent as
                // decimal with precision 4 and scale 2. It is only added when a value is supplied,
                // so otherwise the procedure's own default applies.
                SetInputParameter("@MidnightOffset", SqlDbType.Decimal, 5, req.MidnightOffset.Value, 4, 2);
            }

            SetInputParameter("@ShowBeyondForwardBookingPeriod", SqlDbType.Bit, req.ShowBeyondForwardBookingPeriod? 1: 0);

            return ExecuteDataTable("GCUSP_ClassesAvailability", CommandType.StoredProcedure);
        }

        /// <summary>
        /// Returns all non-court activities belonging to the specified activity group.
        /// </summary>
        /// <param name="ActivityGroupId">The activity group Id.</param>
        /// <param name="memberId">Identifier for the member.</param>
        /// <param name="timeSpan">The duration for which activities will be filtered (~36 hours).</param>
        /// <returns>DataTable of activities.</returns>
        public DataTable GetActivityInfoFromGroup(string ActivityGroupId, int memberId, int timeSpan)
        {
            SetInputParameter("@ActivityGroupId", SqlDbType.NVarChar, 15, ActivityGroupId);
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@ActivityTimeSpan", SqlDbType.Int, timeSpan);

            return ExecuteDataTable("GCUSP_ConnectGetActivityInfoFromGroup", CommandType.StoredProcedure);
        }

        public ActivityWaitingList GetBookeeCountForActivityWithWaitingList(string activityId, DateTime? startDateTime,
           DateTime? endDateTime, string excludeDays, int activityTimeSpan)
        {
            ResetParameters();

            SetInputParameter("@ActivityId", SqlDbType.NVarChar, 15, activityId);
            SetInputParameter("@StartDateTime", SqlDbType.DateTime, GetSafeNullableDateTime(startDateTime));
            SetInputParameter("@EndDateTime", SqlDbType.DateTime, GetSafeNullableDateTime(endDateTime));
            SetInputParameter("@ExcludeDays", SqlDbType.NVarChar, 300, excludeDays);
            SetInputParameter("@ActivityTimeSpan", SqlDbType.Int, activityTimeSpan);
            // Both counts start at zero, so an activity with no row from the procedure reports
            // zero maximum and zero booked.
            var result = new ActivityWaitingList { ActivityId = activityId, MaxBookees = 0, TotalBookees = 0 };

            var rdr = ExecuteStoredProc("GCUSP_GetBookeeCountForActivityWithWaitingList");

            // Only the first row is read. Any further rows are ignored.
            if (rdr.Read())
            {
                result.MaxBookees = Convert.ToInt32(rdr["MaxBookees"]);
                result.TotalBookees = Convert.ToInt32(rdr["TotalBookees"]);
            }
            rdr.Close();
            return result;
        }
        /// <summary>
        /// Function to get activities based on given parameter.
        /// </summary>
        /// <param name="siteId">Given site.</param>
        /// <param name="memberId">Member Id of the activites to be procured.</param>
        /// <param name="activityGroupId">Activity Group Id of the activites to be procured.</param>
        /// <param name="webBookableOnly">Represents web bookable option.</param>
        /// <param name="activityTimeSpan">time span for activity.</param>
        /// <returns>Activity result based the given set of values.</returns>
        public List<ActivityResults> GetAllActivities(string siteId, int memberId, string activityGroupId, bool webBookableOnly, int activityTimeSpan)
        {
            List<ActivityResults> result = new List<ActivityResults>();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            // The site and group parameters are declared as 3999 characters, so longer comma lists
            // are cut.
            SetInputParameter("@SiteId", SqlDbType.NVarChar, 3999, siteId);
            SetInputParameter("@ActivityGroupID", SqlDbType.NVarChar, 3999, activityGroupId);
            SetInputParameter("@WebBookableOnly", SqlDbType.Bit, webBookableOnly);
            SetInputParameter("@ActivityTimeSpan", SqlDbType.Int, activityTimeSpan);

            SqlDataReader rdr = ExecuteStoredProc("GCUSP_ConnectGetActivitiesForSearch");

            while (rdr.Read())
            {
                ActivityResults activity = new ActivityResults();
               
                activity.ActivityId = Convert.ToString(rdr[ActivityId]);
                activity.Description = Convert.ToString(rdr[Description]);
                activity.OriginalEndDate = GetValue<DateTime>(OriginalEndDate, rdr);
                activity.OriginalStartDate = GetValue<DateTime>(OriginalStartDate, rdr);
                activity.OriginalStartTime = GetValue<DateTime>(OriginalStartTime, rdr);
                activity.SecondLanguageDescription = Convert.ToString(rdr[SecondLanguageDescription]);
                activity.ActivityType = (ActivityType)Convert.ToInt32(rdr[ActivityType]);
                activity.ChargeProductsOnceInd = Convert.ToBoolean(rdr[ChargeProductsOnceInd]);
                activity.ActivityGroupId = Convert.ToString(rdr["ActivityGroupId"]);
                activity.SiteId = Convert.ToString(rdr["SiteId"]);
                activity.WebComments = Convert.ToString(rdr["WebComments"]);
                
                result.Add(activity);
            }

            rdr.Close();
            return result;
        }

        /// <summary>
        /// Function to get activities based on given activity and site groups.
        /// </summary>
        /// <param name="siteGroupIDs">Site Group</param>
        /// <param name="startDateTime">Start date to use to filter the list of activities that are available</param>
        /// <param name="endDateTime">End date to use to filter the list of activities that are available</param>
        /// <param name="webBookableOnly">Represents web bookable option.</param>       
        /// <returns>Activity result based the given set of values.</returns>
        public List<ActivitiesAtSite> GetActivitiesAtSite(string siteGroupIDs, DateTime startDateTime, DateTime endDateTime, bool webBookableOnly)
        {
            ResetParameters();
         
            // The site group filter is sent only when given.
            if (!string.IsNullOrEmpty(siteGroupIDs))
                SetInputParameter("@SiteGroupID", SqlDbType.NVarChar, siteGroupIDs);

            SetInputParameter("@StartDateTime", SqlDbType.DateTime, startDateTime);
            SetInputParameter("@EndDateTime", SqlDbType.DateTime, endDateTime);

            SetInputParameter("@WebBookableOnly", SqlDbType.Bit, webBookableOnly);

            var dtbl=ExecuteDataTable("GCUSP_GetActvitiesAtSite", CommandType.StoredProcedure);
            return ActivitiesAtSiteMap.Map(dtbl);
        }

        /// <summary>
        /// Function to get activities based on given activity Id's and site groups.
        /// </summary>
        /// <param name="siteId">Given site id.</param>
        /// <param name="memberId">Member Id of the activites to be procured.</param>
        /// <param name="activityIds">Activity Id's of the activites to be procured.</param>
        /// <param name="webBookableOnly">Represents web bookable option.</param>
        /// <param name="activityTimeSpan">time span for activity.</param>
        /// <returns>Activity result based the given set of values.</returns>
        public List<ActivityResults> GetActivities(string siteId, int memberId, string activityIds, bool webBookableOnly, int activityTimeSpan)
        {
            ResetParameters();

            List<ActivityResults> result = new List<ActivityResults>();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@SiteId", SqlDbType.NVarChar, 3999, siteId);
            // The group filter is sent empty so that the activity ID list does the filtering.
            SetInputParameter("@ActivityGroupID", SqlDbType.NVarChar, 3999, string.Empty);
            SetInputParameter("@WebBookableOnly", SqlDbType.Bit, webBookableOnly);
            SetInputParameter("@ActivityTimeSpan", SqlDbType.Int, activityTimeSpan);
            SetInputParameter("@ActivityIDs", SqlDbType.NVarChar, 3999, activityIds);
            
            SqlDataReader rdr = ExecuteStoredProc("GCUSP_ConnectGetActivitiesForSearch");

            while (rdr.Read())
            {
                ActivityResults activity = new ActivityResults();

                activity.ActivityId = Convert.ToString(rdr[ActivityId]);
                activity.Description = Convert.ToString(rdr[Description]);
                activity.OriginalEndDate = GetValue<DateTime>(OriginalEndDate, rdr);
                activity.OriginalStartDate = GetValue<DateTime>(OriginalStartDate, rdr);
                activity.OriginalStartTime = GetValue<DateTime>(OriginalStartTime, rdr);
                activity.SecondLanguageDescription = Convert.ToString(rdr[SecondLanguageDescription]);
                activity.ActivityType = (ActivityType)Convert.ToInt32(rdr[ActivityType]);
                activity.ChargeProductsOnceInd = Convert.ToBoolean(rdr[ChargeProductsOnceInd]);
                activity.ActivityGroupId = Convert.ToString(rdr["ActivityGroupId"]);
                activity.SiteId = Convert.ToString(rdr["SiteId"]);

                result.Add(activity);
            }

            rdr.Close();
            return result;
        }

        /// <summary>
        /// Function to get activities based on given activity Id's and site groups. This function is same as 
        /// GetActivities method to procure the activities along with their product details.
        /// It uses a reader to get back a flattened set of data.
        /// </summary>
        /// <param name="siteId">Given site id.</param>
        /// <param name="memberId">Member Id of the activites to be procured.</param>
        /// <param name="activityIds">Activity Id's of the activites to be procured.</param>
        /// <param name="activityGroupIDs">Activity Group Id's of the activites to be procured.</param>
        /// <param name="webBookableOnly">Represents web bookable option.</param>
        /// <param name="activityTimeSpan">time span for activity.</param>
		/// <param name="includePastRecordForClassesAndCourses">Flag indication if activies that are no longer bookable should be includeed (used to return past bookings)</param>
		/// <returns>Activity result based the given set of values.</returns>
        public List<ActivityProductResults> GetActivitiesDetails(string siteId, int memberId, string activityIds,
            string activityGroupIDs, bool webBookableOnly, int activityTimeSpan, bool includePastRecordForClassesAndCourses = false)
        {
            ResetParameters();

            List<ActivityProductResults> result = new List<ActivityProductResults>();

            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@SiteId", SqlDbType.NVarChar, 3999, siteId);
            SetInputParameter("@ActivityGroupID", SqlDbType.NVarChar, 3999, activityGroupIDs);
            SetInputParameter("@WebBookableOnly", SqlDbType.Bit, webBookableOnly);
            SetInputParameter("@ActivityTimeSpan", SqlDbType.Int, activityTimeSpan);
            SetInputParameter("@ActivityIDs", SqlDbType.NVarChar, 3999, activityIds);
			// When set, activities that can no longer be booked are included so that past bookings
			// can still be shown.
			SetInputParameter("@IncludePastRecordsForCoursesAndClasses", SqlDbType.Bit, includePastRecordForClassesAndCourses );

            string prevActivityId = string.Empty;
            string prevProductId = string.Empty;
            string prevResourceProductGroupId = string.Empty;
            string currentResourceProductGroupId = string.Empty;
            string currentProductId = string.Empty;

            ActivityProductResults activityProduct = null;
            List<ProductName> resourceProducts = null;
            List<ResourceProductGroup> resourceProductGroups = null;
            List<ProductName> productNames = null;
            ResourceProductGroup resourceProductGroup = null;

            var rdr = ExecuteStoredProc("GCUSP_ConnectGetActivitiesForSearchWithDetails");

            while (rdr.Read())
            {
                string activityId = Convert.ToString(rdr[ActivityId]);

                //new activity
                if (activityId.CompareTo(prevActivityId) != 0)
                {
                    // The product and group trackers are cleared so the first product of this
                    // activity is always treated as new, even if it repeats an ID from the
                    // previous activity.
                    prevProductId = string.Empty;
                    prevResourceProductGroupId = string.Empty;

                    // Before starting the next activity, the finished one is closed off: its loose
                    // products and its last open group are attached and it is added to the result.
                    if (activityProduct != null)
                    {
                        activityProduct.ResourceProducts = resourceProducts;

                        // The last group of the previous activity is only added to the list when
                        // the next activity starts (or after the loop), because it may still be
                        // receiving products.
                        if (resourceProductGroup != null)
                        {
                            resourceProductGroups.Add(resourceProductGroup);
                        }
                        activityProduct.ResourceProductGroups = resourceProductGroups;

                        result.Add(activityProduct);
                    }

                    // Fresh lists for every activity keep products from leaking between
                    // activities. The group is reset to null so the close-off step does not add
                    // the previous activity's group a second time.
                    activityProduct = new ActivityProductResults();
                    resourceProducts = new List<ProductName>();
                    resourceProductGroups = new List<ResourceProductGroup>();

                    prevActivityId = activityId;
                    currentResourceProductGroupId = Convert.ToString(rdr["ResourceProductGroupID"]);
                    currentProductId = Convert.ToString(rdr["ResourceProductID"]);
                    resourceProductGroup = null;

                    activityProduct.ActivityId = activityId;
                    activityProduct.Description = Convert.ToString(rdr[Description]);
                    activityProduct.OriginalEndDate = GetValue<DateTime>(OriginalEndDate, rdr);
                    activityProduct.OriginalStartDate = GetValue<DateTime>(OriginalStartDate, rdr);
                    activityProduct.OriginalStartTime = GetValue<DateTime>(OriginalStartTime, rdr);
                    activityProduct.SecondLanguageDescription = Convert.ToString(rdr[SecondLanguageDescription]);
                    activityProduct.ActivityType = (ActivityType)Convert.ToInt32(rdr[ActivityType]);
                    activityProduct.ChargeProductsOnceInd = Convert.ToBoolean(rdr[ChargeProductsOnceInd]);
                    activityProduct.ActivityGroupId = Convert.ToString(rdr["ActivityGroupId"]);
                    activityProduct.SiteId = Convert.ToString(rdr["SiteId"]);
                }

                currentProductId = Convert.ToString(rdr["ResourceProductID"]);

                // Consecutive rows with the same product ID are skipped. The join can repeat a
                // product row, and only the first copy is kept. For example, rows P1, P1, P2 give
                // two products.
                if (currentProductId.CompareTo(prevProductId) != 0)
                {
                    // A product with no group ID is a stand-alone resource product. Any other
                    // product belongs to a group, and the two kinds are kept in separate lists.
                    if (string.IsNullOrEmpty(Convert.ToString(rdr["ResourceProductGroupID"])))
                    {
                        resourceProducts.Add(new ProductName
                        {
                            ID = Convert.ToString(rdr["ResourceProductID"]),
                            Description = Convert.ToString(rdr["ResourceProductDescription"]),
                            SecondLanguageDesciption = Convert.ToString(rdr["ResourceProductSecondLanguageDescription"])
                        });
                    }
                    else
                    {
                        currentResourceProductGroupId = Convert.ToString(rdr["ResourceProductGroupID"]);

                        // A change of group ID closes the current group and opens a new one. The
                        // grouping depends on products of the same group being adjacent in the
                        // rows.
                        if (currentResourceProductGroupId.CompareTo(prevResourceProductGroupId) != 0)
                        {
                            if (resourceProductGroup != null)
                            {
                                if (productNames != null)
                                {
                                    resourceProductGroup.Products = productNames;
                                }

                                resourceProductGroups.Add(resourceProductGroup);
                            }

                            resourceProductGroup = new ResourceProductGroup();
                            productNames = new List<ProductName>();

                            resourceProductGroup.ID = Convert.ToString(rdr["ResourceProductGroupID"]);
                            resourceProductGroup.Description = Convert.ToString(rdr["ResourceProductGroupDescription"]);
                            resourceProductGroup.SecondLanguageDesciption = Convert.ToString(rdr["ResourceProductGroupSecondLanguageDescription"]);
                        }
                       
                      // productNames is always non-null here, because the first grouped row of an
                      // activity has a group ID different from the cleared tracker, so a group and
                      // its list are created first.
                      productNames.Add(new ProductName
                        {
                            ID = Convert.ToString(rdr["ResourceProductID"]),
                            Description = Convert.ToString(rdr["ResourceProductDescription"]),
                            SecondLanguageDesciption = Convert.ToString(rdr["ResourceProductSecondLanguageDescription"])
                        });

                        // Products is re-assigned on every row, so a group already holds its
                        // products even if it is only added to the list at close-off.
                        resourceProductGroup.Products = productNames;

                        prevResourceProductGroupId = currentResourceProductGroupId;
                    }

                    prevProductId = currentProductId;
                }
            }

            rdr.Close();

            // The reader holds no row after the last one, so the final activity has to be closed
            // off here. An empty result set skips this block and returns an empty list.
            if (activityProduct != null)
            {
                activityProduct.ResourceProducts = resourceProducts;

                if (resourceProductGroup != null)
                {
                    resourceProductGroups.Add(resourceProductGroup);
                }

                activityProduct.ResourceProductGroups = resourceProductGroups;

                result.Add(activityProduct);
            }

            return result;
        }

        /// <summary>
        /// Function to get activity type from a given booking.
        /// </summary>
        /// <param name="bookingRef">Reference of the booking.</param>
        /// <returns>Acivity type based on the given booking.</returns>
        public ActivityType GetActivityTypeFromBookingRef(int bookingRef)
        {
            SetInputParameter("@BookingRef", SqlDbType.Int, bookingRef);

            SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetActivityTypeFromBookingRef");
            // Unspecified is returned when the booking reference matches no row.
            ActivityType result = MeldaRen.Core.Constants.Activity.ActivityType.Unspecified;

            if (rdr.Read())
            {
                result = (ActivityType)Convert.ToInt32(rdr[ActivityType]);
            }

            rdr.Close();
            return result;
        }

        /// <summary>
        /// Function to get product details for a given activity id.
        /// </summary>
        /// <param name="activiytId">Given activity id.</param>
        /// <returns>Product details.</returns>
        public List<ActivityProduct> GetActivityProducts(string activiytId)
        {
            ResetParameters();

            List<ActivityProduct> result = new List<ActivityProduct>();

            try
            {
                SetInputParameter("@ActivityID", SqlDbType.VarChar, activiytId); 

                SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetActivityOrReservationsProducts");

                while (rdr.Read())
                {
                    ActivityProduct activityProduct = new ActivityProduct()
                    {
                        ActivityId = activiytId,
                        ActivityType = rdr[ActivityType].ToEnum<ActivityType>(),
                        ProductId = rdr["ProductID"].IsNotNull() ? rdr["ProductID"].ToString() : string.Empty,
                        ProductDescription = rdr[Description].IsNotNull() ? rdr[Description].ToString() : string.Empty,
                        ProductRecipeType = rdr["ProductRecipeType"].ToInt(),
                        ResourceGroupDescription = rdr["ResourceGroupDescription"].IsNotNull() ? rdr["ResourceGroupDescription"].ToString() : string.Empty,
                        ResourceGroupId = rdr["ResourceGroupID"].IsNotNull() ? rdr["ResourceGroupID"].ToString() : string.Empty,
                        ResourceInd = rdr["ResourceInd"].ToInt(),
                        ResourceQuantity = rdr["Quantity"].ToInt()
                    };
                    result.Add(activityProduct);
                }

                rdr.Close();
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown unchanged.
                AppException.LogError("Error in GetActivityProducts", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Function to get product details for a given activity id.
        /// </summary>
        /// <param name="activiytId">Given activity id.</param>
        /// <returns>Product details.</returns>
        public List<ActivityProduct> GetActivityProductsForBooking(string activiytId, DateTime choosenBookDateTime)
        {
            ResetParameters();

            List<ActivityProduct> result = new List<ActivityProduct>();

            try
            {
                SetInputParameter("@ActivityID", SqlDbType.VarChar, activiytId);
                // The chosen booking time goes through the same safe date conversion as the other
                // nullable date parameters.
                SetInputParameter("@StartDateTime", SqlDbType.DateTime, GetSafeNullableDateTime(choosenBookDateTime));

                SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetActivityOrReservationsBookingProducts");

                while (rdr.Read())
                {
                    ActivityProduct activityProduct = new ActivityProduct()
                    {
                        ActivityId = activiytId,
                        ActivityType = rdr[ActivityType].ToEnum<ActivityType>(),
                        ProductId = rdr["ProductID"].IsNotNull() ? rdr["ProductID"].ToString() : string.Empty,
                        ProductDescription = rdr[Description].IsNotNull() ? rdr[Description].ToString() : string.Empty,
                        ProductRecipeType = rdr["ProductRecipeType"].ToInt(),
                        ResourceGroupDescription = rdr["ResourceGroupDescription"].IsNotNull() ? rdr["ResourceGroupDescription"].ToString() : string.Empty,
                        ResourceGroupId = rdr["ResourceGroupID"].IsNotNull() ? rdr["ResourceGroupID"].ToString() : string.Empty,
                        ResourceInd = rdr["ResourceInd"].ToInt(),
                        ResourceQuantity = rdr["Quantity"].ToInt()
                    };
                    result.Add(activityProduct);
                }

                rdr.Close();
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown unchanged.
                AppException.LogError("Error in GetActivityProductsForBooking", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Function to get details for a given activity id.
        /// </summary>
        /// <param name="activiytId">Given activity id.</param>
        /// <returns>details.</returns>
        public DataTable GetActivityInfoById(string activiytId)
        {
            ResetParameters();

            SetInputParameter("@ActivityID", SqlDbType.VarChar, activiytId);

            return ExecuteDataTable("GCUSP_ConnectGetActivityInfo", CommandType.StoredProcedure);
        }


        /// <summary>
        /// Function to get availability of a given activity. This function is obsolete now, please use GetActivitySessionsInfoForRequest.
        /// </summary>
        /// <param name="memberId">Member Id</param>
        /// <param name="activityIds">Activity Id's to search for.</param>
        /// <param name="lookaheadDays">time span from current date to include in search.</param>        
        /// <returns>Sessions and Avaialibilty.</returns>
        [Obsolete("GetActivitySessionsInfo is deprecated, please use GetActivitySessionsInfoForRequest instead.")]
        public IList<BookingSession> GetActivitySessionsInfo(int memberId, string[] activityIds, int lookaheadDays)
        {
            return GetActivitySessionsInfo(memberId, activityIds, lookaheadDays, null, false);
        }

        /// <summary>
        /// Function to get availability of a given activity. This function is obsolete now, please use GetActivitySessionsInfoForRequest.
        /// </summary>
        /// <param name="memberId">Member Id</param>
        /// <param name="activityIds">Activity Id's to search for.</param>
        /// <param name="lookaheadDays">time span from current date to include in search.</param>
        /// <param name="siteId">Site for the activities.</param>
        /// <param name="includeTillMidnight">include till midnight.</param>
        /// <param name="midnightOffset">the midnight offset for determinig exclusion/inlcusion of the day.</param>
        /// <returns>Sessions and Avaialibilty.</returns>
        [Obsolete("GetActivitySessionsInfo is deprecated, please use GetActivitySessionsInfoForRequest instead.")]
        public IList<BookingSession> GetActivitySessionsInfo(int memberId, string[] activityIds, int lookaheadDays, string siteId, bool includeTillMidnight, int? midnightOffset = null)
        {
            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            // The activity IDs are sent comma-joined in a parameter named for group IDs, limited
            // to 4000 characters.
            SetInputParameter("@ActivityGroupIds", SqlDbType.NVarChar, 4000, String.Join(",", activityIds));
            SetInputParameter("@LookaheadDays", SqlDbType.Int, lookaheadDays);
            SetInputParameter("@TillMidnight", SqlDbType.Bit, includeTillMidnight ? 1 : 0);
            // The offset is sent only when supplied, so the procedure's default applies otherwise.
            if (midnightOffset != null) SetInputParameter("@MidnightOffset", SqlDbType.Int, midnightOffset.Value);

            if (!string.IsNullOrEmpty(siteId))
            {
                SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);
            }

            SqlDataReader rdr = null;
            List<BookingSession> bookinglist = null;

            // The finally block closes the reader even when a conversion in the loop throws, so
            // the connection is not left busy.
            try
            {
                rdr = ExecuteStoredProc("GCUSP_GetActivitySessionsInfo");
                bookinglist = new List<BookingSession>();

                while (rdr.Read())
                {
                    var sess = new BookingSession
                    {
                        BookingId = Convert.ToInt32(rdr[ActivityId]),
                        ActivityId = Convert.ToString(rdr["ActivityID"]),
                        ActivityDescription = Convert.ToString(rdr[Description]),
                        ActivityWebComments = Convert.ToString(rdr["WebComments"]),
                        SiteId = Convert.ToString(rdr["SiteId"]),
                        SiteDescription = Convert.ToString(rdr["SiteDescription"]),
                        ActivityGroupDescription = Convert.ToString(rdr["ActivityGroupDescription"]),
                        StartTimeUTC = Convert.ToDateTime(rdr["StartDateTime"]),
                        EndTimeUTC = Convert.ToDateTime(rdr["EndDateTime"]),
                        MaxBookees = Convert.ToInt32(rdr["MaxBookees"]),
                        SlotsAvailable = Convert.ToInt32(rdr["SlotsAvailable"]),
                        ResourceDescription = Convert.ToString(rdr["ResourceDescription"]),
                        WaitingListCount = Convert.ToInt32(rdr["WaitingListCount"]),
                        WaitingListInd = Convert.ToInt32(rdr["WaitingListInd"]),
                        PaidBySub = Convert.ToInt32(rdr["UsedSubRef"].ToString()) > 0
                    };

                    // The next four columns can be NULL. When they are, the matching property
                    // keeps its default instead of failing the integer or decimal conversion.
                    if (rdr["BookingRef"] != DBNull.Value)
                    {
                        sess.BookingRef = Convert.ToInt32(rdr["BookingRef"]);
                    }

                    if (rdr["SaleStatusInd"] != DBNull.Value)
                    {
                        sess.SetSaleStatus(Convert.ToInt32(rdr["SaleStatusInd"]));
                    }

                    if (rdr["WaitingListPos"] != DBNull.Value)
                    {
                        sess.WaitingListPosition = Convert.ToInt32(rdr["WaitingListPos"]);
                    }

                    if (rdr["Price"] != DBNull.Value)
                    {
                        sess.Price = Convert.ToDecimal(rdr["Price"]);
                    }

                    bookinglist.Add(sess);
                }
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }

            return bookinglist;
        }

        /// <summary>
        /// Function to get availability of a given activity. This function is obsolete now, please use GetActivitySessionsInfoForRequest.
        /// </summary>
        /// <param name="memberId">Member Id</param>
        /// <param name="activityGroupIds">Activity Id's to search for.</param>
        /// <param name="lookaheadDays">time span from current date to include in search.</param>
        /// <param name="siteId">Site for the activities.</param>
        /// <param name="includeTillMidnight">include till midnight.</param>
        /// <param name="midnightOffset">the midnight offset for determinig exclusion/inlcusion of the day.</param>
        /// <param name="isInfringing">If user has infringement</param>
        /// <param name="getPastDates">When the request is being used to fetch past bookings this indicates the date from which the past bookings should be fetched from</param>
        /// <returns>Sessions and Avaialibilty.</returns>
        [Obsolete("GetActivitySessionsInfo_V2 is deprecated, please use GetActivitySessionsInfoForRequest instead.")]
        public DataSet GetActivitySessionsInfo_V2(int memberId, string[] activityGroupIds, int lookaheadDays, 
            string siteId, bool includeTillMidnight, int midnightOffset, bool isInfringing, DateTime? getPastDates = null)
        {
            // The V2 call is mapped onto a request object, so it shares one code path with
            // GetActivitySessionsInfoForRequest.
            var request = new BookingManagerRequest()
            {
                MemberId = memberId,
                ActivityIds = activityGroupIds,
                LookAheadDays = lookaheadDays,
                SiteId = siteId,
                VisibleTillMidnight = includeTillMidnight,
                MidnightOffset = midnightOffset,
                IsInfringing = isInfringing,
                GetPastDatesFrom = getPastDates
            };

            return GetActivitySessionsInfoForRequest(request);
        }

        /// <summary>
        /// Function to get availability and booking information for the request supplied.
        /// </summary>
        /// <param name="request">Object containing request information.</param>
        /// <returns>Sessions and Avaialibilty.</returns>
        public DataSet GetActivitySessionsInfoForRequest(BookingManagerRequest request)
        {
            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, request.MemberId);
            // The IDs are joined with commas into a 4000-character parameter. A null ActivityIds
            // array makes String.Join throw before the call is made.
            SetInputParameter("@ActivityGroupIds", SqlDbType.NVarChar, 4000, String.Join(",", request.ActivityIds));
            SetInputParameter("@LookaheadDays", SqlDbType.Int, request.LookAheadDays);
            SetInputParameter("@TillMidnight", SqlDbType.Bit, request.VisibleTillMidnight ? 1 : 0);
            // Here the offset is always sent, unlike in the older overload.
            SetInputParameter("@MidnightOffset", SqlDbType.Int, request.MidnightOffset);

            if (!string.IsNullOrEmpty(request.SiteId))
            {
                SetInputParameter("@SiteID", SqlDbType.NVarChar, request.SiteId);
            }
            // The optional filters are added only when set, so the procedure's defaults cover the
            // rest.
            if (request.GetPastDatesFrom.HasValue)
            {
                SetInputParameter("@GetPastDatesFrom", SqlDbType.DateTime, request.GetPastDatesFrom);
            }

            if (request.BookingId.HasValue)
            {
                SetInputParameter("@BookingId", SqlDbType.Int, request.BookingId);
            }

            if (!string.IsNullOrEmpty(request.ReservationId))
            {
                SetInputParameter("@ReservationId", SqlDbType.NVarChar, request.ReservationId);
            }

            return ExecuteDataSet("GCUSP_GetActivitySessionsInfo_V3");
        }

        /// <summary>
        /// Function to the activity details for a given activity id.
        /// </summary>
        /// <param name="activiytId">Given activity id.</param>
        /// <returns>Activity details for a given activity id.</returns>
        public ActivityResults GetActivityResultsById(string activiytId)
        {
            ResetParameters();

            SetInputParameter("@ActivityID", SqlDbType.VarChar, activiytId);

            SqlDataReader rdr = null;
            try
            {
                rdr = ExecuteStoredProc("GCUSP_ConnectGetActivityInfo");

                ActivityResults result = new ActivityResults();

                // Every row overwrites the same object, so the last row wins. With no rows, a new
                // object with default values is returned rather than null.
                while (rdr.Read())
                {
                    result.ActivityId = Convert.ToString(rdr["ActivityID"]);
                    result.Description = Convert.ToString(rdr["ActivityDesc"]);
                    result.OriginalEndDate = GetValue<DateTime>(OriginalEndDate, rdr);
                    result.OriginalStartDate = GetValue<DateTime>(OriginalStartDate, rdr);
                    result.OriginalStartTime = GetValue<DateTime>(OriginalStartTime, rdr);
                    result.SecondLanguageDescription = Convert.ToString(rdr[SecondLanguageDescription]);
                    // This procedure names its columns differently from the search procedures, for
                    // example "Type" and "ActivityDesc".
                    result.ActivityType = (ActivityType)Convert.ToInt32(rdr["Type"]);
                    result.ChargeProductsOnceInd = Convert.ToBoolean(rdr[ChargeProductsOnceInd]);
                    result.ActivityGroupId = Convert.ToString(rdr["ActivityGroupId"]);
                    result.SiteId = Convert.ToString(rdr["SiteId"]);
                    result.WebComments = Convert.ToString(rdr["WebComments"]);
                    result.PartyInd = Convert.ToBoolean(rdr["PartyInd"]);
                }

                return result;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }
        }

        /// <summary>
        /// Function to return subscription details for a given activity.
        /// </summary>
        /// <param name="activityId">activityId for which to get the subscriptions</param>
        /// <returns>A DataTable with columns SubscriptionCategoryId, SubscriptionId, </returns>
        public DataTable GetActivitySubscriptions(string activityId)
        {
            ResetParameters();

            SetInputParameter("@ActivityID", SqlDbType.VarChar, activityId);

            return ExecuteDataTable("GCUSP_GetActivitySubscriptions", CommandType.StoredProcedure);
        }

        /// <summary>
        ///  Gets all the web bookable activities for the specified sites from the shared db.
        /// </summary>
        /// <param name="onlineSites"></param>
        /// <returns></returns>
        public List<Activity> GetAllWebBookableActivies(string onlineSites)
        {
            var activityList = new List<Activity>();
            ResetParameters();
            SetInputParameter("@siteids", SqlDbType.VarChar, onlineSites);
            SqlDataReader rdr = null;

            try
            {
                rdr = ExecuteStoredProc("GCUSP_GetAllWebBookableActiviesBySites");
                while (rdr.Read())
                {
                    var activity = new Activity();
                    // Only the ID column is mapped. Other activity fields stay at their defaults.
                    activity.ID = Convert.ToString(rdr["id"]);
                    activityList.Add(activity);

                }
                return activityList;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }

        }


        /// <summary>
        /// Get all bookable party activities for the specified sites.
        /// </summary>
        /// <param name="onlineSites">Comma separated list of sites</param>
        /// <returns></returns>
        public List<Activity> GetAllPartyWebBookableActivies(string onlineSites)
        {
            var activityList = new List<Activity>();
            ResetParameters();
            SetInputParameter("@siteids", SqlDbType.VarChar, onlineSites);
            SqlDataReader rdr = null;

            try
            {
                rdr = ExecuteStoredProc("GCUSP_GETALLWEBBOOKABLEPARTYACTIVITIES");
                while (rdr.Read())
                {
                    var activity = new Activity();
                    // Only the ID column is mapped. Other activity fields stay at their defaults.
                    activity.ID = Convert.ToString(rdr["id"]);
                    activityList.Add(activity);

                }
                return activityList;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }
        }


        /// <summary>
        /// Function to get bookable times from an activity.
        /// </summary>
        /// <param name="activiytId">Activity ID.</param>
        /// <param name="dateTimeFrom">From date.</param>
        /// <param name="dateTimeTo">To date.</param>
        /// <returns>List of bookable times.</returns>
        public IList<ActivityBookableTimes> GetBookableTimes(string activiytId, DateTime dateTimeFrom, DateTime dateTimeTo)
        {
            ResetParameters();

            // The parameter name here is passed without the leading @ sign that the other
            // parameters use.
            SetInputParameter("ActivityId", SqlDbType.NVarChar, activiytId);
            SetInputParameter("@DateTimeFrom", SqlDbType.DateTime, dateTimeFrom);
            SetInputParameter("@DateTimeTo", SqlDbType.DateTime, dateTimeTo);

            SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetActivityTimes");

            List<ActivityBookableTimes> dateList = new List<ActivityBookableTimes>();

            while (rdr.Read())
            {
                dateList.Add(new ActivityBookableTimes()
                {
                    DateVal = Convert.ToDateTime(rdr["DateVal"]),
                    StartTime = Convert.ToDateTime(rdr["StartTime"]),
                    EndTime = Convert.ToDateTime(rdr["EndTime"]),
                    Availability = Convert.ToByte(rdr["Availability"]),
                    ProductGroupID = rdr.IsDBNull(5) ? null : Convert.ToString(rdr["ProductGroupID"]),
                    ProductID = rdr.IsDBNull(4) ? null :Convert.ToString(rdr["ProductID"])                    
                });
 
            }

            rdr.Close();

            return dateList;
        }
	 /// <summary>
	 /// Function to get the booked slots that are not available.
	 /// </summary>
	 /// <param name="activitySetIdentifier"></param>
	 /// <param name="dateFrom"></param>
	 /// <param name="dateTo"></param>
	 /// <param name="memberId"></param>
	 /// <param name="activityId"></param>
	 /// <returns></returns>
        public DataTable GetNotAvailableSlots(Guid? activitySetIdentifier, DateTime dateFrom, DateTime dateTo, int memberId,string activityId=null)
        {
            ResetParameters();

            // When no set is given, NULL is sent explicitly rather than leaving the parameter out,
            // so the procedure always receives this parameter.
            if (activitySetIdentifier.HasValue)
            {
                SetInputParameter("@ActivitySetIdentifier", SqlDbType.UniqueIdentifier, activitySetIdentifier);
            }
            else
            {
                SetInputParameter("@ActivitySetIdentifier", SqlDbType.UniqueIdentifier, DBNull.Value);
            }
            SetInputParameter("@DateFrom", SqlDbType.DateTime, dateFrom);
            SetInputParameter("@DateTo", SqlDbType.DateTime, dateTo);
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            // A null activity ID is passed through as is, so the procedure decides how an
            // unfiltered search behaves.
            SetInputParameter("@ActivityId", SqlDbType.NVarChar, 15, activityId);

            DataTable notAvailableSlots = ExecuteDataTable("GCUSP_GetNotAvailableProducts", CommandType.StoredProcedure);

            return notAvailableSlots;
        }

        /// <summary>
        /// Method for getting the Density Limits
        /// </summary>
        /// <param name="activitySetIdentifier"></param>
        /// <param name="dateFrom"></param>
        /// <param name="dateTo"></param>
        /// <param name="activityId"></param>
        /// <returns></returns>
        public DataTable GetDensityLimits(Guid? activitySetIdentifier, DateTime dateFrom, DateTime dateTo,string activityId=null)
        {
            ResetParameters();

            // As in GetNotAvailableSlots, a missing set identifier is sent as an explicit database
            // NULL.
            if (activitySetIdentifier.HasValue)
            {
                SetInputParameter("@ActivitySetIdentifier", SqlDbType.UniqueIdentifier, activitySetIdentifier);
            }
            else
            {
                SetInputParameter("@ActivitySetIdentifier", SqlDbType.UniqueIdentifier, DBNull.Value);
            }
            SetInputParameter("@DateFrom", SqlDbType.DateTime, dateFrom);
            SetInputParameter("@DateTo", SqlDbType.DateTime, dateTo);
            SetInputParameter("@ActivityId", SqlDbType.NVarChar, 15, activityId);

            DataTable densityLimits = ExecuteDataTable("GCUSP_GetDensityLimits", CommandType.StoredProcedure);

            return densityLimits;
        }

        /// <summary>
        /// Reads the set built by the void GetActivities overload. The identifier must be one that
        /// is still stored.
        /// </summary>
        public DataSet GetActivityDetailsList(Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo)
        {
            ResetParameters();

            SetInputParameter("@ActivitySetIdentifier", SqlDbType.UniqueIdentifier, activitySetIdentifier);
            SetInputParameter("@DateFrom", SqlDbType.DateTime, dateFrom);
            SetInputParameter("@DateTo", SqlDbType.DateTime, dateTo);

            DataSet activityDetails = ExecuteDataSet("GCUSP_GetWork_Activities");

            return activityDetails;
        }

        /// <summary>
        /// This fills the work activity set for the given identifier with the listed activities.
        /// Later calls with the same identifier (GetActivityDetailsList, GetNotAvailableSlots,
        /// GetDensityLimits) read from that set, and DeleteActivitySet removes it.
        /// </summary>
        public void GetActivities(string[] activityIds,Guid activitySetIdentifier)
        {
            ResetParameters();

            // Only the activity IDs filter the set. The other filters are sent as empty strings,
            // and both date bounds are the current local time.
            SetInputParameter("@SiteGroupId", SqlDbType.NVarChar, string.Empty);
            SetInputParameter("@ActivityGroupIds", SqlDbType.NVarChar, string.Empty);
            // The IDs are joined with commas, so an ID that itself contains a comma would be split
            // by the procedure. An empty array sends an empty string.
            SetInputParameter("@ActivityIds", SqlDbType.NVarChar, String.Join(",", activityIds));
            SetInputParameter("@ResourceProductIds", SqlDbType.NVarChar, string.Empty);
            SetInputParameter("@DateFrom", SqlDbType.DateTime, DateTime.Now);
            SetInputParameter("@DateTo", SqlDbType.DateTime, DateTime.Now);
            SetInputParameter("@MemberId", SqlDbType.Int, 0);
            SetInputParameter("@WebBookableOnly", SqlDbType.Bit, 0);
            SetInputParameter("@ActivitySetIdentifier", SqlDbType.UniqueIdentifier, activitySetIdentifier);

            ExecuteNonQuery("GCUSP_AddActivitiesToWork_Activities");
        }

        /// <summary>
        /// Removes the work rows stored under this identifier. Call it once the set is no longer
        /// needed so the rows do not build up.
        /// </summary>
        public void DeleteActivitySet(Guid activitySetIdentifier)
        {
            ResetParameters();

            SetInputParameter("@ActivitySetIdentifier", SqlDbType.UniqueIdentifier, activitySetIdentifier);
            ExecuteNonQuery("GCUSP_Delete_Work_Activities");
        }
		   
		/// <summary>
		/// Function to get activities that are web bookable.
		/// </summary>        
		/// <returns>List of WebBookableActivityResults.</returns>
		public List<WebBookableActivityResults> GetAllWebBookableActivities()
		{
			List<WebBookableActivityResults> result = new List<WebBookableActivityResults>();
			

			SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetAllWebBookableActivities");

			while (rdr.Read())
			{
                WebBookableActivityResults activity = new WebBookableActivityResults();
				
				activity.ActivityGroupId = Convert.ToString(rdr["ActivityGroupId"]);
				activity.ActivityGroupDescription = Convert.ToString(rdr["ActivitytGroupDesc"]);
				activity.SiteId = Convert.ToString(rdr["SiteId"]);
				activity.SiteDescription = Convert.ToString(rdr["SiteDesc"]);
				activity.SiteDescription = Convert.ToString(rdr["SiteDesc"]);
				activity.ActivityId = Convert.ToString(rdr["ActivityId"]);
				activity.ActivityDescription = Convert.ToString(rdr["ActivityDesc"]);
                // A NULL duration becomes -1, which keeps "no duration" apart from a real zero.
                // NULL bookee limits become 0, and a NULL party flag becomes false.
                activity.ActivityDuration = rdr["ActivityDuration"] != DBNull.Value ? Convert.ToInt32(rdr["ActivityDuration"]) : -1;
                  activity.ActivityWebComments = Convert.ToString(rdr["ActivityWebComments"]);
                  activity.MaxBookees = rdr["MaxBookees"] != DBNull.Value ? Convert.ToInt32(rdr["MaxBookees"]) : 0;
                  activity.MinBookees = rdr["MinBookees"] != DBNull.Value ? Convert.ToInt32(rdr["MinBookees"]) : 0;
                  // Only a stored value of 1 counts as a party booking.
                  activity.PartyBooking = rdr["PartyInd"] != DBNull.Value ? Convert.ToInt32(rdr["PartyInd"]) == 1 : false;

				result.Add(activity);
			}

			rdr.Close();
			return result;
		}

		/// <summary>
		/// Function to get the product and its activity based on activity id.
		/// </summary>
		/// <param name="activityId">Given activity Id.</param>
		/// <returns></returns>
		public List<ActivityProductPrice> GetActivityProductWithPrice(string activityId)
		{
			List<ActivityProductPrice> result = new List<ActivityProductPrice>();
			SetInputParameter("@ActivityID", SqlDbType.VarChar, activityId);

			SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetActivityPricedProductsWithPrice");
            
			while (rdr.Read())
			{
                ActivityProductPrice price = new ActivityProductPrice();
				
				price.ActivityId = activityId;
                // Every row is tagged with the plain Activities type rather than a type read from
                // the row.
                price.ActivityType = MeldaRen.Core.Constants.Activity.ActivityType.Activities;
				price.PriceLevelID = Convert.ToString(rdr["PriceLevelID"]);
				price.ProductId = Convert.ToString(rdr["ProductID"]);
				price.ResourceQuantity = Convert.ToInt32(rdr["Quantity"]);
				price.TaxCodeID = Convert.ToString(rdr["TaxCodeID"]);
				price.TimeBandID = Convert.ToString(rdr["TimeBandID"]);
				// Price and PricePerItem are read into separate fields, ItemPrice and
				// ProductPrice.
				price.ItemPrice = Convert.ToDecimal(rdr["Price"]);
				price.ProductPrice = Convert.ToDecimal(rdr["PricePerItem"]);

				result.Add(price);
			}

			rdr.Close();
			return result;
		}
        public DataTable GetRestrictions(string activityId)
        {
            ResetParameters();
            SetInputParameter("@ActivityID", SqlDbType.VarChar, activityId);
            DataSet _dset = ExecuteDataSet("GCUSP_GetActivitiesRestrictionByActivity");
            // Only the first table of the data set is returned. Any further result sets are
            // dropped.
            return _dset.Tables[0];
        }


		/// <summary>
		/// Gets the default sheet opening period of the specified site.
		/// </summary>
		/// <param name="siteId">Site</param>
		/// <returns></returns>
		public int GetDefaultAdvancePeriod(string siteId)
		{
			ResetParameters();
			SetInputParameter("@SiteID", SqlDbType.VarChar, siteId);

			int sheetOpeningPeriod = 0;

			SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetBookingSheetOpeningPeriodBySite");
			// The last row with a non-null period wins. With no rows, or only NULL periods, the
			// result is 0.
			while (rdr.Read())
			{
				if (rdr["BookingSheetOpeningPeriod"] != null && rdr["BookingSheetOpeningPeriod"] != DBNull.Value) 
				{
					sheetOpeningPeriod = Convert.ToInt32(rdr["BookingSheetOpeningPeriod"]);
				}
			}

			rdr.Close();
			return sheetOpeningPeriod;
		}

		public bool IsActivityExistsInSites(string onlineSites, string activityId)
		{
			bool isActivityExists = false;

            ResetParameters();

            SetInputParameter("@ActivityId", SqlDbType.VarChar, activityId);
            SetInputParameter("@siteids", SqlDbType.VarChar, onlineSites);

			SqlDataReader rdr = null;

			try
			{

				rdr = ExecuteStoredProc("GCUSP_IsActivityExistsInSites");
				// The last row decides the answer. No rows means false.
				while (rdr.Read())
				{
					isActivityExists = Convert.ToBoolean(rdr["IsActivityExists"]);
				}

				// Returning inside try still runs the finally block, so the reader is always
				// closed.
				return isActivityExists;
			}
			catch (Exception ex)
			{
				// The error is logged and then rethrown with its original stack, so callers still
				// see the failure.
				AppException.LogError("Error in IsActivityExistsInSites", ex);
				throw;
			}
			finally
			{
				if (rdr != null)
				{
					rdr.Close();
				}
			}
		}

        /// <summary>
        /// Checks if the activity id exists in the database
        /// </summary>
        /// <param name="activityId"></param>
        /// <returns>True if activity id exists</returns>
        public bool DoesActivityExist(string activityId)
        {
            bool isActivityExists = false;

            ResetParameters();

            SetInputParameter("@ActivityId", SqlDbType.VarChar, activityId);

            SqlDataReader rdr = null;

            try
            {
                rdr = ExecuteStoredProc("GCUSP_DoesActivityExist");
                // The last row decides the answer. No rows means false.
                while (rdr.Read())
                {
                    isActivityExists = Convert.ToBoolean(rdr["IsActivityExists"]);
                }

                return isActivityExists;
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in DoesActivityExist", ex);
                throw;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }
        }

        public bool IsPartyActivityExistsInSites(string onlineSites, string activityId)
		{
			bool isActivityExists = false;

            ResetParameters();

            SetInputParameter("@ActivityId", SqlDbType.VarChar, activityId);
            SetInputParameter("@siteids", SqlDbType.VarChar, onlineSites);

			SqlDataReader rdr = null;

			try
			{

				rdr = ExecuteStoredProc("GCUSP_IsPartyActivityExistsInSites");
				// The last row decides the answer. No rows means false.
				while (rdr.Read())
				{
					isActivityExists = Convert.ToBoolean(rdr["IsPartyActivityExists"]);
				}

				return isActivityExists;
			}
			catch (Exception ex)
			{
				AppException.LogError("Error in IsPartyActivityExistsInSites", ex);
				throw;
			}
			finally
			{
				if (rdr != null)
				{
					rdr.Close();
				}
			}
		}
        #endregion //Methods
    }
}
