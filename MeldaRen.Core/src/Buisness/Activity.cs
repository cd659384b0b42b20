/*
 * Holds one activity's details, read from the first row of a data-layer query, and offers
 * availability, course-search and booking-count services built on interface-typed data objects.
 * Each Get...Data method returns an injected data object if one is set. Otherwise it creates a new
 * one, using the stored connection settings when a server name was given and the parameterless
 * constructor when it was not. GetAvailableCourses first checks entry for the member through an
 * EntryPoints object. If entry is allowed, it fetches candidate courses, queries class
 * availability for each course, and keeps those whose chosen class falls in the requested dates.
 * The public Now field, when set, replaces DateTime.Now as the reference time for that search.
 */
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Utilities;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Buisness.EntryPoint;
using MeldaRen.Core.Data.Map;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.Buisness
{
	public class Activity : BaseBusinessObject, IBusinessActivity
	{
		#region Private Variables
		// class private variables
		string _dbName;
		/// <summary>
		/// A null server name is the switch the Get...Data methods test: while it is null they
		/// build data objects with parameterless constructors and ignore the other connection
		/// fields.
		/// </summary>
		string _serverName;
		string _userId;
		string _password;
		bool _useTrustedSecurity;
		string _applicationName;

		// class public properties
		private string _id;
		private string _activityGroupId;
		private string _activityGroupDescription;
		private string _calendarId;
		private string _description;
		private string _comments;
		private string _siteId;
		private string _siteDescription;
		private int _duration;
		private int _startTimeFrequency;
		/// <summary>
		/// These indicator flags are kept as ints filled through ToInt, while ChargeProductsOnceInd
		/// alone is converted to bool.
		/// </summary>
		private int _partyInd;
		private bool _chargeProductsOnceInd;
		private int _produceOneInvoiceInd;
		private int _waitingListInd;
		private int _allowWebInfo;
		private MeldaRen.Core.Constants.Activity.ActivityType _type;
		#endregion Private Variables

		#region Public Properties
		public string DbName
		{
			get { return _dbName; }
		}
		public string ServerName
		{
			get { return _serverName; }
		}
		public string ID
		{
			get { return _id; }
			set { _id = value; }
		}

		public string ActivityGroupId
		{
			get { return _activityGroupId; }
			set { _activityGroupId = value; }
		}
		public string ActivityGroupDescription
		{
			get { return _activityGroupDescription; }
			set { _activityGroupDescription = value; }
		}
		public string CalendarId
		{
			get { return _calendarId; }
			set { _calendarId = value; }
		}
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}
		public string WebComments
		{
			get { return _comments; }
			set { _comments = value; }
		}
		public string SiteID
		{
			get { return _siteId; }
			set { _siteId = value; }
		}
		public string SiteDescription
		{
			get { return _siteDescription; }
			set { _siteDescription = value; }
		}
		public int Duration
		{
			get { return _duration; }
			set { _duration = value; }
		}
		public int StartTimeFrequency
		{
			get { return _startTimeFrequency; }
			set { _startTimeFrequency = value; }
		}
		public int PartyInd
		{
			get { return _partyInd; }
			set { _partyInd = value; }
		}
		public bool ChargeProductsOnceInd
		{
			get { return _chargeProductsOnceInd; }
			set { _chargeProductsOnceInd = value; }
		}
		public int ProduceOneInvoiceInd
		{
			get { return _produceOneInvoiceInd; }
			set { _produceOneInvoiceInd = value; }
		}
		public int WaitingListInd
		{
			get { return _waitingListInd; }
			set { _waitingListInd = value; }
		}
		public int AllowWebInfo
		{
			get { return _allowWebInfo; }
			set { _allowWebInfo = value; }
		}
		public MeldaRen.Core.Constants.Activity.ActivityType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		/// <summary>
		/// Fills the fields from the first returned row only; when the query returns no rows, every
		/// field keeps its previous value and no error is raised.
		/// </summary>
		public void LoadActivityInfo(string activityId)
		{
			try
			{
				// get activity details for current site (if provided)
				Activities a = new Activities();
				// Queries through a directly created Activities object, so neither ActivityData
				// nor the stored connection settings play a part in this load.
				DataTable dt = a.GetActivityInfoById(activityId);
				if (dt != null && dt.Rows.Count > 0)
				{
					DataRow dr = dt.Rows[0];
					if (dr != null)
					{
						// Text columns that are null become empty strings, so the string
						// properties are never null after a successful load of a row.
						_siteId = dr["SiteID"].IsNotNull() ? dr["SiteID"].ToString() : string.Empty;
						_siteDescription = dr["SiteDesc"].IsNotNull() ? dr["SiteDesc"].ToString() : string.Empty;
						_id = dr["ActivityID"].IsNotNull() ? dr["ActivityID"].ToString() : string.Empty;
						_type = dr["Type"].ToEnum<MeldaRen.Core.Constants.Activity.ActivityType>();
						_description = dr["ActivityDesc"].IsNotNull() ? dr["ActivityDesc"].ToString() : string.Empty;
						// Numeric and enum columns go through ToInt and ToEnum with no null test
						// of their own, so their handling of a null column is whatever those
						// helpers do.
						_duration = dr["Duration"].ToInt();
						_comments = dr["WebComments"].IsNotNull() ? dr["WebComments"].ToString() : string.Empty;

						_partyInd = dr["PartyInd"].ToInt();
						_produceOneInvoiceInd = dr["ProduceOneInvoiceInd"].ToInt();
						_startTimeFrequency = dr["StartTimeFrequency"].ToInt();
						_waitingListInd = dr["WaitingListInd"].ToInt();
						_allowWebInfo = dr["AllowWebInfo"].ToInt();
						_activityGroupId = dr["ActivityGroupId"].IsNotNull() ? dr["ActivityGroupId"].ToString() : string.Empty;
						_activityGroupDescription = dr["ActivityGroupDesc"].IsNotNull() ? dr["ActivityGroupDesc"].ToString() : string.Empty;
						_calendarId = dr["CalendarID"].IsNotNull() ? dr["CalendarID"].ToString() : string.Empty;
						_chargeProductsOnceInd = dr["ChargeProductsOnceInd"].ToBool();
					}
				}
			}
			catch (Exception e)
			{
				// The failure is logged and then rethrown with a bare throw, which keeps the
				// original stack trace for the caller.
				AppException.LogError("Error in LoadActivityInfo", e);

				throw;
			}

		}

		#endregion Public Properties

		#region Public Methods

		#region Public Properties

		public IActivityData ActivityData { get; set; }
		#endregion Public Properties


		/// <summary>
		/// When set, GetAvailableCourses takes this value instead of the clock as its reference
		/// time and passes it on to the course query; when null, DateTime.Now is used.
		/// </summary>
		public DateTime? Now = null;

		#region Constructors and internal Property loaders

		/// <summary>
		/// These data objects are excluded from XML serialization; GetAvailableCourses stores the
		/// objects it creates here, so later calls on the same instance reuse them.
		/// </summary>
		[XmlIgnore]
		internal IEntryPointsData EntryPointsData = null;
		[XmlIgnore]
		internal IRestrictionsData RestrictionsData = null;
		[XmlIgnore]
		internal ISaleInvoicesData SaleInvoicesData = null;
		[XmlIgnore]
		internal ICorrespondencesData CorrespondencesData = null;
		[XmlIgnore]
		internal IMembersData MembersData = null;
		[XmlIgnore]
		internal ISubscriptionData SubscriptionData=null;
		[XmlIgnore]
		internal IProductData ProductData = null;
		
		/// <summary>
		/// Only the activity data object is injected; the server name stays null, so every other
		/// Get...Data method falls back to parameterless data constructors.
		/// </summary>
		public Activity(IActivityData activityData)
		{
			ActivityData = activityData;
		}

		public Activity()
		{

		}

		/// <summary>
		/// Stores connection settings that the Get...Data methods pass to each data object they
		/// create when no object was injected.
		/// </summary>
		public Activity(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
		{
			_dbName = dbName;
			_serverName = serverName;
			_userId = userId;
			_password = password;
			_useTrustedSecurity = useTrustedSecurity;
			_applicationName = applicationName;
		}

		public Activity(IActivityData activityData, string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
		{
			ActivityData = activityData;
			_dbName = dbName;
			_serverName = serverName;
			_userId = userId;
			_password = password;
			_useTrustedSecurity = useTrustedSecurity;
			_applicationName = applicationName;
		}
		#endregion

		/// <summary>
		/// Returns true when there are no bookings; with allowedSessions 0 it returns false if any
		/// booking starts now or later; otherwise it counts past bookings as total minus future
		/// ones. For example, 5 bookings with 2 in the future and 4 allowed sessions gives 3
		/// passed, and 3 &lt; 4 returns false.
		/// </summary>
		public bool IsCoursePassedAllowedSessions(string activityId, DateTime orginalStartDateTime, int allowedSessions)
		{

            
			bool IsAllowSessionbyRalsavia = true;
			string memberId = activityId;
			// The id received as activityId is handed to Bookings as the member id, together with
			// a date two years before today.
			Business.Bookings bookins = new Business.Bookings(memberId, DateTime.Now.AddYears(-2).Date);
			if (bookins.Count > 0)
			{
				if (allowedSessions == 0)
				{
					if (bookins.Count(s => s.StartDateTime >= DateTime.Now) > 0)
					{
						IsAllowSessionbyRalsavia = false;
					}

				}
				else
				{
					int numberOfPassedSessions = bookins.Count - bookins.Count(s => s.StartDateTime >= DateTime.Now);
					if (numberOfPassedSessions < allowedSessions) IsAllowSessionbyRalsavia = false;
				}
			}

			return IsAllowSessionbyRalsavia;

		}

		/// <summary>
		/// Excluded days become an XML fragment such as &lt;root&gt;&lt;day value='1' /&gt;&lt;day
		/// value='7' /&gt;&lt;/root&gt;; an empty list sends an empty string, and a null list
		/// throws when Count is read.
		/// </summary>
		[Obsolete("'ClassAvailability(...)' is deprecated, please use 'ClassAvailability(ClassAvailabilityRequest req)' instead.")]
		public DataTable ClassAvailability(string activityId, int memberId, string priceLevelId, DateTime? startDateTime, DateTime? endDateTime, List<int> excludeDays, int timeSpan, int? midnightOffset = null)
		{
			StringBuilder sbXmlExcludeDays = new StringBuilder();
			IActivityData activity;
			if (excludeDays.Count > 0)
			{
				sbXmlExcludeDays.Append("<root>");
				foreach (int excludeDay in excludeDays)
				{
					sbXmlExcludeDays.Append(string.Format("<day value='{0}' />", excludeDay));
				}

				sbXmlExcludeDays.Append("</root>");
			}

			// Falls back to a parameterless Activities object, so this overload ignores the stored
			// connection settings, unlike the overloads that call GetActivityData.
			activity = ActivityData ?? new MeldaRen.Core.Data.Activities();

			return activity.ClassAvailability(activityId, memberId, priceLevelId, startDateTime, endDateTime, sbXmlExcludeDays.ToString(), timeSpan, midnightOffset);
		}

		[Obsolete("'ClassAvailability(...)' is deprecated, please use 'ClassAvailability(ClassAvailabilityRequest req)' instead.")]
		public DataTable ClassAvailability(string activityId, int memberId, string priceLevelId, DateTime? startDateTime, DateTime? endDateTime, List<int> excludeDays, int timeSpan, bool includeMemberBooked, bool webBookableOnly, DateTime? currentDateTime = null, int? midnightOffset = null, bool showBeyondForwardBookingPeriod = false)
		{

			StringBuilder sbXmlExcludeDays = new StringBuilder();
			IActivityData activity;
			if (excludeDays.Count > 0)
			{
				sbXmlExcludeDays.Append("<root>");
				foreach (int excludeDay in excludeDays)
				{
					sbXmlExcludeDays.Append(string.Format("<day value='{0}' />", excludeDay));
				}

				sbXmlExcludeDays.Append("</root>");
			}

			// Resolves the data object through GetActivityData, which respects both an injected
			// object and the stored connection settings.
			activity = GetActivityData();

			return activity.ClassAvailability(activityId, memberId, priceLevelId, startDateTime, endDateTime, sbXmlExcludeDays.ToString(), timeSpan, includeMemberBooked, webBookableOnly, currentDateTime, midnightOffset, showBeyondForwardBookingPeriod);
		}

		public DataTable ClassAvailability(ClassAvailabilityRequest req)
		{
			StringBuilder sbXmlExcludeDays = new StringBuilder();
			IActivityData activity;
			if (req.ExcludedDaysList.Count > 0)
			{
				sbXmlExcludeDays.Append("<root>");
				foreach (int excludeDay in req.ExcludedDaysList)
				{
					sbXmlExcludeDays.Append(string.Format("<day value='{0}' />", excludeDay));
				}
				sbXmlExcludeDays.Append("</root>");
			}

			// The request object itself is what reaches the data layer below.
			activity = GetActivityData();

			return activity.ClassAvailability(req);
		}

		/// <summary>
		/// If no object was injected, each call returns a fresh instance that is not kept in the
		/// field; callers that need reuse must assign the result, as GetAvailableCourses does.
		/// </summary>
		internal ICorrespondencesData GetCorrespondencesData()
		{
			if (CorrespondencesData == null)
			{
				if (_serverName == null)
				{
					return new Data.Correspondences();
				}
				return new Data.Correspondences(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
			}

			return CorrespondencesData;
		}

		internal ISaleInvoicesData GetSaleInvoicesData()
		{
			if (SaleInvoicesData == null)
			{
				if (_serverName == null)
				{
					return new Data.SaleInvoices();
				}
				return new Data.SaleInvoices(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
			}

			return SaleInvoicesData;
		}

		internal IRestrictionsData GetRestrictionsData()
		{
			if (RestrictionsData == null)
			{
				if (_serverName == null)
				{
					return new Data.Restrictions();
				}

				return new Data.Restrictions(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
			}

			return RestrictionsData;
		}

		internal IEntryPointsData GetEntryPointsData()
		{
			if (EntryPointsData == null)
			{
				if (_serverName == null)
				{
					return new Data.EntryPoints();
				}

				return new Data.EntryPoints(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
			}

			return EntryPointsData;
		}

		internal ISubscriptionData GetSubscriptionData()
		{
			if (SubscriptionData== null)
			{
				if (_serverName == null)
				{
					return new Data.Subscriptions();
				}

				return new Data.Subscriptions(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
			}

			return SubscriptionData; 
		}

		internal IMembersData GetMembersData()
		{
			if (MembersData == null)
			{
				if (_serverName == null)
				{
					return new Data.Members();
				}

				return new Data.Members(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
			}

			return MembersData;
		}

		internal IProductData GetProductData()
		{
			if (ProductData == null)
			{
				if (_serverName == null)
				{
					return new Data.Products();
				}
				return new Data.Products(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
			}

			return ProductData;
		}

		/// <summary>
		/// Same resolution as GetSaleInvoicesData and backed by the same SaleInvoicesData field.
		/// </summary>
		internal ISaleInvoicesData GetSalesInvoiceData()
		{
			if (SaleInvoicesData == null)
			{
				if (_serverName == null)
				{
					return new Data.SaleInvoices();
				}
				return new Data.SaleInvoices(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
			}

			return SaleInvoicesData;
		}

		/// <summary>
		/// Shared by ClassAvailability and GetAvailableCourses; an injected ActivityData always
		/// wins over the connection settings.
		/// </summary>
		internal IActivityData GetActivityData()
		{
			if (ActivityData == null)
			{
				if (_serverName == null)
				{
					return new Data.Activities();
				}
				return new Data.Activities(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
			}

			return ActivityData;
		}

        /// <summary>
        /// Returns courses whose chosen class lies in the requested dates, or a single marker
        /// course when entry is refused; a course with no matching class is left out.
        /// </summary>
        public List<Data.DataEntities.Course> GetAvailableCourses(int memberId, string priceLevelId,
            string siteId, int freeSearchPeriod, int tolerance, string entryPointId,
            string activityTypeGroup, string bookingSheetId, string activityDescription,
            DateTime? dateTime, DateTime? endDateTime, ApplicationFacingType facing, bool infringeOnUnpaidSalesInBasket)
		{
			List<Data.DataEntities.Course> courses = new List<Data.DataEntities.Course>();

			IActivityData activity = GetActivityData();
			EntryPoint.EntryPoints ep;

			// Without an entry point id, the EntryPoints object is built from the site id and a
			// fixed code, and none of the data objects below are resolved.
			if (entryPointId == null)
			{
				ep = new EntryPoint.EntryPoints(siteId, "!W00");
			}
			else
			{
				// Each dependency is resolved once and written back to its field, so repeated
				// searches on this Activity reuse the same data objects.
				EntryPointsData = EntryPointsData ?? GetEntryPointsData();
				RestrictionsData = RestrictionsData ?? GetRestrictionsData();
				SaleInvoicesData = SaleInvoicesData ?? GetSaleInvoicesData();
				CorrespondencesData = CorrespondencesData ?? GetCorrespondencesData();
				MembersData = MembersData ?? GetMembersData();
				SubscriptionData = SubscriptionData ?? GetSubscriptionData();

				ep = new EntryPoint.EntryPoints(entryPointId, EntryPointsData, RestrictionsData, SaleInvoicesData, MembersData, CorrespondencesData, SubscriptionData);
			}
			MemberFacingConfig memberFacingConfig = new MemberFacingConfig();
			// The site's midnight offset is read once and then copied into every availability
			// request in the loop.
			decimal midnightOffsetValue = memberFacingConfig.GetMidnightOffsetSettings(siteId);
			Member myMember = new Member(memberId);
			// The entry check uses the current clock even when Now is set. The search continues
			// only if the check passes and the status is not DenyEntry.
			if (ep.CheckEntryPoint(myMember, DateTime.Now, DateTime.Now, true, true, facing, infringeOnUnpaidSalesInBasket) &&
				ep.EntryStatus != EntrypointResponse.DenyEntry)
			{
				DateTime yourClassDate = ((Now != null) ? Now.Value : DateTime.Now);
				List<Data.DataEntities.Course> result;
				if (Now == null)
					result = activity.GetAvailableCoursesByFreeSearchPeriod(siteId, freeSearchPeriod, tolerance, activityTypeGroup, bookingSheetId, activityDescription, dateTime, null);
				else
					result = activity.GetAvailableCoursesByFreeSearchPeriod(siteId, freeSearchPeriod, tolerance, activityTypeGroup, bookingSheetId, activityDescription, dateTime, Now);

				// From here on dateTime has a value, so the later dateTime.Value reads cannot
				// throw.
				dateTime = dateTime ?? DateTime.Today;
				foreach (var course in result)
				{
					List<ClassAvailiblity> availabilityList;
					// The search window runs from the reference time minus tolerance minutes to
					// the reference time plus freeSearchPeriod days. For example, a reference of
					// 10:00 with tolerance 15 and a period of 7 gives 09:45 today to 10:00 seven
					// days later.
					var req = new ClassAvailabilityRequest()
					{
						ActivityId = course.ID,
						MemberId = memberId,
						PriceLevelId = priceLevelId,
						StartDateTime = yourClassDate.AddMinutes(-1 * tolerance),
						EndDateTime = yourClassDate.AddDays(freeSearchPeriod),
						ExcludedDays = null,
						TimeSpan = 0,
						IncludeMemberBooked = true,
						WebBookableOnly = false,
						MidnightOffset = midnightOffsetValue
					};
					// The two branches differ only in the clock they use: CurrentDateTime is the
					// reference time minus the tolerance.
					if (Now == null)
					{
						req.CurrentDateTime = DateTime.Now.AddMinutes(-1 * tolerance);
						availabilityList = ClassAvailabilityMap.Map(activity.ClassAvailability(req));
					}
					else
					{
						req.CurrentDateTime = Now.Value.AddMinutes(-1 * tolerance);
						availabilityList = ClassAvailabilityMap.Map(activity.ClassAvailability(req));
					}

					ClassAvailiblity firstAvailabilityClass = null;

					// Picks the first class for this course: within the date range when an end
					// date is given; else the exact OriginalStartDate when the day is today, which
					// then needs that date set; else any class on the requested day.
					if (dateTime.HasValue && endDateTime.HasValue)
					{
						firstAvailabilityClass = availabilityList.FirstOrDefault(e => e.StartDateTime.Value.Date >= dateTime.Value.Date && e.StartDateTime.Value.Date <= endDateTime.Value.Date && e.ActivityID == course.ID);
					}
					else if (dateTime.Value.Date == DateTime.Today)
					{
						firstAvailabilityClass = availabilityList.FirstOrDefault(e => e.StartDateTime == course.OriginalStartDate.Value && e.ActivityID == course.ID);
					}
					else
					{
						firstAvailabilityClass = availabilityList.FirstOrDefault(e => e.StartDateTime.Value.Date == dateTime.Value.Date && e.ActivityID == course.ID);
					}

					// Records whether any class in the list carries MemberBooked value 2; this
					// drives the flag handling below.
					bool isMemberBookedClassAvailable = availabilityList.Any(e => e.MemberBooked == 2);

					// Because && binds tighter than ||, the class qualifies if it lies inside
					// [dateTime, endDateTime] when an end date exists, or if it falls on
					// dateTime's day.
					if (firstAvailabilityClass != null && (endDateTime.HasValue && firstAvailabilityClass.StartDateTime.Value.Date >= dateTime.Value.Date && firstAvailabilityClass.StartDateTime.Value.Date <= endDateTime.Value.Date || firstAvailabilityClass.StartDateTime.Value.Date == dateTime.Value.Date))
					{

						// A ForwardBookingPeriod of 0, or one at least as long as the search
						// period, never blocks. Otherwise the class must start within period minus
						// 1 days of today: with a period of 3, a class in 2 days passes and one in
						// 3 days fails.
						if ((firstAvailabilityClass.ForwardBookingPeriod == 0 || firstAvailabilityClass.ForwardBookingPeriod >= freeSearchPeriod || (firstAvailabilityClass.StartDateTime.Value.Date - DateTime.Today).Days <= firstAvailabilityClass.ForwardBookingPeriod - 1))
						{

							// Flags change only when some class has MemberBooked 0: any value 2 in
							// the list sets the chosen class to 2; a chosen 3 records the first 0
							// class as EarlierAvailableSlotDate; any other value is reset to 0.
							if (availabilityList.Any(e => e.MemberBooked == 0))
							{

								if (isMemberBookedClassAvailable)
								{
									firstAvailabilityClass.MemberBooked = 2;
								}
								else if (firstAvailabilityClass.MemberBooked == 3)
								{
									course.EarlierAvailableSlotDate = availabilityList.First(e => e.MemberBooked == 0).StartDateTime.Value;
								}
								else
									firstAvailabilityClass.MemberBooked = 0;
							}

							course.ClassAvailability = firstAvailabilityClass;
							course.OriginalStartDate = firstAvailabilityClass.StartDateTime;
							// The session number advances by the chosen class's position in the
							// availability list, so the first entry adds 0.
							course.SessionNumber = (course.SessionNumber + availabilityList.IndexOf(firstAvailabilityClass));
							if (firstAvailabilityClass.MemberBooked == 2)
							{
								// When the chosen class is flagged 2 but an earlier list entry is
								// also flagged 2, that entry's start is reported as
								// EarlierAvailableSlotDate.
								var memberBookedClassAvailability = availabilityList.First(e => e.MemberBooked == 2);

								if (memberBookedClassAvailability.StartDateTime != firstAvailabilityClass.StartDateTime)
								{
									course.EarlierAvailableSlotDate = memberBookedClassAvailability.StartDateTime;
								}
							}

							courses.Add(course);
						}
						else
						{
							// A class outside its forward booking period is still returned, but it
							// is marked with MemberBooked value 1 instead of being dropped.
							firstAvailabilityClass.MemberBooked = 1;
							course.ClassAvailability = firstAvailabilityClass;
							course.OriginalStartDate = firstAvailabilityClass.StartDateTime;
							course.SessionNumber = (course.SessionNumber + availabilityList.IndexOf(firstAvailabilityClass));

							courses.Add(course);
						}
					}
				}
			}
			else
			{
				// On refused entry the only result is a course with a null ID and the description
				// "DenyEntry", which callers can test for.
				Data.DataEntities.Course denyAccessCourse = new Data.DataEntities.Course { ID = null, Description = "DenyEntry" };
				courses = new List<Data.DataEntities.Course> { denyAccessCourse };
			}

			return courses;
		}

		public DataTable GetActivityInfoFromGroup(string activityGroupId, int memberId, int timeSpan)
		{
			// Uses a parameterless Data.Activities, so injected data and stored connection
			// settings do not apply here.
			Data.Activities activities = new Data.Activities();
			return activities.GetActivityInfoFromGroup(activityGroupId, memberId, timeSpan);
		}

		public DataTable GetActivityInfoFromGroup(string activityGroupId, int memberId, string priceLevelId, int timeSpan)
		{
			Data.Activities activities = new Data.Activities();
			return activities.GetActivityInfoFromGroup(activityGroupId, memberId, timeSpan);
		}

		/// <summary>
		/// Looks up the type through a parameterless Data.Activities, without the injected data
		/// object.
		/// </summary>
		public MeldaRen.Core.Constants.Activity.ActivityType GetActivityTypeFromBookingRef(int bookingRef)
		{
			Data.Activities activities = new Data.Activities();
			return activities.GetActivityTypeFromBookingRef(bookingRef);
		}

		/// <summary>
		/// Builds the same excluded-days XML as ClassAvailability, then queries through a
		/// parameterless Data.Activities.
		/// </summary>
		public ActivityWaitingList GetBookeeCountForActivityWithWaitingList(string activityId, DateTime? startDateTime, DateTime? endDateTime, List<int> excludeDays, int timeSpan)
		{
			StringBuilder sbXmlExcludeDays = new StringBuilder();
			Data.Activities activity;
			if (excludeDays.Count > 0)
			{
				sbXmlExcludeDays.Append("<root>");
				foreach (int excludeDay in excludeDays)
					sbXmlExcludeDays.Append(string.Format("<day value='{0}' />", excludeDay));

				sbXmlExcludeDays.Append("</root>");
			}

			activity = new Data.Activities();
			return activity.GetBookeeCountForActivityWithWaitingList(activityId, startDateTime, endDateTime, sbXmlExcludeDays.ToString(), timeSpan);
		}

		#endregion Public Methods
	}
}
