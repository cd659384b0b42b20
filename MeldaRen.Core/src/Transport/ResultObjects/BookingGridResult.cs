/*
 * Loads one activity's booking grid from a single SqlDataReader and then decides whether a given
 * time slot on a resource product can be booked. The reader constructor reads nine result sets in
 * a fixed order: bookings, activity time bands, product time bands, forward booking periods,
 * subscription restrictions, products, density limits, blocked periods, and the activity row. A
 * second constructor takes the same collections already built. IsDateRangeAvailable checks, in
 * order, the booking cut-off, overlapping bookings against capacity, the forward booking window,
 * blocked periods, activity time bands and product time bands. ResourceProducts and
 * ChargeableProducts split Products lazily on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Business;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class BookingGridResult
    {
        /// <summary>
        /// Cache for ChargeableProducts; null means not built yet. FillProductLists sets both
        /// caches together, and they are not rebuilt if Products is replaced afterwards.
        /// </summary>
        List<string> _chargeableProducts;

        List<string> _resourceProducts;

        /// <summary>
        /// Each NextResult call moves to the next result set, so the stored procedure must return
        /// the sets in exactly this order. Columns read with Convert.ToInt32, ToDateTime or
        /// ToBoolean must not be DBNull, because those conversions throw on it; Convert.ToString
        /// turns DBNull into an empty string.
        /// </summary>
        public BookingGridResult(SqlDataReader dr)
        {
            CurrentBookings = new List<ResourceBookings>();

            while (dr.Read())
            {
                ResourceBookings activityBooking = new ResourceBookings();
                activityBooking.ActivityId = Convert.ToString(dr["ID"]);
                activityBooking.Description = Convert.ToString(dr["Description"]);
                activityBooking.Duration = Convert.ToInt32(dr["Duration"]);
                activityBooking.StartDateTime = Convert.ToDateTime(dr["StartDateTime"]);
                activityBooking.EndDateTime = Convert.ToDateTime(dr["EndDateTime"]);
                activityBooking.IsMemberBooking = Convert.ToBoolean(dr["IsMemberBooking"]);
                activityBooking.PartySize = Convert.ToInt32(dr["PartySize"]);
                activityBooking.ProductId = Convert.ToString(dr["ProductId"]);

                CurrentBookings.Add(activityBooking);
            }

            // Activity time bands are grouped by RecordTypeInd. Key 0 holds specific-date bands
            // matched by CDate; keys 1 to 7 are weekly bands, turned into DayOfWeek by subtracting
            // 1, so 1 is Sunday and 7 is Saturday.
            dr.NextResult();
            ActivityTimeBands = new Dictionary<int, List<TimeBands>>();
            while (dr.Read())
            {
                TimeBands timeBand = new TimeBands();

                timeBand.CalendarDescription = Convert.ToString(dr["CalendarDescription"]);
                timeBand.CalendarId = Convert.ToString(dr["CalendarId"]);
                timeBand.CDate = Convert.ToDateTime(dr["CDate"]);
                timeBand.RecordTypeInd = Convert.ToInt32(dr["RecordTypeInd"]);
                timeBand.TimeBandScheduleId = Convert.ToString(dr["TimeBandScheduleId"]);
                timeBand.TimeBandScheduleDescription = Convert.ToString(dr["TimeBandScheduleDescription"]);
                // Start and end may be NULL. A band with no StartTime fails any slot it applies to
                // in AvailableInTimeBand.
                timeBand.StartTime = GetValue<DateTime?>("StartTime",dr);
                timeBand.EndTime = GetValue<DateTime?>("EndTime", dr);

                // Rows with the same RecordTypeInd are appended to one list, so CheckTimeBands
                // later sees every band for a day together.
                if (ActivityTimeBands.ContainsKey(timeBand.RecordTypeInd))
                {
                    ActivityTimeBands[timeBand.RecordTypeInd].Add(timeBand);
                }
                else
                {
                    var temp = new List<TimeBands>();
                    temp.Add(timeBand);
                    ActivityTimeBands.Add(timeBand.RecordTypeInd,temp);
                }
            }

            // Same shape and grouping as the activity bands, plus the product each band belongs
            // to. The Description column goes into ProductDescription.
            dr.NextResult();
            ProductTimeBands = new Dictionary<int, List<ProductTimeBands>>();
            while (dr.Read())
            {
                ProductTimeBands productTimeBand = new ProductTimeBands();
                productTimeBand.CalendarDescription = Convert.ToString(dr["CalendarDescription"]);
                productTimeBand.CalendarId = Convert.ToString(dr["CalendarId"]);
                productTimeBand.CDate = Convert.ToDateTime(dr["CDate"]);
                productTimeBand.RecordTypeInd = Convert.ToInt32(dr["RecordTypeInd"]);
                productTimeBand.TimeBandScheduleId = Convert.ToString(dr["TimeBandScheduleId"]);
                productTimeBand.TimeBandScheduleDescription = Convert.ToString(dr["TimeBandScheduleDescription"]);
                productTimeBand.StartTime = GetValue<DateTime?>("StartTime", dr);
                productTimeBand.EndTime = GetValue<DateTime?>("EndTime", dr);
                productTimeBand.ProductId = Convert.ToString(dr["ProductId"]);
                productTimeBand.ProductDescription = Convert.ToString(dr["Description"]);

                if (ProductTimeBands.ContainsKey(productTimeBand.RecordTypeInd))
                {
                    ProductTimeBands[productTimeBand.RecordTypeInd].Add(productTimeBand);
                }
                else
                {
                    var temp = new List<ProductTimeBands>();
                    temp.Add(productTimeBand);
                    ProductTimeBands.Add(productTimeBand.RecordTypeInd,temp);
                }
            }

            ForwardBookingPeriods = new List<ForwardBookingPeriod>();
            dr.NextResult();
            while (dr.Read())
            {
                ForwardBookingPeriod forwardBookingPeriod = new ForwardBookingPeriod();
                // A NULL period becomes 0, and WithingForwardBookingPeriod treats 0 as no limit. A
                // non-null value must be a SQL int, because GetValue unboxes it directly.
                forwardBookingPeriod.ForwardbookingPeriod = GetValue<int>("ForwardBookingPeriod", dr);
                forwardBookingPeriod.ProductId = Convert.ToString(dr["ProductId"]);
                ForwardBookingPeriods.Add(forwardBookingPeriod);
            }

            dr.NextResult();
            // Product and subscription type pairs, read later by HasRequiredSubscription.
            ProductRestrictions = new List<ProductRestrictions>();
            while (dr.Read())
            {
                ProductRestrictions productRestrictions = new ProductRestrictions();
                productRestrictions.ProductId = Convert.ToString(dr["ProductId"]);
                productRestrictions.SubscriptionTypeId = Convert.ToString(dr["SubscriptionTypeId"]);

                ProductRestrictions.Add(productRestrictions);
            }

            Products = new List<ProductWithType>();
            dr.NextResult();
            while (dr.Read())
            {
                // FillProductLists treats ResourceInd 1 and 2 as resources and anything else as
                // chargeable. IsDateRangeAvailable also reads the raw value to pick the capacity
                // rule.
                Products.Add(new ProductWithType(Convert.ToString(dr["ProductId"]), Convert.ToInt32(dr["ResourceInd"])));
            }

            dr.NextResult();
            DensityLimits = new List<ProductDensityLimits>();

            while (dr.Read())
            {
                ProductDensityLimits desityLimit = new ProductDensityLimits();
                desityLimit.ProductId = Convert.ToString(dr["ProductId"]);
                desityLimit.DensityLimit = Convert.ToInt32(dr["DensityLimit"]);
                desityLimit.EndTime = Convert.ToDateTime(dr["endTime"]);
                desityLimit.StartTime = Convert.ToDateTime(dr["StartTime"]);
                // The stored weekday is 1-based, so subtracting 1 gives DayOfWeek. For example, 1
                // becomes Sunday and 2 becomes Monday.
                desityLimit.RecordTypeInd = (DayOfWeek)(Convert.ToInt32(dr["RecordTypeInd"]) - 1);
                DensityLimits.Add(desityLimit);
            }

            // Blocked periods per product. Any overlap with a requested slot makes it
            // Not_Available.
            ProductTimeBandExceptions = new List<ProductTimeBandExceptions>();
            dr.NextResult();
            while (dr.Read())
            {
                ProductTimeBandExceptions productTimeBandException = new ProductTimeBandExceptions();
                productTimeBandException.ProductId = Convert.ToString(dr["ProductId"]);
                productTimeBandException.StartDateTime = Convert.ToDateTime(dr["StartDateTime"]);
                productTimeBandException.EndDateTime = Convert.ToDateTime(dr["EndDateTime"]);
                ProductTimeBandExceptions.Add(productTimeBandException);
            }

            // ThisActivity is created even when the last set has no row. MaxBookees is then 0,
            // IsParty is false and ActivityType is its default value. Only the first row is read.
            ThisActivity = new ActivityInfo();
            dr.NextResult();
            if (dr.Read())
            {
                ThisActivity.ActivityId = Convert.ToString(dr["ID"]);
                ThisActivity.Description = Convert.ToString(dr["Description"]);
                ThisActivity.Duration = Convert.ToInt32(dr["Duration"]);
                ThisActivity.MaxBookees = Convert.ToInt32(dr["MaxBookees"]);
                ThisActivity.IsParty = Convert.ToBoolean(dr["PartyInd"]);
                ThisActivity.ActivityType = (Constants.Activity.ActivityType)Convert.ToInt32(dr["Type"]);
            }
        }

        /// <summary>
        /// Stores the given references as they are, without copying them or checking them for null.
        /// Callers share these collections with this instance.
        /// </summary>
        public BookingGridResult(List<ForwardBookingPeriod> forwardBookingPeriods, List<ProductWithType> products,
            List<ResourceBookings> currentBookings, Dictionary<int, List<TimeBands>> activityTimeBands, Dictionary<int, List<ProductTimeBands>> productTimeBands,
            List<ProductRestrictions> productRestrictions, List<ProductDensityLimits> desityLimits, List<ProductTimeBandExceptions> productTimeBandExceptions, ActivityInfo thisActivity)
        {
            ForwardBookingPeriods = forwardBookingPeriods;
            Products = products;
            CurrentBookings = currentBookings;
            ActivityTimeBands = activityTimeBands;
            this.ProductTimeBands = productTimeBands;
            this.ProductRestrictions = productRestrictions;
            DensityLimits = desityLimits;
            this.ProductTimeBandExceptions = productTimeBandExceptions;
            ThisActivity = thisActivity;
        }

        public List<ForwardBookingPeriod> ForwardBookingPeriods
        {
            get;
            set;
        }

        public List<ProductWithType> Products
        {
            get;
            set;
        }

        public List<ResourceBookings> CurrentBookings
        {
            get;
            set;
        }

        public Dictionary<int, List<TimeBands>> ActivityTimeBands
        {
            get;
            set;
        }

        public Dictionary<int, List<ProductTimeBands>> ProductTimeBands
        {
            get;
            set;
        }

        public List<ProductRestrictions> ProductRestrictions
        {
            get;
            set;
        }

        public List<ProductDensityLimits> DensityLimits
        {
            get;
            set;
        }

        public List<ProductTimeBandExceptions> ProductTimeBandExceptions
        {
            get;
            set;
        }

        public ActivityInfo ThisActivity
        {
            get;
            set;
        }

        /// <summary>
        /// Built on first read from Products by FillProductLists.
        /// </summary>
        public List<string> ResourceProducts
        {
            get
            {
                if(_resourceProducts == null)
                {
                    FillProductLists();
                }

                return _resourceProducts;
            }
        }

        public List<string> ChargeableProducts
        {
            get
            {
                if (_chargeableProducts == null)
                {
                    FillProductLists();
                }

                return _chargeableProducts;
            }
        }

        /// <summary>
        /// Rebuilds both caches from Products in one pass, keeping duplicates and order. For
        /// example, (A,1), (B,2), (C,0) gives resources [A, B] and chargeable [C].
        /// </summary>
        private void FillProductLists()
        {
            _resourceProducts = new List<string>();
            _chargeableProducts = new List<string>();

            foreach (ProductWithType activityProductWithType in Products)
            {
                if (activityProductWithType.ResourceInd == 1 || activityProductWithType.ResourceInd == 2)
                {
                    _resourceProducts.Add(activityProductWithType.ProductId);
                }
                else
                {
                    _chargeableProducts.Add(activityProductWithType.ProductId);
                }
            }
        }

        /// <summary>
        /// Returns the first blocking result it finds, otherwise Available. resourceProductId must
        /// appear in Products whenever an overlapping booking exists, because its ResourceInd is
        /// read without a null check. cutOffPeriod is in minutes, and a negative value skips the
        /// cut-off test.
        /// </summary>
        public Constants.Available IsDateRangeAvailable(DateTime startTime, DateTime endTime, Subscriptions memberSubs, string resourceProductId, int unverifiedMinutes, int cutOffPeriod, Constants.Booking.CutOffType cutOffType)
        {
            Constants.Available available = Constants.Available.Available;
            // When the end's time of day is earlier than the start's, the end is cut back to
            // 23:59:59 on the day before the end's date. For example, 22:00 to 01:00 the next day
            // becomes 22:00 to 23:59:59 on the start day. This keeps the time-of-day comparisons
            // below in increasing order.
            if (endTime.TimeOfDay < startTime.TimeOfDay)
                endTime = endTime.Date.AddDays(-1).Date.AddHours(23).AddMinutes(59).AddSeconds(59);

            Core.Utilities.Range<System.DateTime> dateRange = new Utilities.Range<DateTime>(startTime, endTime);

            // Deferred query, evaluated again on each Count and Sum below. It keeps only this
            // product's bookings that overlap the slot.
            var overlapingBookings = from cb in CurrentBookings
                                     where cb.ProductId == resourceProductId
                                     && Utilities.Range.Overlap(dateRange, new Utilities.Range<DateTime>(cb.StartDateTime, cb.EndDateTime))
                                     select cb;

            // Compared against the current local time. For example, with a 60-minute period and a
            // 14:00 start, BeforeStartTime refuses from 13:00 and AfterStartTime refuses after
            // 15:00. BeforeEndTime uses the end, which may already have been cut back above. Any
            // other cut-off type adds no check.
            if (cutOffPeriod >= 0)
            {
                switch (cutOffType)
                {
                    case Constants.Booking.CutOffType.BeforeStartTime:
                        if (DateTime.Now > startTime.AddMinutes(cutOffPeriod * -1))
                            return Constants.Available.Not_Available;
                        break;
                    case Constants.Booking.CutOffType.AfterStartTime:
                        if (DateTime.Now > startTime.AddMinutes(cutOffPeriod))
                            return Constants.Available.Not_Available;
                        break;
                    case Constants.Booking.CutOffType.BeforeEndTime:
                        if (DateTime.Now > endTime.AddMinutes(cutOffPeriod * -1))
                            return Constants.Available.Not_Available;
                        break;
                }
            }

            if (overlapingBookings.Count() > 0)
            {
                List<ProductDensityLimits> newDensityLimits = new List<ProductDensityLimits>();
                #region Check Bookings
                // Any overlapping booking flagged IsMemberBooking wins over every capacity rule.
                if (overlapingBookings.Count(membookings => membookings.IsMemberBooking) > 0)
                {
                    available = Constants.Available.User_Booked;
                }
                else
                {
                    // Default capacity is one party, so a plain resource with ResourceInd 1 that
                    // is not a party is taken by any overlapping booking.
                    int maxAllowed = 1;
                    int resourceInd = Products.FirstOrDefault(d => d.ProductId == resourceProductId).ResourceInd;

                    //Is Party
                    if (resourceInd == 1 && ThisActivity.IsParty)
                    {
                        // Party activities on resource 1 use the activity's MaxBookees as their
                        // capacity.
                        maxAllowed = ThisActivity.MaxBookees;
                    }
                    //check if density is next posibility.
                    else if (resourceInd == 2)
                    {
                        // First looks for a single density limit for this product and weekday
                        // whose window contains the whole slot; its DensityLimit becomes the
                        // capacity. If none contains the slot, every limit that merely overlaps
                        // the slot is collected instead and checked window by window below.
                        ProductDensityLimits tempLimit = DensityLimits.Find(dl => dl.ProductId == resourceProductId && dl.RecordTypeInd == startTime.DayOfWeek && Range.fitsInRange<TimeSpan>(new Range<TimeSpan>(startTime.TimeOfDay, endTime.TimeOfDay), new Range<TimeSpan>(dl.StartTime.TimeOfDay, dl.EndTime.TimeOfDay)));
                        if (tempLimit != null)
                        {
                            maxAllowed = tempLimit.DensityLimit;
                        }
                        else
                        {
                            //get the list of Density limits that slot start is in range of
                            Range<TimeSpan> slotStartRange = new Range<TimeSpan>(startTime.TimeOfDay, endTime.TimeOfDay);
                            newDensityLimits = DensityLimits.Where(p => p.ProductId == resourceProductId && p.RecordTypeInd == startTime.DayOfWeek && Core.Utilities.Range.Overlap<TimeSpan>(slotStartRange, new Range<TimeSpan>(p.StartTime.TimeOfDay, p.EndTime.TimeOfDay))).ToList<ProductDensityLimits>();
                        }
                    }

                    // Capacity is counted in people, by adding up the party sizes of the
                    // overlapping bookings.
                    int totalOverlappingBookingSize = overlapingBookings.Sum(partybookings => partybookings.PartySize);

                    // The first branch that matches wins. For example, with density capacity 10,
                    // overlapping parties of 4 and 3, MaxBookees 4 and a non-default ActivityType:
                    // 7 is below 10, so no Other_User_Booked branch matches, but 7 + 4 = 11 is
                    // above 10, so the result is Not_Available.
                    if (newDensityLimits.Any() && !CheckAvailabilityWithAllDensityLimits(newDensityLimits.ToList(), overlapingBookings))
                    {
                        available = Constants.Available.Other_User_Booked;
                    }
                    else if (totalOverlappingBookingSize >= maxAllowed && !newDensityLimits.Any())
                    {
                        available = Constants.Available.Other_User_Booked;
                    }
                    else if (totalOverlappingBookingSize > 0 && resourceInd == 1 && ThisActivity.IsParty)
                    {
                        available = Constants.Available.Other_User_Booked;
                    }
                    else if (totalOverlappingBookingSize >= maxAllowed && resourceInd == 2 && !newDensityLimits.Any())
                    {
                        available = Constants.Available.Other_User_Booked;
                    }
                    else if ((totalOverlappingBookingSize + ThisActivity.MaxBookees) > maxAllowed && (ThisActivity.ActivityType != default(Constants.Activity.ActivityType)))
                    {
                        available = Constants.Available.Not_Available;
                    }
                }
                #endregion
            }
            // A booking conflict returns here, so the window, blocked-period and time-band checks
            // only run for slots with no conflict.
            if (available != Constants.Available.Available)
                return available;

            // Only the start's date is compared with the forward booking window.
            if (!WithingForwardBookingPeriod(startTime.Date, resourceProductId))
                return Constants.Available.Not_Available;

            if (ProductTimeBandWithRestrictEntry(startTime, endTime, resourceProductId))
                return Constants.Available.Not_Available;

            #region Check If within timeband
            // When specific-date activity bands cover the slot's dates, the slot passes as soon as
            // one of them fits, and the method returns Available right away without checking
            // product bands. If such bands exist but none fits, the code moves on to product bands
            // without checking weekly bands. When no specific-date band matches, every group,
            // including key 0, goes through CheckTimeBands.
            List<TimeBands> activityTimeBands = new List<TimeBands>();
            if (ActivityTimeBands.TryGetValue(0,out activityTimeBands))
            {
                activityTimeBands = activityTimeBands.FindAll(t => t.CDate.Date >= dateRange.Start.Date && t.CDate.Date <= dateRange.End.Date);
                if(activityTimeBands.Count > 0)
                {
                    foreach (TimeBands tb in activityTimeBands)
                    {
                        if (AvailableInTimeBand(dateRange,tb) == Constants.Available.Available)
                        {
                            return Constants.Available.Available;
                        }
                    }
                }else{

                foreach (var kvp in ActivityTimeBands)
                { 
                    CheckTimeBands<TimeBands>(ref available, dateRange, kvp.Value); 
                    if (available != Constants.Available.Available) 
                    {
                        return available; 
                    }
                }                    
                }
            }
            else
            {
                foreach (var kvp in ActivityTimeBands)
                {
                    CheckTimeBands<TimeBands>(ref available, dateRange, kvp.Value);
                    if (available != Constants.Available.Available)
                    {
                        return available;
                    }
                }
            }

            // Product bands use the opposite rule to activity bands. Any specific-date product
            // band that applies and does not fit refuses the slot. Without matching specific-date
            // bands, each group is narrowed to this product and checked with CheckTimeBands.
            List<ProductTimeBands> productSpecificTimeBands = new List<ProductTimeBands>();
            if (ProductTimeBands.TryGetValue(0, out productSpecificTimeBands))
            { 
                productSpecificTimeBands = productSpecificTimeBands.FindAll(t => t.CDate.Date >= dateRange.Start.Date 
                    && t.CDate.Date <= dateRange.End.Date && t.ProductId == resourceProductId);
                if (productSpecificTimeBands.Count > 0)
                {
                    foreach (TimeBands tb in productSpecificTimeBands)
                    {
                        if (AvailableInTimeBand(dateRange, tb) == Constants.Available.Not_Available)
                        {
                            return Constants.Available.Not_Available;
                        }
                    }
                }
                else
                {
                    foreach (var kvp in ProductTimeBands)
                    { 
                        CheckTimeBands<ProductTimeBands>(ref available, dateRange, kvp.Value.FindAll(ptb => ptb.ProductId == resourceProductId));
                        if (available != Constants.Available.Available)
                        {
                            return available;
                        }
                    }
                }
            }
            else
            {
                foreach (var kvp in ProductTimeBands)
                {
                    CheckTimeBands<ProductTimeBands>(ref available, dateRange, kvp.Value.FindAll(ptb => ptb.ProductId == resourceProductId));
                    if (available != Constants.Available.Available)
                    {
                        return available;
                    }
                }
            }
            #endregion

            // Reached only when no check refused the slot, so the value here is Available.
            return available;
        }

        /// <summary>
        /// Compares full date-times, not times of day, so a blocked period only hits slots on the
        /// dates it covers.
        /// </summary>
        public bool ProductTimeBandWithRestrictEntry(DateTime startTime, DateTime endTime, string productId)
        {
            return ProductTimeBandExceptions.Exists(pte => pte.ProductId == productId && Range.Overlap(new Range<DateTime>(startTime,endTime), new Range<DateTime>(pte.StartDateTime,pte.EndDateTime)));
        }

        /// <summary>
        /// Every restriction row is checked whatever its ProductId, and all of them must pass. An
        /// empty list gives true, and null entries are skipped. Each row needs a subscription of
        /// that type whose start and end dates cover the booking's date.
        /// </summary>
        public bool HasRequiredSubscription(DateTime startTime, Subscriptions memberSubs)
        {
            foreach (ProductRestrictions productRestrictions in ProductRestrictions)
            {
                if (productRestrictions != null)
                {
                    Core.Buisness.Subscription memberSub = memberSubs.Find(s => productRestrictions.SubscriptionTypeId == s.SubTypeId);

                    if (memberSub == null)
                        return false; //Member sub not found

                    if (memberSub.OriginalStartDate > startTime.Date)
                        return false; //started subscription after booking and is not autorenew

                    // A missing EndDate becomes DateTime.MinValue. A subscription that does not
                    // renew automatically and has no end date therefore fails the range check
                    // below.
                    DateTime endDate = memberSub.EndDate.GetValueOrDefault();

                    if (memberSub.AutoRenewInd)
                    {
                        // For an auto-renewing subscription with no RenewalStopDate, the end is
                        // set 5 days after the booking date, so the range check passes.
                        endDate = memberSub.RenewalStopDate ?? startTime.Date.AddDays(5);
                    }

                    if (startTime.Date < memberSub.OriginalStartDate || startTime.Date > endDate.Date)
                        return false; //outside subscription date range 

                    //if was EFT check that is has not been unpaid
                    if (memberSub.CollectioninterfaceInd != Core.Constants.Subscriptions.CollectionInterfaceInd.EFT &&
                       memberSub.CollectioninterfaceInd != Core.Constants.Subscriptions.CollectionInterfaceInd.External)
                    {
                        if (memberSub.Unpaid(startTime.Date))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when the product has no entry or its period is 0. Otherwise it rejects
        /// dates N or more days ahead of today: with N = 14 a booking 13 days ahead passes and one
        /// 14 days ahead fails.
        /// </summary>
        public bool WithingForwardBookingPeriod(DateTime startTime, string productId)
        {
            ForwardBookingPeriod forwardBookingPeriod = ForwardBookingPeriods.Find(bp => bp.ProductId == productId);
            if (forwardBookingPeriod != null)
            {
                if (forwardBookingPeriod.ForwardbookingPeriod != 0)
                {
                    if (startTime.Date >= DateTime.Now.Date.AddDays(forwardBookingPeriod.ForwardbookingPeriod))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets available to Not_Available when no band in the list fits the slot. An empty list
        /// leaves it unchanged.
        /// </summary>
        private void CheckTimeBands<T>(ref Constants.Available available, Utilities.Range<DateTime> dateRange, List<T> timebands) where T : TimeBands
        {
            List<Constants.Available> listOfTimeBandAvailability = new List<Constants.Available>();
            if (timebands.Count > 0)
            {
                // Weekly groups with more than one band are sorted by start, and touching pairs
                // (end and next start within one minute) are merged. For example, 08:00–12:00 and
                // 12:00–17:00 become 08:00–17:00. The merged band's EndTime is written onto the
                // stored object, so the change stays in the shared dictionary for later calls.
                if (timebands.Count > 1 && timebands[0].RecordTypeInd != 0)
                {
                    var bandsInOrder = timebands.OrderBy(s => s.StartTime).ToList();
                    var filterBand = new List<T>();
                    for (int i = 0; i < bandsInOrder.Count; i++)
                    {
                        if (bandsInOrder.Count > (i + 1))
                        {
                            if (Math.Abs((bandsInOrder[i].EndTime.Value - bandsInOrder[i + 1].StartTime.Value).TotalMinutes) <= 1)
                            {
                                bandsInOrder[i].EndTime = bandsInOrder[i + 1].EndTime;
                                filterBand.Add(bandsInOrder[i]);
                                // Skips the band that was just absorbed, so each band is merged at
                                // most once per pass.
                                i = i + 1;
                            }
                        }

                    }

                    // When at least one merge happened, only the merged bands are checked; bands
                    // that merged with no neighbour are not checked in that case.
                    if (filterBand.Count > 0)
                    {
                        timebands = filterBand;
                    }

                }


                foreach (TimeBands tb in timebands)
                {
                    listOfTimeBandAvailability.Add(AvailableInTimeBand(dateRange, tb));
                }
                if (!listOfTimeBandAvailability.Contains(Constants.Available.Available))
                {
                    available = Constants.Available.Not_Available;
                }
            }

        }

        /// <summary>
        /// A band that does not apply to the slot, because it has another date or another weekday,
        /// counts as Available. A band that applies requires the slot's time of day to fit inside
        /// the band's times, and a band with no StartTime refuses the slot. Weekly bands are
        /// matched on the slot start's weekday, so 2 means Monday.
        /// </summary>
        private static Constants.Available AvailableInTimeBand(Utilities.Range<DateTime> dateRange, TimeBands timeband)
        {
            Constants.Available tempAvailable = Constants.Available.Available;

            //Specific date
            if (timeband.RecordTypeInd == 0 &&
                (timeband.CDate.Date >= dateRange.Start.Date &&
                    timeband.CDate.Date <= dateRange.End.Date))
            {
                if (timeband.StartTime != null)
                {
                    if (!Range.fitsInRange(new Range<TimeSpan>(dateRange.Start.TimeOfDay, dateRange.End.TimeOfDay),
                        new Range<TimeSpan>(timeband.StartTime.Value.TimeOfDay, timeband.EndTime.Value.TimeOfDay)))
                    {
                        tempAvailable = Constants.Available.Not_Available;
                        return tempAvailable;
                    }
                }
                else
                {
                    tempAvailable = Constants.Available.Not_Available;
                    return tempAvailable;
                }
            }
            else if (timeband.RecordTypeInd != 0)
            {
                DayOfWeek dayOfWeek = (DayOfWeek)(timeband.RecordTypeInd - 1);

                if (dateRange.Start.DayOfWeek == dayOfWeek)
                {
                    if (timeband.StartTime != null)
                    {
                        if (!Range.fitsInRange(new Range<TimeSpan>(dateRange.Start.TimeOfDay, dateRange.End.TimeOfDay),
                            new Range<TimeSpan>(timeband.StartTime.Value.TimeOfDay, timeband.EndTime.Value.TimeOfDay)))
                        {
                            tempAvailable = Constants.Available.Not_Available;
                            return tempAvailable;
                        }
                    }
                    else
                    {
                        tempAvailable = Constants.Available.Not_Available;
                        return tempAvailable;
                    }
                }
            }

            return tempAvailable;
        }

        /// <summary>
        /// DBNull gives default(T): null for DateTime? and 0 for int. Other values are unboxed, so
        /// the column's type must match T.
        /// </summary>
        private T GetValue<T>(int ordinal, SqlDataReader dr)
        {
            if (!dr.IsDBNull(ordinal))
            {
                return (T)dr[ordinal];
            }
            else
            {
                return default(T);
            }

        }

        /// <summary>
        /// A column name that is not found makes GetOrdinal throw IndexOutOfRangeException. It is
        /// turned into a plain Exception whose only content is the message.
        /// </summary>
        private T GetValue<T>(string columnName, SqlDataReader dr)
        {
            try 
	        { 
                int ordinal = dr.GetOrdinal(columnName);
                return GetValue<T>(ordinal, dr);    
	        }
	        catch (IndexOutOfRangeException) 
	        { 
                throw new Exception("Column name does not exist");
	        }
        }

        /// <summary>
        /// Works on copies holding only the limit, start and end, so subtracting from them never
        /// changes DensityLimits. Each existing booking is taken off every window its time of day
        /// overlaps, and the method returns false as soon as any window reaches 0. For example,
        /// windows 09–12 (capacity 5) and 11–14 (capacity 8), with bookings 10:00–11:30 of 3 and
        /// 11:15–12:00 of 2, leave the first window at 0, so the result is false.
        /// </summary>
        private bool CheckAvailabilityWithAllDensityLimits(List<ProductDensityLimits> densityLimits, IEnumerable<ResourceBookings> currentBookings)
        {
            List<ProductDensityLimits> densityCopy = null;

            if (densityLimits != null && densityLimits.Any())
            {
                densityCopy = densityLimits.Select<ProductDensityLimits, ProductDensityLimits>(p => new ProductDensityLimits() { DensityLimit = p.DensityLimit, EndTime = p.EndTime, StartTime = p.StartTime }).ToList<ProductDensityLimits>();

                foreach (ResourceBookings booking in currentBookings)
                {
                    foreach (ProductDensityLimits limit in densityCopy)
                    {
                        bool isInDensityRange = Range.Overlap<TimeSpan>(new Range<TimeSpan>(booking.StartDateTime.TimeOfDay, booking.EndDateTime.TimeOfDay), new Range<TimeSpan>(limit.StartTime.TimeOfDay, limit.EndTime.TimeOfDay));

                        if (isInDensityRange)
                        {
                            limit.DensityLimit -= booking.PartySize;
                            if (limit.DensityLimit <= 0)
                                return false;
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// One existing booking row. Only ProductId, the start and end times, IsMemberBooking and
    /// PartySize take part in availability.
    /// </summary>
    public class ResourceBookings
    {
		public string ActivityId
        {
			get;
			set;
		}
		public string Description
        {
			get;
			set;
		}
		public int Duration
        {
			get;
			set;
		}
		public DateTime StartDateTime
        {
			get;
			set;
		}
		public DateTime EndDateTime
        {
			get;
			set;
		}
		public bool IsMemberBooking
        {
			get;
			set;
		}
        public int PartySize
        {
            get;
            set;
        }
        public string ProductId
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A time band. RecordTypeInd 0 means a specific date given by CDate; 1 to 7 means a weekday.
    /// Only the time of day of StartTime and EndTime is compared with slots.
    /// </summary>
    public class TimeBands
    {
        public string CalendarDescription
        {
            get;
            set;
        }
        public string CalendarId
        {
            get;
            set;
        }
        public DateTime CDate
        {
            get;
            set;
        }
        public int RecordTypeInd
        {
            get;
            set;
        }
        public string TimeBandScheduleId
        {
            get;
            set;
        }
        public string TimeBandScheduleDescription
        {
            get;
            set;
        }
        public DateTime? StartTime
        {
            get;
            set;
        }
        public DateTime? EndTime
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Derives from TimeBands so that CheckTimeBands and AvailableInTimeBand accept product bands
    /// too.
    /// </summary>
    public class ProductTimeBands : TimeBands
    {
        public string ProductId
        {
            get;
            set;
        }
        public string ProductDescription
        {
            get;
            set;
        }
    }

    public class ProductRestrictions
    {
        public string ProductId
        {
            get;
            set;
        }
        public string SubscriptionTypeId
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Forward booking window in days for one product. A value of 0 means no limit.
    /// </summary>
    public class ForwardBookingPeriod
    {
        public string ProductId
        {
            get;
            set;
        }
        public int ForwardbookingPeriod
        {
            get;
            set;
        }
    }

    /// <summary>
    /// ResourceInd 1 or 2 marks a resource. 1 uses the single-party or party capacity rule, and 2
    /// uses density limits.
    /// </summary>
    public class ProductWithType
    {
        public ProductWithType(string productId, int resourceInd)
        {
            ProductId =  productId;
            ResourceInd = resourceInd;
        }
        public string ProductId
        {
            get;
            set;
        }
        public int ResourceInd
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A capacity window for one product on one weekday. RecordTypeInd is already converted to
    /// DayOfWeek, and only the time of day of StartTime and EndTime is used.
    /// </summary>
    public class ProductDensityLimits
    {
        public string ProductId
        {
            get;
            set;
        }
        public int DensityLimit
        {
            get;
            set;
        }
        public DateTime StartTime
        {
            get;
            set;
        }
        public DateTime EndTime
        {
            get;
            set;
        }
        public DayOfWeek RecordTypeInd
        {
            get;
            set;
        }
    }

    public class ProductTimeBandExceptions
    {
        public string ProductId
        {
            get;
            set;
        }
        public DateTime StartDateTime
        {
            get;
            set;
        }
        public DateTime EndDateTime
        {
            get;
            set;
        }
    }

    /// <summary>
    /// MaxBookees is both a party's capacity on resource 1 and the group size added in the final
    /// capacity check.
    /// </summary>
    public class ActivityInfo
    {
        public string ActivityId
        {
            get;
            set;
        }
        public string Description
        {
            get;
            set;
        }
        public int Duration
        {
            get;
            set;
        }
        public int MaxBookees
        {
            get;
            set;
        }
        public Constants.Activity.ActivityType ActivityType
        {
            get;
            set;
        }
        public bool IsParty
        {
            get;
            set;
        }
    }
}
