/*
 * Runs booking stored procedures and scalar SQL functions, and maps their readers, tables and
 * scalars into transport and business objects. Most methods follow the same sequence:
 * ResetParameters, then SetInputParameter for each input, then one ExecuteStoredProc,
 * ExecuteScalar, ExecuteDataTable or ExecuteDataSet call. Course cancellation and transfer are
 * multi-step: read the member's sessions, delete booking members, build a reduced replacement
 * invoice, then void the old invoices. The two move methods cancel one booking and make another
 * inside one SQL transaction. Instance state is the base-class parameter set, the connection
 * details used to build Product objects, and RefundAmount.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Transport;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Business;
using MeldaRen.Core.Transport.QueryObjects;
using SalesInvoice = MeldaRen.Core.Data.DataEntities.SalesInvoice;
using SalesInvoiceProduct = MeldaRen.Core.Data.DataEntities.SalesInvoiceProduct;
using ProductRestrictions = MeldaRen.Core.Buisness.ProductRestrictions;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Bookings Object - Used to hold and access Booking data
    /// (see database table for parameter descriptions)
    /// </summary>
    public class Bookings : MeldaRen.Core.Data.BaseObjects.BaseDataObject, IBookings
    {
        #region Public Members

        /// <summary>
        /// Column names used to index the readers and DataRows below. Several constant names differ
        /// from the column text they hold, so check the string rather than the name. IsAttended
        /// reads "AttendedInd", ResourceProductID reads "ProductID", WaitingListPosition reads
        /// "WaitingListPos" and SubTypeDescription reads "SubTypeDesc".
        /// </summary>
        public const string BookingID = "BookingID";
        public const string BookingRef = "BookingRef";
        public const string ConfirmedInd = "ConfirmedInd";
        public const string Description = "Description";
        public const string StartDateTime = "StartDateTime";
        public const string EndDateTime = "EndDateTime";
        public const string IsPaymentSplit = "IsPaymentSplit";
        public const string ActivityID = "ActivityID";
        public const string Comments = "Comments";
        /// <summary>
        /// "ID" means different things depending on the procedure. Most booking readers map it to
        /// BookingId, but GetBookedMembers and GetBookedMembersByBookingRef map it to the member id
        /// of each row.
        /// </summary>
        public const string ID = "ID";
        public const string MaxBookees = "MaxBookees";
        public const string MergedSlotCount = "MergedSlotCount";
        public const string MinBookees = "MinBookees";
        public const string PCID = "PCID";
        public const string UserID = "UserID";
        public const string BookingDisplayName = "BookingDisplayName";
        public const string WaitingListInd = "WaitingListInd";
        public const string SwipeCheckPeriod = "SwipeCheckPeriod";
        public const string BookeesCount = "BookeesCount";
        /// <summary>
        /// The public name is IsAttended but the column read is "AttendedInd". It is converted with
        /// Convert.ToBoolean, so any non-zero indicator becomes true.
        /// </summary>
        public const string IsAttended = "AttendedInd";
        public const string SiteID = "SiteID";
        public const string SecondLanguageDescription = "SecondLanguageDescription";
        public const string SiteDescription = "SiteDescription";
        public const string SecondLanguageSiteDescription = "SecondLanguageSiteDescription";
        public const string Duration = "Duration";
        /// <summary>
        /// Total and SalesInvoiceTotal (below) both hold "Total". Reading either constant returns
        /// the same column, which GetBookingConfirmationDetails treats as the invoice total.
        /// </summary>
        public const string Total = "Total";
        public const string ResourceProductGroupID = "ResourceProductGroupID";
        public const string ResourceProductGroupDescription = "ResourceProductGroupDescription";
        public const string ResourceProductGroupSecondLanguageDescription = "ResourceProductGroupSecondLanguageDescription";
        public const string ResourceProductID = "ProductID";
        public const string ResourceProductDescription = "ProductDescription";
        public const string ResourceProduct2ndLangDescription = "ProductSecondLanguageDescription";
        public const string WaitingListPosition = "WaitingListPos";
        public const string SalesInvoiceId = "SalesInvoiceId";
        /// <summary>
        /// Same column text as Total, kept under a second name for the invoice-total reads.
        /// </summary>
        public const string SalesInvoiceTotal = "Total";
        public const string SalesReceiptId = "SalesReceiptId";
        /// <summary>
        /// These two constants are lowercase. Both SqlDataReader name lookups and DataRow column
        /// lookups fall back to case-insensitive matching, so they still resolve against columns
        /// returned in other casing.
        /// </summary>
        public const string SaleStatusInd = "salestatusind";
        public const string UsedSubRef = "usedsubref";
        public const string ResourceIndicator = "ResourceIndicator";
        public const string ActivityType = "ActivityType";
        public const string WaitingListCount = "WaitingListCount";
        public const string BookedMemberCount = "BookedMemberCount";
        public const string SubTypeID = "SubTypeID";
        public const string SubTypeDescription = "SubTypeDesc";
        public const string SessionNo = "SessionNo";
        public const string PartyInd = "PartyInd";
        #endregion

        #region private string

        /// <summary>
        /// Connection details copied from the second constructor. GetProductData uses them to build
        /// Product objects against the same server and database. _serverName stays null when the
        /// parameterless constructor was used, and that null is the switch GetProductData tests.
        /// </summary>
        private string _dbName = null;
        private string _serverName = null;
        private string _userId = null;
        private string _password = null;
        private bool _useTrustedSecurity = false;
        private string _applicationName = null;
        /// <summary>
        /// Cached product that GetProductData returns in place of building a new one, whenever this
        /// field is non-null.
        /// </summary>
        private Buisness.Product ProductData;

        #endregion

        #region Public Properties

        /// <summary>
        /// Set by CalculateChargePerSessionProduceOneSaleForPaidCourses to the AmountPaid of the
        /// split-off invoice it builds. Until that method runs, it keeps its default of zero.
        /// </summary>
        public decimal RefundAmount
        { get; set; }
        #endregion 

        #region Constructors

        /// <summary>
        /// Booking Constructor
        /// </summary>
        public Bookings()
        {
        }

        /// <summary>
        /// Booking Constructor
        /// </summary>
        public Bookings(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            // The base constructor receives the same values. Keeping a copy here lets
            // GetProductData pass them on to Buisness.Product.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads one BookingConfirmResult per row returned for a list of booking ids and a member.
        /// An empty reader gives an empty list, never null.
        /// </summary>
        public List<BookingConfirmResult> GetBookingConfirmationDetails(string bookingIds, int memberId)
        {
            //Reset internal class parameters
            ResetParameters();
            List<BookingConfirmResult> bookingConfirmResult = new List<BookingConfirmResult>();
            //Set input parameters
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            // bookingIds is passed as a single NVarChar(1000) value, so the caller must join
            // multiple ids into one string of at most 1000 characters.
            SetInputParameter("@BookingID", SqlDbType.NVarChar, 1000, bookingIds);
            //Get stored proccedure data reader
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingDetailsById");

            while (dr.Read())
            {
                // ConfirmedInd is read as a byte and mapped so that 0 gives false and any other
                // value gives true; for example 2 becomes true. BookingTotal stays null when the
                // "Total" column is DBNull, so callers can tell "no invoice total" from zero.
                BookingConfirmResult bookingconfirm = new BookingConfirmResult()
                {
                    BookingID = Convert.ToInt32(dr[BookingID]),
                    BookingRef = Convert.ToInt32(dr[BookingRef]),
                    ConfirmedInd = Convert.ToByte(dr[ConfirmedInd]) == 0 ? false : true,
                    Description = Convert.ToString(dr[Description]),
                    startDate = Convert.ToDateTime(dr[StartDateTime]),
                    endDate = Convert.ToDateTime(dr[EndDateTime]),
                    SiteDescription = Convert.ToString(dr[SiteDescription]),
                    SiteDescriptionSecondLanguage = Convert.ToString(dr[SecondLanguageSiteDescription]),
					Duration = Convert.ToString(dr[Duration]),
                    BookingTotal = (DBNull.Value.Equals(dr[SalesInvoiceTotal])) ? (decimal?)null : Convert.ToDecimal(dr[SalesInvoiceTotal]),
                    PartyInd = Convert.ToBoolean(dr[PartyInd]),
                    SiteID = Convert.ToString(dr[SiteID])                    
                };
                //Add booking data to the Booking List  
                bookingConfirmResult.Add(bookingconfirm);               
            }
            // The reader is closed explicitly rather than through a using block. Any exception
            // thrown during mapping leaves it open until the connection itself is closed.
            dr.Close();

            return bookingConfirmResult;
        }

        /// <summary>
        /// Returns one BasicBookingDetails per row the procedure yields for a booking reference. A
        /// reference covering several members or slots gives several entries. MemberID is read with
        /// Convert.ToInt32, so the column must not be DBNull.
        /// </summary>
        public List<BasicBookingDetails> GetBookingDetailsFromBookingRef(int bookingRef)
        {
            //Reset internal class parameters
            ResetParameters();

            // declare list variable which will be populated and then returned from this method.
            List<BasicBookingDetails> basicBookingDetails = new List<BasicBookingDetails>();

            //Set input parameters
            SetInputParameter("@BookingRef", SqlDbType.Int, bookingRef);

            //Get stored proccedure data reader
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetDetailsOfBookingRef");

            // Get the activityid, bookingid, memberid from the booking ref, and then loop through them adding them to the result
            // object list.
            while (dr.Read())
            {
                // The non-member name columns go through Convert.ToString, so a DBNull there
                // becomes an empty string instead of failing.
                BasicBookingDetails basicDetails = new BasicBookingDetails
                {
                    ActivityID = Convert.ToString(dr[ActivityID]),
                    BookingID = Convert.ToInt32(dr[BookingID]),
                    MemberID = Convert.ToInt32(dr["MemberID"]),
                    EndDate = Convert.ToDateTime(dr[EndDateTime]),
                    StartDate = Convert.ToDateTime(dr[StartDateTime]),
                    NonMemberFirstNames = Convert.ToString(dr["NonMemberFirstNames"]),
                    NonMemberLastName = Convert.ToString(dr["NonMemberLastName"])                    
                };

                basicBookingDetails.Add(basicDetails);
            }
            dr.Close();           

            return basicBookingDetails;
        }

        /// <summary>
        /// Single-result variant keyed by sales invoice id. It returns null when the procedure
        /// yields no rows, and it maps fewer fields than the list overload (no site, duration,
        /// total or party flag).
        /// </summary>
        public BookingConfirmResult GetBookingConfirmationDetails(int invoiceID)
        {
            //Reset internal class parameters
            ResetParameters();
            BookingConfirmResult bookingconfirm = null;
            //Set input parameters
            SetInputParameter("@SaleInvoiceID", SqlDbType.Int, invoiceID);
            //Get stored proccedure data reader
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingDetailsByInvoice");

            // Only the first row is read. Any further rows for the same invoice are discarded when
            // the reader closes.
            if (dr.Read())
            {
                bookingconfirm = new BookingConfirmResult()
                {
                    BookingID = Convert.ToInt32(dr[BookingID]),
                    BookingRef = Convert.ToInt32(dr[BookingRef]),
                    ConfirmedInd = Convert.ToByte(dr[ConfirmedInd]) == 0 ? false : true,
                    Description = Convert.ToString(dr[Description]),
                    startDate = Convert.ToDateTime(dr[StartDateTime]),
                    endDate = Convert.ToDateTime(dr[EndDateTime])
                };
            }
            dr.Close();
            return bookingconfirm;
        }

        /// <summary>
        /// Loads every booking for an activity at the selected date-time into BookingDetails
        /// objects, one per row. The activity id is bounded to NVarChar(15).
        /// </summary>
        public List<MeldaRen.Core.Transport.BookingDetails> GetBookingsByActivityIDAndSelectedDateTime(string activityID, DateTime selectedDateTime)
        {
            //Reset internal class parameters
            ResetParameters();
            //Load the booking list
            List<MeldaRen.Core.Transport.BookingDetails> BookingList = new List<Core.Transport.BookingDetails>();
            //Set input parameters
            SetInputParameter("@ActivityID", SqlDbType.NVarChar, 15, activityID);
            SetInputParameter("@SelectedDateTime", SqlDbType.DateTime, selectedDateTime);
            //Get stored proccedure data reader
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingsByActivityIDAndSelectedDateTime");
            MeldaRen.Core.Transport.BookingDetails bookingdetails;
            while (dr.Read())
            {
                bookingdetails = new Core.Transport.BookingDetails();
                bookingdetails.ActivityId = Convert.ToString(dr[ActivityID]);
                bookingdetails.Comments = Convert.ToString(dr[Comments]);
                bookingdetails.EndDateTime = Convert.ToDateTime(dr[EndDateTime]);
                // BookingId comes from the "ID" column here, not from "BookingID", and MaxBookees,
                // MergedSlotCount and MinBookees are narrowed to Int16.
                bookingdetails.BookingId = Convert.ToInt32(dr[ID]);
                bookingdetails.MaxBookees = Convert.ToInt16(dr[MaxBookees]);
                bookingdetails.MergedSlotCount = Convert.ToInt16(dr[MergedSlotCount]);
                bookingdetails.MinBookes = Convert.ToInt16(dr[MinBookees]);
                bookingdetails.PCID = Convert.ToInt32(dr[PCID]);
                bookingdetails.StartDateTime = Convert.ToDateTime(dr[StartDateTime]);
                bookingdetails.UserID = Convert.ToString(dr[UserID]);
                bookingdetails.BookingDisplayName = Convert.ToString(dr[BookingDisplayName]);
                bookingdetails.Description = Convert.ToString(dr[Description]);
                BookingList.Add(bookingdetails);
            }
            dr.Close();

            return BookingList;
        }

        /// <summary>
        /// Convenience overload that delegates with string.Empty as the site id.
        /// </summary>
        public MeldaRen.Core.Transport.BookingDetails GetBookingByActivityAndDate(string activityId, DateTime selectedDateTime)
        {
            return GetBookingByActivityAndDate(activityId, selectedDateTime, string.Empty);
        }

        /// <summary>
        /// Returns the first booking the procedure yields for the activity, date-time and site, or
        /// null when there is none. Unlike GetBookingsByActivityIDAndSelectedDateTime, it marks the
        /// result DataState.Loaded and fills IsPartyBooking.
        /// </summary>
        public MeldaRen.Core.Transport.BookingDetails GetBookingByActivityAndDate(string activityId, DateTime selectedDateTime, string siteId)
        {
            //Reset internal class parameters
            ResetParameters();
            MeldaRen.Core.Transport.BookingDetails bookingdetails = null;
            //Set input parameters
            SetInputParameter("@ActivityID", SqlDbType.NVarChar, 15, activityId);
            SetInputParameter("@SelectedDateTime", SqlDbType.DateTime, selectedDateTime);
            SetInputParameter("@SiteID", SqlDbType.VarChar, 15, siteId);
            //Get stored proccedure data reader
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingDetailsByActivityIDAndDate");
            // Only the first row is used. GetListBookingByActivityAndDate runs the same procedure
            // and keeps every row.
            if (dr.Read())
            {
                bookingdetails = new MeldaRen.Core.Transport.BookingDetails();
                bookingdetails.ActivityId = Convert.ToString(dr[ActivityID]);
                bookingdetails.Comments = Convert.ToString(dr[Comments]);
                bookingdetails.EndDateTime = Convert.ToDateTime(dr[EndDateTime]);
                bookingdetails.BookingId = Convert.ToInt32(dr[ID]);
                bookingdetails.MaxBookees = Convert.ToInt16(dr[MaxBookees]);
                bookingdetails.MergedSlotCount = Convert.ToInt16(dr[MergedSlotCount]);
                bookingdetails.MinBookes = Convert.ToInt16(dr[MinBookees]);
                bookingdetails.PCID = Convert.ToInt32(dr[PCID]);
                bookingdetails.StartDateTime = Convert.ToDateTime(dr[StartDateTime]);
                bookingdetails.UserID = Convert.ToString(dr[UserID]);
                bookingdetails.BookingDisplayName = Convert.ToString(dr[BookingDisplayName]);
                bookingdetails.Description = Convert.ToString(dr[Description]);
                // DataState.Loaded flags the object as read from the database, as opposed to newly
                // created.
                bookingdetails.DataState = DataState.Loaded;
                bookingdetails.IsPartyBooking = Convert.ToBoolean(dr[PartyInd]);
            }
            dr.Close();

            return bookingdetails;
        }

        /// <summary>
        /// Same procedure and mapping as GetBookingByActivityAndDate, but every row becomes a list
        /// entry. Use this when an activity can hold several bookings at one date-time.
        /// </summary>
        public List<MeldaRen.Core.Transport.BookingDetails> GetListBookingByActivityAndDate(string activityId, DateTime selectedDateTime, string siteId)
        {
            //Reset internal class parameters
            ResetParameters();
            //Set input parameters
            SetInputParameter("@ActivityID", SqlDbType.NVarChar, 15, activityId);
            SetInputParameter("@SelectedDateTime", SqlDbType.DateTime, selectedDateTime);
            SetInputParameter("@SiteID", SqlDbType.VarChar, 15, siteId);
            //Get stored proccedure data reader
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingDetailsByActivityIDAndDate");
            //Load the booking list
            List<MeldaRen.Core.Transport.BookingDetails> bookings = new List<MeldaRen.Core.Transport.BookingDetails>();
            while (dr.Read())
            {
                MeldaRen.Core.Transport.BookingDetails bookingdetails = new MeldaRen.Core.Transport.BookingDetails();
                bookingdetails.ActivityId = Convert.ToString(dr[ActivityID]);
                bookingdetails.Comments = Convert.ToString(dr[Comments]);
                bookingdetails.EndDateTime = Convert.ToDateTime(dr[EndDateTime]);
                bookingdetails.BookingId = Convert.ToInt32(dr[ID]);
                bookingdetails.MaxBookees = Convert.ToInt16(dr[MaxBookees]);
                bookingdetails.MergedSlotCount = Convert.ToInt16(dr[MergedSlotCount]);
                bookingdetails.MinBookes = Convert.ToInt16(dr[MinBookees]);
                bookingdetails.PCID = Convert.ToInt32(dr[PCID]);
                bookingdetails.StartDateTime = Convert.ToDateTime(dr[StartDateTime]);
                bookingdetails.UserID = Convert.ToString(dr[UserID]);
                bookingdetails.BookingDisplayName = Convert.ToString(dr[BookingDisplayName]);
                bookingdetails.Description = Convert.ToString(dr[Description]);
                bookingdetails.DataState = DataState.Loaded;
                bookingdetails.IsPartyBooking = Convert.ToBoolean(dr[PartyInd]);

                bookings.Add(bookingdetails);
            }
            dr.Close();

            return bookings;
        }

        /// <summary>
        /// Returns the member's position on the waiting list of a booking. The procedure's scalar
        /// result is converted to int.
        /// </summary>
        public int GetWaitingListPosition(int memberID, int bookingID)
        {
            //Reset internal class parameters
            ResetParameters();
            int waitingListIndex = 0;
            //Set input parameters

            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);
            //Execute stored procceure
            object index = ExecuteScalar("GCUSP_GetWaitingListPosition");
            // A null result (no row) or DBNull both leave the default 0. Callers cannot tell "not
            // on the list" from a missing row.
            if (index != null && index != DBNull.Value)
            {
                waitingListIndex = Convert.ToInt32(index);
            }
            return waitingListIndex;
        }

        /// <summary>
        /// Cancels the member's entries under a booking reference and returns the procedure's
        /// return value, which ExecuteStoredProc writes into returnValue through the ref argument.
        /// </summary>
        public int CancelWaitingList(int bookingRef, int memberID)
        {
            //Reset internal class parameters
            ResetParameters();
            int returnValue = 0;
            //Set input parameters
         
            SetInputParameter("@BookingRef", SqlDbType.Int, bookingRef);
        
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
           
            //execute procceure
            ExecuteStoredProc("GCUSP_CancelBookingMembers", ref returnValue);
            // The value is passed straight through; it starts at 0 and is only changed by the
            // procedure call.
            return returnValue;
        }

        /// <summary>
        /// Lists a member's bookings, one BookingDetails per row. futureOnly is sent as a Bit and
        /// limits the range of bookings the procedure returns. GetMemberBookingsWithInvoiceDetail
        /// calls the same procedure but sends that parameter as an Int.
        /// </summary>
        public List<MeldaRen.Core.Transport.BookingDetails> GetMemberBookings(int memberId, bool futureOnly)
        {
            // Reset internal class parameters
            ResetParameters();
            
            // Load the booking list
            List<MeldaRen.Core.Transport.BookingDetails> bookingList = new List<MeldaRen.Core.Transport.BookingDetails>();
            
            // Set input parameters
            SetInputParameter("@MemberId", SqlDbType.NVarChar, 15, memberId);
            // Here @futureOnly is a bool. The invoice-detail overloads reuse the parameter name
            // with an integer value, so the procedure accepts a numeric setting.
            SetInputParameter("@futureOnly", SqlDbType.Bit, futureOnly);

            // Get stored proccedure data reader
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetMemberBookings");
            while (dr.Read())
            {
                MeldaRen.Core.Transport.BookingDetails bookingdetails = new MeldaRen.Core.Transport.BookingDetails();
                bookingdetails.ActivityId = Convert.ToString(dr[ActivityID]);
                bookingdetails.Comments = Convert.ToString(dr[Comments]);
                bookingdetails.EndDateTime = Convert.ToDateTime(dr[EndDateTime]);
                bookingdetails.BookingId = Convert.ToInt32(dr[ID]);
                bookingdetails.MaxBookees = Convert.ToInt16(dr[MaxBookees]);
                bookingdetails.MergedSlotCount = Convert.ToInt16(dr[MergedSlotCount]);
                bookingdetails.MinBookes = Convert.ToInt16(dr[MinBookees]);
                bookingdetails.PCID = Convert.ToInt32(dr[PCID]);
                bookingdetails.StartDateTime = Convert.ToDateTime(dr[StartDateTime]);
                bookingdetails.UserID = Convert.ToString(dr[UserID]);
                bookingdetails.BookingDisplayName = Convert.ToString(dr[BookingDisplayName]);
                bookingdetails.Description = Convert.ToString(dr[Description]);
                bookingdetails.IsAttended = Convert.ToBoolean(dr[IsAttended]);
                bookingdetails.SiteID = Convert.ToString(dr[SiteID]);
                bookingdetails.SecondLanguageDescription = Convert.ToString(dr[SecondLanguageDescription]);
                bookingdetails.SiteDescription = Convert.ToString(dr[SiteDescription]);
                bookingdetails.SecondLanguageSiteDescription = Convert.ToString(dr[SecondLanguageSiteDescription]);
                // WaitingListPosition is read with Convert.ToInt32 and the "WaitingListPos"
                // column, so the procedure must return a non-null value there for every row.
                bookingdetails.WaitingListPosition = Convert.ToInt32(dr[WaitingListPosition]);
                bookingList.Add(bookingdetails);
            }
            dr.Close();

            return bookingList;
        }

        public IList<BookingWithInvoiceDetails> GetMemberBookingsWithInvoiceDetail(int memberId, Business.Bookings.BookingTimeRange timeRange, bool webBookableOnly = false, bool returnPartyBookings = true)
        {
            // Reset internal class parameters
            ResetParameters();
            
            // Load the booking list
            List<BookingWithInvoiceDetails> bookingList = new List<BookingWithInvoiceDetails>();
            
            // Set input parameters
            SetInputParameter("@MemberId", SqlDbType.NVarChar, 15, memberId);
            // For example, an enum member with underlying value 2 is sent as the integer 2. The
            // procedure interprets it.
            SetInputParameter("@futureOnly", SqlDbType.Int, (int)timeRange);
            SetInputParameter("@WebBookableOnly", SqlDbType.Bit, webBookableOnly);
            SetInputParameter("@ReturnPartyBookings", SqlDbType.Bit, returnPartyBookings); 

            // Get stored proccedure data reader
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetMemberBookings");
            // memberId is passed on so that party bookings get their PartyDetails. The helper
            // skips that lookup when the id is 0.
            return ConvertToBookingWithInvoiceDetailsList(dr, memberId);
        }

        /// <summary>
        /// Returns the open SqlDataReader itself instead of mapping it, so the caller owns the
        /// reader and must read and close it before running another command on this object.
        /// </summary>
        public SqlDataReader GetBookingGridInfo(int memberId, string priceLevelId, string activityId, DateTime startDate, DateTime endDate)
        {
            // Reset internal class parameters
            ResetParameters();
            
            // Set input parameters
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@PriceLevelId", SqlDbType.NVarChar, 15, priceLevelId);
            SetInputParameter("@ActivityId", SqlDbType.NVarChar, 15, activityId);
            SetInputParameter("@startDate", SqlDbType.DateTime, startDate);
            SetInputParameter("@endDate", SqlDbType.DateTime, endDate);

            // Get stored proccedure data reader
            return ExecuteStoredProc("GCUSP_BookingGridInfo");
        }

        /// <summary>
        /// Fetches the member's recent bookings as RecentBookings objects. "ActivityId" and
        /// "BookedDateTime" are indexed by literal names rather than by the constants above.
        /// </summary>
        public List<RecentBookings> GetRecentBookings(int memberId)
        {
            // Reset internal class parameters
            ResetParameters();

            // Set input parameters
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            // The using block disposes the reader even if a conversion throws part-way through the
            // rows.
            List<RecentBookings> recentBookings = new List<RecentBookings>();

            // Get stored proccedure data reader
            using (SqlDataReader dr = ExecuteStoredProc("GCUSP_GetRecentBookings"))
            {
                while (dr.Read())
                {
                    recentBookings.Add(new RecentBookings
                    {
                        ActivityId = Convert.ToString(dr["ActivityId"]),
                        BookedDateTime = Convert.ToDateTime(dr["BookedDateTime"]),
                        Description = Convert.ToString(dr[Description]),
                        SecondLanguageDescription = Convert.ToString(dr[SecondLanguageDescription])
                    });
                }
            }

            return recentBookings;
        }

        /// <summary>
        /// Get the remaining spaces from a booking.
        /// </summary>
        /// <param name="bookingID"></param>
        /// <returns></returns>
        public int GetRemainingSpaces(int bookingID)
        {
            // Reset internal class parameters
            ResetParameters();
            
            // Remaining spaces for a booking, read from a scalar SQL function instead of a
            // procedure. -1 is the sentinel for "could not be determined", covering a failed
            // query, a null or DBNull result, or a non-numeric value. A real result of 0 means no
            // spaces.
            int remainingSpaces = -1;
            object oRemainingSpaces = null;

            // Sent as CommandType.Text with the booking id bound as a parameter, so no value is
            // spliced into the SQL string.
            string sql = "SELECT [dbo].GCUDF_IsClassAvailable(@BookingID)";
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);

            // Any exception from the query is logged and turned into -1 instead of propagating to
            // the caller.
            try
            {
                oRemainingSpaces = ExecuteScalar(sql, CommandType.Text);
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetRemainingSpaces", ex);
                return remainingSpaces;
            }

            // ExecuteScalar yields null when no row comes back and DBNull when the function
            // returns NULL. Both map to -1.
            if (oRemainingSpaces is DBNull || oRemainingSpaces == null)
            {
                return remainingSpaces;
            }

            // Only FormatException is caught here. A value that is not convertible at all, or that
            // overflows Int32, throws InvalidCastException or OverflowException out of the method.
            try
            {
                remainingSpaces = Convert.ToInt32(oRemainingSpaces);
            }
            catch (FormatException)
            {
                return remainingSpaces;
            }

            return remainingSpaces;
        }

        /// <summary>
        /// Get the count on the waiting list for a booking.
        /// </summary>
        /// <param name="bookingID"></param>
        /// <returns></returns>
        public int GetWaitingListCount(int bookingID)
        {
            // Reset internal class parameters
            ResetParameters();
            
            // Same pattern as GetRemainingSpaces but the fallback is 0, not -1. A query error, a
            // null result and a genuinely empty waiting list all return 0.
            int waitingListCount = 0;
            object oWaitingListCount = null;

            string sql = "SELECT [dbo].GCUDF_GetWaitingListCount(@BookingID)";
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);

            try
            {
                oWaitingListCount = ExecuteScalar(sql, CommandType.Text);
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetWaitingListCount", ex);
                return waitingListCount;
            }

            // Null (no row) and DBNull (function returned NULL) both return the 0 default.
            if (oWaitingListCount is DBNull || oWaitingListCount == null)
            {
                return waitingListCount;
            }

            try
            {
                waitingListCount = Convert.ToInt32(oWaitingListCount);
            }
            catch (FormatException)
            {
                return waitingListCount;
            }

            return waitingListCount;
        }

        /// <summary>
        /// Counts a member's bookings between two date-times using a scalar function. As with
        /// GetRemainingSpaces, -1 signals a failed query, a null or DBNull result, or a
        /// FormatException during conversion.
        /// </summary>
        public int GetMemberBookingsCount(int memberID, DateTime fromDateTime, DateTime toDateTime)
        {
            // Reset internal class parameters
            ResetParameters();
            
            // -1 rather than 0, so a caller comparing the count against a limit can tell a failed
            // lookup from a member with no bookings.
            int memberBookingsCount = -1;
            object oMemberBookingsCount = null;

            string sql = "SELECT [dbo].GCUDF_GetMemberBookingsCount(@MemberID, @FromDateTime, @ToDateTime)";
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@FromDateTime", SqlDbType.DateTime, fromDateTime);
            SetInputParameter("@ToDateTime", SqlDbType.DateTime, toDateTime);

            try
            {
                oMemberBookingsCount = ExecuteScalar(sql, CommandType.Text);
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetMemberBookingsCount", ex);
                return memberBookingsCount;
            }

            if (oMemberBookingsCount is DBNull || oMemberBookingsCount == null)
            {
                return memberBookingsCount;
            }

            try
            {
                memberBookingsCount = Convert.ToInt32(oMemberBookingsCount);
            }
            catch (FormatException)
            {
                return memberBookingsCount;
            }

            return memberBookingsCount;
        }

        /// <summary>
        /// Same as GetMemberBookingsCount, narrowed to one activity id (NVarChar(15)). It returns
        /// -1 on any of the same failure paths.
        /// </summary>
        public int GetMemberActivityBookingsCount(int memberID, string activityID, DateTime fromDateTime, DateTime toDateTime)
        {
            // Reset internal class parameters
            ResetParameters();
            
            // The -1 sentinel again separates "unknown" from a real count of zero.
            int memberActivityBookingsCount = -1;
            object oMemberActivityBookingsCount = null;

            string sql = "SELECT [dbo].GCUDF_GetMemberActivityBookingsCount(@MemberID, @ActivityID, @FromDateTime, @ToDateTime)";
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@ActivityID", SqlDbType.NVarChar, 15, activityID);
            SetInputParameter("@FromDateTime", SqlDbType.DateTime, fromDateTime);
            SetInputParameter("@ToDateTime", SqlDbType.DateTime, toDateTime);

            try
            {
                oMemberActivityBookingsCount = ExecuteScalar(sql, CommandType.Text);
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetMemberActivityBookingsCount", ex);
                return memberActivityBookingsCount;
            }

            if (oMemberActivityBookingsCount is DBNull || oMemberActivityBookingsCount == null)
            {
                return memberActivityBookingsCount;
            }

            try
            {
                memberActivityBookingsCount = Convert.ToInt32(oMemberActivityBookingsCount);
            }
            catch (FormatException)
            {
                return memberActivityBookingsCount;
            }

            return memberActivityBookingsCount;
        }

        /// <summary>
        /// Returns the booking linked to a sales invoice, or null if none. Unlike most mappers
        /// here, it also fills SwipeCheckPeriod.
        /// </summary>
        public MeldaRen.Core.Transport.BookingDetails GetBookingDetailsOnInvoiceID(int saleInvoiceID)
        {
            ResetParameters();
            SetInputParameter("@iSalesInvoiceID", SqlDbType.Int, saleInvoiceID);
            MeldaRen.Core.Transport.BookingDetails bookingdetails = null;
            using (SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingSalesInvoiceId"))
            {
                // The loop body ends with break, so at most the first row is mapped even when the
                // invoice links to several bookings.
                while (dr.Read())
                {
                    bookingdetails = new MeldaRen.Core.Transport.BookingDetails();
                    bookingdetails.ActivityId = Convert.ToString(dr[ActivityID]);
                    bookingdetails.Comments = Convert.ToString(dr[Comments]);
                    bookingdetails.EndDateTime = Convert.ToDateTime(dr[EndDateTime]);
                    bookingdetails.BookingId = Convert.ToInt32(dr[ID]);
                    bookingdetails.MaxBookees = Convert.ToInt16(dr[MaxBookees]);
                    bookingdetails.MergedSlotCount = Convert.ToInt16(dr[MergedSlotCount]);
                    bookingdetails.MinBookes = Convert.ToInt16(dr[MinBookees]);
                    bookingdetails.PCID = Convert.ToInt32(dr[PCID]);
                    bookingdetails.StartDateTime = Convert.ToDateTime(dr[StartDateTime]);
                    bookingdetails.UserID = Convert.ToString(dr[UserID]);
                    bookingdetails.BookingDisplayName = Convert.ToString(dr[BookingDisplayName]);
                    bookingdetails.Description = Convert.ToString(dr[Description]);
                    // SwipeCheckPeriod is read with Convert.ToInt32, so a DBNull in that column
                    // throws.
                    bookingdetails.SwipeCheckPeriod = Convert.ToInt32(dr[SwipeCheckPeriod]);
                    break;
                }
            }
            return bookingdetails;
        }

        /// <summary>
        /// Returns the member's course sessions for an activity, one per row, each carrying its
        /// booking id, sales invoice id, session number, start time and split-payment flag. The
        /// course cancellation methods count these rows to work out how many sessions to charge.
        /// </summary>
        public List<MemberCourseSessions> GetCourseSessionForMember(int memberId, string activityId)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@ActivityId", SqlDbType.NVarChar, 15, activityId);
            List<MemberCourseSessions> memberCourseSessions = new List<MemberCourseSessions>();
            MemberCourseSessions memberCourseSession = null;
            using (SqlDataReader dr = ExecuteStoredProc("GCUSP_GetCourseSessionsForMember"))
            {
                while (dr.Read())
                {
                    memberCourseSession = new MemberCourseSessions();
                    memberCourseSession.BookingId = Convert.ToInt32(dr[BookingID]);
                    memberCourseSession.SalesInvoiceId =
                        Convert.ToInt32(dr[SalesInvoiceId]);
                    memberCourseSession.ActivtyId = Convert.ToString(dr[ActivityID]);
                    memberCourseSession.SessionNo = Convert.ToString(dr[SessionNo]);
                    memberCourseSession.StartDateTime =
                        Convert.ToDateTime(dr[StartDateTime]);
                    memberCourseSession.IsPaymentSplit =
                        Convert.ToBoolean(dr[IsPaymentSplit]);
                    memberCourseSessions.Add(memberCourseSession);
                }
            }
            return memberCourseSessions;
        }

        /// <summary>
        /// Same mapping as GetCourseSessionForMember but calls a different procedure,
        /// GCUSP_GetAllCourseSessionsForMember. CancelTransferredCourseBooking uses this one, so
        /// the two methods can return different session sets for the same member and activity.
        /// </summary>
        public List<MemberCourseSessions> GetAllCourseSessionForMember(int memberId, string activityId)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@ActivityId", SqlDbType.NVarChar, 15, activityId);
            List<MemberCourseSessions> memberCourseSessions = new List<MemberCourseSessions>();
            using (SqlDataReader dr = ExecuteStoredProc("GCUSP_GetAllCourseSessionsForMember"))
            {
                while (dr.Read())
                {
                    MemberCourseSessions memberCourseSession = new MemberCourseSessions
                    {
                        BookingId = Convert.ToInt32(dr[BookingID]),
                        SalesInvoiceId = Convert.ToInt32(dr[SalesInvoiceId]),
                        ActivtyId = Convert.ToString(dr[ActivityID]),
                        SessionNo = Convert.ToString(dr[SessionNo]),
                        StartDateTime = Convert.ToDateTime(dr[StartDateTime]),
                        IsPaymentSplit = Convert.ToBoolean(dr[IsPaymentSplit])
                    };
                    
                    memberCourseSessions.Add(memberCourseSession);
                }
            }
            return memberCourseSessions;
        }

        /// <summary>
        /// Capacity check for a class slot. It returns the first row from GCUSP_ClassBookingCheck
        /// with its BookeesCount, or null when there is none.
        /// </summary>
        public MeldaRen.Core.Transport.BookingDetails GetBookingDetailsOnIdAndDate(int bookingId, DateTime selectedDateTime, int memberId, string bookingSiteId, bool includeWaitingListInBookeesCount)
        {
            ResetParameters();
            MeldaRen.Core.Transport.BookingDetails bookingdetails = null;
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@BookingID", SqlDbType.Int, bookingId);
            SetInputParameter("@BookingStartTime", SqlDbType.DateTime, selectedDateTime);
            SetInputParameter("@SiteID", SqlDbType.VarChar, 15, bookingSiteId);
            // The flag is passed to the procedure to control whether waiting-list members count
            // toward BookeesCount.
            SetInputParameter("@IncludeWaitingListInBookeesCount", SqlDbType.Bit, includeWaitingListInBookeesCount);
            using (SqlDataReader dr = ExecuteStoredProc("GCUSP_ClassBookingCheck"))
            {
                if (dr.Read())
                {
                    bookingdetails = new MeldaRen.Core.Transport.BookingDetails();
                    bookingdetails.ActivityId = Convert.ToString(dr[ActivityID]);
                    bookingdetails.EndDateTime = Convert.ToDateTime(dr[EndDateTime]);
                    bookingdetails.BookingId = Convert.ToInt32(dr[ID]);
                    bookingdetails.MaxBookees = Convert.ToInt16(dr[MaxBookees]);
                    bookingdetails.StartDateTime = Convert.ToDateTime(dr[StartDateTime]);
                    bookingdetails.BookingDisplayName = Convert.ToString(dr[BookingDisplayName]);
                    bookingdetails.Description = Convert.ToString(dr[Description]);
                    bookingdetails.BookeesCount = Convert.ToInt32(dr[BookeesCount]);
                    bookingdetails.DataState = DataState.Loaded;
                }
            }
            return bookingdetails;
        }

        /// <summary>
        /// Returns the raw DataTable of the member's bookings for an activity within a slot window.
        /// The slot start and end times are bound with SqlDbType.NVarChar.
        /// </summary>
        public System.Data.DataTable GetMemberBookingProvidedActivityAndTimeFrame(int memberId, DateTime slotStartTime, DateTime slotEndTime, string activityId)
        {
            //Set the input parameter
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@BookingStartTime", SqlDbType.NVarChar, slotStartTime);
            SetInputParameter("@BookingEndTime", SqlDbType.NVarChar, slotEndTime);
            SetInputParameter("@ActivityID", SqlDbType.NVarChar, activityId);

            return ExecuteDataTable("GCUSP_GetMemberBookingProvidedActivityAndTimeFrame", CommandType.StoredProcedure);
        }

        /// <summary>
        /// Cancels a whole course booking inside one transaction. It first deletes all
        /// booking-member rows for the reference, then voids each sales invoice in SaleInvoices.
        /// Any exception rolls everything back, closes the connection and returns false. Success
        /// commits, closes and returns true.
        /// </summary>
        public bool CancelCourseBooking(int bookingRef, int memberId, int bookingId, bool returnUsage, List<int> SaleInvoices, int pcId, string userId, bool useFinancials, string siteIdForLogging)
        {
            string errorMessage = string.Empty;

            try
            {
                // The transaction must start before the delete so that the member deletion and
                // every invoice void commit or roll back together.
                StartTransaction();

                // Delete all BookingMember entries for this Booking.
                errorMessage = String.Format("Error in CancelCourseBooking when calling DeleteBookingMemberEntry with booking ref {0}", bookingRef);
                // errorMessage is rewritten before each step, so the logged message names the step
                // that was running when the exception occurred.
                string bookingSiteId = string.Empty;
                DeleteBookingMemberEntry(bookingRef, returnUsage, siteIdForLogging, userId, pcId, out bookingSiteId);
                // When no logging site was supplied, the site id reported back by the delete
                // procedure's output parameter is used for the invoice voids that follow.
                if (string.IsNullOrEmpty(siteIdForLogging)) siteIdForLogging = bookingSiteId;
            
                //Delete all Session entries for this Cancelled Booking.
                foreach (int saleInvoice in SaleInvoices)
                {
                    // Each invoice is voided separately. A failure on the third of five invoices
                    // rolls back the two already voided, along with the member deletion.
                    errorMessage = String.Format("Error in CancelCourseBooking when calling VoidSaleInvoiceAndRelatedEntries with invoice {0}", saleInvoice);
                    VoidSaleInvoiceAndRelatedEntries(saleInvoice, memberId, bookingId, bookingRef, siteIdForLogging, userId, pcId);
                }
            }
            catch (Exception ex)
            {
                // The rollback runs before CloseConnection. Closing first would leave nothing to
                // roll back on.
                AppException.LogError(errorMessage, ex);
                RollbackSqlTransaction();
                CloseConnection();
                return false;
            }

            // Reached only when every step succeeded.
            CommitSqlTransaction();
            CloseConnection();
            return true;
        }

        /// <summary>
        /// Course cancellation that starts no transaction of its own, so the caller controls commit
        /// and rollback. totalMemberCourseSessions holds all the member's sessions.
        /// remainingMemberCourseSessions keeps those starting on or after bookingCancelFrom. When
        /// bookingCancelFrom is null, the lifted DateTime comparison is false for every session, so
        /// the remaining list is empty.
        /// </summary>
        public bool CancelCourseBookingTransactionLess(int bookingRef, int memberId, int bookingId, bool returnUsage, List<int> SaleInvoices, int pcId, string userId, bool useFinancials, string siteIdForLogging, int? refundId = null, string bookingIds = null, bool deleteInvoices = false, string activityId = null, DateTime? bookingCancelFrom = null, byte? chargeProductsOnceInd = null, byte? produceOneInvoiceInd = null, SaleInvoice.StatusInd statusInd = SaleInvoice.StatusInd.Unpaid, int receiptId = 0, string paymentMethodId = null)
        {   
            string bookingSiteId;
            // Sessions are read before any deletion so the counts reflect the course as it stood
            // on entry. Example: 10 sessions with bookingCancelFrom set so that 4 start on or
            // after it gives total 10 and remaining 4.
            List<MemberCourseSessions> totalMemberCourseSessions = GetCourseSessionForMember(memberId, activityId);
            //List out all bookings which are still active
            List<MemberCourseSessions> remainingMemberCourseSessions = totalMemberCourseSessions.FindAll(i => i.StartDateTime >= bookingCancelFrom);

            //You will only need booking refund booking id when booking cancelled is paid In case of course
            if (chargeProductsOnceInd == 0 && produceOneInvoiceInd == 1 && statusInd == SaleInvoice.StatusInd.Paid && refundId != null && bookingCancelFrom == null)
            {
                // The null and byte? comparisons are lifted, so a null chargeProductsOnceInd or
                // produceOneInvoiceInd never equals 0 or 1 and skips this branch. When every
                // condition holds, the booking id list is dropped before the delete call.
                bookingIds = null;
            }

            //Send string of comma separated sale invoice IDs
            string salesInvoiceIds = string.Join(",", SaleInvoices.Select(n => n.ToString()).ToArray());

            //delete booking member entry after course is cancelled
            DeleteBookingMemberEntryWithBookingIds(bookingRef, returnUsage, siteIdForLogging, userId, pcId, out bookingSiteId, bookingIds, salesInvoiceIds, refundId);
            
            //once booking member entry is deleted for cancelled course, after that only update asl booking members for sale invoice has changed because of some cancelled bookings.
            //Update only if total members in course is greater than remaining members in course
            if (bookingCancelFrom == null)
                totalMemberCourseSessions = GetCourseSessionForMember(memberId, activityId);
            // updateQuantity = total sessions minus remaining sessions. With 10 and 4 this is 6.
            // When bookingCancelFrom is null, the total is re-read after the deletion and
            // remaining is 0, so updateQuantity equals the session count left after the delete.
            int updateQuantity = totalMemberCourseSessions.Count - remainingMemberCourseSessions.Count;

            //Produce one sale invoice and product in case of ChargeProductsOnceInd = per course
            if (chargeProductsOnceInd == 0 && produceOneInvoiceInd == 1 && updateQuantity > 0 && statusInd == SaleInvoice.StatusInd.Unpaid)
            {
                // The remaining count is passed into the cancelledSessions position of
                // CalculateChargePerSessionProduceOneSale. That method therefore reduces the
                // invoice by the unit price times the remaining count and sets each product's
                // quantity to total minus remaining.
                CalculateChargePerSessionProduceOneSale(memberId, SaleInvoices, totalMemberCourseSessions.Count, remainingMemberCourseSessions.Count, userId, siteIdForLogging, activityId, bookingCancelFrom, paymentMethodId);
            }
            // The site fallback is applied only after the invoice rebuild, so
            // CalculateChargePerSessionProduceOneSale draws its new invoice id with
            // siteIdForLogging as passed in.
            if (string.IsNullOrEmpty(siteIdForLogging)) siteIdForLogging = bookingSiteId;

            //Delete all Session entries for this Cancelled Booking.
            if ((chargeProductsOnceInd == 1 && updateQuantity > 0 && refundId == null) || (chargeProductsOnceInd == 0 && produceOneInvoiceInd == 1 && statusInd == SaleInvoice.StatusInd.Paid && refundId == null))
            {
            }
            else
            {
                // The empty if-branch means invoices are left untouched in two cases: a per-course
                // charge with sessions to update and no refund, or a single-invoice paid course
                // with no refund. Every other combination voids each invoice in SaleInvoices.
                foreach (int saleInvoice in SaleInvoices)
                {
                    // updateQuantity is sent as the remaining-sessions parameter, and
                    // VoidSaleInvoiceAndRelatedEntries adds it to the call because it always has a
                    // value here.
                    VoidSaleInvoiceAndRelatedEntries(saleInvoice, memberId, bookingId, bookingRef, siteIdForLogging, userId, pcId, refundId, deleteInvoices, updateQuantity, paymentMethodId);
                }
            }
            // Always returns true. Failures surface only as exceptions from the data calls, for
            // the caller's transaction to handle.
            return true;
        }

        //produce sale invoice for 1 Sale only in case where ChargeProductsOnceInd is false (charge only for remaining sessions), if booking is cancelled for several bookings at a time
        private void CalculateChargePerSessionProduceOneSale(int memberId, List<int> saleInvoices, int totalSessions, int cancelledSessions, string userId, string siteId, string activityId = null, DateTime? bookingCancelFrom = null, string paymentMethodId = null)
        {
            // Builds a replacement unpaid invoice from the first invoice in saleInvoices. The
            // fetched invoice object is given a fresh id and a reduced total, then inserted as a
            // new row, leaving the stored original unchanged. Its products are copied onto the new
            // invoice, and the member's booking rows are repointed to it.
            SaleInvoices saleInvoicesData = new SaleInvoices();
            // Only the first invoice id is used. An empty list throws ArgumentOutOfRangeException
            // here.
            int saleInvoiceId = saleInvoices[0];
            var paidInvoice = saleInvoicesData.GetSalesInvoiceByID(saleInvoiceId);
            // First() takes the first product line as the per-session price and throws when the
            // invoice has no product lines.
            var salesInvoice = saleInvoicesData.GetSalesInvoiceProductsBySalesInvoiceID(saleInvoiceId).First();

            MeldaRen.Core.Buisness.SystemConfiguration systemConfiguration = new Buisness.SystemConfiguration();

            DateTime sysDate = DateTime.Now;
            // The new id is drawn from the NextSalesInvoiceID counter for the site before anything
            // is inserted.
            int newSalesInvoiceId = Convert.ToInt32(systemConfiguration.GetNextItemValue("NextSalesInvoiceID", siteId, true));
           
            // Changing the ID and resetting the credited and refunded amounts turns the loaded
            // copy of the old invoice into the new row to insert.
            paidInvoice.ID = newSalesInvoiceId;
            paidInvoice.AmountCredited = 0;
            paidInvoice.AmountRefunded = 0;
            // Example: Total 100, product Amount 10 and cancelledSessions 4 gives a new total of
            // 100 − 10 × 4 = 60.
            paidInvoice.Total = paidInvoice.Total - (salesInvoice.Amount * cancelledSessions);
            paidInvoice.SaleLinkID = newSalesInvoiceId;
            paidInvoice.StatusInd = (byte)SaleInvoice.StatusInd.Unpaid;
            paidInvoice.UserID = userId;
            paidInvoice.RaisedDate = sysDate;
            paidInvoice.StatusDate = sysDate;
            if (!string.IsNullOrEmpty(paymentMethodId))
            {
                paidInvoice.PaymentMethodID = paymentMethodId;
                paidInvoice.SaleLinkID = paidInvoice.SaleLinkID;
            }

            // Nothing is inserted when the reduced total is zero or below. For example, Total 40
            // with Amount 10 and 4 sessions gives 0, so no replacement invoice is created and the
            // booking rows are not repointed.
            if (paidInvoice.Total > 0)
            {
                if (!saleInvoicesData.InsertSalesInvoice(paidInvoice))
                {
                    throw new ApplicationException();
                }
                // The products are read again rather than reusing the First() result, so every
                // product line on the old invoice is copied, not just the first.
                List<SalesInvoiceProduct> salesInvoiceProducts = saleInvoicesData.GetSalesInvoiceProductsBySalesInvoiceID(saleInvoiceId);
                foreach (var newSalesInvoiceProductRow in salesInvoiceProducts)
                {
                    newSalesInvoiceProductRow.CreditNoteID = 0;
                    newSalesInvoiceProductRow.SalesInvoiceID = newSalesInvoiceId;
                    // Each copied line gets quantity totalSessions − cancelledSessions. For
                    // example, 10 − 4 gives 6, whatever quantity the original line had.
                    newSalesInvoiceProductRow.Quantity = (totalSessions - cancelledSessions);
                    if (!saleInvoicesData.InsertSalesInvoiceProduct(newSalesInvoiceProductRow))
                    {
                        throw new ApplicationException();
                    }
                }
                // A negative procedure return value is treated as failure. ApplicationException
                // propagates to whichever caller holds the transaction.
                if(UpdateMemberBooking(memberId, saleInvoiceId, newSalesInvoiceId) < 0)
                {
                    throw new ApplicationException();
                }
            }
        }

        /// <summary>
        /// Cancels the sessions of a course whose booking has moved to another course, driven
        /// entirely by the request object, which the method also updates. It deletes booking
        /// members with the course-transfer flag, rebuilds a reduced invoice when sessions fall
        /// before the cut-off, and voids each old invoice. It then issues an allocated receipt for
        /// each credit note that carries a paid amount.
        /// </summary>
        public bool CancelTransferredCourseBooking(CancelTransferredCourseBookingRequest request)
        {
            //Get list of Bookings of old activity Id
            List<MemberCourseSessions> totalMemberCourseSessions = GetAllCourseSessionForMember(request.MemberId, request.ActivityId);

            //Get booking of old activity Id that are not cancelled
            List<MemberCourseSessions> remainingMemberCourseSessions = totalMemberCourseSessions.FindAll(i => i.StartDateTime >= request.BookingCancelFrom);

            //Send string of comma separated sale invoice IDs
            string salesInvoiceIds = string.Join(",", request.SaleInvoices.Select(n => n.ToString()).ToArray());

            // Receives the booking's site id from the delete procedure's output parameter.
            // Credit-note receipts below are raised against this site id, not
            // request.SiteIdForLogging.
            string bookingSiteId;

            //Delete booking members for Sale invoices of old activity Id
            DeleteBookingMemberEntryWithBookingIds(request.BookingRef, request.ReturnUsage, request.SiteIdForLogging, request.UserId, request.PcId, out bookingSiteId, request.BookingIds, salesInvoiceIds, request.RefundId, true);

            //get number of bookings to be updated charging 1 sales invoice
            int updateQuantity = totalMemberCourseSessions.Count - remainingMemberCourseSessions.Count;

            //if there are bookings available before course transfer, generate new sales invoice and product
            if (updateQuantity > 0)
            {
                // updateQuantity counts sessions before BookingCancelFrom. Example: 8 sessions
                // with 3 on or after the cut-off gives 5, which triggers a new invoice. The
                // remaining count (3) goes into the cancelledSessions position.
                CalculateChargePerSessionProduceOneSaleAfterCourseTransfer(request, totalMemberCourseSessions.Count, remainingMemberCourseSessions.Count);
            }
            // The fallback runs after the invoice rebuild, so the new invoice id drawn there uses
            // request.SiteIdForLogging as supplied.
            if (string.IsNullOrEmpty(request.SiteIdForLogging)) request.SiteIdForLogging = bookingSiteId;

            // VoidSaleInvoiceAndRelatedEntriesAfterCourseTransfer appends to
            // request.CreditNoteInvoices on every pass of the outer loop, so the same credit note
            // can appear several times. This set ensures each one gets only one receipt.
            HashSet<int> processedCreditNotes = new HashSet<int>();
            foreach (int saleInvoice in request.SaleInvoices)
            {
                // The void also collects credit-note invoices with a non-zero paid amount into
                // request.CreditNoteInvoices, which the block below consumes.
                VoidSaleInvoiceAndRelatedEntriesAfterCourseTransfer(saleInvoice, request, updateQuantity);

                // Only the credit notes gathered so far are processed on each pass. The set
                // prevents repeats when a later pass finds the same ones again.
                if (request.CreditNoteInvoices != null && request.CreditNoteInvoices.Count > 0)
                {
                    SaleInvoices saleInvoicesData = new SaleInvoices();

                    MeldaRen.Core.Buisness.SystemConfiguration systemConfiguration = new Buisness.SystemConfiguration();

                    foreach (int creditNoteInvoice in request.CreditNoteInvoices)
                    {
                        // HashSet.Add returns false for an id already seen, and continue skips it.
                        if (!processedCreditNotes.Add(creditNoteInvoice)) continue;
                        var creditNote = saleInvoicesData.GetSalesInvoiceByID(creditNoteInvoice);
                        // Credit notes with zero paid get no receipt. Otherwise a receipt equal to
                        // AmountPaid is created and allocated in full to that credit note.
                        if (creditNote.AmountPaid != decimal.Zero)
                        {
                            // The receipt id also becomes the receipt's LinkID, so the receipt
                            // links to itself.
                            int salesReceiptId = Convert.ToInt32(systemConfiguration.GetNextItemValue("NextSalesReceiptID", bookingSiteId, true));
                            DataEntities.SalesReceipt receipt = new DataEntities.SalesReceipt
                            {
                                ID = salesReceiptId,
                                MemberID = creditNote.MemberID,
                                SiteID = bookingSiteId,
                                LinkID = salesReceiptId,
                                StatusInd = (byte)SaleInvoice.SalesReceiptStatus.Allocated,
                                Reference = string.Format("Sale {0}", creditNoteInvoice),
                                PaymentMethodID = creditNote.PaymentMethodID,
                                UserID = request.UserId,
                                Amount = creditNote.AmountPaid,
                                ProcessedDate = DateTime.Now,
                                ReceivedDate = DateTime.Now,
                                PCID = request.PcId
                            };
                            // A failed insert throws. The method holds no transaction, so undoing
                            // the earlier steps is left to the caller.
                            if (!saleInvoicesData.InsertSalesReceipt(receipt))
                            {
                                throw new ApplicationException();
                            }

                            //Insert receipt allocation for credit note invoice
                            SalesReceiptsAllocations salesReceiptsAllocations = new SalesReceiptsAllocations
                            {
                                AmountAllocated = creditNote.AmountPaid,
                                DateAllocated = DateTime.Now,
                                PCID = request.PcId,
                                SalesInvoiceID = creditNoteInvoice,
                                SalesReceiptID = salesReceiptId,
                                UserID = request.UserId
                            };
                            // The allocation ties the whole AmountPaid of the credit note to the
                            // receipt just inserted.
                            if (!saleInvoicesData.InsertSalesReceiptAllocation(salesReceiptsAllocations))
                            {
                                throw new ApplicationException();
                            }
                        }
                    }
                }
            }

            // When no sessions fell before the cut-off, BookingRef on the request is zeroed. The
            // caller sees this through the request object.
            if (updateQuantity == 0)
            {
                request.BookingRef = 0;
            }
            return true;
        }

        //produce sale invoice for 1 Sale only in case where ChargeProductsOnceInd is false (charge only for remaining sessions), if booking is cancelled for several bookings at a time
        private void CalculateChargePerSessionProduceOneSaleAfterCourseTransfer(CancelTransferredCourseBookingRequest request, int totalSessions, int cancelledSessions)
        {
            // Course-transfer variant of the invoice rebuild. It differs from
            // CalculateChargePerSessionProduceOneSale in four ways: it sums all product amounts as
            // the per-session price, clears AmountPaid, always inserts the new invoice, and
            // records the new id in request.NewSaleInvoices.
            SaleInvoices saleInvoicesData = new SaleInvoices();
            int saleInvoiceId = request.SaleInvoices[0];
            var previousSalesInvoice = saleInvoicesData.GetSalesInvoiceByID(saleInvoiceId);
            List<SalesInvoiceProduct> salesInvoiceProducts = saleInvoicesData.GetSalesInvoiceProductsBySalesInvoiceID(saleInvoiceId);
            // The per-session price is the sum of every product line. For example, lines of 10 and
            // 2 give 12.
            decimal salesInvoiceProductsAmount = salesInvoiceProducts.Sum(s => s.Amount);

            MeldaRen.Core.Buisness.SystemConfiguration systemConfiguration = new Buisness.SystemConfiguration();

            DateTime sysDate = DateTime.Now;
            decimal salesInvoicePaidAmount = previousSalesInvoice.AmountPaid;

            // The new id is drawn with request.SiteIdForLogging as it stands on entry.
            // CancelTransferredCourseBooking only applies its site fallback after this call.
            int newSalesInvoiceId = Convert.ToInt32(systemConfiguration.GetNextItemValue("NextSalesInvoiceID", request.SiteIdForLogging, true));

            previousSalesInvoice.ID = newSalesInvoiceId;
            previousSalesInvoice.AmountCredited = 0;
            previousSalesInvoice.AmountRefunded = 0;
            // AmountPaid is zeroed, so any payment stays recorded against the old invoice rather
            // than being carried over.
            previousSalesInvoice.AmountPaid = 0;
            // Example: Total 120, per-session sum 12 and cancelledSessions 3 gives 120 − 12 × 3 =
            // 84.
            previousSalesInvoice.Total = previousSalesInvoice.Total - (salesInvoiceProductsAmount * cancelledSessions);
            previousSalesInvoice.SaleLinkID = newSalesInvoiceId;
            previousSalesInvoice.StatusInd = (byte)SaleInvoice.StatusInd.Unpaid;
            previousSalesInvoice.UserID = request.UserId;
            previousSalesInvoice.RaisedDate = sysDate;
            previousSalesInvoice.StatusDate = sysDate;
            if (!string.IsNullOrEmpty(request.PaymentMethodId))
            {
                previousSalesInvoice.PaymentMethodID = request.PaymentMethodId;
            }
            // A new total of exactly zero is inserted as Paid instead of Unpaid. A negative total
            // remains Unpaid.
            if (previousSalesInvoice.Total == decimal.Zero)
            {
                previousSalesInvoice.StatusInd = (byte)SaleInvoice.StatusInd.Paid;
            }
            // Unlike the non-transfer version, there is no positive-total check, so the invoice is
            // inserted even when the total is zero or negative.
            if (!saleInvoicesData.InsertSalesInvoice(previousSalesInvoice))
            {
                throw new ApplicationException();
            }

            foreach (var newSalesInvoiceProductRow in salesInvoiceProducts)
            {
                newSalesInvoiceProductRow.CreditNoteID = 0;
                newSalesInvoiceProductRow.SalesInvoiceID = newSalesInvoiceId;
                // Every copied line gets quantity totalSessions − cancelledSessions. For example,
                // 8 − 3 gives 5.
                newSalesInvoiceProductRow.Quantity = (totalSessions - cancelledSessions);
                if (!saleInvoicesData.InsertSalesInvoiceProduct(newSalesInvoiceProductRow))
                {
                    throw new ApplicationException();
                }
            }
            // The booking rows still pointing at the old invoice are moved to the new one, and a
            // negative return from the procedure throws.
            if (UpdateMemberBooking(request.MemberId, saleInvoiceId, newSalesInvoiceId) < 0)
            {
                throw new ApplicationException();
            }
            // The caller reads the new invoice id from request.NewSaleInvoices.
            request.NewSaleInvoices.Add(previousSalesInvoice.ID);
        }

        //produce sale invoice for 1 Sale only in case where ChargeProductsOnceInd is false (charge only for remaining sessions), if booking is cancelled for several bookings at a time
        private void CalculateChargePerSessionProduceOneSaleForPaidCourses(int memberId, List<int> saleInvoices, int totalSessions, int cancelledSessions, string userId, string siteId, string activityId = null, DateTime? bookingCancelFrom = null,int salesReceiptId=0, string paymentMethodId = null)
        {
            // Splits a paid course invoice in two. A new Paid invoice covering cancelledSessions
            // at the first product's unit price is inserted, and the original is reduced by that
            // amount. The caller's saleInvoices list is changed so that it holds the new id in
            // place of the original.
            SaleInvoices saleInvoicesData = new SaleInvoices();
            int saleInvoiceId = saleInvoices[0];
            var previousSalesInvoice = saleInvoicesData.GetSalesInvoiceByID(saleInvoiceId);
            var salesInvoice = saleInvoicesData.GetSalesInvoiceProductsBySalesInvoiceID(saleInvoiceId).First();
            MeldaRen.Core.Buisness.SystemConfiguration systemConfiguration = new Buisness.SystemConfiguration();

            DateTime sysDate = DateTime.Now;
            decimal salesInvoicePaidAmount = previousSalesInvoice.AmountPaid;

            int newSalesInvoiceId = Convert.ToInt32(systemConfiguration.GetNextItemValue("NextSalesInvoiceID", siteId, true));

            previousSalesInvoice.ID = newSalesInvoiceId;
            previousSalesInvoice.AmountCredited = 0;
            previousSalesInvoice.AmountRefunded = 0;
            // The original total is captured before it is overwritten. It is used later as the
            // base of the updated receipt allocation.
            salesInvoicePaidAmount = previousSalesInvoice.Total;
            // Example: unit Amount 10 and cancelledSessions 3 gives a new invoice Total and
            // AmountPaid of 30.
            previousSalesInvoice.Total = salesInvoice.Amount * cancelledSessions;
            previousSalesInvoice.SaleLinkID = newSalesInvoiceId;
            previousSalesInvoice.StatusInd = (byte)SaleInvoice.StatusInd.Paid;
            previousSalesInvoice.AmountPaid = salesInvoice.Amount * cancelledSessions;
            previousSalesInvoice.UserID = userId;
            previousSalesInvoice.RaisedDate = sysDate;
            previousSalesInvoice.StatusDate = sysDate;
            if (!string.IsNullOrEmpty(paymentMethodId))
            {
                previousSalesInvoice.PaymentMethodID = paymentMethodId;
                previousSalesInvoice.SaleLinkID = previousSalesInvoice.SaleLinkID;
            }
            // RefundAmount exposes the split-off paid amount (30 in the example) to the caller.
            RefundAmount = previousSalesInvoice.AmountPaid;
            // The list passed in is the caller's own, so after this the caller sees the new
            // invoice id in place of the original.
            saleInvoices.Remove(saleInvoiceId);
            saleInvoices.Add(previousSalesInvoice.ID);

            // The original invoice is fetched again as a separate object, because
            // previousSalesInvoice has already been changed into the new invoice.
            SalesInvoice remainingOriginalSalesInvoice = saleInvoicesData.GetSalesInvoiceByID(saleInvoiceId);
            if (previousSalesInvoice.Total > 0)
            {
                if (!saleInvoicesData.InsertSalesInvoice(previousSalesInvoice))
                {
                    throw new ApplicationException();
                }
                List<SalesInvoiceProduct> salesInvoiceProducts = saleInvoicesData.GetSalesInvoiceProductsBySalesInvoiceID(saleInvoiceId);
                foreach (var newSalesInvoiceProductRow in salesInvoiceProducts)
                {
                    newSalesInvoiceProductRow.CreditNoteID = 0;
                    newSalesInvoiceProductRow.SalesInvoiceID = newSalesInvoiceId;
                    newSalesInvoiceProductRow.Quantity = cancelledSessions;
                    if (!saleInvoicesData.InsertSalesInvoiceProduct(newSalesInvoiceProductRow))
                    {
                        throw new ApplicationException();
                    }                    
                }

                // With a receipt id, part of the receipt is allocated to the new invoice, and the
                // original allocation is reduced to old total minus new total. For example, 100 −
                // 30 = 70.
                if(salesReceiptId > 0)
                {
                    saleInvoicesData.InsertSalesReceiptAllocation(new SalesReceiptsAllocations
                    { AmountAllocated = previousSalesInvoice.AmountPaid, DateAllocated = DateTime.Now, SalesInvoiceID = previousSalesInvoice.ID,
                    UserID = previousSalesInvoice.UserID, PCID = previousSalesInvoice.PCID, SalesReceiptID = salesReceiptId });

                    // The adjusted allocation is dated with the new invoice's RaisedDate, which
                    // was set to now above.
                    saleInvoicesData.UpdateSalesReceiptAllocation(new SalesReceiptsAllocations{ AmountAllocated=salesInvoicePaidAmount-previousSalesInvoice.Total,DateAllocated=previousSalesInvoice.RaisedDate,SalesInvoiceID=saleInvoiceId,
                    UserID=previousSalesInvoice.UserID, PCID=previousSalesInvoice.PCID, SalesReceiptID=salesReceiptId});
                }

                // The original keeps the rest. Example: Total 100 and AmountPaid 100 become 70 and
                // 70.
                remainingOriginalSalesInvoice.Total = remainingOriginalSalesInvoice.Total - previousSalesInvoice.Total;
                remainingOriginalSalesInvoice.AmountPaid = remainingOriginalSalesInvoice.AmountPaid - previousSalesInvoice.AmountPaid;
                if(!saleInvoicesData.UpdateSalesInvoice(remainingOriginalSalesInvoice))
                {
                    throw new ApplicationException();
                }
            }
            // When the original still has a positive total, its product lines are updated in place
            // to quantity totalSessions − cancelledSessions. For example, 10 − 3 gives 7.
            if (remainingOriginalSalesInvoice.Total > 0)
            {
                List<SalesInvoiceProduct> salesInvoiceProducts = saleInvoicesData.GetSalesInvoiceProductsBySalesInvoiceID(saleInvoiceId);
                foreach (var newSalesInvoiceProductRow in salesInvoiceProducts)
                {
                    // This update is on the original invoice's lines, not the copies made for the
                    // new invoice.
                    newSalesInvoiceProductRow.Quantity = (totalSessions - cancelledSessions);
                    if (!saleInvoicesData.UpdateSalesInvoiceProduct(newSalesInvoiceProductRow))
                    {
                        throw new ApplicationException();
                    }
                }
            }
        }

        /// <summary>
        /// Moves the member's booking rows from one sales invoice to another and returns the
        /// procedure's return value. The invoice-rebuild methods treat a negative value as failure.
        /// </summary>
        public int UpdateMemberBooking(int memberID, int salesInvoiceId, int newSalesInvoiceId)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@SalesInvoiceId", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@NewSalesInvoiceId", SqlDbType.Int, newSalesInvoiceId);
          
            //execute procceure
            int returnValue = 0;
            ExecuteStoredProc("GCUSP_UpdateMemberBookingInvoice", ref returnValue);
            return returnValue;
        }

        /// <summary>
        /// Returns the raw DataTable from GCUSP_GetMyBookings for a member and booking, with an
        /// unpaid filter and an option to include past bookings.
        /// </summary>
        public DataTable ViewBookings(int memberID, int bookingID, int filterUnpaid, string appId, bool returnPastBookings = false)
        {
            //Reset internal class parameters
            ResetParameters();
            //Setup input parameters
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);
            SetInputParameter("@FilterUnpaid", SqlDbType.Int, filterUnpaid);
            // @ApplicationId is added only for a non-empty appId, so the procedure's own default
            // applies when it is omitted.
            if (!string.IsNullOrEmpty(appId)) { SetInputParameter("@ApplicationId", SqlDbType.NVarChar, appId); }
            SetInputParameter("@ReturnPastBookings", SqlDbType.Bit, returnPastBookings);

            return ExecuteDataTable("GCUSP_GetMyBookings", CommandType.StoredProcedure);
        }

        ///<summary>
        ///Gets the dishonour rules for the provided activity ID
        ///GCUSP_ConnectGetActivityDishonourRules
        ///</summary>
        public DataTable GetDishonourDetails(string activityID)
        {
            // Returns the dishonour rules for an activity as a DataTable.
            ResetParameters();
            SetInputParameter("@ActivityID", SqlDbType.VarChar, activityID);

            return ExecuteDataTable("GCUSP_ConnectGetActivityDishonourRules", CommandType.StoredProcedure);
        }

        /// <summary>
        /// Returns the activity id for a booking. The procedure is run through ExecuteScalar.
        /// </summary>
        public string GetActivityIDForBookingID(int bookingID)
        {
            ResetParameters();
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);

            // The as-cast gives null for a missing row or a DBNull, or for any value that is not a
            // string, rather than throwing.
            return ExecuteScalar("GCUSP_ConnectGetActivityIDForBookingID") as string;
        }

        /// <summary>
        /// Returns the cancellation record for a cancellation id as a DataTable.
        /// </summary>
        public DataTable GetBookingCancellationDetial(int cancellationId)
        {
            ResetParameters();
            SetInputParameter("@Id", SqlDbType.Int, cancellationId);

            return ExecuteDataTable("GCUSP_GetBookingCancellationById", CommandType.StoredProcedure);
        }

        /// <summary>
        /// Member-specific overload. MoveActivityBooking reads the SalesInvoiceId of the first row
        /// returned by this overload.
        /// </summary>
        public DataTable GetBookingDetails(int bookingID, int memberID)
        {
            ResetParameters();
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);

            return ExecuteDataTable("GCUSP_ConnectGetBookingDetails", CommandType.StoredProcedure);
        }

        /// <summary>
        /// Booking-only overload that calls a different procedure, GCUSP_GetBookingDetails.
        /// </summary>
        public DataTable GetBookingDetails(int bookingID)
        {
            ResetParameters();
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);

            return ExecuteDataTable("GCUSP_GetBookingDetails", CommandType.StoredProcedure);
        }

        ///<summary>
        ///Dishonour the booking.
        ///</summary>
        public bool DishonourBooking(Dishonour dishonour, int bookingID,
            int cancellationRef, int memberID, string userID, int pcID, string cancellationComments = null,
            bool noChargeInd = false, bool lateCancellation = false, byte dishonourTypeInd = 0)
        {
            // Records a dishonoured (cancelled) booking with a charge total and returns false if
            // the insert throws. The charge is the rule's ChargePrice for a late cancellation,
            // otherwise zero. A rule whose DisplayType is None always charges ChargePrice.
            ResetParameters();
            // Example: ChargePrice 5. A late cancellation gives 5 and an on-time one gives 0. With
            // DisplayType None, an on-time cancellation still gives 5.
            decimal total = lateCancellation ? dishonour.ChargePrice : decimal.Zero;
            if(dishonour.DisplayType == Dishonour.DishonourDisplayTypes.None){
                total = dishonour.ChargePrice;
            }
            SetInputParameter("@CancellationRef", SqlDbType.Int, cancellationRef);
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            // Total is bound as a decimal with precision 18 and scale 2, so values are sent to two
            // decimal places.
            SetInputParameter("@Total", SqlDbType.Decimal, 9, total, 18, 2);
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);
            SetInputParameter("@UserID", SqlDbType.VarChar, userID);
            SetInputParameter("@PCID", SqlDbType.Int, pcID);
            SetInputParameter("@DishonourRuleID", SqlDbType.VarChar, dishonour.ID);
            SetInputParameter("@CancelComments", SqlDbType.VarChar, cancellationComments);
            SetInputParameter("@NoChargeInd", SqlDbType.VarChar, noChargeInd);
            SetInputParameter("@DishonourTypeInd", SqlDbType.SmallInt, dishonourTypeInd);

            try
            {
                // The exception is logged and reported as false instead of propagating.
                ExecuteNonQuery("GCUSP_ConnectInsertCancelledBooking");
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in DishonourBooking", ex);
                return false;
            }
            return true;
        }

        ///<summary>
        ///Revert dishonoured Booking.
        ///<param name="cancellationRef"></param>
        ///</summary>
        public bool RevertDishonourBooking(int cancellationRef)
        {
            // Removes the cancelled-booking record for a cancellation reference, undoing
            // DishonourBooking. It returns false after logging if the procedure throws.
            ResetParameters();

            SetInputParameter("@CancellationRef", SqlDbType.Int, cancellationRef);
            try
            {
                ExecuteNonQuery("GCUSP_DeleteCancelledBooking");
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in RevertDishonourBooking", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cancel the booking for now only activity , further on it can be extended for other bookings
        /// </summary>
        /// <param name="bookingRef"></param>
        /// <param name="pcID"></param>
        /// <param name="bookingID"></param>
        /// <param name="returnUsage"></param>
        /// <param name="useFinancials"></param>
        /// <param name="siteIdForLogging"></param>
        /// <returns></returns>
        public int CancelActivityBooking(int bookingRef, int pcID, int bookingID, int saleID, bool returnUsage, string userId, bool useFinancials, string siteIdForLogging, int? refundId = null, bool? moveBooking = false, string paymentMethodId = null)
        {
            // Cancels a single activity booking and returns the procedure's return value.
            // MoveActivityBooking treats a value above 0 as a successful cancel. Optional inputs
            // are added only when supplied, so the procedure uses its own defaults for the rest.
            ResetParameters();

            SetInputParameter("@BookingRef", SqlDbType.Int, bookingRef);
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, saleID);
            SetInputParameter("@PCID", SqlDbType.Int, pcID);
            SetInputParameter("@ReturnUsage", SqlDbType.Bit, returnUsage);
            SetInputParameter("@UserId", SqlDbType.NVarChar, userId);
            SetInputParameter("@UseFinancials", SqlDbType.Bit, useFinancials);
            SetInputParameter("@SiteIdForLogging", SqlDbType.NVarChar, siteIdForLogging);
            // The refund id is sent only when the nullable has a value.
            if (refundId.HasValue)
                SetInputParameter("@RefundId", SqlDbType.Int, refundId.Value);

            // moveBooking defaults to false rather than null, so @MoveBooking is sent unless a
            // caller passes null explicitly.
            if (moveBooking.HasValue)
                SetInputParameter("@MoveBooking", SqlDbType.Bit, moveBooking.Value);

            if (!string.IsNullOrEmpty(paymentMethodId))
                SetInputParameter("@PaymentMethodId", SqlDbType.NVarChar, paymentMethodId);

            int returnValue = 0;

            // do the cancel
            ExecuteStoredProc("GCUSP_CancelSingleActivityBooking", ref returnValue);

            // reset parameters
            ResetParameters();

            // The parameters were reset after the call, so the next method on this object starts
            // with an empty parameter set.
            return returnValue;
        }

        /// <summary>
        /// Moves a member's activity booking in one transaction. It cancels the source booking,
        /// makes the target booking, and rebuilds the invoice for the new booking. It returns the
        /// response on success and null on any failure, after rolling back. A new invoice id is
        /// requested only when the original invoice was raised before today.
        /// </summary>
        public MoveBookingResponse MoveActivityBooking(MoveBooking moveBooking, DataRow bookingData, NonMemberInfo nonMemberInfo)
        {
            MoveBookingResponse response = new MoveBookingResponse();           
            CancelBookingRequest fromBooking = moveBooking.MoveFromBooking;
            MakeBookingRequest toBooking = moveBooking.MoveToBooking;
            try
            {
                // A DBNull SalesInvoiceID becomes 0, which the lookup below is then given.
                int salesInvoiceId = bookingData["SalesInvoiceID"] != DBNull.Value ? bookingData["SalesInvoiceID"].ToInt() : 0;

                // The helper is built with this object, so its calls can share this object's
                // connection and transaction.
                HelperClasses.BookingDetails bookingDetails = new HelperClasses.BookingDetails(false, this);
                var saleInvoice = new SaleInvoices().GetSalesInvoiceByID(salesInvoiceId);

                int? newInvoiceId = null;
                // An invoice raised on an earlier calendar day gets a new invoice id for the
                // target booking. One raised today leaves newInvoiceId null for MakeBooking. The
                // id is drawn before the transaction starts.
                if (saleInvoice != null && saleInvoice.RaisedDate.Date < DateTime.Now.Date)
                {
                    Buisness.SystemConfiguration systemConfigurationManager = new Buisness.SystemConfiguration(bookingDetails.GetSystemConfigurationData());
                    newInvoiceId = Convert.ToInt32(systemConfigurationManager.GetNextItemValue("NextSalesInvoiceID", toBooking.SiteId, true));
                }

                // The cancel, the new booking and the invoice adjustment all run under this
                // transaction.
                StartTransaction();
                bool isBookingCancelled = false;
                // The cancel is made with returnUsage true, useFinancials false, no logging site
                // and no refund, and with moveBooking true. A return of 0 or less counts as
                // failure.
                isBookingCancelled = CancelActivityBooking(Convert.ToInt32(fromBooking.BookingRef), fromBooking.PcId, fromBooking.BookingId, salesInvoiceId, true, fromBooking.UserId, false, null, null, true) > 0;
                if (!isBookingCancelled)
                {
                    RollbackSqlTransaction();
                    return null;
                }

                // MakeBooking receives the first target start time only, plus the source invoice's
                // SaleLinkID (0 when there is no invoice). A result below 1 counts as failure.
                int newBookingId = bookingDetails.MakeBooking(toBooking.ActivityId, toBooking.StartDateTimes[0], toBooking.MemberId, toBooking.UserId, toBooking.EntryPointId,
                    true, toBooking.PaymentMethodId, toBooking.PcId, toBooking.SiteId, toBooking.ProductIds, toBooking.IsBookOnly, 0, toBooking.LocationInd, 0, newInvoiceId, true,
                    moveBooking.FacingType, nonMemberInfo, saleInvoice != null ? saleInvoice.SaleLinkID : 0, toBooking.DisplayName, toBooking.ContactInfo);

                if (newBookingId < 1)
                {
                    RollbackSqlTransaction();
                    return null;
                }

                var salesDetails = new SaleDetails(this);
                int saleInvoiceIdNew = 0;
                IBookings bookingSales = bookingDetails.GetBookingsData(this);
                // The new booking's invoice id is taken from the first row's SalesInvoiceId. It
                // stays 0 if no row is returned.
                var bookingSalesTable = bookingSales.GetBookingDetails(newBookingId, toBooking.MemberId);
                if (bookingSalesTable != null && bookingSalesTable.Rows.Count > 0)
                {
                    saleInvoiceIdNew = (int)bookingSalesTable.Rows[0][SalesInvoiceId];
                }
                // The old and new invoices are reconciled. A false result rolls the whole move
                // back.
                if (!salesDetails.AdjustInvoiceAfterMovePaidBoooking(salesInvoiceId, saleInvoiceIdNew, toBooking.AddItemInBasket))
                {
                    RollbackSqlTransaction();
                    return null;
                }

                response.IsBookingCancelled = isBookingCancelled;
                response.NewBookingId = newBookingId;

                // An event log entry records the from and to booking ids and the activity. The
                // fourth-from-last argument is built from the source booking and the last from the
                // target booking.
                if (response.IsBookingCancelled && newBookingId > 0)
                {
                    EventLog log = new EventLog(this);
                    string comment = string.Format("Booking moved from booking id: {0} to {1}, having an activity id: {2}", fromBooking.BookingId, newBookingId, toBooking.ActivityId);
                    // This string is built from the source booking's StartDateTimes and Location.
                    // The next one is built from the target's first start time and Location.
                    string newDetas = string.Format("{0} {1}", fromBooking.StartDateTimes, fromBooking.Location);
                    string oldDetails = string.Format("{0} {1}", toBooking.StartDateTimes[0], toBooking.Location);
                    log.WriteEventLog(toBooking.SiteId, (int)EventCode.CancelMoveBooking, toBooking.UserId,
                        (int)toBooking.PcId, toBooking.MemberId, newBookingId, comment, string.Empty, string.Empty, newDetas, oldDetails);
                }

                // On a shared connection the commit is left to the owner of that connection.
                if (!isSharedConnection)
                    CommitSqlTransaction();
            }
            catch (Exception ex)
            {
                // Any exception rolls back and returns null. The exception itself is not logged
                // here.
                string error = ex.Message;
                RollbackSqlTransaction();
                return null;
            }
            return response;
        }

        /// <summary>
        /// Batch version of MoveActivityBooking for activities that allow more than one bookee. The
        /// lists are parallel and indexed together, so every list must have at least
        /// moveBookings.Count entries. Everything runs in one transaction, and any failure rolls
        /// back and returns null. The response ends up holding the values from the last move only.
        /// </summary>
        public MoveBookingResponse MoveActivityBookingForActivitiesMaxBookeesGreaterThanOne(List<MoveBooking> moveBookings,
            List<DataRow> bookingDatas, List<bool> listOfIsMemberAlreadyCancelled, List<NonMemberInfo> listOfNonMemberInfo, List<bool> listOfAddToBasket)
        {
            MoveBookingResponse response = new MoveBookingResponse();
            
            try
            {
                StartTransaction();                
                int newBookingId;
                // Each iteration handles one move: find the invoice, cancel the source unless it
                // is already cancelled, make the new booking, reconcile the invoice, and log the
                // event.
                for (int i = 0; i < moveBookings.Count; i++)
                {
                    CancelBookingRequest fromBooking = moveBookings[i].MoveFromBooking;
                    MakeBookingRequest toBooking = moveBookings[i].MoveToBooking;

                    int salesInvoiceId = 0;
                    // Scans every row of the table the given DataRow belongs to, not just that
                    // row. When several rows carry the matching BookingRef, the last match
                    // supplies the invoice id.
                    for (int j = 0; j < bookingDatas[i].Table.Rows.Count; j++)
                    {
                        if (bookingDatas[i].Table.Rows[j][BookingRef].ToString() == fromBooking.BookingRef)
                        {
                            salesInvoiceId = bookingDatas[i].Table.Rows[j]["SalesInvoiceID"].ToInt();
                        }
                    }

                    HelperClasses.BookingDetails bookingDetails = new HelperClasses.BookingDetails(false, this);
                    SalesInvoice saleInvoice = new SaleInvoices().GetSalesInvoiceByID(salesInvoiceId);

                    // Stays null unless the source invoice was raised before today, in which case
                    // a fresh invoice id is drawn for the new booking.
                    int? newInvoiceId = null;//Do not remove
                    if (saleInvoice != null && saleInvoice.RaisedDate.Date < DateTime.Now.Date)
                    {
                        Buisness.SystemConfiguration systemConfigurationManager = new Buisness.SystemConfiguration(bookingDetails.GetSystemConfigurationData());
                        newInvoiceId = Convert.ToInt32(systemConfigurationManager.GetNextItemValue("NextSalesInvoiceID", toBooking.SiteId, true));//Do not remove
                    }

                    bool isBookingCancelled = false;
                    // Entries flagged as already cancelled skip the cancel call and count as
                    // cancelled.
                    if (!listOfIsMemberAlreadyCancelled[i])
                    {
                        isBookingCancelled = CancelActivityBooking(Convert.ToInt32(fromBooking.BookingRef), fromBooking.PcId, fromBooking.BookingId, salesInvoiceId, true, fromBooking.UserId, false, null, null, true) > 0;
                        if (!isBookingCancelled)
                        {
                            AppException.LogError("Error (1) in MoveActivityBookingForActivitiesMaxBookeesGreaterThanOne");
                            RollbackSqlTransaction();
                            return null;
                        }
                    }
                    else
                    {
                        isBookingCancelled = true;
                    }

                    // Unlike the single move, the basket flag comes from listOfAddToBasket[i] and
                    // the book-only flag is always false.
                    newBookingId = bookingDetails.MakeBooking(toBooking.ActivityId, toBooking.StartDateTimes[0], toBooking.MemberId, toBooking.UserId, toBooking.EntryPointId,
                        listOfAddToBasket[i], toBooking.PaymentMethodId, toBooking.PcId, toBooking.SiteId, toBooking.ProductIds, false, 0, toBooking.LocationInd, 0, newInvoiceId, true,
                        moveBookings[i].FacingType, listOfNonMemberInfo[i], saleInvoice != null ? saleInvoice.SaleLinkID : 0, toBooking.DisplayName, toBooking.ContactInfo);

                    if (newBookingId < 1)
                    {
                        AppException.LogError("Error (2) in MoveActivityBookingForActivitiesMaxBookeesGreaterThanOne");
                        RollbackSqlTransaction();
                        return null;
                    }

                    // The invoice reconciliation is skipped for members already cancelled, because
                    // their source invoice was not released by this call.
                    if (!listOfIsMemberAlreadyCancelled[i])
                    {
                        var salesDetails = new SaleDetails(this);
                        int saleInvoiceIdNew = 0;
                        IBookings bookingSales = bookingDetails.GetBookingsData(this);
                        var bookingSalesTable = bookingSales.GetBookingDetails(newBookingId, toBooking.MemberId);
                        if (bookingSalesTable != null && bookingSalesTable.Rows.Count > 0)
                        {
                            saleInvoiceIdNew = (int)bookingSalesTable.Rows[0][SalesInvoiceId];
                        }
                        if (!salesDetails.AdjustInvoiceAfterMovePaidBoooking(salesInvoiceId, saleInvoiceIdNew, toBooking.AddItemInBasket))
                        {
                            AppException.LogError("Error (3) in MoveActivityBookingForActivitiesMaxBookeesGreaterThanOne");
                            RollbackSqlTransaction();
                            return null;
                        }
                    }
                    // Overwritten on each iteration.
                    response.IsBookingCancelled = isBookingCancelled;
                    response.NewBookingId = newBookingId;

                    if (response.IsBookingCancelled && newBookingId > 0)
                    {
                        EventLog log = new EventLog(this);
                        string comment = string.Format("Booking moved from booking id: {0} to {1}, having an activity id: {2}", fromBooking.BookingId, newBookingId, toBooking.ActivityId);
                        string newDetas = string.Format("{0} {1}", fromBooking.StartDateTimes, fromBooking.Location);
                        string oldDetails = string.Format("{0} {1}", toBooking.StartDateTimes[0], toBooking.Location);
                       log.WriteEventLog(toBooking.SiteId, (int)EventCode.CancelMoveBooking, toBooking.UserId,
                            (int)toBooking.PcId, toBooking.MemberId, newBookingId, comment, string.Empty, string.Empty, newDetas, oldDetails);
                    }
                }
                
                // The commit happens once, after every move has succeeded, and only when this
                // object owns the connection.
                if (!isSharedConnection)
                {
                    CommitSqlTransaction();
                }
            }
            catch (Exception ex)
            {
                // Numbered error messages (1) to (4) identify which stage failed. Only this catch
                // passes on the exception.
                AppException.LogError("Error (4) in MoveActivityBookingForActivitiesMaxBookeesGreaterThanOne", ex);
                RollbackSqlTransaction();
                return null;
            }

            return response;
        }

        /// <summary>
        /// Cancel the booking only for class.
        /// </summary>
        /// <param name="bookingRef"></param>
        /// <param name="pcID"></param>
        /// <param name="bookingID"></param>
        /// <param name="returnUsage"></param>
        /// <param name="useFinancials"></param>
        /// <param name="siteIdForLogging"></param>
        /// <returns></returns>
        public int CancelClassBooking(int bookingRef, int pcID, int bookingID, int saleID, bool returnUsage, string userId, bool useFinancials, string siteIdForLogging, int? refundId = null, string paymentMethodId = null, bool isHostedAndRefunded = false)
        {
            // Bundles the positional arguments into a CancelClassBookingRequest and delegates to
            // the request overload.
            return CancelClassBooking(new CancelClassBookingRequest(bookingRef, pcID, bookingID, saleID, returnUsage, userId, useFinancials, siteIdForLogging, refundId, paymentMethodId, isHostedAndRefunded));
        }

        /// <summary>
        /// Cancels a class booking via GCUSP_CancelClass and returns the procedure's return value.
        /// The refund id and payment method are sent only when supplied. The hosted-and-refunded
        /// flag is always sent.
        /// </summary>
        public int CancelClassBooking(CancelClassBookingRequest request)
        {
            ResetParameters();

            SetInputParameter("@BookingRef", SqlDbType.Int, request.BookingRef);
            SetInputParameter("@BookingID", SqlDbType.Int, request.BookingID);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, request.SaleID);
            SetInputParameter("@PCID", SqlDbType.Int, request.PcID);
            SetInputParameter("@ReturnUsage", SqlDbType.Bit, request.ReturnUsage);
            SetInputParameter("@UserId", SqlDbType.NVarChar, request.UserId);
            SetInputParameter("@UseFinancials", SqlDbType.Bit, request.UseFinancials);
            SetInputParameter("@SiteIdForLogging", SqlDbType.NVarChar, request.SiteIdForLogging);
            // This flag is always sent. It defaults to false through the positional overload.
            SetInputParameter("@HostedReservationAndRefunded", SqlDbType.Bit, request.IsHostedAndRefunded);
            
            if (request.RefundId.HasValue)
                SetInputParameter("@RefundId", SqlDbType.Int, request.RefundId.Value);

            if (!string.IsNullOrEmpty(request.PaymentMethodId))
                SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, request.PaymentMethodId);

            // Starts at 0 and is replaced by the procedure's return value through the ref
            // argument.
            int returnValue = 0;

            // do the cancel
            ExecuteStoredProc("GCUSP_CancelClass", ref returnValue);

            // reset parameters
            ResetParameters();

            return returnValue;
        }

        /// <summary>
        /// Get the booking count based on bookingRef, BookingID, memberID
        /// </summary>
        /// <param name="bookingRef"></param>
        /// <param name="BookingID"></param>
        /// <param name="memberID"></param>
        /// <returns></returns>
        public int GetBookingsCount(int bookingID, int bookingRef, int memberID)
        {
            //Reset internal class parameters
            ResetParameters();
            //Set input parameters
            SetInputParameter("@BookingRef", SqlDbType.Int, bookingRef);
            // Counts booking entries for the given booking id, reference and member. Note that
            // bookingID comes first in the signature while bookingRef is bound first.
            SetInputParameter("@BookingID", SqlDbType.Int, bookingID);
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
          
            int count = 0;
            object result = ExecuteScalar("GCUSP_GetMemberBookingsCount");

            //Reset internal class parameters
            ResetParameters();

            // A missing row or DBNull gives 0. Any other value is converted with Convert.ToInt32
            // without a catch.
            if (result == null || (result is DBNull))
            {
                return count;
            }

            count = Convert.ToInt32(result);
            return count;
        }

        /// <summary>
        /// Asks a scalar SQL function whether all the listed products are free between two
        /// date-times. It returns true only when the function yields exactly 1. A null list, a null
        /// or DBNull result, 0, or any other number gives false.
        /// </summary>
        public bool IsActivityBookingAvailable(List<string> productIdList, DateTime startDatetime, DateTime endDateTime)
        {
            //Reset internal class parameters
            ResetParameters();

            bool returnValue = false;
            // A null list returns false without querying. An empty list still queries, with an
            // empty id string.
            if (productIdList == null)
            {
                return returnValue;
            }
            
            // The ids are joined with commas. For example, ["P1","P2"] becomes "P1,P2", which must
            // fit in NVarChar(3999).
            string productIds = string.Join(",", productIdList.ToArray());
            SetInputParameter("@productIds", SqlDbType.NVarChar, 3999, productIds);
            
            SetInputParameter("@startDatetime", SqlDbType.DateTime, startDatetime);
            
            SetInputParameter("@endDateTime", SqlDbType.DateTime, endDateTime);

            string sql = "SELECT [dbo].[GCUDF_IsActivityBookingAvailable](@productIds,@startDatetime,@endDateTime)";

            object iResult = ExecuteScalar(sql, CommandType.Text);

            // The branches make the mapping explicit: DBNull gives false, 1 gives true, 0 gives
            // false, and any other number keeps the initial false.
            if (iResult is DBNull)
            {
                returnValue = false;
            }
            else if (iResult != null && Convert.ToInt32(iResult) == 1)
            {
                returnValue = true;
            }
            else if (iResult != null && Convert.ToInt32(iResult) == 0)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Same check as IsActivityBookingAvailable with a party size added. It returns true only
        /// for a function result of exactly 1.
        /// </summary>
        public bool IsPartyBookingAvailable(List<string> productIdList, DateTime startDatetime, DateTime endDateTime, int partySize)
        {
            //Reset internal class parameters
            ResetParameters();

            bool returnValue = false;
            if (productIdList == null)
            {
                return returnValue;
            }

            string productIds = string.Join(",", productIdList.ToArray());
            SetInputParameter("@productIds", SqlDbType.NVarChar, 3999, productIds);

            SetInputParameter("@startDatetime", SqlDbType.DateTime, startDatetime);

            SetInputParameter("@endDateTime", SqlDbType.DateTime, endDateTime);

            // The party size is passed to the function alongside the product ids and time window.
            SetInputParameter("@PartySize",SqlDbType.Int, partySize);

            string sql = "SELECT [dbo].[GCUDF_IsPartyBookingAvailable](@productIds,@startDatetime,@endDateTime,@PartySize)";

            object iResult = ExecuteScalar(sql, CommandType.Text);

            if (iResult is DBNull)
            {
                returnValue = false;
            }
            else if (iResult != null && Convert.ToInt32(iResult) == 1)
            {
                returnValue = true;
            }
            else if (iResult != null && Convert.ToInt32(iResult) == 0)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Sets the attended flag for a member on several bookings at once and returns the
        /// procedure's return value. The ids are sent as one comma-separated string.
        /// </summary>
        public int UpdateBookingAttendance(int memberId, IEnumerable<int> bookingIds, bool isAttended)
        {
            //Reset internal class parameters
            ResetParameters();

            string bookingIdsList = String.Join(",", bookingIds.Select(b => b.ToString()).ToArray());
            // Five-digit ids take 6n − 1 characters for n ids. This allows at most 666 of them
            // (3995 characters) before the 4000 limit throws.
            if (bookingIdsList.Length > 4000) throw new ArgumentOutOfRangeException(bookingIdsList, "string too large");

            //Set input parameters
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@BookingIds", SqlDbType.NVarChar, 4000, bookingIdsList);
            // The bool is bound as TinyInt, so the procedure receives 1 for attended and 0 for not
            // attended.
            SetInputParameter("@AttendedInd", SqlDbType.TinyInt, isAttended);

            //execute procceure
            int returnValue = 0;
            ReturnValue r = ExecuteStoredProc("GCUSP_UpdateBookingMemberAttendance", ref returnValue);
            return returnValue;
        }

        /// <summary>
        /// Voids one sales invoice and its related entries through a procedure. The logging site,
        /// user and PC are always sent. The refund id, remaining sessions and payment method are
        /// sent only when supplied.
        /// </summary>
        public void VoidSaleInvoiceAndRelatedEntries(int invoiceId, int memberId, int BookingId, int bookingRef, string siteIdForLogging, string userIdForLogging, int pcIdForLogging, int? refundId = null, bool deleteInvoices = false, int? remainingSessions = null,string paymentMethodId = null)
        {
            //Reset internal class parameters
            ResetParameters();

            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, invoiceId);
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@BookingId", SqlDbType.Int, BookingId);
            SetInputParameter("@BookingRef", SqlDbType.Int, bookingRef);
            SetInputParameter("@SiteIdForLogging", SqlDbType.NVarChar, siteIdForLogging);
            SetInputParameter("@UserIdForLogging", SqlDbType.NVarChar, userIdForLogging);
            SetInputParameter("@PcIdForLogging", SqlDbType.Int, pcIdForLogging);
            SetInputParameter("@DeleteInvoices", SqlDbType.Bit, deleteInvoices);

            // HasValue checks keep absent values off the command, so the procedure's defaults
            // apply instead of NULL.
            if (refundId.HasValue)
                SetInputParameter("@RefundId", SqlDbType.Int, refundId.Value);

            if (remainingSessions.HasValue)
                SetInputParameter("@RemainingSessions", SqlDbType.Int, remainingSessions.Value);

            if (!string.IsNullOrEmpty(paymentMethodId))
                SetInputParameter("@PaymentMethodId", SqlDbType.NVarChar, paymentMethodId);

            int returnValue = 0;

            // do the void
            ExecuteStoredProc("GCUSP_VoidSaleInvoiceAndRelatedEntries", ref returnValue);

            // reset parameters
            ResetParameters();
        }

        /// <summary>
        /// Course-transfer void. After voiding the invoice, it looks up credit-note invoices linked
        /// to the request's BookingRef and appends those with a non-zero AmountPaid to
        /// request.CreditNoteInvoices, which CancelTransferredCourseBooking then issues receipts
        /// for.
        /// </summary>
        public void VoidSaleInvoiceAndRelatedEntriesAfterCourseTransfer(int invoiceId, CancelTransferredCourseBookingRequest request, int remainingSessions)
        {
            //Reset internal class parameters
            ResetParameters();

            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, invoiceId);
            SetInputParameter("@MemberId", SqlDbType.Int, request.MemberId);
            SetInputParameter("@BookingId", SqlDbType.Int, request.BookingId);
            SetInputParameter("@BookingRef", SqlDbType.Int, request.BookingRef);
            SetInputParameter("@SiteIdForLogging", SqlDbType.NVarChar, request.SiteIdForLogging);
            SetInputParameter("@UserIdForLogging", SqlDbType.NVarChar, request.UserId);
            SetInputParameter("@PcIdForLogging", SqlDbType.Int, request.PcId);
            SetInputParameter("@DeleteInvoices", SqlDbType.Bit, request.DeleteInvoices);

            // Only a positive count is sent, so 0 is treated the same as absent.
            if (remainingSessions > 0)
            {
                SetInputParameter("@RemainingSessions", SqlDbType.Int, remainingSessions);
            }

            if (!string.IsNullOrEmpty(request.PaymentMethodId))
            {
                SetInputParameter("@PaymentMethodId", SqlDbType.NVarChar, request.PaymentMethodId);
            }
            int returnValue = 0;

            // do the void
            ExecuteStoredProc("GCUSP_VoidSaleInvoiceAndRelatedEntriesAfterCourseTransfer", ref returnValue);

            // reset parameters
            ResetParameters();

            //Get list of sales invoice ids
            List<SaleInvoiceDetails> salesInvoices = new List<SaleInvoiceDetails>();
            // The SaleInvoices object is disposed after the lookups. The details are copied into a
            // local list first.
            using (SaleInvoices saleInvoices = new SaleInvoices())
            {
                List<int> bookingIdList = new List<int>
                {
                    request.BookingRef
                };
                // The booking reference is passed as the link id to find linked credit-note
                // invoices.
                List<int> invoiceIdList = saleInvoices.GetSalesInvoiceIdsByLinkIds(bookingIdList, false, (int)SaleInvoice.StatusInd.Credit_Note, false);
                foreach (var saleInvoice in saleInvoices.GetInvoiceListDetails(invoiceIdList))
                {
                    salesInvoices.Add(saleInvoice);
                }
            }

            foreach (var saleInvoice in salesInvoices)
            {
                // Credit notes already present are appended again on every call. The HashSet in
                // CancelTransferredCourseBooking handles the repeats.
                if (saleInvoice.StatusInd == SaleInvoice.StatusInd.Credit_Note && saleInvoice.AmountPaid != decimal.Zero)
                {
                    request.CreditNoteInvoices.Add(saleInvoice.ID);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Deletes every booking-member entry under a booking reference and returns, through the
        /// out parameter, the booking's site id taken from the procedure's output parameter.
        /// </summary>
        private void DeleteBookingMemberEntry(int bookingRef, bool returnUsage, string siteIdForLogging, string userIdForLogging, int pcIdForLogging, out string bookingSiteId)
        {
            // An out parameter must be assigned on every path, so it is set first and overwritten
            // after the call.
            bookingSiteId = null;
            ResetParameters();

            SetInputParameter("@bookingRef", SqlDbType.Int, bookingRef);
            SetInputParameter("@ReturnUsage", SqlDbType.Bit, returnUsage);
            SetInputParameter("@SiteIdForLogging", SqlDbType.NVarChar, siteIdForLogging);
            SetInputParameter("@UserIdForLogging", SqlDbType.NVarChar, userIdForLogging);
            SetInputParameter("@PcIdForLogging", SqlDbType.Int, pcIdForLogging);
            // An output parameter of NVarChar(15) receives the site id from the procedure.
            SqlParameter outputParam = SetOutputParameter("@BookingSiteId", SqlDbType.NVarChar, 15);
            int deleteReturnValue = 0;
            BaseDataObject.ReturnValue returnValue = ExecuteStoredProc("GCUSP_DeleteBookingMemberEntry", ref deleteReturnValue);
            // Convert.ToString turns a DBNull output into an empty string. That is why callers
            // test with string.IsNullOrEmpty.
            bookingSiteId = Convert.ToString(outputParam.Value);
            ResetParameters();
        }

        /// <summary>
        /// Variant of DeleteBookingMemberEntry that can limit the delete to given booking ids and
        /// invoice ids, pass a refund id, and flag a course transfer. Optional lists are sent only
        /// when non-empty.
        /// </summary>
        private void DeleteBookingMemberEntryWithBookingIds(int bookingRef, bool returnUsage, string siteIdForLogging, string userIdForLogging, int pcIdForLogging, out string bookingSiteId, string bookingIds = null,
            string salesInvoiceIds = null, int? refundId = null, bool courseTransfer = false)
        {
            bookingSiteId = null;
            ResetParameters();

            SetInputParameter("@bookingRef", SqlDbType.Int, bookingRef);
            SetInputParameter("@ReturnUsage", SqlDbType.Bit, returnUsage);
            SetInputParameter("@SiteIdForLogging", SqlDbType.NVarChar, siteIdForLogging);
            SetInputParameter("@UserIdForLogging", SqlDbType.NVarChar, userIdForLogging);
            SetInputParameter("@PcIdForLogging", SqlDbType.Int, pcIdForLogging);

            // Both id lists are comma-separated strings built by the callers. For example,
            // invoices 11 and 12 arrive as "11,12".
            if (!String.IsNullOrEmpty(bookingIds))
            {
                SetInputParameter("@BookingIds", SqlDbType.NVarChar, bookingIds);
            }
            
            if (!String.IsNullOrEmpty(salesInvoiceIds))
            {
                SetInputParameter("@InvoiceIds", SqlDbType.NVarChar, salesInvoiceIds);
            }

            // The refund id must be positive to be sent. A refund id of 0 is treated like null.
            if (refundId != null && refundId>0)
            {
                SetInputParameter("@RefundId", SqlDbType.Int, refundId);
            }

            // The course-transfer flag is always sent. It is false except when called from
            // CancelTransferredCourseBooking.
            SetInputParameter("@CourseTransfer", SqlDbType.Bit, courseTransfer);

            SqlParameter outputParam = SetOutputParameter("@BookingSiteId", SqlDbType.NVarChar, 15);

            int deleteReturnValue = 0;
            BaseDataObject.ReturnValue returnValue = ExecuteStoredProc("GCUSP_DeleteBookingMemberEntryWithBookingIds", ref deleteReturnValue);
            bookingSiteId = Convert.ToString(outputParam.Value);
            ResetParameters();
        }

        /// <summary>
        /// Returns ProductData when it has been set. Otherwise it builds a new Product on each
        /// call: with the default constructor when no server name was stored (parameterless
        /// constructor), or with the stored connection details when one was.
        /// </summary>
        internal Buisness.Product GetProductData(string ProductId)
        {
            if (ProductData == null)
            {
                // _serverName is set only by the second constructor. It decides which Product
                // constructor is used.
                if (this._serverName == null)
                {
                    return new Buisness.Product(ProductId);
                }
                else
                {
                    return new Buisness.Product(ProductId, this._dbName, this._serverName, this._userId, this._password, this._useTrustedSecurity, this._applicationName);
                }
            }
            else
            {
                return ProductData;
            }
        }

        /// <summary>
        /// Returns the booking ids ("ID" column) the procedure reports for the member within the
        /// swipe-check period.
        /// </summary>
        public List<int> GetMemberBookingIdsWithinSwipeCheckPeriod(int memberId)
        {

            //Reset internal class parameters
            ResetParameters();
            List<int> bookingIds = new List<int>();
            //Set input parameters
            SetInputParameter("@MemberId", SqlDbType.NVarChar, 15, memberId);

            //Get stored proccedure data reader

            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetMemberBookingsWithinSwipeCheckPeriod");
            while (dr.Read())
            {
                bookingIds.Add(Convert.ToInt32(dr[ID]));
            }
            dr.Close();

            //Return 
            return bookingIds;
        }

        /// <summary>
        /// Gets all the bookings for a member where the class is available at that entryPointsSite 
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="entryPointId">An EntryPointId for a site to be checked for bookings</param>
        /// <returns></returns>
        public List<int> GetMemberBookingIdsWithinSwipeCheckPeriodForEntryPointsSite(int memberId, string entryPointId)
        {
            ////Reset internal class parameters
            ResetParameters();
            List<int> bookingIds = new List<int>();

            // Entry-point variant. The member id is bound as Int here, and the entry point id
            // selects the site to check.
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@EntryPointId", SqlDbType.NVarChar, 15, entryPointId);

            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetMemberBookingsWithinSwipeCheckPeriodForEntryPointsSite");
            while (dr.Read())
            {
                bookingIds.Add(Convert.ToInt32(dr[ID]));
            }
            dr.Close();

            return bookingIds;
        }

        /// <summary>
        /// Gets Member's bookings with all the products and resources as well booked together with it
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="earliestStart"></param>
        /// <returns></returns>
        public List<MeldaRen.Core.Business.BookingProduct> GetMemberBookingsWithProducts(int memberId, DateTime earliestStart, int? BookingId = null)
        {
            //Reset internal class parameters
            ResetParameters();
            // Builds one BookingProduct per booking from a result set that repeats each booking
            // once per product row. Consecutive rows with the same activity and booking id are
            // merged into one entry, which collects its resource product groups and plain
            // products.
            List<MeldaRen.Core.Business.BookingProduct> bookingList = new List<MeldaRen.Core.Business.BookingProduct>();
            //Set input parameters
            SetInputParameter("@MemberId", SqlDbType.NVarChar, 15, memberId);

            // Dates outside the SQL datetime range are clamped to it. For example,
            // DateTime.MinValue is raised to SqlDateTime.MinValue, so the parameter can be bound
            // without an overflow.
            if (earliestStart < (DateTime)SqlDateTime.MinValue) { earliestStart = (DateTime)SqlDateTime.MinValue; }
            else if (earliestStart > (DateTime)SqlDateTime.MaxValue) { earliestStart = (DateTime)SqlDateTime.MaxValue; }

            SetInputParameter("@EarliestStartDateTime", SqlDbType.DateTime, earliestStart);
            SetInputParameter("@BookingId", SqlDbType.Int, BookingId);
            //Get stored proccedure data reader
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetMemberBookingsWithProducts");
            // Seed object whose activity id is the text "not valid". The first row compares
            // unequal unless its activity id is that same text, so the first row starts a new
            // booking.
            MeldaRen.Core.Business.BookingProduct bookingProduct = new MeldaRen.Core.Business.BookingProduct() { ActivityID = "not valid" };

            // Carries the last group id seen, across all rows, for the group-reuse test below.
            string previousProductGroupId = "not valid";

            while (dr.Read())
            {
                MeldaRen.Core.Business.BookingProduct currentBookingProduct;

                string thisActivitId = Convert.ToString(dr[ActivityID]);
                int thisBookingId = Convert.ToInt32(dr[ID]);

                // Merging only joins adjacent rows. For example, rows (A,1),(A,1),(B,2) give two
                // bookings, while (A,1),(B,2),(A,1) give three entries, because the third row no
                // longer matches its predecessor.
                bool sameActivityAndBookingIds = (bookingProduct.ActivityID == thisActivitId) && (bookingProduct.BookingId == thisBookingId);
                if (sameActivityAndBookingIds)
                {
                    // HACK: This is so that the second facility in a d&r booking
                    // is not skipped!!! Will need to check for double bookings as well.

                    currentBookingProduct = bookingProduct;
                }
                else
                {
                    // Booking-level fields are read only from the first row of each group. Later
                    // rows add only product data.
                    currentBookingProduct = new BookingProduct();
                    currentBookingProduct.ActivityID = thisActivitId;
                    currentBookingProduct.BookingId = thisBookingId;
                    currentBookingProduct.Comments = Convert.ToString(dr[Comments]);
                    currentBookingProduct.EndDateTime = Convert.ToDateTime(dr[EndDateTime]);
                    currentBookingProduct.MaxBookees = Convert.ToInt16(dr[MaxBookees]);
                    currentBookingProduct.MergedSlotCount = Convert.ToInt16(dr[MergedSlotCount]);
                    currentBookingProduct.MinBookes = Convert.ToInt16(dr[MinBookees]);
                    currentBookingProduct.PCID = Convert.ToInt32(dr[PCID]);
                    currentBookingProduct.StartDateTime = Convert.ToDateTime(dr[StartDateTime]);
                    currentBookingProduct.UserID = Convert.ToString(dr[UserID]);
                    currentBookingProduct.BookingDisplayName = Convert.ToString(dr[BookingDisplayName]);
                    currentBookingProduct.Description = Convert.ToString(dr[Description]);
                    currentBookingProduct.IsAttended = Convert.ToBoolean(dr[IsAttended]);
                    currentBookingProduct.SiteId = Convert.ToString(dr[SiteID]);
                    currentBookingProduct.SecondLanguageDescription = Convert.ToString(dr[SecondLanguageDescription]);
                    currentBookingProduct.SiteDescription = Convert.ToString(dr[SiteDescription]);
                    currentBookingProduct.SecondLanguageSiteDescription = Convert.ToString(dr[SecondLanguageSiteDescription]);
                    currentBookingProduct.WaitingListPosition = Convert.ToInt32(dr[WaitingListPosition]);
                    currentBookingProduct.IsPartyBooking = Convert.ToBoolean(dr[PartyInd]);
                }

                //get productGroupDetails and build up product details
                string productGroupId = Convert.ToString(dr[ResourceProductGroupID]);
                string productGroupDescription = Convert.ToString(dr[ResourceProductGroupDescription]);
                string productGroupSecondLangDescription = Convert.ToString(dr[ResourceProductGroupSecondLanguageDescription]);
                string resourceProductId = Convert.ToString(dr[ResourceProductID]);
                int resourceIndicator = 0;
                
                // A DBNull resource indicator stays 0, which maps to Retail below. Any non-zero
                // value maps to ResourceProduct.
                object indicator = dr[ResourceIndicator];
                
                if (indicator != null && indicator != DBNull.Value)
                {
                    resourceIndicator = Convert.ToInt32(dr[ResourceIndicator]);
                }

                // A row with a product group id adds a resource group and its product. A row
                // without one adds a plain product.
                if (!String.IsNullOrEmpty(productGroupId))
                {
                    if (currentBookingProduct.ResourceProductGroups == null)
                    {
                        currentBookingProduct.ResourceProductGroups = new List<ResourceProductGroup>();
                    }
                    ResourceProductGroup resourceProductGroup;

                    // same as HACK above?
                    if (sameActivityAndBookingIds && productGroupId == previousProductGroupId && currentBookingProduct.ResourceProductGroups.Count > 0)
                    {
                        // Consecutive rows for the same booking and group share the group object
                        // already in the list. For example, rows (G1,P1),(G1,P2) give one G1 group
                        // holding P1 and P2.
                        resourceProductGroup = currentBookingProduct.ResourceProductGroups.Last();
                    }
                    else
                    {
                        resourceProductGroup = new ResourceProductGroup
                        {
                            ID = productGroupId,
                            Description = productGroupDescription,
                            SecondLanguageDesciption = productGroupSecondLangDescription
                        };
                    }
                    // The reused group object is already in the list, so the check stops it from
                    // being added twice.
                    if (!currentBookingProduct.ResourceProductGroups.Contains(resourceProductGroup))
                        currentBookingProduct.ResourceProductGroups.Add(resourceProductGroup);
                    // Remembered so the next row can tell whether it continues the same group.
                    previousProductGroupId = productGroupId;

                    if (!String.IsNullOrEmpty(resourceProductId))
                    {
                        ProductName productNameDetails = new ProductName
                        {
                            ID = resourceProductId,
                            Description = Convert.ToString(dr[ResourceProductDescription]),
                            SecondLanguageDesciption = Convert.ToString(dr[ResourceProduct2ndLangDescription]),
                            ResourceIndicator = resourceIndicator == 0 ? ResourceTypeIndicator.Retail : ResourceTypeIndicator.ResourceProduct
                        };
                        // A product whose id equals its group's id is not added to the group's
                        // products, so a group's own row does not appear as one of its products.
                        if (resourceProductGroup.Products == null)
                        {
                            resourceProductGroup.Products = new List<ProductName>();
                        }
                        // HACK: as per HACK above
                        if (resourceProductGroup.ID != resourceProductId)
                            resourceProductGroup.Products.Add(productNameDetails);
                    }
                }else{
                    // add normal product
                    if (!String.IsNullOrEmpty(resourceProductId))
                    {
                        // The product list is created on first use, so bookings with no plain
                        // products keep Products null.
                        if (currentBookingProduct.Products == null)
                        {
                            currentBookingProduct.Products = new List<ProductName>();
                        }
                        ProductName productNameDetails = new ProductName
                        {
                            ID = resourceProductId,
                            Description = Convert.ToString(dr[ResourceProductDescription]),
                            SecondLanguageDesciption = Convert.ToString(dr[ResourceProduct2ndLangDescription]),
                            ResourceIndicator = resourceIndicator == 0 ? ResourceTypeIndicator.Retail : ResourceTypeIndicator.ResourceProduct
                        };
                        currentBookingProduct.Products.Add(productNameDetails);                        
                    }
                }

                //set Booking's product 
                if (!sameActivityAndBookingIds)
                {
                    // Only the first row of a booking adds it to the result. Later rows change the
                    // same object in place.
                    bookingList.Add(currentBookingProduct);
                }
                // The current booking becomes the comparison point for the next row.
                bookingProduct = currentBookingProduct;
                
            }
            dr.Close();

            return bookingList;
        }

        /// <summary>
        /// Gets a slot booking
        /// </summary>
        /// <param name="activityId"></param>
        /// <param name="resourceProductId"></param>
        /// <param name="startDateTime"></param>
        /// <returns></returns>
        public MeldaRen.Core.Transport.BookingDetails GetSlotBooking(string activityId, string resourceProductId, DateTime startDateTime, string siteId)
        {
            // Returns the slot booking for an activity, resource product, start time and site, or
            // null when none is found. Only the first row is mapped.
            MeldaRen.Core.Transport.BookingDetails bookingdetails = null;
            //Reset internal class parameters
            ResetParameters();
            //Set input parameters
            SetInputParameter("@ActivityID", SqlDbType.NVarChar, activityId);
            
            // The start time is clamped to the SQL datetime range, as in
            // GetMemberBookingsWithProducts.
            if (startDateTime < (DateTime)SqlDateTime.MinValue) { startDateTime = (DateTime)SqlDateTime.MinValue; }
            else if (startDateTime > (DateTime)SqlDateTime.MaxValue) { startDateTime = (DateTime)SqlDateTime.MaxValue; }

            SetInputParameter("@SelectedDateTime", SqlDbType.DateTime, startDateTime);
            
            SetInputParameter("@ResourceProductId", SqlDbType.NVarChar, resourceProductId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);
            //Get stored proccedure data reader
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetSlotBooking");
            // Only the first row is read. A null result means no booking occupies that slot.
            if (dr.Read())
            {
                bookingdetails = new Core.Transport.BookingDetails();
                bookingdetails.ActivityId = Convert.ToString(dr[ActivityID]);
                bookingdetails.Comments = Convert.ToString(dr[Comments]);
                bookingdetails.EndDateTime = Convert.ToDateTime(dr[EndDateTime]);
                bookingdetails.BookingId = Convert.ToInt32(dr[ID]);
                bookingdetails.MaxBookees = Convert.ToInt16(dr[MaxBookees]);
                bookingdetails.MergedSlotCount = Convert.ToInt16(dr[MergedSlotCount]);
                bookingdetails.MinBookes = Convert.ToInt16(dr[MinBookees]);
                bookingdetails.PCID = Convert.ToInt32(dr[PCID]);
                bookingdetails.StartDateTime = Convert.ToDateTime(dr[StartDateTime]);
                bookingdetails.UserID = Convert.ToString(dr[UserID]);
                bookingdetails.BookingDisplayName = Convert.ToString(dr[BookingDisplayName]);
                bookingdetails.Description = Convert.ToString(dr[Description]);
                bookingdetails.DataState = DataState.Loaded;
            }
            dr.Close();

            return bookingdetails;
        }

        /// <summary>
        /// Returns the products attached to an activity's booking at a start time. Each is built
        /// through GetProductData, with its Quantity taken from the row.
        /// </summary>
        public List<MeldaRen.Core.Buisness.Product> GetBookingProducts(string activityId, DateTime startDateTime)
        {
            ResetParameters();
            SetInputParameter("@ActivityId", SqlDbType.NVarChar, 15, activityId);
            SetInputParameter("@StartDateTime", SqlDbType.DateTime, startDateTime);
            
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingProducts");
            List<MeldaRen.Core.Buisness.Product> products = new List<MeldaRen.Core.Buisness.Product>();
            
            while (dr.Read())
            {
                // Each row gets its own Product object unless ProductData is set, in which case
                // every row returns and changes that same cached object.
                MeldaRen.Core.Buisness.Product p = GetProductData(Convert.ToString(dr[ResourceProductID]));
                p.Quantity = Convert.ToInt32(dr["Quantity"]);
                products.Add(p);
            }
            dr.Close();
            return products;
        }

        /// <summary>
        /// Variant that builds each product from preloaded details and restrictions when both match
        /// the row's product id, falling back to GetProductData otherwise. Quantity is not read
        /// from the row in this overload.
        /// </summary>
        public List<MeldaRen.Core.Buisness.Product> GetBookingProducts(string activityId, DateTime startDateTime, List<ProductDetails> detailsList, List<ProductRestrictions> restrictionsList)
        {
            ResetParameters();
            SetInputParameter("@ActivityId", SqlDbType.NVarChar, 15, activityId);
            SetInputParameter("@StartDateTime", SqlDbType.DateTime, startDateTime);
            
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingProducts");
            List<MeldaRen.Core.Buisness.Product> products = new List<MeldaRen.Core.Buisness.Product>();
            
            while (dr.Read())
            {
                // Matching lowercases both sides, so "ABC" and "abc" match. FirstOrDefault keeps
                // the first match when the list holds duplicates.
                MeldaRen.Core.Transport.ProductDetails productDetail = detailsList.Where(x => x.ID.ToLower() == Convert.ToString(dr[ResourceProductID]).ToLower()).FirstOrDefault();
                MeldaRen.Core.Buisness.ProductRestrictions restriction = restrictionsList.Where(x => x.ProductID.ToLower() == Convert.ToString(dr[ResourceProductID]).ToLower()).FirstOrDefault();
                MeldaRen.Core.Buisness.Product p;
                // Both the detail and the restriction must be found with non-empty ids. If either
                // is missing, the database-backed GetProductData path is used.
                if (productDetail != null && !string.IsNullOrEmpty(productDetail.ID) && restriction != null && !string.IsNullOrEmpty(restriction.ProductID))
                {
                    p = new MeldaRen.Core.Buisness.Product(productDetail, 1, restriction);
                }
                else
                {
                    p = GetProductData(Convert.ToString(dr[ResourceProductID]));
                }
                
                products.Add(p);
            }
            dr.Close();
            return products;
        }

        #region Booking scanning functionality

        ///<summary>
        ///Retrieve the details of one or more bookings for the specified resources and time range                 
        ///</summary>
        public List<MeldaRen.Core.Transport.ResultObjects.Booking>  GetBookingsForResourcesAndDates(string[] resourceIds, string[] resourceGroupIds, DateTime fromDate, DateTime toDate)
        {
            // Returns bookings on the given resources and resource groups between two date-times,
            // with the resource products each one uses. Consecutive rows with the same booking id
            // are merged into one Booking. BookingId is not set on these results.
            List<MeldaRen.Core.Transport.ResultObjects.Booking> bookings = new List<MeldaRen.Core.Transport.ResultObjects.Booking>();
            ResetParameters();
            // The id arrays are joined with commas into NVarChar(4000) values. For example,
            // {"R1","R2"} becomes "R1,R2".
            SetInputParameter("@ResourceIds", SqlDbType.NVarChar, 4000, String.Join(",", resourceIds));
            SetInputParameter("@ResourceGroupIds", SqlDbType.NVarChar, 4000, String.Join(",", resourceGroupIds));
            SetInputParameter("@FromDateTime", SqlDbType.DateTime, fromDate);
            SetInputParameter("@ToDateTime", SqlDbType.DateTime, toDate);

            using (SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingsForResourcesAndDates"))
            {
                // Tracks the booking id of the last Booking created. That id is not stored on the
                // Booking itself here.
                int bookingIdForPrevious = 0;
                MeldaRen.Core.Transport.ResultObjects.Booking bookingForPrevious = null;

                while (dr.Read())
                {
                    int bookingId = Convert.ToInt32(dr[ID]);
                    MeldaRen.Core.Transport.ResultObjects.Product product = new MeldaRen.Core.Transport.ResultObjects.Product()
                    {
                        ID = Convert.ToString(dr[ResourceProductID])
                    };

                    //If booking id is not same as previous booking id or no booking found
                    if (bookingForPrevious == null || bookingId != bookingIdForPrevious)
                    {
                        // Only start and end times and the first product are set when a new
                        // booking id appears.
                        MeldaRen.Core.Transport.ResultObjects.Booking booking = new MeldaRen.Core.Transport.ResultObjects.Booking
                        {
                            EndTime = Convert.ToDateTime(dr[EndDateTime]),
                            StartTime = Convert.ToDateTime(dr[StartDateTime]),
                            ResourceProductsBooked = new MeldaRen.Core.Transport.ResultObjects.Product[] { product }
                        };

                        bookings.Add(booking);
                        bookingForPrevious = booking;
                        bookingIdForPrevious = bookingId;
                    }
                    else
                    {
                        //If booking id is same as previous booking id, then add product to the booking
                        List<MeldaRen.Core.Transport.ResultObjects.Product> productList = new List<MeldaRen.Core.Transport.ResultObjects.Product>(bookingForPrevious.ResourceProductsBooked);
                        // Arrays cannot grow, so each extra product copies the array into a list,
                        // appends, and writes a new array back. A booking over three rows ends
                        // with three products.
                        productList.Add(product);
                        bookingForPrevious.ResourceProductsBooked = productList.ToArray();
                    }
                }
            }
            return bookings;
        }

        ///<summary>
        ///Retrieve the details of one or more bookings for the specified resources and time range                 
        ///</summary>
        public IList<MeldaRen.Core.Transport.ResultObjects.Booking> GetBookingsForResourcesAndDatesFullDetail(string[] resourceIds, string[] resourceGroupIds, DateTime fromDate, DateTime toDate)
        {
            // Full-detail version of GetBookingsForResourcesAndDates. It sets BookingId, bookee
            // name, activity, descriptions, capacity, bookee and waiting-list counts, and product
            // descriptions. Merging compares against the BookingId stored on the previous Booking.
            List<MeldaRen.Core.Transport.ResultObjects.Booking> bookings = new List<MeldaRen.Core.Transport.ResultObjects.Booking>();
            ResetParameters();
            SetInputParameter("@ResourceIds", SqlDbType.NVarChar, 4000, String.Join(",", resourceIds));
            SetInputParameter("@ResourceGroupIds", SqlDbType.NVarChar, 4000, String.Join(",", resourceGroupIds));
            SetInputParameter("@FromDateTime", SqlDbType.DateTime, fromDate);
            SetInputParameter("@ToDateTime", SqlDbType.DateTime, toDate);

            using (SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingsForResourcesAndDatesFullDetail"))
            {
                MeldaRen.Core.Transport.ResultObjects.Booking bookingForPrevious = null;

                while (dr.Read())
                {
                    MeldaRen.Core.Transport.ResultObjects.Product product = new MeldaRen.Core.Transport.ResultObjects.Product()
                    {
                        ID = Convert.ToString(dr[ResourceProductID]),
                        Description = Convert.ToString(dr[ResourceProductDescription]),
                        SecondLanguageDescription = Convert.ToString(dr[ResourceProduct2ndLangDescription])
                    };

                    int bookingId = Convert.ToInt32(dr[ID]);

                    //If booking id is not same as previous booking id or no booking found
                    if (bookingForPrevious == null || bookingId != bookingForPrevious.BookingId)
                    {
                        // Row fields such as NumBookees and WaitingListSize are read only from the
                        // first row of each booking.
                        MeldaRen.Core.Transport.ResultObjects.Booking booking = new MeldaRen.Core.Transport.ResultObjects.Booking
                        {
                            BookingId = bookingId,
                            BookeeName = Convert.ToString(dr[BookingDisplayName]),
                            ActivityId = Convert.ToString(dr[ActivityID]),
                            Description = Convert.ToString(dr[Description]),
                            SecondLanguageDescription = Convert.ToString(dr[SecondLanguageDescription]),
                            EndTime = Convert.ToDateTime(dr[EndDateTime]),
                            StartTime = Convert.ToDateTime(dr[StartDateTime]),
                            MaximumBookees = Convert.ToInt32(dr[MaxBookees]),
                            NumberOfBookees = Convert.ToInt32(dr["NumBookees"]),
                            WaitingListSize = Convert.ToInt32(dr["WaitingListSize"]),
                            ResourceProductsBooked = new MeldaRen.Core.Transport.ResultObjects.Product[] { product }
                        };

                        bookings.Add(booking);
                        bookingForPrevious = booking;
                    }
                    else
                    {
                        //If booking id is same as previous booking id, then add product to the booking
                        List<MeldaRen.Core.Transport.ResultObjects.Product> productList = new List<MeldaRen.Core.Transport.ResultObjects.Product>(bookingForPrevious.ResourceProductsBooked);
                        productList.Add(product);
                        bookingForPrevious.ResourceProductsBooked = productList.ToArray();
                    }
                }
            }
            return bookings;
        }

        ///<summary>
        ///Retrieve the details of members for the specified booking                   
        ///</summary>
        public List<BookedMember> GetBookedMembers(int bookingId)
        {
            // Lists everyone on a booking, including waiting-list entries. Members and non-members
            // are told apart by ID: for a positive ID the member names are kept, otherwise the
            // non-member names and price level replace them.
            List<BookedMember> bookedMembers = new List<BookedMember>();
            ResetParameters();
            SetInputParameter("@BookingId", SqlDbType.NVarChar, 15, bookingId);

            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingsMembers");
            while (dr.Read())
            {
                BookedMember bookedMember = new BookedMember
                {
                    ID = Convert.ToInt32(dr[ID]),
                    FirstNames = Convert.ToString(dr["FirstNames"]),
                    LastName = Convert.ToString(dr["LastName"]),
                    IsOnWaitingList = Convert.ToInt32(dr[WaitingListInd]) == 1,
                    SalesStatusInd = (dr["SaleStatusInd"] == DBNull.Value ? (int?)null : Convert.ToInt32(dr["SaleStatusInd"])),
                    SalesInvoiceId = (dr["salesinvoiceid"] == DBNull.Value ? (int?)null : Convert.ToInt32(dr["salesinvoiceid"])),
                    BookingId = Convert.ToInt32(dr[BookingID]),
                    BookingRef = Convert.ToInt32(dr[BookingRef])                    
                };

                //If member id is zero then it is a nonmember
                if (bookedMember.ID > 0)            
                {
                    // A real member has no non-member price level, so it is set to empty rather
                    // than left null.
                    bookedMember.NonMemberPriceLevelId = string.Empty;
                }                
                else                                
                {
                    // For non-members the member-name columns are overwritten with the non-member
                    // columns read from the same row.
                    bookedMember.NonMemberPriceLevelId = Convert.ToString(dr["NonMemberPriceLevelID"]);
                    bookedMember.FirstNames = Convert.ToString(dr["NonMemberFirstNames"]);
                    bookedMember.LastName = Convert.ToString(dr["NonMemberLastName"]);
                }

                bookedMembers.Add(bookedMember);
            }

            dr.Close();

            return bookedMembers;
        }

        ///<summary>
        ///Get BookedMembers by provided booking reference low level method                      
        ///</summary>
        ///<param name="bookingRef"></param>
        ///<returns>List of booked members</returns>
        public List<BookedMember> GetBookedMembersByBookingRef(int bookingRef)
        {
            // Lighter variant keyed by booking reference. It maps only ID, names and the
            // waiting-list flag, with no non-member substitution.
            List<BookedMember> bookedMembers = new List<BookedMember>();
            ResetParameters();
            SetInputParameter("@BookingRef", SqlDbType.NVarChar, 15, bookingRef);

            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingsMembersByBookiingRef");

            while(dr.Read())
            {
                BookedMember bookedMember = new BookedMember
                {
                    ID = Convert.ToInt32(dr[ID]),
                    FirstNames = Convert.ToString(dr["FirstNames"]),
                    LastName = Convert.ToString(dr["LastName"]),
                    IsOnWaitingList = Convert.ToInt32(dr[WaitingListInd]) == 1
                };

                bookedMembers.Add(bookedMember);
            }
            dr.Close();

            return bookedMembers;
        }
        #endregion

        
        public IList<BookingWithInvoiceDetails> GetMemberBookingsWithInvoiceDetail(int memberId, DateTime from, DateTime to, bool webBookableOnly, bool returnPartyBookings)
        {
            // Reset internal class parameters
            ResetParameters();
            
            // Set input parameters
            SetInputParameter("@MemberId", SqlDbType.NVarChar, 15, memberId);
            SetInputParameter("@From", SqlDbType.DateTime, from);
            SetInputParameter("@To", SqlDbType.DateTime, to);
            SetInputParameter("@WebBookableOnly", SqlDbType.Bit, webBookableOnly);
            // A literal 3 takes the place of the time-range enum here. The explicit dates
            // accompany it.
            SetInputParameter("@futureOnly", SqlDbType.Int, 3);
            SetInputParameter("@ReturnPartyBookings", SqlDbType.Bit, returnPartyBookings);

            // Get stored proccedure data reader
           SqlDataReader dr = ExecuteStoredProc("GCUSP_GetMemberBookings");
           return ConvertToBookingWithInvoiceDetailsList(dr, memberId);
        }

        ///<summary>
        ///Retrieve member basket items by date
        ///Low level method                  
        ///<param name="StartDateTime"></param>
        ///<param name="EndDateTime"></param>
        ///<param name="Name"></param>
        ///<param name="ContactInfo"></param>
        ///<param name="BookingDate"></param>
        ///<param name="BookingReference"></param>
        ///<returns>List<MemberBasketItems></returns>
        ///</summary>
        public List<MemberBasketItems> GetMyBookingsWithInvoiceDetail(int memberId, DateTime startDateTime, DateTime endDateTime, string name, string contactInfo, DateTime? bookingDate, int bookingReference, string siteId)
        {
            // Returns the member's bookings and basket lines for a date window, filtered by name,
            // contact info, optional booking date, reference and site. The rows come from the
            // first table of the returned DataSet.
            List<MemberBasketItems> bookings = new List<MemberBasketItems>();
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@StartDateTime", SqlDbType.DateTime, startDateTime);
            SetInputParameter("@EndDateTime", SqlDbType.DateTime, endDateTime);
            SetInputParameter("@Name", SqlDbType.NVarChar, 60, name);
            SetInputParameter("@ContactInfo", SqlDbType.NVarChar, 50, contactInfo);
            SetInputParameter("@BookingDate", SqlDbType.DateTime, bookingDate);
            SetInputParameter("@BookingReference", SqlDbType.Int, bookingReference);
            SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, siteId);
            // ExecuteDataSet loads all rows into memory, so no reader has to be closed afterwards.
            DataSet memberBookingObj = ExecuteDataSet("GCUSP_GetMyBookingsByDate");

            MemberBasketItems memberBooking = null;
            // Only Tables[0] is read. Any further tables in the set are ignored.
            foreach (DataRow dr in memberBookingObj.Tables[0].Rows)
            {
                // Nullable columns get explicit defaults: TypeInd 0, StartDateTime
                // DateTime.MinValue, BookingId 0, Total 0, ActivityType Unspecified and
                // InvoiceStatus Not_Set. MaxBookees, TicketLayout, TicketPrintedCount and
                // PaymentTypeInd are checked with Columns.Contains first, so the procedure may
                // omit them. Enum.Parse accepts either a name or a number string.
                memberBooking = new MemberBasketItems
                {
                    SalesInvoiceId = Convert.ToInt32(dr[SalesInvoiceId]),
                    ProductDescription = dr["ProductDesc"].ToString(),
                    TypeInd = dr["TypeInd"] == DBNull.Value ? Convert.ToByte(0) : Convert.ToByte(dr["TypeInd"]),
                    StartDateTime = dr[StartDateTime] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr[StartDateTime].ToString()),
                    ActivityDescription = dr["ActivityDescription"].ToString(),
                    BookingId = dr["bookingId"] == DBNull.Value ? 0 : Convert.ToInt32(dr["bookingId"]),
                    ActType = dr[ActivityType] == DBNull.Value ? Constants.Activity.ActivityType.Unspecified : (Constants.Activity.ActivityType)Enum.Parse(typeof(Constants.Activity.ActivityType), dr[ActivityType].ToString()),
                    LinkID = dr["LinkID"] == DBNull.Value ? (int?)null : Convert.ToInt32(dr["LinkID"]),
                    SiteDescription = dr[SiteDescription].ToString(),
                    BookinRef = dr[BookingRef].ToString(),
                    ActivityId = dr[ActivityID].ToString(),
                    Duration = Convert.ToInt32(dr[Duration]),
                    Total = dr["Total"] == DBNull.Value ? 0.0M : Convert.ToDecimal(dr["Total"]),
                    BasketCount = Convert.ToInt32(dr["BasketCount"]),
                    WaitingListInd = Convert.ToInt16(dr[WaitingListInd]),
                    BookingDisplayName = dr[BookingDisplayName].ToString(),
                    ContactInfo = dr["Info"].ToString(),
                    SeatsAvailable = Convert.ToBoolean(dr["SeatsAvailable"]),
                    MaxBookees = !dr.Table.Columns.Contains(MaxBookees) || dr[MaxBookees] == DBNull.Value ? (int?)null : Convert.ToInt32(dr[MaxBookees].ToString()),
                    TicketLayout = !dr.Table.Columns.Contains("TicketLayout") || dr["TicketLayout"] == DBNull.Value ? string.Empty : dr["TicketLayout"].ToString(),
                    TicketPrintedCount = !dr.Table.Columns.Contains("TicketPrintedCount") || dr["TicketPrintedCount"] == DBNull.Value ? 0 : Convert.ToInt32(dr["TicketPrintedCount"].ToString()),
                    PaymentTypeInd = !dr.Table.Columns.Contains("PaymentTypeInd") || dr["PaymentTypeInd"] == DBNull.Value ? 1 : Convert.ToInt32(dr["PaymentTypeInd"].ToString()), //Added a defaults
                    UsedSubRef = dr["Usedsubref"].ToString(),
                    InvoiceStatus = dr["StatusInd"] == DBNull.Value ? SaleInvoice.StatusInd.Not_Set : (SaleInvoice.StatusInd)Enum.Parse(typeof(SaleInvoice.StatusInd), dr["StatusInd"].ToString())
                };
                bookings.Add(memberBooking);
            }
            return bookings;
        }

        /// <summary>
        /// Maps the data reader rows onto bookings with invoice details
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private List<BookingWithInvoiceDetails> ConvertToBookingWithInvoiceDetailsList(SqlDataReader dr, int memberId = 0)
        {
            // Maps member-booking rows onto BookingWithInvoiceDetails. When memberId is non-zero,
            // it then fills PartyDetails for every party booking. The reader is closed before
            // those lookups, which run further commands through this object.
            List<BookingWithInvoiceDetails> bookingList = new List<BookingWithInvoiceDetails>();
            
            while (dr.Read())
            {
                // Every row carries the member id it was requested for. That same id drives the
                // party lookups afterwards.
                BookingWithInvoiceDetails bookingdetails = new BookingWithInvoiceDetails { MemberId = memberId };

                bookingdetails.ActivityId = Convert.ToString(dr[ActivityID]);
                bookingdetails.Comments = Convert.ToString(dr[Comments]);
                bookingdetails.EndDateTime = Convert.ToDateTime(dr[EndDateTime]);
                bookingdetails.BookingId = Convert.ToInt32(dr[ID]);
                bookingdetails.MaxBookees = Convert.ToInt16(dr[MaxBookees]);
                bookingdetails.MergedSlotCount = Convert.ToInt16(dr[MergedSlotCount]);
                bookingdetails.MinBookes = Convert.ToInt16(dr[MinBookees]);
                bookingdetails.PCID = Convert.ToInt32(dr[PCID]);
                bookingdetails.StartDateTime = Convert.ToDateTime(dr[StartDateTime]);
                bookingdetails.UserID = Convert.ToString(dr[UserID]);
                bookingdetails.BookingDisplayName = Convert.ToString(dr[BookingDisplayName]);
                bookingdetails.Description = Convert.ToString(dr[Description]);
                bookingdetails.IsAttended = Convert.ToBoolean(dr[IsAttended]);
                bookingdetails.SiteID = Convert.ToString(dr[SiteID]);
                bookingdetails.SecondLanguageDescription = Convert.ToString(dr[SecondLanguageDescription]);
                bookingdetails.SiteDescription = Convert.ToString(dr[SiteDescription]);
                bookingdetails.SecondLanguageSiteDescription = Convert.ToString(dr[SecondLanguageSiteDescription]);
                bookingdetails.WaitingListPosition = Convert.ToInt32(dr[WaitingListPosition]);
                bookingdetails.PartySize = Convert.ToInt32(dr["PartySize"]);
                bookingdetails.SubTypeDescription = Convert.ToString(dr[SubTypeDescription]);
                bookingdetails.SubTypeID = Convert.ToString(dr[SubTypeID]);
                bookingdetails.SalesInvoiceId = Convert.ToInt32(dr[SalesInvoiceId]);

                // The receipt id is set only when present. Otherwise the property keeps its
                // default.
                if (!(dr[SalesReceiptId] == DBNull.Value))
                    bookingdetails.SalesReceiptId = Convert.ToInt32(dr[SalesReceiptId]);

                int? invoiceStatusId = null;
                if(!(dr[SaleStatusInd] == DBNull.Value)) 
                    invoiceStatusId = Convert.ToInt32(dr[SaleStatusInd]);

                decimal? total = null;
                if (!(dr["Total"] == DBNull.Value))
                {
                    bookingdetails.SalesInvoiceTotal = Convert.ToDecimal(dr["Total"]);
                    total = bookingdetails.SalesInvoiceTotal;
                }
                
                //Booking invoice status set
                bookingdetails.SalesInvoiceStatus = new SalesInvoiceStatusHelper(bookingdetails.SalesInvoiceId,
                    invoiceStatusId, Convert.ToInt32(dr[UsedSubRef]), total, bookingdetails.WaitingListPosition).SalesInvoiceStatus;

                // The invoice status comes from SalesInvoiceStatusHelper, built from the invoice
                // id, the nullable status, the used-sub reference, the nullable total and the
                // waiting-list position.
                bookingdetails.BookingRef = Convert.ToInt32(dr[BookingRef]);
                object aType = dr[ActivityType];
                if (aType != null && aType != DBNull.Value)
                {
                    // The numeric column is cast straight to the enum, so an unknown number
                    // becomes an undefined enum value rather than an error.
                    bookingdetails.ActivityType = (Constants.Activity.ActivityType)Convert.ToInt32(dr[ActivityType]);
                }
                else
                {
                    // A null activity type defaults to Activities.
                    bookingdetails.ActivityType = Constants.Activity.ActivityType.Activities;
                }

                object wCount = dr[WaitingListCount];
                if (wCount != null && wCount != DBNull.Value)
                {
                    bookingdetails.WaitingListCount = Convert.ToInt32(dr[WaitingListCount]);
                }
                else
                {
                    bookingdetails.WaitingListCount = 0;
                }

                object bCount = dr[BookedMemberCount];
                if (bCount != null && bCount != DBNull.Value)
                {
                    bookingdetails.BookeesCount = Convert.ToInt32(dr[BookedMemberCount]);
                }
                else
                {
                    bookingdetails.BookeesCount = 0;
                }
                bookingdetails.IsPartyBooking = Convert.ToBoolean(dr["IsPartyBooking"]);
                bookingList.Add(bookingdetails);
            }

            // The reader must be closed before GetPartyDetails runs its own command on this
            // object.
            dr.Close();


            foreach (BookingWithInvoiceDetails bookingdetails in bookingList)
            {
                // With memberId 0 (the helper's default), no party lookups run. Non-party bookings
                // are also skipped.
                if (memberId != 0 && bookingdetails.IsPartyBooking)
                {
                    bookingdetails.PartyDetails = GetPartyDetails(memberId, Convert.ToInt32(bookingdetails.BookingId), bookingdetails.SiteID);
                }
            }
            return bookingList;
        }

        #region Party Booking by booking id

        /// <summary>
        /// Low Level Method to get party details by booking id
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="bookingId"></param>
        /// <returns>List containing party details</returns>
        internal List<AdditionalPartyDetails> GetPartyDetails(int memberId, int bookingId, string siteId)
        {
            // Returns the price-level lines of a party booking for a member and site, converted
            // from the procedure's DataTable.
            ResetParameters();
            SetInputParameter("@memberId", SqlDbType.Int, memberId);
            SetInputParameter("@bookingId", SqlDbType.Int, bookingId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);
            DataTable table = ExecuteDataTable("GCUSP_GetPartyBookingDetails", CommandType.StoredProcedure);
            return ConvertToAdditionalPartyDetails(table);
        }

        //Converting dataTable to additionalPartyDetails
        private List<AdditionalPartyDetails> ConvertToAdditionalPartyDetails(DataTable table)
        {
            // One AdditionalPartyDetails per row. An empty table gives an empty list.
            List<AdditionalPartyDetails> partyDetails = new List<AdditionalPartyDetails>();
            AdditionalPartyDetails tempPartyDetail = null;
            foreach (DataRow itemRow in table.Rows)
            {
                tempPartyDetail = new AdditionalPartyDetails()
                {
                    Description = Convert.ToString(itemRow[Description]),
                    PriceLevelID = Convert.ToString(itemRow["PriceLevelID"]),
                    PriceLevelCost = Convert.ToDecimal(itemRow["PriceLevelCost"]),
                    Quantity = Convert.ToInt32(itemRow["Quantity"]),
                    KeyBookeeInd = Convert.ToBoolean(itemRow["KeyBookeeInd"])
                };
                partyDetails.Add(tempPartyDetail);
            }
            return partyDetails;
        }
        #endregion

        //Service to update the Unverified date time and Unverified user id when movie ticket is sent for printing.
        ///<summary>
        ///Booking Service to update unverified date time and user id.                    
        ///</summary>
        ///<param name="salesInvoiceId"></param>                
        public bool UpdateUnverifiedDateTime(int salesInvoiceId)
        {
            // Stamps the unverified date and user for a sales invoice. It returns false, after
            // logging, if the procedure throws.
            try
            {
                //Reset internal class parameters
                ResetParameters();

                //Set Input Parameters    
                SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);

                ExecuteNonQuery("GCUSP_UpdateUnverifiedDateTime");

                return true;
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in UpdateUnverifiedDateTime", ex);
                return false;
            }
        }

        //Save the booking restriction values to the database
        public bool SaveBookingRestrictions(BookingRestrictionsModel model)
        {
            try
            {
                // Saves the app's booking restrictions as configuration properties in two areas:
                // "BookingRestrictions" for the global values and "ActivityRestrictions" for
                // per-activity limits. Either area is created on first save. Activity limits are
                // replaced wholesale. Any exception is logged and returns false.
                ApplicationConfigurations appConfig = new ApplicationConfigurations();
                List<AppConfiguration> config = appConfig.GetAppConfigurationsByCategoryAndApplicationId("BookingRestrictions", model.AppId);
                int baseArea = 0, actArea = 0;

                if (config != null)
                {
                    // The first configuration with each name supplies the area id. A missing name
                    // leaves 0, which triggers creation below.
                    if (config.Exists(c => c.Name == "BookingRestrictions")) baseArea = config.Where(c => c.Name == "BookingRestrictions").First().AreaId;
                    if (config.Exists(c => c.Name == "ActivityRestrictions")) actArea = config.Where(c => c.Name == "ActivityRestrictions").First().AreaId;
                }

                // does base config already exist?
                if (baseArea == 0)
                {
                    // The new area is created under the "BookingRestrictions" category, so
                    // GetBookingRestrictions finds it by the same category lookup.
                    baseArea = appConfig.InsertNewAppConfiguration(model.AppId, "BookingRestrictions", 0, "BookingRestrictions");
                }

                if (actArea == 0)
                {
                    actArea = appConfig.InsertNewAppConfiguration(model.AppId, "ActivityRestrictions", 0, "BookingRestrictions");
                }

                AppConfigurationProperties configProp = new AppConfigurationProperties();

                // save the global restrictions
                configProp.UpdateAppConfigurationProperties(baseArea, "", "GlobalBookingsToday", model.GlobalBookingsToday.ToString(), 1, true);
                // The two global values are written as strings with order 1.
                configProp.UpdateAppConfigurationProperties(baseArea, "", "GlobalDailyBookings", model.GlobalDailyBookings.ToString(), 1, true);

                // delete all the current activity restrictions
                configProp.DeleteAppConfigurationPropertiesForArea(actArea);

                // iterate over the activity restrictions in the model
                int actOrder = 1;
                // All previous activity rows were deleted just above, so the saved set always
                // equals model.Restrictions. Orders run from 1, so three activities get orders 1,
                // 2 and 3.
                foreach(BookingRestrictionsActivityModel activity in model.Restrictions)
                {
                    // add it back in
                    configProp.UpdateAppConfigurationProperties(actArea, "", activity.Id, activity.DailyBookings.ToString(), actOrder++, true);
                }

                return true;
            }
            catch(Exception ex)
            {
                AppException.LogError("Error in SaveBookingRestrictions", ex);
                return false;
            }
        }

        public BookingRestrictionsModel GetBookingRestrictions(string appId)
        {
            try
            {
                // Reads the restrictions written by SaveBookingRestrictions back into a model.
                // Missing areas or keys leave the model's defaults. Any exception returns null
                // after logging.
                ApplicationConfigurations appConfig = new ApplicationConfigurations();
                List<AppConfiguration> config = appConfig.GetAppConfigurationsByCategoryAndApplicationId("BookingRestrictions", appId);
                int baseArea = 0, actArea = 0;

                if (config != null)
                {
                    if (config.Exists(c => c.Name == "BookingRestrictions")) baseArea = config.Where(c => c.Name == "BookingRestrictions").First().AreaId;
                    if (config.Exists(c => c.Name == "ActivityRestrictions")) actArea = config.Where(c => c.Name == "ActivityRestrictions").First().AreaId;
                }

                AppConfigurationProperties configProp = new AppConfigurationProperties();

                // start creating the model and add the global settings as needed
                BookingRestrictionsModel model = new BookingRestrictionsModel();

                // An area id of 0 means that area was never saved, so its values are skipped.
                if(baseArea > 0)
                {
                    // get the base area config properties and load the global values
                    List<AppConfigurationProperty> props = configProp.GetAppConfigurationPropertyByArea(baseArea, true);
                    
                    if (props.Exists(p => p.PropertyKey == "GlobalDailyBookings"))
                        model.GlobalDailyBookings = Convert.ToInt32(props.Where(p => p.PropertyKey == "GlobalDailyBookings").First().PropertyValue);

                    if (props.Exists(p => p.PropertyKey == "GlobalBookingsToday"))
                        model.GlobalBookingsToday = Convert.ToInt32(props.Where(p => p.PropertyKey == "GlobalBookingsToday").First().PropertyValue);
                }

                if(actArea > 0)
                {
                    // get the activity config section
                    Activities activities = new Activities();
                    List<AppConfigurationProperty> props = configProp.GetAppConfigurationPropertyByArea(actArea, true);
                    // Every property in the activity area becomes one restriction. Its key is the
                    // activity id, its value is parsed with Convert.ToInt32, and the description
                    // is looked up per activity.
                    model.Restrictions = props.Select(p => new BookingRestrictionsActivityModel
                        {
                            Id = p.PropertyKey,
                            DailyBookings = Convert.ToInt32(p.PropertyValue),
                            Description = activities.GetActivityResultsById(p.PropertyKey).Description
                        }).ToList();
                }

                return model;
            }
            catch (Exception ex)
            {
                // A non-numeric property value or a failed activity lookup ends up here and
                // returns null, not a partial model.
                AppException.LogError("Error in GetBookingRestrictions", ex);
                return null;
            }
        }

        /// <summary>
        /// Gets Member's bookings with all the resources as well booked together with it. Gets booking sales details as well
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="earliestStart"></param>
        /// <returns></returns>
        public List<BookingProductWithSalesDetails> GetMemberBookingsWithProductsWithSaleDetail(int memberId, DateTime earliestStart, int? BookingId = null)
        {
            //Reset internal class parameters
            ResetParameters();
            // Same grouping as GetMemberBookingsWithProducts, using a different procedure and a
            // result type that also carries invoice id, booking reference, receipt id, invoice
            // total and computed invoice status. Consecutive rows with the same activity and
            // booking id merge into one entry.
            List<BookingProductWithSalesDetails> bookingList = new List<BookingProductWithSalesDetails>();
            //Set input parameters
            SetInputParameter("@MemberId", SqlDbType.NVarChar, 15, memberId);

            if (earliestStart < (DateTime)SqlDateTime.MinValue) { earliestStart = (DateTime)SqlDateTime.MinValue; }
            else if (earliestStart > (DateTime)SqlDateTime.MaxValue) { earliestStart = (DateTime)SqlDateTime.MaxValue; }

            SetInputParameter("@EarliestStartDateTime", SqlDbType.DateTime, earliestStart);
            SetInputParameter("@BookingId", SqlDbType.Int, BookingId);
            //Get stored proccedure data reader
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetMemberBookingsWithProductsAndSalesDetails");
            // Seeded with the "not valid" activity id so the first row starts a new booking, as in
            // GetMemberBookingsWithProducts.
            BookingProductWithSalesDetails bookingProduct = new BookingProductWithSalesDetails() { ActivityID = "not valid" };

            string previousProductGroupId = "not valid";

            while (dr.Read())
            {
                BookingProductWithSalesDetails currentBookingProduct;

                string thisActivitId = Convert.ToString(dr[ActivityID]);
                int thisBookingId = Convert.ToInt32(dr[ID]);

                // Rows merge only when they are adjacent, so non-consecutive rows for one booking
                // give separate entries.
                bool sameActivityAndBookingIds = (bookingProduct.ActivityID == thisActivitId) && (bookingProduct.BookingId == thisBookingId);
                if (sameActivityAndBookingIds)
                {
                    // HACK: This is so that the second facility in a d&r booking
                    // is not skipped!!! Will need to check for double bookings as well.

                    currentBookingProduct = bookingProduct;
                }
                else
                {
                    currentBookingProduct = new BookingProductWithSalesDetails();
                    currentBookingProduct.ActivityID = thisActivitId;
                    currentBookingProduct.BookingId = thisBookingId;
                    currentBookingProduct.Comments = Convert.ToString(dr[Comments]);
                    currentBookingProduct.EndDateTime = Convert.ToDateTime(dr[EndDateTime]);
                    currentBookingProduct.MaxBookees = Convert.ToInt16(dr[MaxBookees]);
                    currentBookingProduct.MergedSlotCount = Convert.ToInt16(dr[MergedSlotCount]);
                    currentBookingProduct.MinBookes = Convert.ToInt16(dr[MinBookees]);
                    currentBookingProduct.PCID = Convert.ToInt32(dr[PCID]);
                    currentBookingProduct.StartDateTime = Convert.ToDateTime(dr[StartDateTime]);
                    currentBookingProduct.UserID = Convert.ToString(dr[UserID]);
                    currentBookingProduct.BookingDisplayName = Convert.ToString(dr[BookingDisplayName]);
                    currentBookingProduct.Description = Convert.ToString(dr[Description]);
                    currentBookingProduct.IsAttended = Convert.ToBoolean(dr[IsAttended]);
                    currentBookingProduct.SiteId = Convert.ToString(dr[SiteID]);
                    currentBookingProduct.SecondLanguageDescription = Convert.ToString(dr[SecondLanguageDescription]);
                    currentBookingProduct.SiteDescription = Convert.ToString(dr[SiteDescription]);
                    currentBookingProduct.SecondLanguageSiteDescription = Convert.ToString(dr[SecondLanguageSiteDescription]);
                    currentBookingProduct.WaitingListPosition = Convert.ToInt32(dr[WaitingListPosition]);
                    // The sales fields are read only from the first row of each booking, along
                    // with the other booking-level fields.
                    currentBookingProduct.SalesInvoiceId = Convert.ToInt32(dr[SalesInvoiceId]);
                    currentBookingProduct.IsPartyBooking = Convert.ToBoolean(dr[PartyInd]);
                    currentBookingProduct.BookingRef = Convert.ToInt32(dr[BookingRef]);

                    // As in ConvertToBookingWithInvoiceDetailsList, a DBNull receipt id leaves the
                    // property at its default.
                    if (!(dr[SalesReceiptId] == DBNull.Value))
                        currentBookingProduct.SalesReceiptId = Convert.ToInt32(dr[SalesReceiptId]);

                    // A DBNull status stays null and a DBNull total leaves SalesInvoiceTotal
                    // unset. Both are passed on to SalesInvoiceStatusHelper as nullables.
                    int? invoiceStatusId = null;
                    if (!(dr[SaleStatusInd] == DBNull.Value)) 
                        invoiceStatusId = Convert.ToInt32(dr[SaleStatusInd]);

                    decimal? total = null;
                    if (!(dr["Total"] == DBNull.Value))
                    {
                        currentBookingProduct.SalesInvoiceTotal = Convert.ToDecimal(dr["Total"]);
                        total = currentBookingProduct.SalesInvoiceTotal;
                    }

                    //Booking invoice status set
                    currentBookingProduct.SalesInvoiceStatus = new SalesInvoiceStatusHelper(currentBookingProduct.SalesInvoiceId, 
                        invoiceStatusId, Convert.ToInt32(dr[UsedSubRef]), total, currentBookingProduct.WaitingListPosition).SalesInvoiceStatus;
                }

                //get productGroupDetails and build up product details
                string productGroupId = Convert.ToString(dr[ResourceProductGroupID]);
                // From here on, group and product handling matches GetMemberBookingsWithProducts:
                // adjacent rows for the same group share the group object, and products whose id
                // equals the group id are not added to it.
                string productGroupDescription = Convert.ToString(dr[ResourceProductGroupDescription]);
                string productGroupSecondLangDescription = Convert.ToString(dr[ResourceProductGroupSecondLanguageDescription]);
                string resourceProductId = Convert.ToString(dr[ResourceProductID]);
                int resourceIndicator = 0;

                object indicator = dr[ResourceIndicator];

                if (indicator != null && indicator != DBNull.Value)
                {
                    resourceIndicator = Convert.ToInt32(dr[ResourceIndicator]);
                }

                if (!String.IsNullOrEmpty(productGroupId))
                {
                    if (currentBookingProduct.ResourceProductGroups == null)
                    {
                        currentBookingProduct.ResourceProductGroups = new List<ResourceProductGroup>();
                    }
                    ResourceProductGroup resourceProductGroup;

                    // same as HACK above?
                    if (sameActivityAndBookingIds && productGroupId == previousProductGroupId && currentBookingProduct.ResourceProductGroups.Count > 0)
                    {
                        resourceProductGroup = currentBookingProduct.ResourceProductGroups.Last();
                    }
                    else
                    {
                        resourceProductGroup = new ResourceProductGroup
                        {
                            ID = productGroupId,
                            Description = productGroupDescription,
                            SecondLanguageDesciption = productGroupSecondLangDescription
                        };
                    }
                    if (!currentBookingProduct.ResourceProductGroups.Contains(resourceProductGroup))
                        currentBookingProduct.ResourceProductGroups.Add(resourceProductGroup);
                    previousProductGroupId = productGroupId;

                    if (!String.IsNullOrEmpty(resourceProductId))
                    {
                        ProductName productNameDetails = new ProductName
                        {
                            ID = resourceProductId,
                            Description = Convert.ToString(dr[ResourceProductDescription]),
                            SecondLanguageDesciption = Convert.ToString(dr[ResourceProduct2ndLangDescription]),
                            ResourceIndicator = resourceIndicator == 0 ? ResourceTypeIndicator.Retail : ResourceTypeIndicator.ResourceProduct
                        };
                        if (resourceProductGroup.Products == null)
                        {
                            resourceProductGroup.Products = new List<ProductName>();
                        }
                        // HACK: as per HACK above
                        if (resourceProductGroup.ID != resourceProductId)
                            resourceProductGroup.Products.Add(productNameDetails);
                    }
                }
                else
                {
                    // add normal product
                    if (!String.IsNullOrEmpty(resourceProductId))
                    {
                        if (currentBookingProduct.Products == null)
                        {
                            currentBookingProduct.Products = new List<ProductName>();
                        }
                        ProductName productNameDetails = new ProductName
                        {
                            ID = resourceProductId,
                            Description = Convert.ToString(dr[ResourceProductDescription]),
                            SecondLanguageDesciption = Convert.ToString(dr[ResourceProduct2ndLangDescription]),
                            ResourceIndicator = resourceIndicator == 0 ? ResourceTypeIndicator.Retail : ResourceTypeIndicator.ResourceProduct
                        };
                        currentBookingProduct.Products.Add(productNameDetails);
                    }
                }

                //set Booking's product 
                if (!sameActivityAndBookingIds)
                {
                    // Added once, from the booking's first row.
                    bookingList.Add(currentBookingProduct);
                }
                bookingProduct = currentBookingProduct;

            }
            dr.Close();

            return bookingList;
        }

        /// <summary>
        /// Gets Party Booking details i.e. PriceLevelID, KeyBooker, Quantity, PriceLevelCost, Description
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        public List<PartyBookingDetails> GetPartyBookingsWithoutBookingID(int memberId)
        {
            //Reset internal class parameters
            ResetParameters();
            // Returns the party price-level lines of the member's party bookings, read from the
            // first table of the procedure's DataSet. No booking id is sent.
            List<PartyBookingDetails> partyDetails = new List<PartyBookingDetails>();
            //Set input parameters
            SetInputParameter("@MemberId", SqlDbType.Int, 15, memberId);

            // An empty first table gives an empty list.
            DataSet partyDataObj = ExecuteDataSet("GCUSP_GetPartyBookingDetailsWithoutBookingID");

            foreach (DataRow dr in partyDataObj.Tables[0].Rows)
            {
                PartyBookingDetails partyDetail = new PartyBookingDetails
                {
                    BookingRef = Convert.ToInt32(dr[BookingRef]),
                    KeyBookeeInd = Convert.ToInt16(dr["KeyBookeeInd"]),
                    PriceLevelID = Convert.ToString(dr["PriceLevelID"]),
                    Quantity = Convert.ToInt32(dr["Quantity"]),
                    PriceLevelCost = Convert.ToDecimal(dr["PriceLevelCost"]),
                    Description = Convert.ToString(dr[Description])
                };
                partyDetails.Add(partyDetail);
            }

            return partyDetails;
        }

        /// <summary>
        /// Gets Party Booking details i.e. PriceLevelID, KeyBooker, Quantity, PriceLevelCost, Description
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="bookingId"></param>
        /// <param name="siteID"></param>
        /// <returns></returns>
        public List<PartyBookingDetails> GetPartyBookingDetails(int memberId, int bookingId, string siteID = null)
        {
            //Reset internal class parameters
            ResetParameters();
            // Booking-specific version. It adds a booking id and an optional site id, with the
            // same row mapping as GetPartyBookingsWithoutBookingID.
            List<PartyBookingDetails> partyDetails = new List<PartyBookingDetails>();
            //Set input parameters
            SetInputParameter("@MemberId", SqlDbType.Int, 15, memberId);
            SetInputParameter("@BookingId", SqlDbType.Int, 15, bookingId);
            // siteID defaults to null and is bound as given.
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteID);
            DataSet partyDataObj = ExecuteDataSet("GCUSP_GetPartyBookingDetails");

            foreach (DataRow dr in partyDataObj.Tables[0].Rows)
            {
                PartyBookingDetails partyDetail = new PartyBookingDetails
                {
                    BookingRef = Convert.ToInt32(dr[BookingRef]),
                    KeyBookeeInd = Convert.ToInt16(dr["KeyBookeeInd"]),
                    PriceLevelID = Convert.ToString(dr["PriceLevelID"]),
                    Quantity = Convert.ToInt32(dr["Quantity"]),
                    PriceLevelCost = Convert.ToDecimal(dr["PriceLevelCost"]),
                    Description = Convert.ToString(dr[Description])
                };
                partyDetails.Add(partyDetail);
            }

            return partyDetails;
        }
        
        /// <summary>
        /// Gets Booking details for barcode passed including booking id, member id,first name if nonmember,last name if nonmember,activity id and booking time
        /// </summary>
        /// <param name="bookingRefBarcode"></param>
        /// <returns></returns>
        public List<Core.Transport.ResultObjects.BasicBookingDetails> GetBookingDetailsFromBookingRefBarcode(string bookingRefBarcode)
        {
            //Reset internal class parameters
            ResetParameters();
            // Resolves a booking-reference barcode to the bookings behind it, one
            // BasicBookingDetails per row, with member id, non-member names, activity and times.
            List<Core.Transport.ResultObjects.BasicBookingDetails> bookingFacilityDetails = new List<Core.Transport.ResultObjects.BasicBookingDetails>();
            //Set input parameters
            SetInputParameter("@BookingRefBarcode", SqlDbType.NVarChar, bookingRefBarcode);
            // The barcode text is bound as NVarChar. The reader is closed after all rows are
            // mapped.
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetBookingDetailsByBarcode");

            while (dr.Read())
            {
                Core.Transport.ResultObjects.BasicBookingDetails basicDetails = new Core.Transport.ResultObjects.BasicBookingDetails
                {
                    BookingID = Convert.ToInt32(dr[BookingID]),
                    MemberID = Convert.ToInt32(dr["MemberID"]),
                    NonMemberFirstNames = Convert.ToString(dr["NonMemberFirstNames"]),
                    NonMemberLastName = Convert.ToString(dr["NonMemberLastName"]),
                    ActivityID = Convert.ToString(dr[ActivityID]),
                    StartDate = Convert.ToDateTime(dr[StartDateTime]),
                    EndDate = Convert.ToDateTime(dr[EndDateTime])
                };
                bookingFacilityDetails.Add(basicDetails);
            }
            dr.Close();
            return bookingFacilityDetails;
        }

        #endregion
    }
}
