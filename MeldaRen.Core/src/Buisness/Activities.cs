/*
 * Business-layer entry points for activity queries, each delegating to the data-layer Activities
 * class and sometimes reshaping what comes back. Connection settings from the constructor reach
 * data objects only through GetAcvityData and GetActivityDetailsData, which build and keep their
 * objects. Every other method builds a new data object with the parameterless constructor on each
 * call. Some methods merge or regroup results: bookable lists are combined without repeating an
 * activity, site rows are grouped per site, and product ids are split into plain, resource and
 * group lists. Session queries settle a midnight offset first, then pass the raw dataset to
 * ActivityHelper to build BookingSession objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.Buisness
{
	/// <summary>
	/// Implements both IActivity and IBaseDataObject, and the instance holds state between calls:
	/// the cached data object and the cached details object with the activity id it was built for.
	/// </summary>
	public class Activities : IActivity, IBaseDataObject
	{
        /// <summary>
        /// Connection settings are written only by the six-argument constructor and read only when
        /// building data or details objects.
        /// </summary>
        private string _dbName;
        
        public string DbName { get { return _dbName; } }
        
        private string _serverName;

        public string ServerName { get { return _serverName; } }
        
        private string _userId;
        
        private string _password;
        
        private bool _useTrustedSecurity;

        private string _applicationName;

		/// <summary>
		/// Built on the first GetAcvityData call and then reused for the life of this instance.
		/// </summary>
		protected IActivityData ActivityData;

        /// <summary>
        /// Always paired with _activityDetailsId, which records the activity id these details were
        /// built for and decides whether a cached object can be reused.
        /// </summary>
        private IActivityDetails _activityDetails;

        private string _activityDetailsId;
        	
        /// <summary>
        /// Leaves every connection field null, so both lazy getters fall back to the parameterless
        /// data constructors.
        /// </summary>
        public Activities() { }

        #region Constructor
        /// <summary>
        /// Only stores the values; nothing connects or is validated until a getter first builds a
        /// data object.
        /// </summary>
        public Activities(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            this._dbName = dbName;
            this._serverName = serverName;
            this._userId = userId;
            this._password = password;
            this._useTrustedSecurity = useTrustedSecurity;
            this._applicationName = applicationName;
        }
        #endregion

        /// <summary>
        /// Builds the data object on first use and returns the same instance afterwards. A null or
        /// empty server name picks the parameterless form, and any other value passes all stored
        /// connection settings.
        /// </summary>
        public IActivityData GetAcvityData()
        {
            if (ActivityData == null)
            {
                if (string.IsNullOrEmpty(_serverName))
                {
                    ActivityData = new MeldaRen.Core.Data.Activities();
                }
                else
                {
                    ActivityData = new MeldaRen.Core.Data.Activities(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            return ActivityData;
        }

        public IActivityDetails GetActivityDetailsData(string activityId)
        {
            // Builds the details object and keeps it. Later calls return the same instance for the
            // same activityId and build a new one for a different activityId. A null server name uses the parameterless
            // connection form. An empty server name, by contrast, takes the explicit-credential
            // branch, unlike GetAcvityData.
            if (_activityDetails == null || _activityDetailsId != activityId)
            {
                _activityDetailsId = activityId;
                _activityDetails = _serverName == null ? new ActivityDetails(activityId) : new ActivityDetails(activityId, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            return _activityDetails;
        }

	    /// <summary>
	    /// Always passes true for the web-bookable filter, so it returns the same as the overload
	    /// below called with webBookableOnly true.
	    /// </summary>
	    public List<ActivityResults> GetAllActivities(int memberid, string siteid, string activityGroupId, int timeSpan)
		{
			MeldaRen.Core.Data.Activities activityData = new MeldaRen.Core.Data.Activities();
			var activities =activityData.GetAllActivities(siteid, memberid, activityGroupId, true, timeSpan);
			return activities;
		}

        /// <summary>
        /// Goes through the cached data object, so it honours the constructor's connection
        /// settings.
        /// </summary>
        public List<ActivityBySiteID> GetActivitiesBySite(string siteId)
	    {
	        var activityData = GetAcvityData();
            return activityData.GetActivitiesBySiteId(siteId);	    
        }

        public List<ActivityBySiteID> GetActivities(string siteId, string activityTypeGroup, string bookingSheetId, string activityDescription, DateTime? dateTime, string priceLevelId = null, string siteGroupId = null)
        {
            var activityData = GetAcvityData();
            return activityData.GetActivities(siteId, activityTypeGroup, bookingSheetId, activityDescription, dateTime, priceLevelId, siteGroupId);
        }

        /// <summary>
        /// Takes activities that match the group ids first, then adds those that match the activity
        /// ids only when their ActivityId is not already in the list. For example, group results
        /// A,B and id results B,C give A,B,C, with B taken from the group query. A null or empty
        /// result from either query adds nothing, and a new empty list comes back if both are
        /// empty.
        /// </summary>
        public List<ActivityResults> GetBookableActivities(int memberid, string siteid, string activityGroupIds, string activityIds, bool webBookableOnly, int timeSpan)
        {
            MeldaRen.Core.Data.Activities activityData = new MeldaRen.Core.Data.Activities();
            var activitiesResults = new List<ActivityResults>();
            var byActivityGroupIds = activityData.GetAllActivities(siteid, memberid, activityGroupIds, webBookableOnly, timeSpan);
            if (byActivityGroupIds != null && byActivityGroupIds.Count > 0)
            {
                activitiesResults.AddRange(byActivityGroupIds);
            }
            var byActivityIds = activityData.GetActivities(siteid, memberid, activityIds, webBookableOnly, timeSpan);
            if (byActivityIds != null && byActivityIds.Count > 0)
            {
                var remainingResults =
                    byActivityIds.Where(
                        s => !activitiesResults.Select(e => e.ActivityId).Contains(s.ActivityId));
                if (remainingResults.Any())
                {
                    activitiesResults.AddRange(remainingResults);
                }
            }
            return activitiesResults;
        }

        /// <summary>
        /// Validates the site groups, fetches activity rows within the date range, then returns one
        /// SiteActivities per site listing that site's activity ids.
        /// </summary>
        public List<SiteActivities> GetActivitiesAtSites(List<string> siteGroupIds, DateTime startDateTime, DateTime endDateTime, bool webBookableOnly, int maxReturnedRows)
        {
            MeldaRen.Core.Data.Products productData = new MeldaRen.Core.Data.Products();
            // Any row returned by the validation call makes the method throw before the activity
            // query runs, and the message lists the ID column of those rows.
            DataTable dt = productData.ValidateSiteGroups(siteGroupIds.ToArray());
            if (dt.Rows.Count > 0)
            {
                var foundSIDs = dt.AsEnumerable().Select(e => e["ID"].ToString()).ToArray();
                var notFoundSIDs = string.Join(",", foundSIDs);
                throw new ArgumentException(string.Format("Site Groups with Id(s) : {0} doesnot exist", notFoundSIDs));
            }

            MeldaRen.Core.Data.Activities data = new MeldaRen.Core.Data.Activities();
            
            // The data layer takes the group ids as one comma-separated string, so ["G1","G2"]
            // becomes "G1,G2".
            var recordset = data.GetActivitiesAtSite(string.Join(",", siteGroupIds.ToArray()), startDateTime, endDateTime, webBookableOnly);

            // The cap is checked after the full fetch, and a count equal to maxReturnedRows still
            // passes. With a limit of 100, 101 rows throw and 100 rows are returned.
            if (recordset.Count > maxReturnedRows)
            {
                throw new InvalidConstraintException("Number of Rows returned exceeds the defined limit");
            }
            
            // Rows S1/A1, S1/A2 and S2/A3 yield two groups: S1 with [A1,A2] and S2 with [A3].
            // Groups appear in the order each site is first met in the recordset, and a repeated
            // activity id within one site is kept twice.
            var query = from e in recordset
                        group e by e.SiteID;
            
            List<SiteActivities> lst = new List<SiteActivities>();
            foreach (var group in query)
            {
                SiteActivities sa = new SiteActivities();
                sa.SiteID = group.Key;
                sa.ActivityIds = new List<string>();
                
                foreach (var element in group)
                {
                    sa.ActivityIds.Add(element.ActivityID);                    
                }
                lst.Add(sa);
            }
            
            return lst;
        }

        public List<ActivityResults> GetAllActivities(int memberid, string siteid, string activityGroupId, bool webBookableOnly, int timeSpan)
        {
            MeldaRen.Core.Data.Activities activityData = new MeldaRen.Core.Data.Activities();
            var activities = activityData.GetAllActivities(siteid, memberid, activityGroupId, webBookableOnly, timeSpan);
            return activities;
        }

        /// <summary>
        /// includePastRecordForClassesAndCourses defaults to false and is passed through unchanged.
        /// All filtering happens in the data layer.
        /// </summary>
        public List<ActivityProductResults> GetActivitiesDetails(int memberid, string siteid, string activityIds, string activityGroupId, bool webBookableOnly, int timeSpan,bool includePastRecordForClassesAndCourses=false)
        {
            MeldaRen.Core.Data.Activities activityData = new MeldaRen.Core.Data.Activities();
            var activities = activityData.GetActivitiesDetails(siteid, memberid, activityIds, activityGroupId, webBookableOnly, timeSpan, includePastRecordForClassesAndCourses);
            return activities;
        }

        /// <summary>
        /// Returns the data-layer result, adding product id lists built from the activity's
        /// details.
        /// </summary>
        public ActivityResults GetActivityResultsById(string activityId)
        {
            MeldaRen.Core.Data.Activities activityData = new MeldaRen.Core.Data.Activities();
            var results = activityData.GetActivityResultsById(activityId);
            // The details object is cached per activity id, so later calls with the same id on the
            // same instance reuse it, and a different id builds new details.
            var obj = GetActivityDetailsData(activityId);
            obj.PopulateProducts();
            // With no products, GroupProductIds and ProductIds stay as the data layer returned
            // them.
            if (obj.ProductsList != null && obj.ProductsList.Count > 0)
            {
                // Products are split by two tests. Any product with a ResourceGroupID goes to
                // GroupProductIds. Of those without one, NOT_RESOURCE products go to Products and
                // the rest go to ResourceProducts. For example, P1 with a group, P2 NOT_RESOURCE
                // and P3 a resource give [P1], [P2] and [P3].
                results.GroupProductIds = obj.ProductsList.Where(s => !string.IsNullOrEmpty(s.ResourceGroupID)).Select(w => w.ProductID).ToArray();
                var productIds = new ProductIds
                {
                    Products = obj.ProductsList.Where(s => (ProductResource)s.Details.ResourceInd == ProductResource.NOT_RESOURCE && string.IsNullOrEmpty(s.ResourceGroupID)).Select(w => w.ProductID).ToArray(),
                    ResourceProducts = obj.ProductsList.Where(s => (ProductResource)s.Details.ResourceInd != ProductResource.NOT_RESOURCE && string.IsNullOrEmpty(s.ResourceGroupID)).Select(w => w.ProductID).ToArray()
                };
                results.ProductIds = productIds;
            }
            return results;
        }

        public DataTable GetActivitySubscriptions(string activityId)
        {
            MeldaRen.Core.Data.Activities activityData = new MeldaRen.Core.Data.Activities();
            return activityData.GetActivitySubscriptions(activityId);
        }

        public DataTable GetActivityInfoById(string activiytId)
        {
            MeldaRen.Core.Data.Activities activityData = new MeldaRen.Core.Data.Activities();
            return activityData.GetActivityInfoById(activiytId);
        }

        /// <summary>
        /// The non-obsolete path for session lookups. The request supplies every filter, and the
        /// midnight offset is fetched here only when needed.
        /// </summary>
        public IEnumerable<BookingSession> GetActivitySessionsInfoForRequest(BookingManagerRequest request)
        {
            decimal midnightOffset = 0;
            // A lookup from a past date, or a request that takes the offset from each session's
            // site, skips the site configuration call and keeps the offset at 0.
            if (!request.GetPastDatesFrom.HasValue && !request.UseSessionSiteForMidnightOffSet)
            {
                var memberFacilityConfig = new MemberFacingConfig();
                midnightOffset = memberFacilityConfig.GetMidnightOffsetSettings(request.SiteId);
            }
            var activityData = new MeldaRen.Core.Data.Activities();
            var ds = activityData.GetActivitySessionsInfoForRequest(request);
            // The helper measures sessions from the client's past date when one is given,
            // otherwise from the server's current time.
            var dateSentByClient = request.GetPastDatesFrom.HasValue ? request.GetPastDatesFrom.Value : DateTime.Now;
            var helper = new MeldaRen.Core.HelperClasses.ActivityHelper();
            var convertDataSetToBookingSessionListRequest = new MeldaRen.Core.HelperClasses.ActivityHelper.ConvertDataSetToBookingSessionListRequest()
            {
                CurrentDateTime = dateSentByClient,
                MemberId = request.MemberId,
                DataSet = ds,
                TillMidnight =request.VisibleTillMidnight,
                MidnightOffset = midnightOffset,
                LookAheadDays =request.LookAheadDays,
                IsInfringing = request.IsInfringing,
                UseSessionSiteFormidnightOffset =request.UseSessionSiteForMidnightOffSet
            };
            // The helper turns the raw DataSet rows into BookingSession objects using the
            // request's member, look-ahead, midnight and infringement settings.
            var sessionList = helper.ConvertDataSetToBookingSessionList(convertDataSetToBookingSessionListRequest);
            return sessionList;
        }
        
        public List<WebBookableActivityResults> GetAllWebBookableActivities()
        {
            var activityData = new MeldaRen.Core.Data.Activities();
            var bookableActivities = activityData.GetAllWebBookableActivities();
            return bookableActivities;
        }

        public List<ActivityProductPrice> GetActivityProductWithPrice(string activityId)
        {
            var activityData = new MeldaRen.Core.Data.Activities();
            return activityData.GetActivityProductWithPrice(activityId);
        }

        /// <summary>
        /// Deprecated. Use GetActivitySessionsInfoForRequest() instead.
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="activityIds"></param>
        /// <param name="lookaheadDays"></param>
        /// <returns></returns>
        [Obsolete("GetActivitySessionsInfo is deprecated, please use GetActivitySessionsInfoForRequest instead.")]
	    public IList<BookingSession> GetActivitySessionsInfo (int memberId, string[] activityIds, int lookaheadDays)
        {
            // Forwards a null site id, which reaches the site offset lookup unchanged, with
            // includeTillMidnight false by way of the four-argument overload.
            return GetActivitySessionsInfo(memberId, activityIds, lookaheadDays, null);
        }

        /// <summary>
        /// Deprecated. Use GetActivitySessionsInfoForRequest() instead.
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="activityIds"></param>
        /// <param name="lookaheadDays"></param>
        /// <param name="siteId"></param>
        /// <returns></returns>
        [Obsolete("GetActivitySessionsInfo is deprecated, please use GetActivitySessionsInfoForRequest instead.")]
        public IList<BookingSession> GetActivitySessionsInfo(int memberId, string[] activityIds, int lookaheadDays, string siteId)
        {
            // Unlike the other session methods, the legacy overloads below look up the site offset
            // every time and return the data layer's list directly, with no helper conversion.
            var memberFacilityConfig = new MemberFacingConfig();
            var midnightOffset = memberFacilityConfig.GetMidnightOffsetSettingsForSite(siteId);
            var activityData = new MeldaRen.Core.Data.Activities();
            return activityData.GetActivitySessionsInfo(memberId, activityIds, lookaheadDays, siteId, false, midnightOffset);
        }

        /// <summary>
        /// Deprecated. Use GetActivitySessionsInfoForRequest() instead.
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="activityIds"></param>
        /// <param name="lookaheadDays"></param>
        /// <param name="siteId"></param>
        /// <param name="includeTillMidnight"></param>
        /// <returns></returns>
        [Obsolete("GetActivitySessionsInfo is deprecated, please use GetActivitySessionsInfoForRequest instead.")]
        public IList<BookingSession> GetActivitySessionsInfo(int memberId, string[] activityIds, int lookaheadDays, string siteId, bool includeTillMidnight)
        {
            var memberFacilityConfig = new MemberFacingConfig();
            var midnightOffset = memberFacilityConfig.GetMidnightOffsetSettingsForSite(siteId);
            var activityData = new MeldaRen.Core.Data.Activities();
            // Same as the four-argument overload except that includeTillMidnight is passed through
            // instead of fixed at false.
            return activityData.GetActivitySessionsInfo(memberId, activityIds, lookaheadDays, siteId, includeTillMidnight, midnightOffset);
        }

        /// <summary>
        /// Deprecated. Use GetActivitySessionsInfoForRequest() instead.
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="activityGroupIds"></param>
        /// <param name="lookaheadDays"></param>
        /// <param name="siteId"></param>
        /// <param name="includeTillMidnight"></param>
        /// <param name="useSessionSiteForMidnightOffSet"></param>
        /// <returns></returns>
        [Obsolete("GetActivitySessionsInfo_V2 is deprecated, please use GetActivitySessionsInfoForRequest instead.")]
        public IEnumerable<BookingSession> GetActivitySessionsInfo_V2(int memberId, string[] activityGroupIds, int lookaheadDays, string siteId, bool includeTillMidnight, bool useSessionSiteForMidnightOffSet = false)
        {
            // The offset stays 0 when each session's own site supplies it; otherwise it comes from
            // the given site.
            int midnightOffset = 0;
            if (!useSessionSiteForMidnightOffSet)
            {
                var memberFacilityConfig = new MemberFacingConfig();
                midnightOffset = memberFacilityConfig.GetMidnightOffsetSettingsForSite(siteId);
            }
            // Fills in isInfringing false and no past-date start, then uses the shared internal
            // overload.
            return GetActivitySessionsInfo_V2(memberId, activityGroupIds, lookaheadDays, siteId, includeTillMidnight, midnightOffset, false, null, useSessionSiteForMidnightOffSet);
        }

        /// <summary>
        /// Deprecated. Use GetActivitySessionsInfoForRequest() instead.
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="activityGroupIds"></param>
        /// <param name="lookaheadDays"></param>
        /// <param name="siteId"></param>
        /// <param name="includeTillMidnight"></param>
        /// <param name="isInfringing"></param>
        /// <param name="getPastDatesFrom"></param>
        /// <param name="useSessionSiteForMidnightOffSet"></param>
        /// <returns></returns>
        [Obsolete("GetActivitySessionsInfo_V2 is deprecated, please use GetActivitySessionsInfoForRequest instead.")]
        public IEnumerable<BookingSession> GetActivitySessionsInfo_V2(int memberId, string[] activityGroupIds, int lookaheadDays, string siteId, bool includeTillMidnight, bool isInfringing, DateTime? getPastDatesFrom, bool useSessionSiteForMidnightOffSet = false)
        {
            int midnightOffset = 0;
            // Matches the request-based method: a past-date start or per-session-site offsets
            // leave the offset at 0.
            if (!getPastDatesFrom.HasValue && !useSessionSiteForMidnightOffSet)
            {
                var memberFacilityConfig = new MemberFacingConfig();
                midnightOffset = memberFacilityConfig.GetMidnightOffsetSettingsForSite(siteId);
            }
            return GetActivitySessionsInfo_V2(memberId, activityGroupIds, lookaheadDays, siteId, includeTillMidnight, midnightOffset, isInfringing, getPastDatesFrom, useSessionSiteForMidnightOffSet);
        }

        /// <summary>
        /// The shared body for both public V2 overloads. It takes an already resolved offset,
        /// queries the data layer and converts rows the same way as
        /// GetActivitySessionsInfoForRequest.
        /// </summary>
        [Obsolete("GetActivitySessionsInfo_V2 is deprecated, please use GetActivitySessionsInfoForRequest instead.")]
        internal IEnumerable<BookingSession> GetActivitySessionsInfo_V2(int memberId, string[] activityGroupIds, int lookaheadDays, string siteId, bool includeTillMidnight, int midnightOffset, bool isInfringing, DateTime? getPastDatesFrom, bool useSessionSiteForMidnightOffSet)
        {
            var activityData = new MeldaRen.Core.Data.Activities();
            var ds = activityData.GetActivitySessionsInfo_V2(memberId, activityGroupIds, lookaheadDays, siteId, includeTillMidnight, midnightOffset, isInfringing, getPastDatesFrom);
            // Without getPastDatesFrom the reference time is DateTime.Now at the moment of the
            // call.
            var dateSentByClient = getPastDatesFrom.HasValue ? getPastDatesFrom.Value : DateTime.Now;
            var helper = new MeldaRen.Core.HelperClasses.ActivityHelper();
            var convertDataSetToBookingSessionListRequest = new MeldaRen.Core.HelperClasses.ActivityHelper.ConvertDataSetToBookingSessionListRequest()
            {
                CurrentDateTime = dateSentByClient,
                MemberId = memberId,
                DataSet = ds,
                TillMidnight = includeTillMidnight,
                MidnightOffset = midnightOffset,
                LookAheadDays = lookaheadDays,
                IsInfringing = isInfringing,
                UseSessionSiteFormidnightOffset = useSessionSiteForMidnightOffSet
            };
            var sessionList = helper.ConvertDataSetToBookingSessionList(convertDataSetToBookingSessionListRequest);
            return sessionList;
        }
	}
}
