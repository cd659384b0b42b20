/*
 * Builds Course entities from ADO.NET rows. Each property is read from the column whose name is
 * held in the matching static string field. The single-row Map does the work one property at a
 * time. The table overload calls it once for each row and collects the results. A null text column
 * becomes string.Empty, and a null numeric, flag or date column stays null. The only shared state
 * is the set of column-name fields, which both overloads read through the row indexer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Data.Map
{
    /// <summary>
    /// All members are static, so callers use the class directly and no instance holds any state
    /// between calls.
    /// </summary>
    public class CoursesMap
    {
        /// <summary>
        /// Each field holds a column name that Map(DataRow) passes to the row's string indexer.
        /// Every one of these names must exist as a column in the row's table, because that indexer
        /// throws ArgumentException for an unknown name. The fields are static but not readonly, so
        /// assigning a new value to one changes which column every later Map call reads.
        /// </summary>
        public static string ACTIVITYGROUPID = "ActivityGroupID";
        public static string ALLOWMAKEUPSESSIONIND = "AllowMakeupSessionInd";
        public static string BACKCOLOR = "BackColor";
        public static string BASEACTIVITYID = "BaseActivityID";
        public static string BILLINGPERIODIND = "BillingPeriodInd";
        public static string BOOKALLSLOTSIND = "BookAllSlotsInd";
        public static string CALENDARID = "CalendarID";
        public static string CHARGEPRODUCTSONCEIND = "ChargeProductsOnceInd";
        public static string COMMENTS = "Comments";
        public static string DESCRIPTION = "Description";
        public static string DISHONOURPRODUCT = "DishonourProduct";
        public static string DISHONOURRULEID = "DishonourRuleID";
        public static string DUEDATEIND = "DueDateInd";
        public static string DURATION = "Duration";
        public static string FORECOLOR = "ForeColor";
        public static string FREESEARCHPERIOD = "FreeSearchPeriod";
        public static string FREESEARCHRETURNDUPLICATESIND = "FreeSearchReturnDuplicatesInd";
        public static string FREESEARCHSHOWBOOKEDIND = "FreeSearchShowBookedInd";
        public static string FREQUENCYIND = "FrequencyInd";
        public static string HOSTID = "HostID";
        public static string HOSTPAYMENTMETHODID = "HostPaymentMethodID";
        public static string HOSTTICKETLAYOUT = "HostTicketLayout";
        public static string ID = "ID";
        public static string IGNOREFORCEBOOKINGPAYMENTIND = "IgnoreForceBookingPaymentInd";
        public static string IGNORESTARTEDBOOKINGSIND = "IgnoreStartedBookingsInd";
        public static string KIOSKBOOKABLE = "KioskBookable";
        public static string KIOSKCOMMENTS = "KioskComments";
        public static string KIOSKFREESEARCHRETURNDUPLICATESIND = "KioskFreeSearchReturnDuplicatesInd";
        public static string KIOSKFREESEARCHSHOWBOOKEDIND = "KioskFreeSearchShowBookedInd";
        public static string MAXBOOKEES = "MaxBookees";
        public static string MERGECONSECUTIVESLOTSIND = "MergeConsecutiveSlotsInd";
        public static string MINBOOKEES = "MinBookees";
        public static string ORIGINALDETAILSKNOWN = "OriginalDetailsKnown";
        public static string ORIGINALENDDATE = "OriginalEndDate";
        public static string ORIGINALSTARTDATE = "OriginalStartDate";
        public static string ORIGINALSTARTTIME = "OriginalStartTime";
        public static string PARTYIND = "PartyInd";
        public static string PAYMENTTYPEIND = "PaymentTypeInd";
        public static string PRODUCEONEINVOICEIND = "ProduceOneInvoiceInd";
        public static string REGULARDAYS = "RegularDays";
        public static string REQUESTPAYMENTCARD = "RequestPaymentCard";
        public static string RESERVEDUNTILDATE = "ReservedUntilDate";
        public static string SECONDLANGUAGEDESCRIPTION = "SecondLanguageDescription";
        public static string SITEID = "SiteID";
        public static string STARTTIMEFREQUENCY = "StartTimeFrequency";
        public static string SWIPECHECKPERIOD = "SwipeCheckPeriod";
        public static string TICKETLAYOUT = "TicketLayout";
        public static string TYPE = "Type";
        public static string USAGESUBTYPEID = "UsageSubTypeID";
        public static string VIPCODE = "VIPCode";
        public static string VIPPLAYBACKLOCATIONSIND = "VIPPlaybackLocationsInd";
        public static string WAITINGLISTIND = "WaitingListInd";
        public static string WEBBOOKABLE = "WebBookable";
        public static string WEBCOMMENTS = "WebComments";
        public static string WEBFREESEARCHRETURNDUPLICATESIND = "WebFreeSearchReturnDuplicatesInd";
        public static string WEBFREESEARCHSHOWBOOKEDIND = "WebFreeSearchShowBookedInd";
        public static string WRISTBANDLAYOUT = "WristbandLayout";
        public static string SESSIONNUMBER = "SessionNumber";
        public static string SESSIONCOUNT = "SessionCount";
        public static string WAITINGLISTCOUNT = "WaitingListCount";
        public static string LOCATIONS = "Locations";

        /// <summary>
        /// Fills a new Course by running one conditional for each of the 61 column-name fields. For
        /// each column it calls IsNotNull on the raw value. If that check passes, it converts with
        /// ToString, ToBool, ToInt or ToDateTime, chosen to match the Course property's type. If it
        /// fails, it stores the fallback for that type. Each value is read from the row twice, once
        /// for the check and once for the conversion. A new column therefore needs a field, a
        /// Course property and a line here in the same form.
        /// </summary>
        public static DataEntities.Course Map(DataRow row)
        {
            DataEntities.Course course = new DataEntities.Course();

            // Text columns fall back to string.Empty instead of null. For example, a null
            // ActivityGroupID and an empty one both give "", so callers cannot tell the two apart
            // after mapping.
            course.ActivityGroupID = row[ACTIVITYGROUPID].IsNotNull() ? row[ACTIVITYGROUPID].ToString() : string.Empty;
            // Flag and number columns fall back to null instead of false or 0. For example, a null
            // AllowMakeupSessionInd gives a null property, which callers can tell apart from a
            // stored false.
            course.AllowMakeupSessionInd = row[ALLOWMAKEUPSESSIONIND].IsNotNull() ? row[ALLOWMAKEUPSESSIONIND].ToBool() : (bool?)null;
            course.BackColor = row[BACKCOLOR].IsNotNull() ? row[BACKCOLOR].ToInt() : (int?)null;
            course.BaseActivityID = row[BASEACTIVITYID].IsNotNull() ? row[BASEACTIVITYID].ToString() : string.Empty;
            // The "Ind" suffix does not fix the conversion. BillingPeriodInd goes through ToInt,
            // while AllowMakeupSessionInd above goes through ToBool. A new indicator must use the
            // conversion that matches its Course property type, not its name.
            course.BillingPeriodInd = row[BILLINGPERIODIND].IsNotNull() ? row[BILLINGPERIODIND].ToInt() : (int?)null;
            course.BookAllSlotsInd = row[BOOKALLSLOTSIND].IsNotNull() ? row[BOOKALLSLOTSIND].ToInt() : (int?)null;
            course.CalendarID = row[CALENDARID].IsNotNull() ? row[CALENDARID].ToString() : string.Empty;
            course.ChargeProductsOnceInd = row[CHARGEPRODUCTSONCEIND].IsNotNull() ? row[CHARGEPRODUCTSONCEIND].ToInt() : (int?)null;
            course.Comments = row[COMMENTS].IsNotNull() ? row[COMMENTS].ToString() : string.Empty;
            course.Description = row[DESCRIPTION].IsNotNull() ? row[DESCRIPTION].ToString() : string.Empty;
            course.DishonourProduct = row[DISHONOURPRODUCT].IsNotNull() ? row[DISHONOURPRODUCT].ToString() : string.Empty;
            course.DishonourRuleID = row[DISHONOURRULEID].IsNotNull() ? row[DISHONOURRULEID].ToString() : string.Empty;
            course.DueDateInd = row[DUEDATEIND].IsNotNull() ? row[DUEDATEIND].ToInt() : (int?)null;
            course.Duration = row[DURATION].IsNotNull() ? row[DURATION].ToInt() : (int?)null;
            course.ForeColor = row[FORECOLOR].IsNotNull() ? row[FORECOLOR].ToInt() : (int?)null;
            course.FreeSearchPeriod = row[FREESEARCHPERIOD].IsNotNull() ? row[FREESEARCHPERIOD].ToInt() : (int?)null;
            course.FreeSearchReturnDuplicatesInd = row[FREESEARCHRETURNDUPLICATESIND].IsNotNull() ? row[FREESEARCHRETURNDUPLICATESIND].ToBool() : (bool?)null;
            course.FreeSearchShowBookedInd = row[FREESEARCHSHOWBOOKEDIND].IsNotNull() ? row[FREESEARCHSHOWBOOKEDIND].ToBool() : (bool?)null;
            course.FrequencyInd = row[FREQUENCYIND].IsNotNull() ? row[FREQUENCYIND].ToBool() : (bool?)null;
            // HostID is converted to a nullable int, while the other identifiers here, such as
            // CalendarID and ID, are kept as strings.
            course.HostID = row[HOSTID].IsNotNull() ? row[HOSTID].ToInt() : (int?)null;
            course.HostPaymentMethodID = row[HOSTPAYMENTMETHODID].IsNotNull() ? row[HOSTPAYMENTMETHODID].ToString() : string.Empty;
            course.HostTicketLayout = row[HOSTTICKETLAYOUT].IsNotNull() ? row[HOSTTICKETLAYOUT].ToString() : string.Empty;
            // The course's own ID is kept as text, so a null ID gives "" rather than null. An
            // empty string here can mean the row had no ID value.
            course.ID = row[ID].IsNotNull() ? row[ID].ToString() : string.Empty;
            course.IgnoreForceBookingPaymentInd = row[IGNOREFORCEBOOKINGPAYMENTIND].IsNotNull() ? row[IGNOREFORCEBOOKINGPAYMENTIND].ToBool() : (bool?)null;
            course.IgnoreStartedBookingsInd = row[IGNORESTARTEDBOOKINGSIND].IsNotNull() ? row[IGNORESTARTEDBOOKINGSIND].ToBool() : (bool?)null;
            course.KioskBookable = row[KIOSKBOOKABLE].IsNotNull() ? row[KIOSKBOOKABLE].ToBool() : (bool?)null;
            course.KioskComments = row[KIOSKCOMMENTS].IsNotNull() ? row[KIOSKCOMMENTS].ToString() : string.Empty;
            course.KioskFreeSearchReturnDuplicatesInd = row[KIOSKFREESEARCHRETURNDUPLICATESIND].IsNotNull() ? row[KIOSKFREESEARCHRETURNDUPLICATESIND].ToBool() : (bool?)null;
            course.KioskFreeSearchShowBookedInd = row[KIOSKFREESEARCHSHOWBOOKEDIND].IsNotNull() ? row[KIOSKFREESEARCHSHOWBOOKEDIND].ToBool() : (bool?)null;
            course.MaxBookees = row[MAXBOOKEES].IsNotNull() ? row[MAXBOOKEES].ToInt() : (int?)null;
            course.MergeConsecutiveSlotsInd = row[MERGECONSECUTIVESLOTSIND].IsNotNull() ? row[MERGECONSECUTIVESLOTSIND].ToBool() : (bool?)null;
            course.MinBookees = row[MINBOOKEES].IsNotNull() ? row[MINBOOKEES].ToInt() : (int?)null;
            course.OriginalDetailsKnown = row[ORIGINALDETAILSKNOWN].IsNotNull() ? row[ORIGINALDETAILSKNOWN].ToBool() : (bool?)null;
            // All three Original* date columns go through ToDateTime, and this applies to
            // OriginalStartTime as well. A start time therefore reaches the entity as a full
            // DateTime?, not a separate time-of-day type.
            course.OriginalEndDate = row[ORIGINALENDDATE].IsNotNull() ? row[ORIGINALENDDATE].ToDateTime() : (DateTime?)null;
            course.OriginalStartDate = row[ORIGINALSTARTDATE].IsNotNull() ? row[ORIGINALSTARTDATE].ToDateTime() : (DateTime?)null;
            course.OriginalStartTime = row[ORIGINALSTARTTIME].IsNotNull() ? row[ORIGINALSTARTTIME].ToDateTime() : (DateTime?)null;
            course.PartyInd = row[PARTYIND].IsNotNull() ? row[PARTYIND].ToBool() : (bool?)null;
            course.PaymentTypeInd = row[PAYMENTTYPEIND].IsNotNull() ? row[PAYMENTTYPEIND].ToInt() : (int?)null;
            course.ProduceOneInvoiceInd = row[PRODUCEONEINVOICEIND].IsNotNull() ? row[PRODUCEONEINVOICEIND].ToInt() : (int?)null;
            course.RegularDays = row[REGULARDAYS].IsNotNull() ? row[REGULARDAYS].ToInt() : (int?)null;
            course.RequestPaymentCard = row[REQUESTPAYMENTCARD].IsNotNull() ? row[REQUESTPAYMENTCARD].ToBool() : (bool?)null;
            // ReservedUntilDate follows the same nullable DateTime pattern as the Original* dates:
            // a null column leaves the property null, not DateTime.MinValue.
            course.ReservedUntilDate = row[RESERVEDUNTILDATE].IsNotNull() ? row[RESERVEDUNTILDATE].ToDateTime() : (DateTime?)null;
            course.SecondLanguageDescription = row[SECONDLANGUAGEDESCRIPTION].IsNotNull() ? row[SECONDLANGUAGEDESCRIPTION].ToString() : string.Empty;
            course.SiteID = row[SITEID].IsNotNull() ? row[SITEID].ToString() : string.Empty;
            course.StartTimeFrequency = row[STARTTIMEFREQUENCY].IsNotNull() ? row[STARTTIMEFREQUENCY].ToInt() : (int?)null;
            course.SwipeCheckPeriod = row[SWIPECHECKPERIOD].IsNotNull() ? row[SWIPECHECKPERIOD].ToInt() : (int?)null;
            course.TicketLayout = row[TICKETLAYOUT].IsNotNull() ? row[TICKETLAYOUT].ToString() : string.Empty;
            // Type is stored as a nullable int code, not converted to any enum here.
            course.Type = row[TYPE].IsNotNull() ? row[TYPE].ToInt() : (int?)null;
            course.UsageSubTypeID = row[USAGESUBTYPEID].IsNotNull() ? row[USAGESUBTYPEID].ToString() : string.Empty;
            course.VIPCode = row[VIPCODE].IsNotNull() ? row[VIPCODE].ToString() : string.Empty;
            course.VIPPlaybackLocationsInd = row[VIPPLAYBACKLOCATIONSIND].IsNotNull() ? row[VIPPLAYBACKLOCATIONSIND].ToBool() : (bool?)null;
            course.WaitingListInd = row[WAITINGLISTIND].IsNotNull() ? row[WAITINGLISTIND].ToBool() : (bool?)null;
            course.WebBookable = row[WEBBOOKABLE].IsNotNull() ? row[WEBBOOKABLE].ToBool() : (bool?)null;
            course.WebComments = row[WEBCOMMENTS].IsNotNull() ? row[WEBCOMMENTS].ToString() : string.Empty;
            course.WebFreeSearchReturnDuplicatesInd = row[WEBFREESEARCHRETURNDUPLICATESIND].IsNotNull() ? row[WEBFREESEARCHRETURNDUPLICATESIND].ToBool() : (bool?)null;
            course.WebFreeSearchShowBookedInd = row[WEBFREESEARCHSHOWBOOKEDIND].IsNotNull() ? row[WEBFREESEARCHSHOWBOOKEDIND].ToBool() : (bool?)null;
            course.WristbandLayout = row[WRISTBANDLAYOUT].IsNotNull() ? row[WRISTBANDLAYOUT].ToString() : string.Empty;
            // Each assignment reads its own column independently, so the order of these lines does
            // not matter. Here SessionCount comes before SessionNumber, although the field list
            // has them the other way round.
            course.SessionCount = row[SESSIONCOUNT].IsNotNull() ? row[SESSIONCOUNT].ToInt() : (int?)null;
            course.SessionNumber = row[SESSIONNUMBER].IsNotNull() ? row[SESSIONNUMBER].ToInt() : (int?)null;
            course.WaitingListCount = row[WAITINGLISTCOUNT].IsNotNull() ? row[WAITINGLISTCOUNT].ToInt() : (int?)null;
            // Locations is copied as one string with no splitting or parsing. A null column gives
            // "", in the same way as the other text columns.
            course.Locations = row[LOCATIONS].IsNotNull()? row[LOCATIONS].ToString(): string.Empty;

            // A new Course is built on every call and nothing is cached, so changing the returned
            // object does not affect later results.
            return course;
        }

        /// <summary>
        /// Returns one DataEntities.Course per row, in the table's row order. An empty table gives an empty
        /// list, never null. If any row fails to convert, the whole call throws and no partial list
        /// is returned.
        /// </summary>
        public static List<DataEntities.Course> Map(DataTable table)
        {
            var coursesList = new List<DataEntities.Course>();
            // Enumerating table.Rows also yields rows whose RowState is Deleted. Reading a value
            // from such a row throws DeletedRowInaccessibleException, so the whole call fails if
            // the table holds one.
            foreach (DataRow row in table.Rows)
            {
                coursesList.Add(Map(row));
            }

            return coursesList;
        }
    }
}
