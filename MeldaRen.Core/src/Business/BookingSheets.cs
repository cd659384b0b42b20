/*
 * Builds booking sheets for resources and resource groups over a date range, at four levels of
 * detail. Every sheet starts from opening times plus booking exceptions, then gets bookings: a
 * summary, a summary with back-to-back slots merged, a public sheet that adds each booking's
 * priced products and resource groups, and a private sheet that also adds booked members. The
 * merged sheet is built on the summary and the private sheet on the public one, so each richer
 * sheet carries everything the sheet beneath it does. Null ID arrays become empty arrays before
 * any lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Data;
using MeldaRen.Core.HelperClasses;
using static MeldaRen.Core.Transport.BookingInfo;
using MeldaRen.Core.Transport.ResultObjects;
using Booking = MeldaRen.Core.Transport.ResultObjects.Booking;
using OpeningTimes = MeldaRen.Core.HelperClasses.OpeningTimes;

namespace MeldaRen.Core.Business
{
    public class BookingSheets
    {
        /// <summary>
        /// Largest gap between one booking's end and the next booking's start for MergeSlots to
        /// treat them as consecutive.
        /// </summary>
        private readonly TimeSpan _oneMinute = new TimeSpan(0,1,0);

        /// <summary>
        /// Get a summary booking sheet, merging consecutive slots into one record.
        /// </summary>
        /// <param name="resourceIds"></param>
        /// <param name="resourceGroupIds"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public BookingSheet GetMergedSummaryBookingSheet(string[] resourceIds, string[] resourceGroupIds,
            DateTime fromDate, DateTime toDate)
        {
            var summarySheet = GetSummaryBookingSheet(resourceIds, resourceGroupIds, fromDate, toDate);

            // Gathers the ID of every resource product booked anywhere on the sheet; duplicates
            // are dropped at the call below, and the result is the filter MergeSlots intersects
            // each booking's products with.
            var allProductIds = new List<string>();
            foreach (var bookingInfo in summarySheet.Bookings)
            {
                foreach (var resourceProduct in bookingInfo.ResourceProductsBooked)
                    allProductIds.Add(resourceProduct.ID);
            }

            summarySheet.Bookings = MergeSlots(summarySheet.Bookings, allProductIds.Distinct());
            return summarySheet;
        }
        
        /// <summary>
        /// Get a basic booking sheet, containing opening hours, exceptions and a summary of bookings.
        /// </summary>
        /// <param name="resourceIds"></param>
        /// <param name="resourceGroupIds"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public BookingSheet GetSummaryBookingSheet(string[] resourceIds, string[] resourceGroupIds, DateTime fromDate, DateTime toDate)
        {
            // Nulls become empty arrays so the opening-times, calendar and bookings lookups all
            // receive the same non-null arrays.
            if (resourceIds == null) resourceIds = new string[0];
            if (resourceGroupIds == null) resourceGroupIds = new string[0];

            // The sheet object is created here with opening times and exceptions; bookings are
            // then set on that same object.
            var bookingSheet = GetOpeningHoursAndExceptions(resourceIds, resourceGroupIds, fromDate, toDate);

            var myBookings = new Bookings();
            bookingSheet.Bookings = myBookings.GetBookingsForResourcesAndDates(resourceIds, resourceGroupIds,
                fromDate,
                toDate).ToArray();
   
            return bookingSheet;
        }

        public BookingSheet GetPublicBookingSheet(string[] resourceIds, string[] resourceGroupIds, DateTime fromDate,
            DateTime toDate)
        {
            if (resourceIds == null) resourceIds = new string[0];
            if (resourceGroupIds == null) resourceGroupIds = new string[0];

            var bookingSheet = GetOpeningHoursAndExceptions(resourceIds, resourceGroupIds, fromDate, toDate);

            var myBookings = new Bookings();

            // make all the data request in full
            bookingSheet.Bookings = myBookings.GetBookingsForResourcesAndDatesFullDetail(resourceIds, resourceGroupIds,
                fromDate,
                toDate).ToArray();
            // loop trough and add the priced products and resource product groups
            foreach (var bookingInfo in bookingSheet.Bookings)
            {
                // A new ActivityDetails is created and disposed for each booking, so activities
                // are loaded once per booking even when bookings share an activity.
                using (var acj = new ActivityDetails(bookingInfo.ActivityId))
                {
                    var pp = acj.GetPricedProducts();
                    // Runs on every priced product before its ID and descriptions are copied into
                    // the transport Product objects below.
                    pp.ForEach(prod => prod.PopulateBasicProductDetails());
                    bookingInfo.PricedProducts = pp.Select(product => new Transport.ResultObjects.Product
                    {
                        ID = product.ProductID,
                        Description = product.ProductDescription,
                        SecondLanguageDescription = product.SecondLanguageDescription
                    }).ToArray();
                    // Each resource group is flattened to its ID plus an array of its products'
                    // IDs and both descriptions.
                    bookingInfo.ResourceGroups = acj.GetResourceGroups().Select(group => new ResourceGroup
                    {
                        ID = group.ID,
                        ResourceProducts = group.Products.Select(product => new Transport.ResultObjects.Product
                        {
                            ID = product.ID,
                            Description = product.Description,
                            SecondLanguageDescription = product.SecondLanguageDesciption
                        }).ToArray()
                    }).ToArray();
                }
            }
            return bookingSheet;
        }

        public BookingSheet GetPrivateBookingSheet(string[] resourceIds, string[] resourceGroupIds, DateTime fromDate, DateTime toDate)
        {
                // Starting from the public sheet means the private sheet also carries priced
                // products and resource groups, with members added on top.
                var bookingSheet = GetPublicBookingSheet(resourceIds, resourceGroupIds, fromDate, toDate);

                foreach (var bookingInfo in bookingSheet.Bookings)
                {
                    // One business Booking is built per booking ID just to read its booked
                    // members, so these lookups grow with the number of bookings on the sheet.
                    var b = new Buisness.Booking(bookingInfo.BookingId);

                    bookingInfo.BookedMembers = b.GetBookedMembers().ToArray();
                }

                return bookingSheet;
        }

        private BookingSheet GetOpeningHoursAndExceptions(string[] resourceIds, string[] resourceGroupIds, DateTime fromDate, DateTime toDate)
        {
            var bookingSheet = new BookingSheet();
            var allexceptions = new List<BookingException>();

            // OpeningTimes supplies both the opening times and product-level booking exceptions;
            // the latter may come back null and are then skipped.
            var opningTimes = new OpeningTimes(resourceIds, resourceGroupIds, fromDate, toDate);
            bookingSheet.OpeningTimes = opningTimes.GetOpeningTimes().ToArray();


            var bcal = new Buisness.Calendar();
            allexceptions.AddRange(bcal.GetBookingExceptions(resourceIds, resourceGroupIds, fromDate, toDate));
            var exc = opningTimes.GetProductBookingExceptions();
            if (exc != null) allexceptions.AddRange(exc);

            // Calendar and product exceptions are combined and sorted by ID, then start time, so
            // entries sharing an ID sit together in time order.
            bookingSheet.Exceptions = allexceptions.OrderBy(b => b.ID).ThenBy(b => b.StartTime).ToArray();
            return bookingSheet;
        }




        /// <summary>
        /// Merge consecutive slots into one large booking.
        /// </summary>
        /// <param name="bookings"></param>
        /// <param name="requestedIds"></param>
        /// <returns></returns>
        private Booking[] MergeSlots(Booking[] bookings, IEnumerable<string> requestedIds)
        {
            var mergedBookings = new List<Booking>(bookings.Length);
            Booking previousBooking = null;

            // Bookings are ordered by their booked product arrays using
            // ResourceProductArrayCompararer; OrderBy is stable, so bookings the comparer rates
            // equal keep their incoming order, and only neighbours in this order can merge.
            foreach (var booking in bookings.OrderBy(b => b.ResourceProductsBooked, new ResourceProductArrayCompararer()))
            {
                // For the first booking the gap is TimeSpan.MaxValue, which fails the one-minute
                // test. Example: previous ends 10:00, current starts 10:01, gap is one minute, so
                // they may merge; a 09:59 start gives a negative gap and no merge.
                var timeDiff = previousBooking?.EndTime == null ? TimeSpan.MaxValue : booking.StartTime - previousBooking.EndTime;
                
                //voodoo to make sure one sided filters work. eg selecting a class room from products, want to include timetables that are only casual studio
                if (timeDiff <= _oneMinute && timeDiff >= TimeSpan.Zero)
                {
                    // Only product IDs also found in requestedIds are compared; both sides must
                    // keep at least one, and the sets must match exactly. Example: previous {A,B}
                    // and current {A,B} merge; current {A} does not.
                    var previousProductIds = new HashSet<string>(previousBooking.ResourceProductsBooked.Select(p => p.ID));
                    previousProductIds.IntersectWith(requestedIds);
                    var currentProductIds = new HashSet<string>(booking.ResourceProductsBooked.Select(p => p.ID));
                    currentProductIds.IntersectWith(requestedIds);

                    if (previousProductIds.Count > 0 && currentProductIds.Count > 0)
                    {
                        if (previousProductIds.SetEquals(currentProductIds))
                        {
                            // The kept booking object is changed in place and the current one
                            // dropped, so merges chain: 09:00–10:00, 10:00–11:00 and 11:01–12:00
                            // become one 09:00–12:00 booking.
                            previousBooking.EndTime = booking.EndTime;
                            continue;
                        }
                    }
                }

                // An unmerged booking is kept and becomes the anchor the following bookings are
                // compared against.
                mergedBookings.Add(booking);
                previousBooking = booking;
            }

            // The product-ordered result is sorted back into start-time order before returning.
            return mergedBookings.OrderBy(b => b.StartTime).ToArray();
        }
    }
}
