/*
 * Turns booking data from the database into BookingSession objects for display.
 * ConvertDataSetToBookingSessionList maps each table of a DataSet into lists of small item classes
 * and passes them to ConvertEntityListsToBookingSessionList. That method drops bookings outside
 * the look-ahead window. For each remaining booking it picks a time band per booked product:
 * product time bands first, calendars second, a restricted NOACC band last. It then prices the
 * booking from member, non-member, subscription or PLO price levels, checks forward booking
 * limits, and yields a session only when every band is open and the activity is available.
 * Midnight offsets shift the current time back by a number of hours before any day boundary is
 * taken.
 */
using MeldaRen.Core.Transport;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Helper class with static functions working with activities to get manipulate booking sessions
    /// </summary>
    internal class ActivityHelper
    {
        /// <summary>
        /// Takes a list of bookingSheetSlot objects and converts them into booking session objects
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        internal IEnumerable<BookingSession> ConvertToBookingSessionList(List<BookingSheetSlot> list)
        {
            // A null list yields one null element and then ends, so callers get a sequence of
            // length one rather than an empty sequence. Because this is an iterator, the check and
            // the conversions run only when the result is enumerated.
            if (list == null)
            {
                yield return null;
                yield break;
            }

            foreach (BookingSheetSlot bookingSheetSlot in list)
            {
                // Each slot maps to exactly one session, in list order.
                yield return ConvertToBookingSession(bookingSheetSlot);
            }
        }

        /// <summary>
        /// From a bookingSheetSlot object, create a bookingSession object
        /// </summary>
        /// <param name="bookingSheetSlot"></param>
        /// <returns></returns>
        private static BookingSession ConvertToBookingSession(BookingSheetSlot bookingSheetSlot)
        {
            // Only the slot's ID, times, capacity, price, description and waiting list values are
            // carried over; every other property gets the literal shown. SlotsAvailable here has
            // no lower bound, so MaxBookees 10 with BookeesCount 12 gives -2, whereas the
            // SlotsAvailable method further down returns 0 for that case. WaitingListInd is 1 when
            // the member is on the waiting list and 0 otherwise.
            var bookingSession = new BookingSession
            {
                ActivityDescription         = "Not implemented",            // String
                ActivityGroupDescription    = "Not implemented",            // String
                ActivityId                  = bookingSheetSlot.ID,
                ActivityWebComments         = "Basket method - Not implemented",
                BookingId                   = -999999,                      // Int32
                BookingRef                  = -999999,
                EndTimeUTC                  = bookingSheetSlot.EndTime,     // DateTime
                ImageURL                    = null,
                MaxBookees                  = bookingSheetSlot.MaxBookees,  // Int32
                PaidBySub                   = false,                        // Boolean
                Price                       = bookingSheetSlot.Price,       // Decimal
                ResourceDescription         = bookingSheetSlot.Description, // String
                SiteDescription             = "Not implemented",            // String
                SiteId                      = "Not implemented",            // String
                SlotsAvailable              = bookingSheetSlot.MaxBookees - bookingSheetSlot.BookeesCount, // Int32
                StartTimeUTC                = bookingSheetSlot.StartTime,   // DateTime
                WaitingListCount            = bookingSheetSlot.WaitingListCount, // Int32
                WaitingListInd              = bookingSheetSlot.IsMemberOnWaitingList ? 1 : 0,
                WaitingListPosition         = -999999
            };

            return bookingSession;
        }

        /// <summary>
        /// Holds one row of the bookings table (table 0), filled by MapBookingItems. The nullable
        /// fields hold null when the source column is a database null. PartyDetails holds the party
        /// rows whose BookingRef matches, or null when none match.
        /// </summary>
        internal class BookingItem
        {
            internal int BookingId;
            internal string ActivityId;
            internal string Description;
            internal string SecondLanguageDescription;
            internal int MaxBookees;
            internal DateTime StartDateTime;
            internal DateTime EndDateTime;
            internal int BookeeCount;
            internal int? MemberStatus;
            internal string LocationId;
            internal string Location;
            internal string WebComments;
            internal string SiteId;
            internal string SiteDescription;
            internal string ActivityGroupId;
            internal string ActivityGroupDescription;
            internal int? BookingRef;
            internal int WaitingListBookeeCount;
            /// <summary>
            /// Only when this value, passed through GetWaitingListInd, equals 1 does the session
            /// show the waiting list count and position.
            /// </summary>
            internal int WaitingListInd;
            internal int? WaitingListPosition;
            internal bool PaidBySub;
            internal int? SaleStatusInd;
            /// <summary>
            /// A value of 1 marks a party booking, for which the main loop collects the payable
            /// products with their chosen time bands.
            /// </summary>
            internal int PartyInd;
            internal List<MeldaRen.Core.Transport.AdditionalPartyDetails> PartyDetails;
        }

        /// <summary>
        /// Holds one product booked as part of a booking; a booking can have several. Each of them
        /// must get an open time band and a price for the booking to be shown. Products with
        /// ResourceInd 0 are the ones listed as payable products for party bookings.
        /// </summary>
        internal class BookingProductItem
        {
            internal int BookingId;
            internal string ProductId;
            internal int ResourceInd;
            internal string Description;

            public override string ToString()
            {
                return string.Format("{0}:{1}:{2}:{3}", BookingId, ProductId, ResourceInd, Description);
            }
        }

        /// <summary>
        /// ForwardBookingPeriod is a number of days counted by CheckForwardBookingPeriod; 0 removes
        /// the limit for that price level.
        /// </summary>
        internal class ActivityRestrictionItem
        {
            internal string ActivityId;
            internal string PriceLevelId;
            internal int ForwardBookingPeriod;
        }

        /// <summary>
        /// Holds a member subscription. It counts for a session when the session date lies within
        /// StartDate and EndDate inclusive (IsValidSub) and the calendar named by CalendarId has an
        /// open entry at the session's start time (IsValidSubCalendar).
        /// </summary>
        internal class SubscriptionItem
        {
            internal string SubTypeId;
            internal DateTime StartDate;
            internal DateTime EndDate;
            internal string CalendarId;
        }

        /// <summary>
        /// Links an activity to a price level that members holding a subscription of type SubTypeId
        /// may use; read by HasValidPlos and GetPloPrice.
        /// </summary>
        internal class PloItem
        {
            internal string ActivityId;
            internal string PriceLevelId;
            internal string SubTypeId;
        }

        /// <summary>
        /// Names a subscription type that makes an activity free of charge; checked by
        /// ActivityIsFreeWithSub.
        /// </summary>
        internal class SubTypeLinkItem
        {
            internal string ActivityId;
            internal string SubTypeId;
        }

        /// <summary>
        /// Holds the price of a product for one price level and one time band. Only rows with
        /// PurchaseAllowedInd true are ever summed by the price methods. ToString formats Price as
        /// currency in the current culture.
        /// </summary>
        internal class ProductPriceItem
        {
            internal string ProductId;
            internal string PriceLevelId;
            internal string TimeBandId;
            internal decimal Price;
            internal bool PurchaseAllowedInd;
            internal decimal? PriceChange;
            internal DateTime? PriceChangeDate;

            public override string ToString()
            {
                return string.Format("{0}:{1}:{2}:{3:c}:{4}", ProductId, PriceLevelId, TimeBandId, Price, PurchaseAllowedInd);
            }
        }

        /// <summary>
        /// Holds a product's time band over an absolute date/time window. RestrictEntryInd true
        /// blocks booking: if such a band is chosen for any product, TimeBandValid fails and the
        /// booking is not returned.
        /// </summary>
        internal class ProductTimeBandItem
        {
            internal string ProductId;
            internal string SiteId;
            internal DateTime StartDateTime;
            internal DateTime EndDateTime;
            internal string TimeBandId;
            internal bool RestrictEntryInd;
        }

        /// <summary>
        /// Holds a recurring or dated time band. RecordTypeInd 0 marks an entry for the single date
        /// CDate; values 1 to 7 match a weekday as computed by GetRecordTypeInd. Only the
        /// time-of-day parts of StartTime and EndTime take part in matching. Rows with an empty
        /// ProductId serve subscription calendars rather than products.
        /// </summary>
        internal class CalendarItem
        {
            internal string ProductId;
            internal string CalendarId;
            internal DateTime CDate;
            internal int RecordTypeInd;
            internal DateTime StartTime;
            internal DateTime EndTime;
            internal string TimeBandId;
            internal bool RestrictEntryInd;
        }

        internal static ProductTimeBandItem ConvertCalendarToProductTimeBandItem(string productId, CalendarItem c)
        {
            // Copies the calendar's times, band id and restriction flag. CDate and RecordTypeInd
            // are dropped and SiteId is null, so the result can stand wherever a product time band
            // is expected. StartDateTime and EndDateTime keep whatever date part the calendar row
            // carried.
            var result = new ProductTimeBandItem
            {
                ProductId        = productId,
                EndDateTime      = c.EndTime,
                RestrictEntryInd = c.RestrictEntryInd,
                SiteId           = null,
                StartDateTime    = c.StartTime,
                TimeBandId       = c.TimeBandId
            };
            return result;
        }

        /// <summary>
        /// Helper method that takes a datatable and maps it to a list of calendar item objects
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        static List<CalendarItem> MapCalendarItems(DataTable dataTable)
        {
            // Produces one item per row, in table order. Convert.ToString turns a database-null
            // ProductId into an empty string, which IsValidSubCalendar reads as a calendar row
            // with no product.
            var result = new List<CalendarItem>();
            foreach (DataRow row in dataTable.Rows)
            {
                result.Add(new CalendarItem
                {
                    CalendarId     = Convert.ToString(row["CalendarId"]),
                    CDate          = Convert.ToDateTime(row["CDate"]),
                    EndTime        = Convert.ToDateTime(row["EndTime"]),
                    ProductId      = Convert.ToString(row["ProductId"]),
                    RecordTypeInd  = Convert.ToInt32(row["RecordTypeInd"]),
                    RestrictEntryInd = Convert.ToBoolean(row["RestrictEntryInd"]),
                    StartTime      = Convert.ToDateTime(row["StartTime"]),
                    TimeBandId     = Convert.ToString(row["TimeBandId"])
                });
            }
            return result;
        }

        /// <summary>
        /// Helper method that takes a datatable and maps it to a list of productTimeBand item objects
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        static List<ProductTimeBandItem> MapProductTimeBandItems(DataTable dataTable)
        {
            // Produces one item per row, in table order. A database-null SiteId becomes an empty
            // string rather than null.
            var result = new List<ProductTimeBandItem>();
            foreach (DataRow row in dataTable.Rows)
            {
                result.Add(new ProductTimeBandItem
                {
                    EndDateTime      = Convert.ToDateTime(row["EndDateTime"]),
                    ProductId        = Convert.ToString(row["ProductId"]),
                    RestrictEntryInd = Convert.ToBoolean(row["RestrictEntryInd"]),
                    SiteId           = Convert.ToString(row["SiteId"]),
                    StartDateTime    = Convert.ToDateTime(row["StartDateTime"]),
                    TimeBandId       = Convert.ToString(row["TimeBandId"])
                });
            }
            return result;
        }

        /// <summary>
        /// Helper method that takes a datatable and returns a member's priceLevelId
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        static string GetPriceLevelId(DataTable dataTable)
        {
            // Exactly one row is required. With no row, several rows or a null table the member
            // gets no price level id, and GetMemberPrice then matches no price rows.
            if (dataTable != null && dataTable.Rows.Count == 1)
            {
                return Convert.ToString(dataTable.Rows[0]["MemberPriceLevelID"]);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Helper method that takes a datatable and maps it to a list of productPrice item objects
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        List<ProductPriceItem> MapProductPriceItems(DataTable dataTable)
        {
            var result = new List<ProductPriceItem>();
            foreach (DataRow row in dataTable.Rows)
            {
                // A row whose PriceChangeDate equals VB_NULL_DATE is treated as having no price
                // change. In that case PriceChange is not read at all and stays null.
                DateTime? priceChangeDate = Convert.ToDateTime(row["PriceChangeDate"]);
                if (priceChangeDate == VB_NULL_DATE || priceChangeDate == null)
                {
                    priceChangeDate = null;
                }

                result.Add(new ProductPriceItem
                {
                    ProductId         = Convert.ToString(row["ProductId"]),
                    PriceLevelId      = Convert.ToString(row["PriceLevelId"]),
                    TimeBandId        = Convert.ToString(row["TimeBandId"]),
                    Price             = Convert.ToDecimal(row["Price"]),
                    PurchaseAllowedInd= Convert.ToBoolean(row["PurchaseAllowedInd"]),
                    PriceChange       = priceChangeDate != null ? Convert.ToDecimal(row["PriceChange"]) : (decimal?)null,
                    PriceChangeDate   = priceChangeDate
                });
            }

            return result;
        }

        /// <summary>
        /// Helper method that takes a datatable and maps it to a list of plo item objects
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        static List<PloItem> MapPloItems(DataTable dataTable)
        {
            var result = new List<PloItem>();
            foreach (DataRow row in dataTable.Rows)
            {
                result.Add(new PloItem
                {
                    ActivityId   = Convert.ToString(row["ActivityId"]),
                    PriceLevelId = Convert.ToString(row["PriceLevelId"]),
                    SubTypeId    = Convert.ToString(row["SubTypeId"])
                });
            }
            return result;
        }

        /// <summary>
        /// Helper method that takes a datatable and maps it to a list of subscription item objects
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        static List<SubscriptionItem> MapSubscriptionItems(DataTable dataTable)
        {
            var result = new List<SubscriptionItem>();
            foreach (DataRow row in dataTable.Rows)
            {
                // Convert.ToString makes a database-null CalendarID an empty string, not null.
                // IsValidSubCalendar then goes on to look for calendar rows whose CalendarId is
                // empty.
                result.Add(new SubscriptionItem
                {
                    SubTypeId  = Convert.ToString(row["SubTypeId"]),
                    StartDate  = Convert.ToDateTime(row["StartDate"]),
                    EndDate    = Convert.ToDateTime(row["EndDate"]),
                    CalendarId = Convert.ToString(row["CalendarID"])
                });
            }
            return result;
        }

        /// <summary>
        /// Helper method that takes a datatable and maps it to a list of activity restriction item objects
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        static List<ActivityRestrictionItem> MapActivityRestrictionItems(DataTable dataTable)
        {
            var result = new List<ActivityRestrictionItem>();
            foreach (DataRow row in dataTable.Rows)
            {
                // A database null in ForwardBookingPeriod makes Convert.ToInt32 throw, so every
                // restriction row needs a period; 0 is the value that means no limit.
                result.Add(new ActivityRestrictionItem
                {
                    ActivityId           = Convert.ToString(row["ActivityId"]),
                    PriceLevelId         = Convert.ToString(row["PriceLevelId"]),
                    ForwardBookingPeriod = Convert.ToInt32(row["ForwardBookingPeriod"])
                });
            }
            return result;
        }

        /// <summary>
        /// Helper method that takes a datatable and maps it to a list of booking product item objects
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        static List<BookingProductItem> MapBookingProductItems(DataTable dataTable)
        {
            var result = new List<BookingProductItem>();
            foreach (DataRow row in dataTable.Rows)
            {
                result.Add(new BookingProductItem
                {
                    BookingId   = Convert.ToInt32(row["BookingId"]),
                    ProductId   = Convert.ToString(row["ProductId"]),
                    ResourceInd = Convert.ToInt32(row["ResourceInd"]),
                    Description = Convert.ToString(row["Description"])
                });
            }
            return result;
        }

        /// <summary>
        /// Helper method that takes a datatable and maps it to a list of booking item objects
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        static List<BookingItem> MapBookingItems(DataTable dataTable,DataTable additionalPartyTable)
        {
            // Builds one BookingItem per row of dataTable and looks up its party rows in
            // additionalPartyTable by BookingRef. MemberStatus, BookingRef, WaitingListPosition
            // and SaleStatusInd may hold database nulls and map to null. Every other numeric, date
            // or bool column must hold a value. The Bookees column fills BookeeCount.
            var result = new List<BookingItem>();
            foreach (DataRow row in dataTable.Rows)
            {
                result.Add(new BookingItem
                {
                    BookingId                 = Convert.ToInt32(row["BookingId"]),
                    ActivityId                = Convert.ToString(row["ActivityId"]),
                    Description               = Convert.ToString(row["Description"]),
                    SecondLanguageDescription = Convert.ToString(row["SecondLanguageDescription"]),
                    MaxBookees                = Convert.ToInt32(row["MaxBookees"]),
                    StartDateTime             = Convert.ToDateTime(row["StartDateTime"]),
                    EndDateTime               = Convert.ToDateTime(row["EndDateTime"]),
                    BookeeCount               = Convert.ToInt32(row["Bookees"]),
                    MemberStatus              = !row.IsNull("MemberStatus") ? Convert.ToInt32(row["MemberStatus"]) : (int?)null,
                    LocationId                = Convert.ToString(row["LocationId"]),
                    Location                  = Convert.ToString(row["Location"]),
                    WebComments               = Convert.ToString(row["WebComments"]),
                    ActivityGroupId           = Convert.ToString(row["ActivityGroupId"]),
                    ActivityGroupDescription  = Convert.ToString(row["ActivityGroupDescription"]),
                    SiteDescription           = Convert.ToString(row["SiteDescription"]),
                    SiteId                    = Convert.ToString(row["SiteId"]),
                    BookingRef                = !row.IsNull("BookingRef") ? Convert.ToInt32(row["BookingRef"]) : (int?)null,
                    PaidBySub                 = Convert.ToBoolean(row["PaidBySub"]),
                    WaitingListBookeeCount    = Convert.ToInt32(row["WaitingListBookeeCount"]),
                    WaitingListInd            = Convert.ToInt32(row["WaitingListInd"]),
                    WaitingListPosition       = !row.IsNull("WaitingListPosition") ? Convert.ToInt32(row["WaitingListPosition"]) : (int?)null,
                    SaleStatusInd             = !row.IsNull("SaleStatusInd") ? Convert.ToInt32(row["SaleStatusInd"]) : (int?)null,
                    PartyInd                  = Convert.ToInt32(row["PartyInd"]),
                    PartyDetails              = GetPartyDetails(!row.IsNull("BookingRef") ? Convert.ToInt32(row["BookingRef"]) : (int?)null, additionalPartyTable)
                    });
            }
            return result;
        }

        static List<AdditionalPartyDetails> GetPartyDetails(int? bookingRef, DataTable additionalPartyTable)
        {
            // Rows are matched by comparing the int BookingRef column with the nullable argument.
            // A null bookingRef equals no int, so nothing matches and the method returns null. The
            // query is evaluated only when the loop below runs.
            List<AdditionalPartyDetails> partyDetailsList = new List<AdditionalPartyDetails>();
            var x = from r in additionalPartyTable.AsEnumerable()
                    where r.Field<int>("BookingRef") == bookingRef
                    select r;

            foreach (var item in x)
            {
                AdditionalPartyDetails r = new AdditionalPartyDetails();
                r.Description = item.Field<string>("Description");
                r.PriceLevelID = item.Field<string>("PriceLevelID");
                // Any zero cost, whatever its decimal scale, is replaced by 0.0m; nonzero costs
                // are kept as stored.
                r.PriceLevelCost = item.Field<decimal>("PriceLevelCost") == 0 ? 0.0m : item.Field<decimal>("PriceLevelCost");
                r.Quantity = item.Field<Int32>("Quantity");
                // KeyBookeeInd is stored as a byte; any nonzero value becomes true.
                r.KeyBookeeInd = Convert.ToBoolean(item.Field<byte>("KeyBookeeInd"));

                partyDetailsList.Add(r);
            }

            // Returns null rather than an empty list when no party rows match, so the session's
            // AdditionalPartyDetails is null for bookings without a party.
            var result = partyDetailsList.Count() > 0 ? partyDetailsList : null;
            return result;
        }

        /// <summary>
        /// Helper method that takes a datatable and maps it to a list of subtype link item objects
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        static List<SubTypeLinkItem> MapSubTypeLinkItems(DataTable dataTable)
        {
            // Produces one link per row, in table order; the ids keep their stored case, and
            // ActivityIsFreeWithSub compares them without regard to case.
            var result = new List<SubTypeLinkItem>();
            foreach (DataRow row in dataTable.Rows)
            {
                result.Add(new SubTypeLinkItem
                {
                    ActivityId   = Convert.ToString(row["ActivityId"]),
                    SubTypeId    = Convert.ToString(row["SubTypeId"])
                });
            }
            return result;
        }

        /// <summary>
        /// Returns the product time band item for an activity without restrictions applied
        /// </summary>
        /// <param name="productId"></param>
        internal static ProductTimeBandItem GetNoAccProductTimeBand(string productId)
        {
            // Covers every possible instant and has RestrictEntryInd true. A booking with any
            // product that falls back to this band therefore fails TimeBandValid and is not
            // returned. "NOACC" is also the TimeBandId that the price methods match against for
            // such a product.
            var noAccProductTimeBand = new ProductTimeBandItem
            {
                ProductId = productId,
                TimeBandId = "NOACC",
                RestrictEntryInd = true,
                EndDateTime = DateTime.MaxValue,
                StartDateTime = DateTime.MinValue,
                SiteId = null
            };
            return noAccProductTimeBand;
        }

        internal static int GetWaitingListInd(BookingItem bookingRow, bool available)
        {
            // The booking row's indicator passes through only when available is true. Callers pass
            // the purchaseAllowed result of pricing, so an unpriced or unpurchasable slot shows
            // indicator 0.
            return (available && bookingRow != null) ? bookingRow.WaitingListInd : 0;
        }

        internal static int SlotsAvailable(BookingItem bookingRow, bool available, int memberId)
        {
            // Capacity is reported when the slot is available, or always for a non-member
            // (memberId below 1); otherwise it is 0. For example, MaxBookees 10 with BookeeCount 7
            // gives 3, while BookeeCount 12 is clamped to 0 instead of -2.
            if ((available || memberId < 1) && bookingRow != null)
            {
                if (bookingRow.BookeeCount > bookingRow.MaxBookees)
                {
                    return 0;
                }

                return bookingRow.MaxBookees - bookingRow.BookeeCount;
            }

            return 0;
        }

        internal static List<BookingItem> RestrictBookings(DateTime dateTimeWithMidnightOffset, bool tillMidnight, int lookAheadDays, IEnumerable<BookingItem> bookings)
        {
            // A null list stays null. A booking is kept only if it starts strictly before the
            // range end from GetEndOfDateRange; sessions that start earlier, including ones
            // already past, are not removed here.
            if (bookings == null)
            {
                return null;
            }

            var endOfDateRange = GetEndOfDateRange(tillMidnight, dateTimeWithMidnightOffset, lookAheadDays);

            return bookings.Where(b => b.StartDateTime < endOfDateRange).ToList();
        }

        internal static List<BookingItem> RestrictBookingsWithSessionSpecificMidnightOffset(DateTime currentDateTime, bool tillMidnight, int lookAheadDays, List<BookingItem> bookings)
        {
            if (bookings == null)
            {
                return null;
            }
            
            // Each booking's range end uses the midnight offset of its own SiteId, so two sessions
            // at the same time at different sites can be kept or dropped differently. The site
            // overload builds a new MemberFacingConfig and reads its setting for every booking
            // checked.
            return bookings.Where(b => b.StartDateTime < GetEndOfDateRange(tillMidnight, currentDateTime, lookAheadDays, b.SiteId)).ToList();
        }

        /// <summary>
        /// Holds the date that MapProductPriceItems treats as "no price change". It is an instance
        /// field, so only instance methods can read it.
        /// </summary>
        private readonly DateTime VB_NULL_DATE = new DateTime(1899, 12, 30); 

        internal static DateTime GetEndOfDateRange(bool tillMidnight, DateTime currentDateTime, int lookAheadDays)
        {
            // Without tillMidnight the window is exactly lookAheadDays whole days from
            // currentDateTime, so 14:30 with 2 ends at 14:30 two days later. With tillMidnight it
            // runs to the last second of the day lookAheadDays ahead: 14:30 with 2 ends at
            // 23:59:59 two days later, and 0 ends at 23:59:59 today. currentDateTime should
            // already carry any midnight offset.
            var result = !tillMidnight ? currentDateTime.AddDays(lookAheadDays) : currentDateTime.Date.AddDays(1 + lookAheadDays).AddSeconds(-1);
            return result;
        }

        internal static DateTime GetEndOfDateRange(bool tillMidnight, DateTime currentDateTime, int lookAheadDays, string siteForMidnightOffset)
        {
            // ... get the site specific midnight offset setting
            var memberFacingConfig = new MemberFacingConfig();
            // The site's offset is subtracted as hours before the same rule as the three-argument
            // overload is applied. For example, offset 3 at 01:30 gives 22:30 on the previous day,
            // so with tillMidnight and 0 look-ahead days the range ends at 23:59:59 of that
            // previous day.
            var midnightOffset = memberFacingConfig.GetMidnightOffsetSettings(siteForMidnightOffset);
            var dateTimeWithMidnightOffset = GetDateTimeWithMidnightOffset(currentDateTime, midnightOffset);

            var result = !tillMidnight ? dateTimeWithMidnightOffset.AddDays(lookAheadDays) : dateTimeWithMidnightOffset.Date.AddDays(1 + lookAheadDays).AddSeconds(-1);
            return result;
        }

        internal IEnumerable<ProductTimeBandItem> GetTimeBandId(DateTime startDateTime, DateTime endDateTime, IEnumerable<BookingProductItem> bookingProducts, IEnumerable<ProductTimeBandItem> productTimeBands, IEnumerable<CalendarItem> calendars)
        {
            // Yields one band per booking product, in the same order and lazily. Every product
            // gets a result because GetTimeBandIdForProduct falls back to the NOACC band, and
            // TimeBandValid relies on this one-to-one count.
            return bookingProducts.Select(bookingProductItem =>
                                          GetTimeBandIdForProduct(bookingProductItem.ProductId,
                                                                             startDateTime,
                                                                             endDateTime,
                                                                             productTimeBands, calendars));
        }

        internal static bool TimeIsInRange(DateTime bookingDateTime, DateTime startTime, DateTime endTime)
        {
            // Compares only the time of day, with both ends inclusive; the dates of the three
            // values play no part. A band whose end time of day is earlier than its start, such as
            // 22:00 to 02:00, contains no time under this test.
            if (bookingDateTime.TimeOfDay >= startTime.TimeOfDay && bookingDateTime.TimeOfDay <= endTime.TimeOfDay)
            {
                return true;
            }

            return false;
        }

        internal static int GetRecordTypeInd(DateTime startDateTime)
        {
            // DayOfWeek numbers Sunday 0 to Saturday 6, so this gives Sunday 1 through Saturday 7,
            // the values weekday calendar rows use. 0 is left for rows tied to a single date.
            return 1 + (int)startDateTime.DayOfWeek;
        }

        /// <summary>
        /// DataSet must hold its tables in the fixed order read by
        /// ConvertDataSetToBookingSessionList. MidnightOffset is a number of hours.
        /// UseSessionSiteFormidnightOffset replaces that single offset with each booking's own site
        /// offset.
        /// </summary>
        public class ConvertDataSetToBookingSessionListRequest
        {
            public DateTime CurrentDateTime { get; set; }
            public DataSet DataSet { get; set; }
            public int MemberId { get; set; }
            public bool IsInfringing { get; set; }
            public bool TillMidnight { get; set; }
            public decimal MidnightOffset { get; set; }
            public int LookAheadDays { get; set; }
            public bool UseSessionSiteFormidnightOffset { get; set; } = false;
        }


        internal IEnumerable<BookingSession> ConvertDataSetToBookingSessionList(ConvertDataSetToBookingSessionListRequest req)
        {
            // Both checks run before any mapping. The parameter name reported for a null DataSet
            // is "ds".
            if (req.DataSet == null)
            {
                throw new ArgumentNullException("ds", "Null dataset passed into method ConvertDataSetToBookingSessionList");
            }

            if (req.DataSet.Tables == null || req.DataSet.Tables.Count < 10)
            {
                throw new ArgumentException("Dataset passed into method ConvertDataSetToBookingSessionList must have at least 10 data tables in it");
            }

            // Table order is fixed: 0 bookings, 1 booking products, 2 activity restrictions, 3
            // subscriptions, 4 PLOs, 5 product prices, 6 the member's price level, 7 product time
            // bands, 8 calendars, 9 subscription type links, 10 party details for the bookings.
            // All tables are mapped here as soon as the method is called, so column errors surface
            // at once, while the session list itself is produced lazily.
            var convertEntityListsRequest = new ConvertEntityListsToBookingSessionListRequest
            {
                CurrentDateTime         = req.CurrentDateTime,
                MemberId                = req.MemberId,
                MemberPriceLevelId      = GetPriceLevelId(req.DataSet.Tables[6]),
                IsInfringing            = req.IsInfringing,
                Bookings                = MapBookingItems(req.DataSet.Tables[0],req.DataSet.Tables[10]),
                BookingProducts         = MapBookingProductItems(req.DataSet.Tables[1]),
                Subscriptions           = MapSubscriptionItems(req.DataSet.Tables[3]),
                PLOs                    = MapPloItems(req.DataSet.Tables[4]),
                ProductPrices           = MapProductPriceItems(req.DataSet.Tables[5]),
                ProductTimeBands        = MapProductTimeBandItems(req.DataSet.Tables[7]),
                Calendars               = MapCalendarItems(req.DataSet.Tables[8]),
                TillMidnight            = req.TillMidnight,
                MidnightOffset          = req.MidnightOffset,
                LookAheadDays           = req.LookAheadDays,
                SubTypeLinks            = MapSubTypeLinkItems(req.DataSet.Tables[9]),
                UseSessionSiteFormidnightOffset = req.UseSessionSiteFormidnightOffset,
                ActivityRestrictions    = MapActivityRestrictionItems(req.DataSet.Tables[2])
            };

            return ConvertEntityListsToBookingSessionList(convertEntityListsRequest);
        }

        /// <summary>
        /// Carries the inputs for ConvertEntityListsToBookingSessionList. MemberId below 1 means a
        /// non-member: no free subscription, no PLOs, and the highest allowed price per product.
        /// MidnightOffset is in hours.
        /// </summary>
        public class ConvertEntityListsToBookingSessionListRequest
        {
            public DateTime CurrentDateTime { get; set; }
            public int MemberId { get; set; }
            public string MemberPriceLevelId { get; set; }
            public bool IsInfringing { get; set; }
            public List<BookingItem> Bookings { get; set; }
            public List<BookingProductItem> BookingProducts { get; set; }
            public List<ActivityRestrictionItem> ActivityRestrictions { get; set; }
            public List<SubscriptionItem> Subscriptions { get; set; }
            public List<PloItem> PLOs { get; set; }
            public List<ProductPriceItem> ProductPrices { get; set; }
            public List<ProductTimeBandItem> ProductTimeBands { get; set; }
            public List<CalendarItem> Calendars { get; set; }
            public bool TillMidnight { get; set; }
            public decimal MidnightOffset { get; set; }
            public int LookAheadDays { get; set; }
            public List<SubTypeLinkItem> SubTypeLinks { get; set; }
            public bool UseSessionSiteFormidnightOffset { get; set; } = false;
        }

        [Obsolete("'ConvertEntityListsToBookingSessionList(...)' is deprecated, please use 'ConvertEntityListsToBookingSessionList(ConvertEntityListsToBookingSessionListRequest req)' instead.",false)]
        internal IEnumerable<BookingSession> ConvertEntityListsToBookingSessionList(
            DateTime currentDateTime,
            int memberId,
            string memberPriceLevelId,
            bool isInfringing,
            List<BookingItem> bookings,
            List<BookingProductItem> bookingProducts,
            List<ActivityRestrictionItem> activityRestrictions,
            List<SubscriptionItem> subscriptions,
            List<PloItem> plos,
            List<ProductPriceItem> productPrices,
            List<ProductTimeBandItem> productTimeBands,
            List<CalendarItem> calendars,
            bool tillMidnight,
            int midnightOffset,
            int lookAheadDays,
            List<SubTypeLinkItem> subTypeLinks,
            bool useSessionSiteFormidnightOffset = false)
        {
            // The int midnightOffset widens to the decimal property; every other argument is
            // copied unchanged into the request.
            var req = new ConvertEntityListsToBookingSessionListRequest
            {
                CurrentDateTime         = currentDateTime,
                MemberId                = memberId,
                MemberPriceLevelId      = memberPriceLevelId,
                IsInfringing            = isInfringing,
                Bookings                = bookings,
                BookingProducts         = bookingProducts,
                ActivityRestrictions    = activityRestrictions,
                Subscriptions           = subscriptions,
                PLOs                    = plos,
                ProductPrices           = productPrices,
                ProductTimeBands        = productTimeBands,
                Calendars               = calendars,
                TillMidnight            = tillMidnight,
                MidnightOffset          = midnightOffset,
                LookAheadDays           = lookAheadDays,
                SubTypeLinks            = subTypeLinks,
                UseSessionSiteFormidnightOffset = useSessionSiteFormidnightOffset
            };

            var bookingSessions = ConvertEntityListsToBookingSessionList(req);
            return bookingSessions;
        }

        internal IEnumerable<BookingSession> ConvertEntityListsToBookingSessionList(
            ConvertEntityListsToBookingSessionListRequest req)
        {
            // The method is an iterator, so nothing here runs until the result is enumerated. Each
            // enumeration repeats the whole calculation, including any per-site offset lookups.
            var currentDateTime                    = req.CurrentDateTime;
            var memberId                           = req.MemberId;
            var memberPriceLevelId                 = req.MemberPriceLevelId;
            var isInfringing                       = req.IsInfringing;
            var tillMidnight                       = req.TillMidnight;
            var lookAheadDays                      = req.LookAheadDays;
            var bookings                           = req.Bookings;

            var calendars                          = req.Calendars;
            var productTimeBands                   = req.ProductTimeBands;
            var subscriptions                      = req.Subscriptions;
            var plos                               = req.PLOs;
            var prices                             = req.ProductPrices;
            var subTypeLinks                       = req.SubTypeLinks;
            var activityRestrictions               = req.ActivityRestrictions;
            var midnightOffset                     = req.MidnightOffset;
            var useSessionSiteFormidnightOffset    = req.UseSessionSiteFormidnightOffset;

            var bookingProducts                    = req.BookingProducts;


            // Shifting the current time back by the offset makes early hours count as the previous
            // day; for example, offset 2 at 01:00 gives 23:00 of the day before.
            var dateTimeWithMidnightOffset = GetDateTimeWithMidnightOffset(currentDateTime, midnightOffset);

            // ... apply look ahead day logic and get rid of bookings that don't fit
            if (useSessionSiteFormidnightOffset)
            {
                // Bookings outside the look-ahead window are removed before any pricing. In
                // per-site mode the window comes from currentDateTime and each booking's site;
                // otherwise it comes from the single shifted time.
                bookings = RestrictBookingsWithSessionSpecificMidnightOffset(currentDateTime, tillMidnight, lookAheadDays, bookings);
            }
            else
            {
                bookings = RestrictBookings(dateTimeWithMidnightOffset, tillMidnight, lookAheadDays, bookings);
            }

            foreach (var bookingRow in bookings)
            {
                if (useSessionSiteFormidnightOffset)
                {
                    // In per-site mode the offset and the shifted time are replaced for every
                    // booking, so the availability check below uses that booking's site.
                    midnightOffset = new MemberFacingConfig().GetMidnightOffsetSettings(bookingRow.SiteId);
                    dateTimeWithMidnightOffset = GetDateTimeWithMidnightOffset(currentDateTime, midnightOffset);
                }

                var bookingId      = bookingRow.BookingId;
                var startDateTime  = bookingRow.StartDateTime;
                var endDateTime    = bookingRow.EndDateTime;
                var activityId     = bookingRow.ActivityId;

                decimal? price     = null;
                bool purchaseAllowed = false;
                var timeBandIsValid = false;
                List<ProductTimeBandItem> timeBandIds = null;
                // ... get all bookingProducts for the current booking
                var bookingProductsThisBooking = bookingProducts.Where(bp => bp.BookingId == bookingId).ToList();
                List<MeldaRen.Core.Buisness.Product> allPayableProducts = null;
                // ... get the relevant productTimeBands for the start and end times of the booking
                timeBandIds = GetTimeBandId(startDateTime, endDateTime, bookingProductsThisBooking, productTimeBands, calendars).ToList();
                // ... will return false if timeBand as a restriction
                timeBandIsValid = TimeBandValid(bookingProductsThisBooking, timeBandIds);
                string priceLevelIdUsed= null;
                if (timeBandIsValid)
                {
                    // Pricing is attempted only when every product has an open band. Otherwise
                    // price and priceLevelIdUsed stay null, and the availability check below then
                    // takes its branch for an unknown price level.
                    price = GetPrice(currentDateTime, memberId, memberPriceLevelId, isInfringing, bookingId, activityId, startDateTime, endDateTime, timeBandIds, bookingProductsThisBooking, subscriptions, plos, prices, out purchaseAllowed, out priceLevelIdUsed, calendars, subTypeLinks);
                }

                // Restrictions are matched to the activity ignoring case. The filter is lazy and
                // is evaluated inside GetAvailableByActivityRestriction.
                var activityRestrictionsForActivity = activityRestrictions.Where(ar => ar.ActivityId.Equals(activityId, StringComparison.InvariantCultureIgnoreCase));

                // valid activityRestriction?
                bool available;
                var getAvailableByActivityRestrictionRequest = new GetAvailableByActivityRestrictionRequest
                {
                    CurrentDateTime           = currentDateTime,
                    DateTimeWithMidnightOffset= dateTimeWithMidnightOffset,
                    StartDateTime             = startDateTime,
                    LookAheadDays             = lookAheadDays,
                    MidnightOffset            = midnightOffset,
                    TillMidnight              = tillMidnight,
                    PriceLevelIdUsed          = priceLevelIdUsed,
                    ActivityRestrictions      = activityRestrictionsForActivity
                };

                available = GetAvailableByActivityRestriction(getAvailableByActivityRestrictionRequest);

                // ... if it's a party, convert all the products with resourceInd == 0 to new additionalPartyDetails structure
                if (bookingRow.PartyInd == 1)
                {
                    allPayableProducts = new List<MeldaRen.Core.Buisness.Product>();
                    var allPayableProductData = bookingProductsThisBooking.Where(x => x.ResourceInd == 0);
                    foreach (var allPayableProduct in allPayableProductData)
                    {
                        var timeBandId = timeBandIds.FirstOrDefault(x => x.ProductId == allPayableProduct.ProductId);
                        if (timeBandId != null)
                        {
                            allPayableProducts.Add(new Core.Buisness.Product()
                            {
                                ProductID = allPayableProduct.ProductId,
                                ProductDescription = allPayableProduct.Description,
                                TimeBandID = timeBandId.TimeBandId
                            });
                        }
                    }
                }
                
                // A slot is returned only when all its bands are open and the activity is
                // available. Price and purchase state then shape only the session's contents.
                if (ReturnSlot(true, timeBandIsValid, available, price, purchaseAllowed))
                {
                    yield return GenerateBookingSession(bookingRow, price, purchaseAllowed, memberId, allPayableProducts);
                }
            }
        }

        internal static bool ReturnSlot(bool bookingProductsAreValid, bool timeBandIsValid, bool available, decimal? price, bool purchaseAllowed)
        {
            // The & operator evaluates all three operands; the result is true only when all three
            // flags are true.
            return bookingProductsAreValid &
                   timeBandIsValid         &
                   available;
        }

        internal static BookingSession GenerateBookingSession(BookingItem bookingRow, decimal? price, bool purchaseAllowed, int memberId, List<MeldaRen.Core.Buisness.Product> allPayableProducts = null)
        {
            if (bookingRow == null)
            {
                return null;
            }

            // Both the waiting list fields and the slot count depend on purchaseAllowed. For
            // example, with purchaseAllowed false and memberId 5, the session shows 0 slots,
            // WaitingListInd 0, WaitingListCount 0 and a null WaitingListPosition.
            var waitingListInd = GetWaitingListInd(bookingRow, purchaseAllowed);

            // A missing price becomes 0.0 in the session. ResourceId and ResourceDescription come
            // from the booking's location fields, and party details pass straight through.
            var bookingSession = new BookingSession
            {
                ActivityGroupId                 = bookingRow.ActivityGroupId,
                ActivityDescription             = bookingRow.Description,
                ActivityGroupDescription        = bookingRow.ActivityGroupDescription,
                ActivityId                      = bookingRow.ActivityId,
                ActivityWebComments             = bookingRow.WebComments,
                BookingId                       = bookingRow.BookingId,
                BookingRef                      = bookingRow.BookingRef,
                EndTimeUTC                      = bookingRow.EndDateTime,
                ImageURL                        = null,
                MaxBookees                      = bookingRow.MaxBookees,
                PaidBySub                       = bookingRow.PaidBySub,
                Price                           = price.HasValue ? price.Value : 0.0m,
                ResourceId                      = bookingRow.LocationId,
                ResourceDescription             = bookingRow.Location,
                SiteDescription                 = bookingRow.SiteDescription,
                SiteId                          = bookingRow.SiteId,
                SlotsAvailable                  = SlotsAvailable(bookingRow, purchaseAllowed, memberId),
                StartTimeUTC                    = bookingRow.StartDateTime,
                WaitingListCount                = waitingListInd == 1 ? bookingRow.WaitingListBookeeCount : 0,
                WaitingListInd                  = waitingListInd,
                WaitingListPosition             = waitingListInd == 1 ? bookingRow.WaitingListPosition : null,
                ProductDetailsForParty          = allPayableProducts,
                AdditionalPartyDetails          = bookingRow.PartyDetails
            };

            // Sale status is applied after construction, from the nullable SaleStatusInd.
            bookingSession.SetSaleStatus(bookingRow.SaleStatusInd);

            return bookingSession;
        }

        internal static bool TimeBandValid(List<BookingProductItem> bookingProductsThisBooking, List<ProductTimeBandItem> timeBandIds)
        {
            // Null lists count as invalid. Otherwise every product needs a band (the two counts
            // must match) and no band may restrict entry, so a single NOACC fallback or restricted
            // band invalidates the whole booking.
            if (timeBandIds == null || bookingProductsThisBooking == null)
            {
                return false;
            }

            var ptbs = timeBandIds.ToList();

            return ptbs.Count() == bookingProductsThisBooking.Count() && ptbs.All(tb => !tb.RestrictEntryInd);
        }

        internal static DateTime GetDateTimeWithMidnightOffset(DateTime currentDateTime, decimal midnightOffset)
        {
            // The offset is subtracted as hours, so 1.5 moves the time back 90 minutes and a
            // negative offset moves it forward.
            return currentDateTime.AddHours(0 - (double)midnightOffset);
        }

        /// <summary>
        /// Compare products being booked with product time bands to determine whether they can be booked
        /// </summary>
        internal ProductTimeBandItem GetTimeBandIdForProduct(string productId, DateTime startDateTime,  DateTime endDateTime,  IEnumerable<ProductTimeBandItem> productTimeBands, IEnumerable<CalendarItem> calendars)
        {
            // A null productId goes straight to the NOACC band. Otherwise product time bands are
            // searched first, then calendars.
            if (productId != null)
            {
                var workingProductTimeBands = productTimeBands.ToList();

                if (workingProductTimeBands.Count > 0)
                {
                    // A restricted band overlapping the session is returned ahead of open bands,
                    // so a restriction found here ends the search and calendars are not consulted.
                    var ptb = GetMatchingProductTimeBand(productId, startDateTime, endDateTime, workingProductTimeBands);

                    if (ptb != null)
                    {
                        return ptb;
                    }
                }

                // ... calendar fallback only if productTimeBands doesn't have a match
                if (calendars.Any())
                {
                    // Calendars are searched only when no product band matched, including when the
                    // band list is empty.
                    var calendarPtb = GetMatchingCalendar(productId, startDateTime, calendars);
                    if (calendarPtb != null)
                    {
                        return calendarPtb;
                    }
                }
            }

            // ... regardless, if no matches were found, return the no access timeband as a fallback
            return GetNoAccProductTimeBand(productId);
        }

        internal static ProductTimeBandItem GetMatchingCalendar(string productId, DateTime startDateTime, IEnumerable<CalendarItem> calendars)
        {
            // Without calendars or a product id there is nothing to match, and the caller falls
            // back further.
            if (calendars == null || productId == null)
            {
                return null;
            }

            // Product ids are compared ignoring case; calendar rows with an empty product id never
            // match a product here.
            var filteredCalenders = calendars.Where(c => productId.Equals(c.ProductId, StringComparison.InvariantCultureIgnoreCase));

            return GetMatchingCalendarFiltered(productId, startDateTime,  filteredCalenders);
        }

        internal static ProductTimeBandItem GetMatchingCalendarFiltered(string productId, DateTime startDateTime, IEnumerable<CalendarItem> filteredCalenders)
        {
            // Matching uses only the session's start; its end plays no part.
            var workingCalendars = filteredCalenders.ToList();

            if (workingCalendars.Count == 0)
            {
                return null;
            }

            // Date-specific rows (RecordTypeInd 0) for the session's date take over the whole day.
            // If any exist, weekday rows are ignored even when none of the date-specific rows
            // covers the start time, and null is returned in that case.
            var workingCalendarsSpecialDay = workingCalendars.Where(c => c.CDate.Date == startDateTime.Date && c.RecordTypeInd == 0).ToList();

            if (workingCalendarsSpecialDay.Count > 0)
            {
                // Among rows whose time-of-day range includes the start, the one with the earliest
                // StartTime wins. For example, rows 08:00–12:00 and 10:00–14:00 both cover an
                // 11:00 start, and the 08:00 row is chosen.
                var currentCalenderEntry = workingCalendarsSpecialDay
                    .Where(c=> TimeIsInRange(startDateTime, c.StartTime, c.EndTime))
                    .OrderBy(c=> c.StartTime)
                    .ToList();

                if (currentCalenderEntry.Count > 0)
                {
                    var calendarForHighestSpecialDayTimeBand = currentCalenderEntry.First();
                    return ConvertCalendarToProductTimeBandItem(productId, calendarForHighestSpecialDayTimeBand);
                }

                return null;
            }

            // Without date-specific rows, only weekday rows for the session's day of week are
            // considered, using the same earliest-start rule.
            var standardCalendars = workingCalendars.Where(c => c.RecordTypeInd == GetRecordTypeInd(startDateTime)).ToList();

            if (standardCalendars.Count == 0)
            {
                return null;
            }

            var currentCalenderEntryForDay = standardCalendars
                .Where(c => TimeIsInRange(startDateTime, c.StartTime, c.EndTime))
                .OrderBy(c => c.StartTime)
                .ToList();

            if (currentCalenderEntryForDay.Any())
            {
                var firstCalendarEntryForDay = currentCalenderEntryForDay.First();

                return ConvertCalendarToProductTimeBandItem(productId, firstCalendarEntryForDay);
            }
            return null;
        }

        internal static ProductTimeBandItem GetMatchingProductTimeBand(string productId, DateTime startDateTime, DateTime endDateTime, IEnumerable<ProductTimeBandItem> productTimeBands)
        {
            if (productId == null || productTimeBands == null)
            {
                return null;
            }

            var ptbs = productTimeBands.ToList();

            // ... check whether this ptb has a restriction, if so it overrides anything else
            var ptbRestriction= ptbs.Where(ptb => productId.Equals(ptb.ProductId, StringComparison.InvariantCultureIgnoreCase) &&
                                                  ptb.StartDateTime < endDateTime &&
                                                  ptb.EndDateTime > startDateTime &&
                                                  ptb.RestrictEntryInd);
            var restriction = ptbRestriction.FirstOrDefault();

            if (restriction != null)
            {
                return restriction;
            }

            // Open bands must contain the start instant; a band starting exactly at the
            // session start matches. The earliest-starting match wins.
            var candidatePtbs = ptbs.Where(ptb => productId.Equals(ptb.ProductId, StringComparison.InvariantCultureIgnoreCase) &&
                                                       ptb.StartDateTime <= startDateTime &&
                                                       ptb.EndDateTime > startDateTime &&
                                                       !ptb.RestrictEntryInd
                                                   ).OrderBy(ptb => ptb.StartDateTime);
            return candidatePtbs.FirstOrDefault();

        }

        /// <summary>
        /// Check for the activityRestriction object having a ForwardBookingPeriod property, and if the activity falls outside of the bounds
        /// then return false for this slot
        /// </summary>
        internal bool GetAvailableByActivityRestriction(GetAvailableByActivityRestrictionRequest req)
        {
            // The start is checked against the same window as RestrictBookings, built from the
            // shifted time. A session past the window end is therefore unavailable even when no
            // restrictions exist.
            var currentDateTime                     = req.CurrentDateTime;
            var dateTimeWithMidnightOffset          = req.DateTimeWithMidnightOffset;
            var startDateTime                       = req.StartDateTime;
            var activityRestrictions                = req.ActivityRestrictions;
            var priceLevelIdUsed                    = req.PriceLevelIdUsed;
            var tillMidnight                        = req.TillMidnight;
            var midnightOffset                      = req.MidnightOffset;
            var lookAheadDays                       = req.LookAheadDays;

            var maxEndOfSession =GetEndOfDateRange(tillMidnight, dateTimeWithMidnightOffset, lookAheadDays);
            if (req.StartDateTime > maxEndOfSession)
            {
                return false;
            }

            // A missing or empty restriction list leaves the session available.
            if (req.ActivityRestrictions == null)
            {
                return true;
            }

            var uniqueActivityRestictions =req.ActivityRestrictions.ToList();

            if (!uniqueActivityRestictions.Any())
            {
                return true;
            }
            // ... no prices supplied and possibly a mix of forwardBookingPeriods for the different priceLevels
            // ... in which case we allow this booking to display
            if (req.PriceLevelIdUsed == null)
            {
                // ... if any(pl=0) then it's fine, otherwise if all(pl = non-zero) then it's fine
                var forwardBookingPeriods = uniqueActivityRestictions.Select(ar => ar.ForwardBookingPeriod).ToList();
                // With no price level known, any zero period lifts the limit; otherwise the
                // longest period applies. For example, periods 3 and 7 are checked against 7,
                // while periods 0 and 7 make the session available.
                var minForwardBookingPeriod = forwardBookingPeriods.Min();
                if (minForwardBookingPeriod == 0)
                {
                    return true;
                }

                var maxForwardBookingPeriod = forwardBookingPeriods.Max();
                return CheckForwardBookingPeriod(currentDateTime, dateTimeWithMidnightOffset, startDateTime, maxForwardBookingPeriod, tillMidnight);
            }
            else
            {
                // ... check for the activity restriction price level
                var arForPriceLevel = uniqueActivityRestictions.FirstOrDefault(ar => ar.PriceLevelId.Equals(req.PriceLevelIdUsed, StringComparison.InvariantCultureIgnoreCase));

                // Only the first restriction for the used price level counts, matched ignoring
                // case. No restriction for that level means no limit.
                if (arForPriceLevel == null)
                {
                    return true;
                }

                // ... field is not null, but 0 - we allow all forward bookings for this price person
                if (arForPriceLevel.ForwardBookingPeriod == 0)
                {
                    return true;
                }

                return CheckForwardBookingPeriod(currentDateTime, dateTimeWithMidnightOffset, startDateTime, arForPriceLevel.ForwardBookingPeriod, tillMidnight);
            }
        }

        [Obsolete("'GetAvailableByActivityRestriction(...)' is deprecated, please use 'GetAvailableByActivityRestriction(GetAvailableByActivityRestrictionRequest req)' instead.", false)]
        internal bool GetAvailableByActivityRestriction(DateTime currentDateTime, DateTime dateTimeWithMidnightOffset, DateTime startDateTime, IEnumerable<ActivityRestrictionItem> activityRestrictions, string priceLevelIdUsed, bool tillMidnight, int midnightOffset, int lookAheadDays)
        {
            // The int midnightOffset widens to decimal; everything else is copied unchanged into
            // the request.
            var req = new GetAvailableByActivityRestrictionRequest
            {
                CurrentDateTime           = currentDateTime,
                DateTimeWithMidnightOffset= dateTimeWithMidnightOffset,
                StartDateTime             = startDateTime,
                ActivityRestrictions      = activityRestrictions,
                PriceLevelIdUsed          = priceLevelIdUsed,
                TillMidnight              = tillMidnight,
                MidnightOffset            = midnightOffset,
                LookAheadDays             = lookAheadDays
            };


            var result = GetAvailableByActivityRestriction(req);
            return result;
        }

        /// <summary>
        /// DateTimeWithMidnightOffset should be CurrentDateTime shifted by
        /// GetDateTimeWithMidnightOffset, since all day boundaries are taken from it.
        /// CurrentDateTime supplies only the time of day for the forward booking cut-off.
        /// </summary>
        public class GetAvailableByActivityRestrictionRequest
        {
            public DateTime CurrentDateTime { get; set; }
            public DateTime DateTimeWithMidnightOffset { get; set; }
            public DateTime StartDateTime { get; set; }
            public IEnumerable<ActivityRestrictionItem> ActivityRestrictions { get; set; }
            public string PriceLevelIdUsed { get; set; }
            public bool TillMidnight { get; set; }
            public decimal MidnightOffset { get; set; }
            public int LookAheadDays { get; set; }
        }


        /// <summary>
        /// This checks to see if the start date/time is before the forwardBookingPeriod restriction
        /// offset from the current time. I.e. if the forwardBookingPeriod is set to 7 days then any
        /// activity starting within a week from now will be allowed
        /// </summary>
        /// <param name="currentDateTime"></param>
        /// <param name="dateTimeWithMidnightOffset"></param>
        /// <param name="startDateTime"></param>
        /// <param name="forwardBookingPeriod"></param>
        /// <returns></returns>
        internal static bool CheckForwardBookingPeriod(DateTime currentDateTime, DateTime dateTimeWithMidnightOffset, DateTime startDateTime, int forwardBookingPeriod, bool tillMidnight)
        {
            // These are the minutes since midnight of the unshifted current time; the
            // non-tillMidnight cut-off uses them.
            int offsetMinutes = (int)(currentDateTime.Subtract(currentDateTime.Date).TotalMinutes);

            if (tillMidnight)
            {
                // The session must start before midnight at the beginning of the day
                // forwardBookingPeriod days after the shifted date. For example, with shifted day
                // D and period 7, a start at D+6 23:59 passes and a start at D+7 00:00 does not.
                if ((dateTimeWithMidnightOffset.Date.AddDays(forwardBookingPeriod)) > startDateTime)
                {
                    return true;
                }
            }
            else
            {
                // The cut-off is forwardBookingPeriod minus one days after the shifted date, at
                // the current unshifted time of day, inclusive. For example, at 10:30 (630
                // minutes) on day D with period 7, a start at D+6 10:30 passes and D+6 10:31 does
                // not. If the offset moved the shifted time into the previous day, the cut-off
                // moves back a day too.
                if ((dateTimeWithMidnightOffset.Date.AddDays(forwardBookingPeriod - 1).AddMinutes(offsetMinutes)) >= startDateTime)
                {
                    return true;
                }
            }

            return false;
        }

        internal bool IsValidSub(SubscriptionItem sub, DateTime dateTime)
        {
            if (sub == null)
            {
                return false;
            }

            // The time of day is dropped from dateTime, and both ends are inclusive, so a
            // subscription ending on a given date covers every session on that date.
            if (dateTime.Date <= sub.EndDate && dateTime.Date >= sub.StartDate)
            {
                return true;
            }

            return false;
        }

        internal decimal? GetPrice(
            DateTime currentDateTime,
            int memberId,
            string memberPriceLevelId,
            bool isInfringing,
            int bookingId,
            string activityId,
            DateTime startDateTime,
            DateTime endDateTime,
            List<ProductTimeBandItem> timeBandIds,
            List<BookingProductItem> bookingProducts,
            List<SubscriptionItem> subscriptions,
            List<PloItem> plos,
            List<ProductPriceItem> prices,
            out bool purchaseAllowed,
            out string priceLevelIdUsed,
            List<CalendarItem> calendars,
            List<SubTypeLinkItem> subTypeLinks
            )
        {
            // Both out values start cleared. The paths below overwrite them only when they find a
            // price or a free subscription.
            purchaseAllowed = false;
            priceLevelIdUsed = null;

            // ... look through required entities for a match - if there are none then return null
            if (bookingProducts == null || bookingProducts.Count == 0 || prices == null || prices.Count == 0)
            {
                // Without any products or price rows there is no price, and the booking stays
                // unpurchasable.
                return null;
            }

            // Check if this activity is free of charge for this member because of a subscription
            if (memberId > 0 && ActivityIsFreeWithSub(activityId, subTypeLinks, subscriptions, startDateTime, calendars))
            {
                // A member whose valid subscription type links to this activity gets it for 0.00,
                // purchasable at the member's own price level, before any price lookup.
                purchaseAllowed = true;
                priceLevelIdUsed = memberPriceLevelId;
                return 0.0m;
            }

            // Members flagged as infringing, and non-members, never use PLO prices.
            bool mayUsePlo = !isInfringing && memberId > 0;

            // ... if memberId==0 then the subscriptions collection is empty, hence mayUsePlo== false
            bool hasPlo;
            // hasPlo is true only when a PLO for this activity matches a subscription valid on the
            // session's date and calendar; validPlos then holds those PLOs.
            var validPlos = HasValidPlos(mayUsePlo, subscriptions, plos, activityId, startDateTime, out hasPlo, calendars);

            decimal? nonMemberPrice= null;
            string ploPriceLevelUsed = null;
            bool ploPurchaseAllowed = false;

            // ... for a non-member the member price level id is irrelevant - and no PLO prices apply either
            if (memberId < 1)
            {
                // Non-members are priced by GetNonMemberPrice, which takes the dearest allowed
                // price per product across all levels; priceLevelIdUsed stays null.
                var nonMemberResult = GetNonMemberPrice(currentDateTime, isInfringing, memberId, bookingProducts, bookingId, prices, timeBandIds, memberPriceLevelId, out purchaseAllowed);
                return nonMemberResult;
            }

            // The member is priced at their own level first. Then, if a PLO applies, the PLO price
            // is computed into nonMemberPrice for comparison.
            var memberPrice = GetMemberPrice(currentDateTime, isInfringing, memberId, bookingProducts, bookingId, prices, timeBandIds, memberPriceLevelId, out purchaseAllowed, out priceLevelIdUsed);

            // ... Add PLOs
            if (hasPlo)
            {
                nonMemberPrice = GetPloPrice(currentDateTime, validPlos, bookingProducts, bookingId, prices, timeBandIds, out ploPurchaseAllowed, out ploPriceLevelUsed);
            }

            if (memberPrice != null && nonMemberPrice != null)
            {
                // ... price is the cheaper of the two prices
                if ((memberPrice < nonMemberPrice) && ((memberPrice != null) || (nonMemberPrice != null)))
                {
                    return memberPrice;
                }
                else
                {
                    priceLevelIdUsed = ploPriceLevelUsed;
                    purchaseAllowed = ploPurchaseAllowed;
                    return nonMemberPrice;
                }
            }
            else if (memberPrice != null)
            {
                // If only one price exists, its own level and purchase flag are reported. With
                // neither, null is returned with the values GetMemberPrice left: false and null.
                return memberPrice;
            }
            else if (nonMemberPrice != null)
            {
                priceLevelIdUsed = ploPriceLevelUsed;
                purchaseAllowed = ploPurchaseAllowed;
                return nonMemberPrice;
            }
            else
            {
                return null;
            }
        }

        internal bool ActivityIsFreeWithSub(string activityId, List<SubTypeLinkItem> subTypeLinks, List<SubscriptionItem> subscriptions, DateTime startDateTime, IEnumerable<CalendarItem> calendars)
        {
            // Needs an activity id and non-empty link and subscription lists; otherwise the
            // activity is not free.
            if ((activityId != null) && (subTypeLinks != null) && (subTypeLinks.Count > 0) && (subscriptions != null) && (subscriptions.Count > 0))
            {
                var activitiesWithSubTypeLinks = subTypeLinks.Where(stl => stl.ActivityId.Equals(activityId, StringComparison.InvariantCultureIgnoreCase));
                if (activitiesWithSubTypeLinks.Any())
                {
                    // Subscription types are compared upper-cased, so case does not matter. A
                    // subscription counts only if it is within its dates and its calendar has an
                    // open entry at the session's start.
                    var validSubTypeSubscriptions = subscriptions.Where(s => activitiesWithSubTypeLinks.Select(a => a.SubTypeId.ToUpper()).Contains(s.SubTypeId.ToUpper()));
                    var validSubTypeSubscriptionsMatched = validSubTypeSubscriptions.Where(s => IsValidSub(s, startDateTime) && IsValidSubCalendar(s, startDateTime, calendars));
                    if (validSubTypeSubscriptionsMatched.Any())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal IEnumerable<PloItem> HasValidPlos(bool mayUsePlo, IEnumerable<SubscriptionItem> subscriptions, IEnumerable<PloItem> plos, string activityId, DateTime startDateTime, out bool hasPlo, IEnumerable<CalendarItem> calendars)
        {
            // When PLOs may not be used, or nothing qualifies, the result is null or an empty
            // sequence and hasPlo is false.
            hasPlo = false;
            IEnumerable<PloItem> validPlosFound = null;

            if (mayUsePlo)
            {
                if ((subscriptions != null) && (plos != null) && subscriptions.Any())
                {
                    var filteredPlos = plos.Where(plo => plo.ActivityId.Equals(activityId, StringComparison.InvariantCultureIgnoreCase));

                    if (filteredPlos.Any())
                    {
                        // ... otherwise we know that there are plos for this activity, so check subscriptions for matches
                        var validSubs = subscriptions.Where(s => IsValidSub(s, startDateTime) && IsValidSubCalendar(s, startDateTime, calendars));

                        if (validSubs.Any())
                        {
                            // Subscription type ids are matched to PLOs with exact case here. The
                            // sequence is deferred and is evaluated again each time it is
                            // enumerated, including inside GetPloPrice.
                            validPlosFound = filteredPlos.Where(plo => validSubs.Select(s => s.SubTypeId).Contains(plo.SubTypeId));
                            if (validPlosFound.Any())
                            {
                                hasPlo = true;
                            }
                        }
                    }
                }
            }
            return validPlosFound;
        }

        internal static bool IsValidSubCalendar(SubscriptionItem subItem, DateTime startDateTime, IEnumerable<CalendarItem> calendars)
        {
            // A subscription without a calendar id, or a missing calendar list, never validates.
            if ((calendars == null) || (subItem == null) || (subItem.CalendarId == null))
            {
                return false;
            }

            // retrieve only calendar entries where linked product id is an empty string
            var filteredCalenders = calendars.Where(ptb => string.IsNullOrEmpty(ptb.ProductId) && 
                                                          subItem.CalendarId.Equals(ptb.CalendarId, StringComparison.InvariantCultureIgnoreCase));

            // match time bands as normal with these, but will be no kind of RestrictEntryInd colum - don't want time band and time segment functionality to interfer with each other
            var targetPtb = GetMatchingCalendarFiltered(null, startDateTime, filteredCalenders);

            // The entry is chosen by the same date-specific-then-weekday search used for product
            // calendars. No entry covering the start means invalid, and an entry that restricts
            // entry is invalid too.
            if (targetPtb == null)
            {
                return false;
            }

            return !targetPtb.RestrictEntryInd;
        }

        internal decimal? GetMemberPrice(DateTime currentDateTime, bool isInfringing, int memberId, IEnumerable<BookingProductItem> bookingProducts, int bookingId, IEnumerable<ProductPriceItem> prices, IEnumerable<ProductTimeBandItem> timeBandIds, string memberPriceLevelId, out bool purchaseAllowed, out string priceLevelIdUsed)
        {
            if (bookingProducts != null && prices != null)
            {
                // These are the products of this booking; repeats are counted, which matters for
                // the count comparison below.
                var relevantProductIds = bookingProducts.Where(bp => bp.BookingId == bookingId).Select(bp => bp.ProductId);

                var relevantProductCount = relevantProductIds.Count();
                if (relevantProductCount > 0)
                {
                    // get all relevant productPrices
                    var relevantProductPrices = prices.Where(pp => pp.TimeBandId.Equals(timeBandIds.Where(tb => tb.ProductId.Equals(pp.ProductId, StringComparison.InvariantCultureIgnoreCase)).Select(tb => tb.TimeBandId).FirstOrDefault(), StringComparison.InvariantCultureIgnoreCase)
                                                      && relevantProductIds.Contains(pp.ProductId)
                                                      && pp.PriceLevelId.Equals(memberPriceLevelId, StringComparison.InvariantCultureIgnoreCase)
                                                     );

                    // ... mainly for speed, limit down to the ones where bookings are allowed first
                    var relevantAllowedProductPrices = relevantProductPrices.Where(pp => pp.PurchaseAllowedInd);

                    // A price row counts when its product is in the booking, its time band equals
                    // the band chosen for that product (first match, ignoring case), its level is
                    // the member's, and purchase is allowed. The booking is priced only when the
                    // number of such rows equals the number of products. For example, A at 3.00
                    // and B at 2.50 give 5.50, but if B's row disallows purchase the count is 1
                    // and null is returned.
                    var relevantAllowedProductPricesCount = relevantAllowedProductPrices.Count();
                    if (relevantAllowedProductPricesCount == relevantProductCount)
                    {
                        var sum = relevantAllowedProductPrices.Sum(pp => pp.Price);
                        purchaseAllowed = true;
                        priceLevelIdUsed = memberPriceLevelId;
                        return sum;
                    }
                }
            }

            purchaseAllowed = false;
            priceLevelIdUsed = null;
            return null;
        }

        internal decimal? GetNonMemberPrice(DateTime currentDateTime, bool isInfringing, int memberId, IEnumerable<BookingProductItem> bookingProducts, int bookingId, IEnumerable<ProductPriceItem> prices, IEnumerable<ProductTimeBandItem> timeBandIds, string memberPriceLevelId, out bool purchaseAllowed)
        {
            if (bookingProducts != null && prices != null)
            {
                var relevantProductIds = bookingProducts.Where(bp => bp.BookingId == bookingId).Select(bp => bp.ProductId);

                var relevantProductCount = relevantProductIds.Count();
                if (relevantProductCount > 0)
                {
                    // get all relevant productPrices
                    var relevantProductPrices = prices.Where(pp => pp.TimeBandId.Equals(timeBandIds.Where(tb => tb.ProductId.Equals(pp.ProductId, StringComparison.InvariantCultureIgnoreCase)).Select(tb => tb.TimeBandId).FirstOrDefault(), StringComparison.InvariantCultureIgnoreCase)
                                                      && relevantProductIds.Contains(pp.ProductId)
                                                     );

                    // ... mainly for speed, limit down to the ones where bookings are allowed first
                    var relevantAllowedProductPrices = relevantProductPrices.Where(pp => pp.PurchaseAllowedInd);

                    // ... for each productId select only the most expensive price from the set available to the current member
                    var productPricesPerProductId = relevantAllowedProductPrices.GroupBy(productPrice => productPrice.ProductId,
                                                        (productPrice) => productPrice.Price,
                                                        (productId, price) =>
                                                        new
                                                        {
                                                            MaxPrice = price.Max()
                                                        }
                        );
                    // ... no of rows is already reduced to one per product, see 'GROUP BY' clauses above,
                    // ... but we need to make sure that the 'appropriateProductPrices' rows cover all products being booked
                    var productPricesPerProductIdCount = productPricesPerProductId.Count();
                    // The same row filter applies without a price level. Rows are grouped by
                    // product, and the highest allowed price per product is summed, so a
                    // non-member pays the dearest level. For example, A at 3.00 and 5.00 and B at
                    // 2.00 give 7.00. The groups must cover as many products as were booked;
                    // otherwise null is returned.
                    if (productPricesPerProductIdCount == relevantProductCount)
                    {
                        purchaseAllowed = true;
                        return productPricesPerProductId.Sum(pp => pp.MaxPrice);
                    }
                }
            }

            purchaseAllowed = false;
            return null;
        }

        internal decimal? GetPloPrice(DateTime currentDateTime, IEnumerable<PloItem> validPlos, IEnumerable<BookingProductItem> bookingProducts, int bookingId, IEnumerable<ProductPriceItem> prices, IEnumerable<ProductTimeBandItem> timeBandIds, out bool purchaseAllowed, out string priceLevelIdUsed)
        {
            // Needs non-empty PLO, product and price collections; otherwise no PLO price exists.
            if (validPlos != null && validPlos.Any()
                && bookingProducts != null && bookingProducts.Any()
                && prices != null && prices.Any())
            {
                var relevantProductIds = bookingProducts.Where(bp => bp.BookingId == bookingId).Select(bp => bp.ProductId);

                var productCount = relevantProductIds.Count();
                if (productCount > 0)
                {
                    // These are the distinct price levels offered by the valid PLOs; the distinct
                    // step compares exact case.
                    var validPriceLevels = validPlos.Select(plo => plo.PriceLevelId).Distinct().ToList();

                    // ... get all relevant productPrices
                    var relevantProductPrices = prices.Where(pp => pp.TimeBandId.Equals(timeBandIds.Where(tb => tb.ProductId.Equals(pp.ProductId, StringComparison.InvariantCultureIgnoreCase)).Select(tb => tb.TimeBandId).FirstOrDefault(), StringComparison.InvariantCultureIgnoreCase)
                                                      && relevantProductIds.Contains(pp.ProductId)
                                                      && validPriceLevels.Contains(pp.PriceLevelId)
                                                     );

                    var relevantAllowedProductPrices = relevantProductPrices.Where(pp => pp.PurchaseAllowedInd);

                    // For each PLO price level, the allowed matching price rows are summed and
                    // counted. A level qualifies only if it has one row per booked product, and
                    // the cheapest qualifying total wins. For example, with 2 products, level L1
                    // with rows 3.00 and 2.00 (sum 5.00, count 2) beats level L2 with a single row
                    // of 1.00 (count 1), which does not qualify.
                    var productPricesPerProductIdPerPriceLevel = from pl in validPriceLevels
                                                                 from productPrice in relevantAllowedProductPrices
                                                                 where productPrice.PriceLevelId.Equals(pl, StringComparison.InvariantCultureIgnoreCase)
                                                                 group productPrice.Price by pl
                                                                    into pp
                                                                    select new
                                                                    {
                                                                        PriceLevelId = pp.Key,
                                                                        Price = pp.Sum(),
                                                                        RowCount = pp.Count()
                                                                    };

                    // OrderBy keeps the original order for equal totals, so on a tie the level
                    // listed first among the PLOs is used.
                    var candidates = productPricesPerProductIdPerPriceLevel.Where(p => p.RowCount == productCount).OrderBy(p => p.Price);

                    if (candidates.Any())
                    {
                        var cheapest = candidates.First();
                        purchaseAllowed = true;
                        priceLevelIdUsed = cheapest.PriceLevelId;
                        return cheapest.Price;
                    }
                }
            }

            // With no qualifying level, the booking has no PLO price and is not purchasable
            // through a PLO.
            purchaseAllowed = false;
            priceLevelIdUsed = null;

            return null;
        }
    }
}
