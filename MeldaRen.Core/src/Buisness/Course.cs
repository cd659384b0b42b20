/*
 * Reads courses with their sessions and moves a member's course booking to another course.
 * GetCourseDetailsWithSessions settles the course ids on the request, fetches a DataSet through
 * DataAccess and turns it into course objects. It then narrows that list by site, then by activity
 * group, then by date period. TransferCourse first creates a book-only booking on the target
 * course, then cancels the original bookings with financials, and processes credit-note invoices
 * only when the cancellation produced some. Both public methods can change the request they are
 * given, and TransferCourse reports every failure by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport.QueryObjects;
using static MeldaRen.Core.Transport.QueryObjects.BookingRequests;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Course Business object class
    /// </summary>
    public class Course : BaseBusinessObject, ICourse
    {
        /// <summary>
        /// Stays null until DataAccess is first read or assigned.
        /// </summary>
        private IDataCourse _dataAccess;

        /// <summary>
        /// Data Access Layer Object
        /// </summary>
        internal IDataCourse DataAccess
        {
            // The first read creates the default data-access object and keeps it, so later reads
            // reuse that instance; anything passed to the setter replaces it.
            get { return _dataAccess ?? (_dataAccess = new MeldaRen.Core.Data.Course()); }
            set { _dataAccess = value; }
        }


        /// <summary>
        /// Get Course Details with sessions.
        /// </summary>
        /// <param name="request">Get course request object.</param>
        /// <returns>Generic list of Course Result Objects</returns>
        public List<MeldaRen.Core.Transport.ResultObjects.Course> GetCourseDetailsWithSessions(GetCourseRequest request)
        {
            // Duplicates are removed on the request itself, so the caller sees the shorter array
            // afterwards; for example ["A","B","A"] becomes ["A","B"].
            if (request.CourseIds != null)
            {
                request.CourseIds = request.CourseIds.Distinct().ToArray();
            }

            // A null or empty id list means no explicit courses were asked for, so the ids are
            // derived from the site's activities and written into request.CourseIds before the
            // data call reads them.
            if (request.CourseIds == null || request.CourseIds.Length == 0)
            {
                GetCourseIdsForRequest(request);
            }

            var ds = DataAccess.GetDetailsWithCourseId(request);

            List<MeldaRen.Core.Transport.ResultObjects.Course> courses = null;

            // A null data set returns null; otherwise the result is a list that may be empty.
            if (ds != null)
            {
                // Site and activity-group filtering remove items from this same list, while the
                // period filter returns a new list, which is why only its result is assigned back.
                courses = CreateCourseList(ds, request.CalculateSpaces);
                FilterCoursesBySiteId(request, courses);
                FilterCoursesByActivityGroupIds(request, courses);
                courses = FilterCoursesByPeriod(request, courses);
            }

            return courses;
        }


        /// <summary>
        /// Process the Course Transfer
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public CourseTransferResult TransferCourse(CourseTransferRequest request)
        {
            CourseTransferResult result = new CourseTransferResult();

            ErrorMessage err = null;
            BookingInfo bookingInfo = null;
            // The new booking is book-only, is not added to a basket and is flagged as a course
            // transfer; the paying member's site id is used only for logging.
            CreateBookingRequest createBookingRequest = new CreateBookingRequest
            {
                ActivityId = request.ToCourseId,
                StartDateTime = request.ToDateTime,
                MemberId = request.MemberId,
                ProductIds = null,
                ShouldBeFreeActivity = false,
                UserId = request.UserId,
                EntryPointId = null,
                AddToBasket = false,
                PaymentMethodIdFromClient = null,
                PcIdForLogging = request.PcIdForLogging,
                SiteIdForLogging = request.PayingMemberSiteId, // PayingMemberSiteId
                IsBookOnly = true,
                AdvanceBookingPeriod = 0,
                LocationInd = 1,
                AccountTypeInd = 0,
                NextSalesInvoiceID = null,
                MoveBooking = false,
                FacingType = ApplicationFacingType.MemberFacing,
                PartyBookingDetails = null,
                NonMemberInfo = null,
                IgnoreUnpaidSalesInfringement = request.IgnoreUnpaidSalesInfringement,
                IsCourseTransfer = true
            };

            int bookingId = 0;
            // The booking helper is disposed as soon as the booking is made; err and bookingInfo
            // are out values that are checked after the using block.
            using (HelperClasses.BookingDetails bookingDetails = new HelperClasses.BookingDetails(false))
            {
                // Create a booking Request
                bookingId = bookingDetails.CreateBooking(createBookingRequest, out err, out bookingInfo);
            }

            // A null bookingInfo is a failure even when err is null, and a non-null err also
            // throws, so past this check err is null and the fields below get an empty message and
            // code 0.
            if (bookingInfo != null)
            {
                if (err != null)
                {
                    throw new Exception(string.Format("CreateBooking failed : {0} - {1} - {2}", request.MemberId,
                                                      request.ToCourseId, err.Message));
                }

                bookingInfo.BookingId = bookingId;
                bookingInfo.ErrorMessage = err != null ? err.Message : string.Empty;
                bookingInfo.ErrorCode = err != null ? err.Code : 0;
            }
            else
            {
                throw new Exception(string.Format("CreateBooking failed: {0} - {1}", request.MemberId, request.ToCourseId));
            }

            result.BookingInfo = bookingInfo;

            // OriginalBookingIds is a comma-separated string: "101,102" gives BookingId 101 while
            // BookingIds keeps "101,102". Convert.ToInt32 throws if the first entry is not a whole
            // number.
            var originalBookingIds = request.OriginalBookingIds.Split(',').ToList();
            var firstBookingId = Convert.ToInt32(originalBookingIds[0]);

            // This cancellation overrides late-cancellation rules, skips validations, does not
            // return usage and starts from request.FromDateTime.
            var cancelRequest = new CancelBookingDetails
            {
                MemberId = request.MemberId,
                BookingId = firstBookingId,
                ReturnUsage = false,
                WebUserId = request.UserId,
                AppId = null,
                PcId = request.PcIdForLogging,
                UseFinancials = true,
                SiteIdForLogging = request.PayingMemberSiteId, // PayingMemberSiteId
                CancellationCutOffPeriod = null,
                RefundId = null,
                BookingIds = request.OriginalBookingIds,
                UseTransactions = false,
                OverrideLateCancellation = true,
                CancellationComments = null,
                SkipValidations = true,
                BookingCancelFrom = request.FromDateTime,
                FacingType = ApplicationFacingType.MemberFacing,
                BookingRefParam = null
            };

            var booking = new MeldaRen.Core.Buisness.Booking();

            CancelTransferredCourseBookingResult cancelBookingResult = booking.CancelTransferredCourseBooking(cancelRequest);

            // The result's cancellation fields are copied only after a successful cancellation; a
            // failure is raised as an exception that carries the cancellation message.
            if (cancelBookingResult.CancelBookingSuccessful == false)
            {
                throw new Exception(string.Format("CancelTransferredCourseBooking failed : {0}", cancelBookingResult.Message));
            }

            result.CancellationRefNo = cancelBookingResult.CancellationRefNo;
            result.FromBookingRef = cancelBookingResult.FromBookingRef;
            result.NewSaleInvoices = cancelBookingResult.NewSaleInvoices;
            result.CreditNoteInvoices = cancelBookingResult.CreditNoteInvoices;

            // Invoice processing receives the result filled in so far, together with the original
            // sales invoice id, and runs only when at least one credit note was created.
            if (cancelBookingResult.CreditNoteInvoices.Count > 0)
            {
                using (MeldaRen.Core.Data.SaleInvoices salesInvoiceData = new MeldaRen.Core.Data.SaleInvoices())
                {
                    salesInvoiceData.ProcessInvoicesFromCourseTransfer(result, request,
                                                                      cancelBookingResult.OriginalSalesInvoiceId);
                }
            }

            return result;
        }

        /// <summary>
        /// Filter Courses by period (FromDate, ToDate)
        /// </summary>
        /// <param name="request"></param>
        /// <param name="courses"></param>
        private static List<MeldaRen.Core.Transport.ResultObjects.Course> FilterCoursesByPeriod(GetCourseRequest request, List<MeldaRen.Core.Transport.ResultObjects.Course> courses)
        {
            // The filter runs only when both dates are given; with only one bound set, the list
            // comes back unchanged.
            if (request.FromDate.HasValue && request.ToDate.HasValue)
            {
                List<MeldaRen.Core.Transport.ResultObjects.Course> coursesToExcule = new List<MeldaRen.Core.Transport.ResultObjects.Course>();
                // isExcludable turns true when any session overlaps the range, and that course is
                // kept. A session overlaps if it starts inside the range, ends inside it, or
                // starts before and ends after it. Example: with a 10:00 to 12:00 range, a 09:00
                // to 13:00 session matches the third test, while 08:00 to 09:30 matches none.
                // Courses whose Sessions is null are never excluded.
                foreach (MeldaRen.Core.Transport.ResultObjects.Course c in courses)
                {
                    if (c.Sessions != null)
                    {

                        bool isExcludable = false;
                        foreach (Session s in c.Sessions)
                        {
                            if (s.SessionDateTime >= request.FromDate.Value && s.SessionDateTime <= request.ToDate.Value)
                            {
                                isExcludable = true;
                                break;
                            }
                            else if (s.SessionEndDateTime >= request.FromDate.Value && s.SessionEndDateTime <= request.ToDate.Value)
                            {
                                isExcludable = true;
                                break;
                            }
                            else if (s.SessionDateTime < request.FromDate.Value && s.SessionEndDateTime > request.ToDate.Value)
                            {
                                isExcludable = true;
                                break;
                            }
                        }

                        if (!isExcludable)
                        {
                            coursesToExcule.Add(c);
                        }
                    }

                }

                //We should have all courses that fullfill the request in courses.
                //We should subtract the courses to exclude
                courses = courses.Except(coursesToExcule).ToList();
            }
            // Returns the list that was passed in when no period filtering happened.
            return courses;
        }

        /// <summary>
        /// Create Course List with sessions from the DataSet passed to it.
        /// </summary>
        /// <param name="ds">DataSet object which has course and sessions data.</param>
        /// <returns>List of Couse with sessions.</returns>
        private List<MeldaRen.Core.Transport.ResultObjects.Course> CreateCourseList(DataSet ds, bool calculateNumberOfSpaces)
        {
            var courses = new List<MeldaRen.Core.Transport.ResultObjects.Course>();

            // Table 0 holds one row per course; table 1 holds sessions, which are linked to a
            // course through their ActivityID.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // Enum.GetName yields null for WhoPays when PaymentTypeInd matches no WhoPays
                // value.
                var course = new MeldaRen.Core.Transport.ResultObjects.Course
                {
                    CourseId = row["ID"].ToString(),
                    CourseDescription = row["Description"].ToString(),
                    CourseDescriptionSecondLanguage = row["SecondLanguageDescription"].ToString(),
                    CourseStartDateTime = Convert.ToDateTime(row["StartDateTime"]),
                    AllowMakeUpSession = Convert.ToBoolean(row["AllowMakeupSessionInd"]),
                    ProduceOneSale = Convert.ToBoolean(row["ProduceOneInvoiceInd"]),
                    ChargeProductsOnce = Convert.ToBoolean(row["ChargeProductsOnceInd"]),
                    WhoPays = Enum.GetName(typeof(WhoPays), Convert.ToInt32(row["PaymentTypeInd"])),
                    WebComments = row["WebComments"].ToString(),
                    WebBookable = Convert.ToBoolean(row["WebBookable"]),
                    Sessions = new List<Session>(),
                    SiteId = row["SiteID"].ToString(),
                    ActivityGroupId = row["ActivityGroupID"].ToString()
                };

                if (ds.Tables[1] != null || ds.Tables[1].Rows.Count > 0)
                {
                    // Iterate through sessions
                    var sessions = ds.Tables[1].AsEnumerable().Where(s => s.Field<string>("ActivityID") == course.CourseId)
                        .ToList();
                    
                    // Sessions were chosen by exact, case-sensitive equality between their
                    // ActivityID and the course id string.
                    foreach (DataRow sessionRow in sessions)
                    {
                        int maxBookees = Convert.ToInt32(sessionRow["MaxBookees"]);
                        var session = new Session
                        {
                            SessionDateTime = Convert.ToDateTime(sessionRow["StartDateTime"]),
                            SessionEndDateTime = Convert.ToDateTime(sessionRow["EndDateTime"])
                        };

                        // Keeps a running maximum, so a course whose sessions allow 10, 15 and 12
                        // bookees ends with MaxBookees 15.
                        course.MaxBookees = maxBookees > course.MaxBookees ? maxBookees : course.MaxBookees;

                        // With calculation on, a session allowing 15 bookees with 12 booked gives
                        // 3, and an overbooked session gives a negative number; with it off, every
                        // session gets -1.
                        if (calculateNumberOfSpaces)
                        {
                            session.AvailableSpaces = maxBookees - Convert.ToInt32(sessionRow["NumberOfBookees"]);
                        }
                        else
                        {
                            session.AvailableSpaces = -1;
                        }

                        course.Sessions.Add(session);
                    }

                }

                courses.Add(course);
            }

            return courses;
        }

        /// <summary>
        /// Filter the given list of courses based on site Id in the request.
        /// </summary>
        /// <param name="request">Request object.</param>
        /// <param name="courses">List of courses.</param>
        private static void FilterCoursesBySiteId(GetCourseRequest request, List<MeldaRen.Core.Transport.ResultObjects.Course> courses)
        {
            // A null or empty SiteId keeps every course; otherwise sites are compared ignoring
            // case.
            if (string.IsNullOrEmpty(request.SiteId) == false)
            {
                courses.RemoveAll(c => string.Compare(c.SiteId, request.SiteId, true) != 0);
            }
        }

        /// <summary>
        /// Filter the given list of courses based on activity group ids in the request.
        /// </summary>
        /// <param name="request">Request object.</param>
        /// <param name="courses">List of courses.</param>
        private static void FilterCoursesByActivityGroupIds(GetCourseRequest request, List<MeldaRen.Core.Transport.ResultObjects.Course> courses)
        {
            if (request.ActivityGroupIds != null)
            {
                // A null ActivityGroupIds keeps every course, while an empty non-null list removes
                // them all, because Contains is false for each course.
                courses.RemoveAll(c => !request.ActivityGroupIds.Contains(c.ActivityGroupId));
            }
        }

        /// <summary>
        /// Gets course ids for the site id passed in the request and filters courses based on activity group ids if
        /// they are specified
        /// </summary>
        /// <param name="request">Get course request object.</param>
        private static void GetCourseIdsForRequest(GetCourseRequest request)
        {
            // Fetches the site's activities, limited to web-bookable ones when WebBookableOnly is
            // set.
            var activity = new MeldaRen.Core.Data.Activities();
            var activities = activity.GetActivitiesForActivityGroup(request.SiteId, request.WebBookableOnly);

            // Narrows by activity group with the same rule used later by
            // FilterCoursesByActivityGroupIds.
            if (request.ActivityGroupIds != null)
            {
                activities.RemoveAll(a => !request.ActivityGroupIds.Contains(a.ActivityGroupID));
            }

            // Activity ids are deduplicated and stored on the request for GetDetailsWithCourseId
            // to read.
            request.CourseIds = activities.Select(a => a.ActivityID).Distinct().ToArray();
        }

    }
}
