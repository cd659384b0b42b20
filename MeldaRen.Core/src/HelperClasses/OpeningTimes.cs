/*
 * Computes booking exceptions, the stretches inside each opening window where a product has no
 * available slot. The data set is loaded once in the constructor for the given resources, groups
 * and date range. GetOpeningTimes builds the windows from its BookingSheetSlots table and stores
 * them. GetProductBookingExceptions then compares each stored window against the
 * ProductAvailableSlots table. GetOpeningTimes must be called first, because until it runs the
 * stored window list is null and the exceptions method returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Transport.ResultObjects;
using System.Linq;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.HelperClasses
{
   
    internal class OpeningTimes
    {
        private System.Data.DataSet resultDataSet;
        List<OpeningTime> openingTimes;
        
        public OpeningTimes(string[] resourceIds, string[] resourceGroupIds, DateTime fromDate, DateTime toDate)
        {
            // Equal dates are rejected as well as reversed ones, so the range must cover some
            // time.
            if(fromDate >= toDate)
                throw new ArgumentOutOfRangeException("toDate", "Must be greater than from Date");

            // The data-layer object is disposed right after the query; only the returned DataSet
            // is kept.
            using (MeldaRen.Core.Data.OpeningTimes oTimes = new MeldaRen.Core.Data.OpeningTimes())
            {
                resultDataSet = oTimes.GetOpeningTimes(resourceIds, resourceGroupIds, fromDate, toDate);
            }
        }

        public IList<OpeningTime> GetOpeningTimes()
        {
           
            
            // Each call rebuilds the list from the stored data set and replaces the field, so the
            // exceptions method always uses the windows from the latest call.
            openingTimes = new List<OpeningTime>();
            // A null or empty BookingSheetSlots table still leaves an empty, non-null list, so the
            // exceptions method then finds no windows and returns nothing.
            if (!BookingSheetSlot.IsTableNullorEmpty(resultDataSet.Tables[ResultTableNames.BookingSheetSlots.ToString()]))
            {
                foreach (DataRow row in resultDataSet.Tables[ResultTableNames.BookingSheetSlots.ToString()].Rows)
                {
                    openingTimes.Add(new OpeningTime()
                    {
                        StartTime = Convert.ToDateTime(row["StartDateTime"]),
                        EndTime = Convert.ToDateTime(row["EndDateTime"])
                    });
                }
            }
            
            return openingTimes;
        }


       
        public IList<BookingException> GetProductBookingExceptions()
        {
            List<BookingException> bookingExceptions = new List<BookingException>();


            // Returns empty when GetOpeningTimes has not run yet, or when the
            // ProductAvailableSlots table is null or empty.
            if (openingTimes == null || BookingSheetSlot.IsTableNullorEmpty(resultDataSet.Tables[ResultTableNames.ProductAvailableSlots.ToString()]))
                return bookingExceptions;

            // This is a deferred query of distinct product ids, so it is evaluated again against
            // the table for every opening window.
            var products = resultDataSet.Tables[ResultTableNames.ProductAvailableSlots.ToString()].AsEnumerable().Select(a => a.Field<string>("productId")).Distinct();
            foreach (OpeningTime openingTime in openingTimes)
            {
                DateTime timeOfOpening = openingTime.StartTime;
                DateTime timeOfClosing = openingTime.EndTime;
                foreach (string prd in products)
                {
                    // Only slots lying wholly inside the window count. Rows are walked in the
                    // table's row order; no sorting is applied here.
                    var rows = resultDataSet.Tables[ResultTableNames.ProductAvailableSlots.ToString()].AsEnumerable().Where(row => row.Field<DateTime>("StartDateTime") >= timeOfOpening
                        && row.Field<DateTime>("EndDateTime") <= timeOfClosing
                        && row.Field<string>("productId") == prd
                   );

                    // start is the earliest time in the window not yet covered by a slot, and
                    // slotEndDateTime is the end of the last slot walked.
                    DateTime start = timeOfOpening;
                    DateTime slotEndDateTime = timeOfOpening;
                    foreach (var row in rows)
                    {
                        // A slot that begins after start leaves a gap ending one second before the
                        // slot. For example, opening at 09:00:00 with a first slot of
                        // 09:30:00–09:59:59 gives an exception from 09:00:00 to 09:29:59.
                        if (start != Convert.ToDateTime(row["StartDateTime"]))
                        {
                            DateTime end = Convert.ToDateTime(row["StartDateTime"]).AddSeconds(-1);
                            // Skips gaps that would be empty or run backwards, such as when start
                            // has already moved past this slot's start.
                            if (start < end)
                            {
                                bookingExceptions.Add(new BookingException()
                                {
                                    StartTime = start,
                                    EndTime = end,
                                    ID = Convert.ToString(row["TimeBandId"]),
                                    Description = Convert.ToString(row["TimeBandDescription"]),
                                    ResourceProducts = new Product[] { new Product()
                                    {
                                        ID = Convert.ToString(row["productId"]),
                                        Description = Convert.ToString(row["productDescription"]),
					    SecondLanguageDescription = Convert.ToString(row["SecondLanguageDescription"])
                                    } }
                                });
                            }

                        }
                        DateTime producEnd = Convert.ToDateTime(row["EndDateTime"]);
                        // Moves start past the slot. An end at :00 seconds advances one minute
                        // (10:00:00 becomes 10:01:00), and an end at :59 advances one second
                        // (09:59:59 becomes 10:00:00). Any other seconds value leaves start where
                        // it was.
                        if (producEnd.Second == 0)
                            start = producEnd.AddMinutes(1);
                        else if (producEnd.Second == 59)
                            start = producEnd.AddSeconds(1);

                        slotEndDateTime = Convert.ToDateTime(row["EndDateTime"]);
                    }

                    // Handles the tail between the last slot and closing. If the product had no
                    // slot in this window, slotEndDateTime is still the opening time, and the
                    // query below matches only rows ending exactly then.
                    if (slotEndDateTime < timeOfClosing)
                    {
                        // One closing exception is built for each matching row, and that row
                        // supplies the time band and product details.
                        var lastSlotRows = resultDataSet.Tables[ResultTableNames.ProductAvailableSlots.ToString()].AsEnumerable().Where(row => row.Field<DateTime>("StartDateTime") >= timeOfOpening
                        && row.Field<DateTime>("EndDateTime") == slotEndDateTime
                        && row.Field<string>("productId") == prd
                   );
                        foreach (var row in lastSlotRows)
                        {

                            // Example: the last slot ends at 11:29:59 and closing is 12:00:00.
                            // Hour and minute differ and the seconds are 59, so the gap starts at
                            // 11:30:00. An end of 11:30:00 would start it at 11:31:00. An end
                            // whose hour and minute equal closing's starts it one second later.
                            DateTime gapStart = (slotEndDateTime.Hour == timeOfClosing.Hour && slotEndDateTime.Minute == timeOfClosing.Minute
                                ? slotEndDateTime.AddSeconds(1)
                                : (slotEndDateTime.Second == 59 ? slotEndDateTime.AddSeconds(1)
                                    : (slotEndDateTime.Second == 0 || slotEndDateTime.Minute == 59 ?
                                    slotEndDateTime.AddMinutes(1) : slotEndDateTime)));


                            BookingException closingException = new BookingException()
                            {
                                StartTime = gapStart,
                                EndTime = timeOfClosing,
                                ID = Convert.ToString(row["TimeBandId"]),
                                Description = Convert.ToString(row["TimeBandDescription"]),
                                ResourceProducts = new Product[] { new Product()
                                    {
                                        ID = Convert.ToString(row["productId"]),
                                        Description = Convert.ToString(row["productDescription"]),
					    SecondLanguageDescription = Convert.ToString(row["SecondLanguageDescription"])
                                    } }
                            };
                            // Skips a tail gap that would start exactly at closing.
                            if (closingException.StartTime != closingException.EndTime)
                                bookingExceptions.Add(closingException);
                        }
                    }
                    // Rows dated on the window's day with TimeBandId "NA" mark the product
                    // unavailable for the whole window. Each such row adds one exception from
                    // opening to closing, on top of any gap exceptions found above.
                    rows = resultDataSet.Tables[ResultTableNames.ProductAvailableSlots.ToString()].AsEnumerable().Where(row => row.Field<DateTime>("DateVal").Date == timeOfOpening.Date
                       && row.Field<string>("productId") == prd
                       && row.Field<string>("TimeBandId") == "NA"
                  );
                    if (rows.Count() > 0)
                    {
                        foreach (var row in rows)
                        {
                            bookingExceptions.Add(new BookingException()
                            {
                                StartTime = timeOfOpening,
                                EndTime = timeOfClosing,
                                ID = Convert.ToString(row["TimeBandId"]),
                                Description = Convert.ToString(row["TimeBandDescription"]),
                                ResourceProducts = new Product[] { new Product()
									    {
										    ID = Convert.ToString(row["productId"]),
										    Description = Convert.ToString(row["productDescription"]),
                                            SecondLanguageDescription = Convert.ToString(row["SecondLanguageDescription"])
									    } }
                            });
                        }
                    }

                }
            }
            // If any exception has equal start and end, the whole call throws instead of returning
            // the list.
            if (bookingExceptions.Any(be => be.StartTime == be.EndTime))
                throw new Exception("gottem");
            return bookingExceptions;
        }


    }
}
