/*
 * Builds the bookable time slots for a set of activities over a date range and stamps each with a
 * status, a detailed reason and prices. GetAllSlots expands each activity's resource product
 * groups into combinations and generates candidate slots per combination from the activity's time
 * bands. It then passes that same slot list through a fixed sequence of steps that change the Slot
 * objects in place: existing bookings, time band coverage, daily opening hours, density limits,
 * gender and subscription restrictions, advance booking period with pricing, cut-off time, and
 * clearing prices of closed slots. Several later steps change a slot only while it is still
 * Available, so their order decides which status and reason a slot ends up with. The subscription
 * helpers turn member subscriptions into ValidSubscriptionForMember records and judge them by
 * dates, invoice status, usage and auto-renewal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Business;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Booking;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Holds no fields; every method works only on its arguments and the objects reachable from
    /// them, mostly by changing slots in place.
    /// </summary>
    public class SlotWorkHelper
    {
        /// <summary>
        /// Returns candidate slots for every activity and every resource combination, concatenated
        /// and then ordered by end time. member must be non-null because its MemberId is read for
        /// each combination. bookedSlots may be null or empty, in which case no booking data is
        /// merged. densityLimits is a table whose rows carry an "Id" column of product ids; when it
        /// is null, SetDensityLimits sets nothing.
        /// </summary>
        public List<Slot> GetAllSlots(List<ActivityProductDetails> activityDetailsList, DateTime dateFrom, DateTime dateTo, IMember member,
                                 List<Slot> bookedSlots, int? futureDaysVisible, int? bookingCutOffPeriod, Core.Constants.Booking.CutOffType? cutOffType, ApplicationFacingType facingType, bool canInfringe, String nonMemberPriceLevelId = null, DataTable densityLimits = null, bool isAnonymousModeOn = false)
        {
            var retVal = new List<Slot>();
            foreach (ActivityProductDetails activity in activityDetailsList)
            {
                // Mandatory Resource and DensityResource products are prepended to every
                // combination: mandatory [M] with groups [[A,B],[C]] gives [M,A,C] and [M,B,C],
                // and each combination yields its own full set of slots.
                var combinations = GetAllRequiredResourceProductCombinations<ProductWithPrice, string>(activity.ProductGroups,
                    activity.MandatoryProducts.Where(p => p.Type == ProductType.Resource || p.Type == ProductType.DensityResource).ToList(), null);

                // Copies time bands onto the products inside each combination by id, so the time
                // band checks in DealWithTimeBandsForAvailablity and the member-facing hours in
                // FilterOutSlots see them.
                ReassociateTimebands(combinations, activity.ProductGroups, activity.MandatoryProducts);

                foreach (var combination in combinations)
                {

                    // Every generated slot starts Available and shares this combination list as
                    // its ResourceProductIdsRequired.
                    var activityAllSlots = this.GetAllSlotsInRange(activity, dateFrom, dateTo, combination);
                    if (bookedSlots != null && bookedSlots.Count > 0)
                    {
                        // Bookings are merged before any time band or restriction step, so those
                        // later steps can still overwrite a booked status. The max bookee count
                        // passed in is the first activity's MaxBookees, used for every activity in
                        // the list.
                        activityAllSlots = DealWithBookedSlots(activityAllSlots, bookedSlots, densityLimits, (activityDetailsList != null && activityDetailsList.Count > 0) ? activityDetailsList[0].MaxBookees : 1, facingType);
                    }
                    // Marks slots not covered by activity, resource or mandatory product time
                    // bands as Unavailable; FilterOutSlots then removes slots outside the day's
                    // opening window from the list altogether.
                    DealWithTimeBandsForAvailablity(activityAllSlots, activity);
                    this.FilterOutSlots(activityAllSlots, combination, dateFrom, dateTo, activity, facingType);
                    // Runs after DealWithBookedSlots, so slots that already received a
                    // DensityLimit there keep it.
                    SetDensityLimits(activityAllSlots, densityLimits);
                    this.SetPurchaseRestrictionForSlots(activityAllSlots, activity, member, facingType);
                    // Subscription restrictions apply to members with a positive id, and to
                    // staff-facing requests unless anonymous mode is on; anonymous staff requests
                    // and non-member requests skip them.
                    if (member.MemberId > 0 || (facingType == ApplicationFacingType.StaffFacing && !isAnonymousModeOn))
                    {
                        SetSubscriptionRestrictionForMembers(activityAllSlots, activity);
                    }
                    // Pricing and the advance booking period are decided together here; the price
                    // level used depends on member, canInfringe and nonMemberPriceLevelId.
                    this.SetSlotsAvailabilityByAdvanceBookingPeriod(activityAllSlots, activity, member, futureDaysVisible, canInfringe, nonMemberPriceLevelId);
                    // Passing null as the time makes the cut-off check use the current time
                    // converted to the activity's site time.
                    SetSlotAvailabilityByCutOffType(activityAllSlots, null, bookingCutOffPeriod, cutOffType);
                    // Runs last, so any slot closed by an earlier step, the cut-off included,
                    // loses its Price; MinPrice and MaxPrice are kept.
                    SetSlotPriceToNullForUnavailableAndPurchaseRestriction(activityAllSlots);
                    retVal.AddRange(activityAllSlots);
                }
            }

            // OrderBy is stable, so slots with the same end time stay in activity and combination
            // order.
            var sortedList = retVal.OrderBy(e => e.DateTo).ToList();
            return sortedList;
        }

        /// <summary>
        /// Gives each slot the density limit of the first required product found in the
        /// densityLimits table, taken in the order product ids first appear there. A slot that
        /// already has a DensityLimit is left as it is. A looked-up limit of zero closes the slot
        /// as MaxBookeesExceeded, whatever its previous status.
        /// </summary>
        private void SetDensityLimits(List<Slot> activitysSlots, DataTable densityLimits)
        {
            // Distinct product ids in first-seen order; a product appearing in several rows
            // contributes its id once.
            List<string> productIds = new List<string>();
            if (densityLimits != null)
            {
                foreach (DataRow row in densityLimits.Rows)
                {
                    String productId = Convert.ToString(row["Id"]);
                    if (!productIds.Contains(productId))
                    {
                        productIds.Add(productId);
                    }
                }
                foreach (String productId in productIds)
                {
                    foreach (Slot slot in activitysSlots)
                    {
                        // Matches by product id, not by object, so any product in the slot's
                        // combination with this id counts.
                        if (slot.ResourceProductIdsRequired.Where(p => p.Id == productId).FirstOrDefault() != null)
                        {
                            if (!slot.DensityLimit.HasValue)
                            {
                                slot.DensityLimit = SlotDatabaseHelper.GetDensityLimitForSlot(productId, slot.DateFrom, slot.DateTo, densityLimits);
                                if (slot.DensityLimit.HasValue && slot.DensityLimit == 0)
                                {
                                    slot.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                                    slot.SlotStatus = SlotStatus.Unavailable;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes Available slots whose booking window has passed, relative to a cut-off measured
        /// in minutes. Nothing happens on an empty list, or when either cutOffType or
        /// bookingCutOffPeriod is null. Slots in any other status are not touched, and a cut-off
        /// type other than the three handled leaves status unchanged.
        /// </summary>
        public void SetSlotAvailabilityByCutOffType(List<Slot> activitysSlots, DateTime? currentTime1 = null, int? bookingCutOffPeriod = null, Core.Constants.Booking.CutOffType? cutOffType = null)
        {
            if (activitysSlots.Count > 0)
            {
                // The first slot's Activity supplies the time offset for every slot in the list,
                // so the first slot must have Activity set.
                SiteDateTime siteDateTime = new SiteDateTime(activitysSlots.First().Activity.TimeDifferenceOfEast);
                DateTime currentTime = siteDateTime.ConvertToSiteDateTime(currentTime1 ?? DateTime.Now);

                if (cutOffType != null && bookingCutOffPeriod != null)
                {
                    foreach (var slot in activitysSlots)
                    {
                        if (slot.SlotStatus == SlotStatus.Available)
                        {
                            double minConvert = Convert.ToDouble(bookingCutOffPeriod);
                            // Example: period 60 and a slot starting 10:00 give a cut-off of
                            // 09:00; at 09:15 site time the slot becomes Unavailable with
                            // WithinCutOffTime.
                            if (cutOffType == CutOffType.BeforeStartTime)
                            {
                                DateTime enhancedCutOffTime = slot.DateFrom.AddMinutes(-minConvert);
                                if (enhancedCutOffTime >= currentTime)
                                {
                                    slot.SlotStatus = SlotStatus.Available;
                                }
                                else
                                {
                                    slot.SlotStatus = SlotStatus.Unavailable;
                                    //Slot unavailable by cut off time. Add reason to list to users as to why booking is unavailable 
                                    slot.SlotDetailedStatus = SlotDetailedStatus.WithinCutOffTime;
                                }
                            }
                            else if (cutOffType == CutOffType.AfterStartTime)
                            {
                                // Bookings stay open until the period has elapsed after the start:
                                // period 15 and start 10:00 keep the slot Available up to 10:15
                                // inclusive.
                                DateTime enhancedCutOffTime = slot.DateFrom.AddMinutes(+minConvert);
                                if (currentTime <= enhancedCutOffTime)
                                {
                                    slot.SlotStatus = SlotStatus.Available;
                                }
                                else
                                {
                                    slot.SlotStatus = SlotStatus.Unavailable;
                                    slot.SlotDetailedStatus = SlotDetailedStatus.WithinCutOffTime;
                                }
                            }
                            else if (cutOffType == CutOffType.BeforeEndTime)
                            {
                                // Measured back from DateTo, which is one second before the
                                // nominal end: period 30 on a slot ending 10:59:59 closes it after
                                // 10:29:59.
                                DateTime enhancedCutOffTime = slot.DateTo.AddMinutes(-minConvert);
                                if (currentTime <= enhancedCutOffTime)
                                {
                                    slot.SlotStatus = SlotStatus.Available;
                                }
                                else
                                {
                                    slot.SlotStatus = SlotStatus.Unavailable;
                                    slot.SlotDetailedStatus = SlotDetailedStatus.WithinCutOffTime;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Slots closed or under purchase restrictions keep no Price, so callers see no price for
        /// them.
        /// </summary>
        private void SetSlotPriceToNullForUnavailableAndPurchaseRestriction(List<Slot> activitysSlots)
        {
            foreach (var slot in activitysSlots)
            {
                if (slot.SlotStatus == SlotStatus.Unavailable || slot.SlotStatus == SlotStatus.PurchaseRestrictions)
                {
                    slot.Price = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds each combination product's TimeBands from an id lookup over product groups and
        /// mandatory products. Every product id in a combination must be present in one of those
        /// sources, or the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        private void ReassociateTimebands(List<List<ProductWithPrice>> requiredResourceCombinations, List<List<ProductWithPrice>> groupProducts, IEnumerable<ProductWithPrice> mandatoryProducts)
        {
            var productIdTimeBandMapping = new Dictionary<string, List<TimeBand>>();
            // Groups are read only when at least one group has products.
            if (groupProducts != null && groupProducts.Exists(p => p != null && p.Count > 0))
            {
                foreach (var productGroup in groupProducts)
                {
                    foreach (var product in productGroup)
                    {
                        // Indexer assignment overwrites an id seen earlier, so the last group
                        // holding a product decides its bands.
                        productIdTimeBandMapping[product.Id] = product.TimeBands;
                    }
                }
            }
            foreach (var mandatoryProduct in mandatoryProducts)
            {
                // Written after the groups, so a mandatory product's time bands replace those of a
                // group product with the same id.
                productIdTimeBandMapping[mandatoryProduct.Id] = mandatoryProduct.TimeBands;
            }

            foreach (var resourceCombination in requiredResourceCombinations)
            {
                foreach (var resourceProduct in resourceCombination)
                {
                    // The combination lists are built by GetAllRequiredResourceProductCombinations
                    // from these same product entries, so this writes TimeBands on those entries.
                    resourceProduct.TimeBands = productIdTimeBandMapping[resourceProduct.Id];
                }
            }

            return;
        }

        // Uses the calendar time bands to find the opening and closing times of a day.
        private DateTime GetCalendarOpeningTime(DateTime date, List<TimeBand> calendar)
        {
            if (calendar == null) return date.Date;
            // Picks the earliest-starting entry-allowed band whose date span covers the day and
            // returns its full start time, so bands 06:00–12:00 and 14:00–22:00 give 06:00 while
            // the closing lookup gives 22:00; gaps between bands are not seen here. With a null
            // calendar or no matching band the result is midnight at the start of the day.
            TimeBand cal = calendar.Where(d => d.DateFrom.Date <= date && d.DateTo.Date >= date && d.AllowEntry == true).OrderBy(d => d.DateFrom).FirstOrDefault();
            if (cal != null) return cal.DateFrom;
            else return date.Date;
        }

        private DateTime GetCalendarClosingTime(DateTime date, List<TimeBand> calendar)
        {
            if (calendar == null) return date.Date;
            // Mirrors the opening lookup using the latest DateTo. The midnight fallback means
            // FilterOutSlots, which removes slots ending after the closing time, drops every slot
            // of positive duration starting on a day without an entry-allowed band.
            TimeBand cal = calendar.Where(d => d.DateFrom.Date <= date && d.DateTo.Date >= date && d.AllowEntry == true).OrderByDescending(d => d.DateTo).FirstOrDefault();
            if (cal != null) return cal.DateTo;
            else return date.Date;
        }
        
        /// <summary>
        /// Removes, day by day over the requested range, slots that start before the day's opening
        /// time or end after its closing time. The window comes from the activity's time bands and,
        /// for member-facing requests only, is narrowed to the span when every resource in the
        /// combination is open. Slots are assigned to a day by the date of DateFrom, so a slot
        /// crossing midnight is judged by its start day's closing time.
        /// </summary>
        private void FilterOutSlots(List<Slot> activitysSlots, List<ProductWithPrice> combination, DateTime dateFrom, DateTime dateTo, ActivityProductDetails activity, ApplicationFacingType facingType)
        {
            var currDate = dateFrom.Date;
            while (currDate <= dateTo.Date)      //filter out unavailable Times
            {
                DateTime startOfDay = currDate;
                DateTime endOfDay = currDate.AddHours(24).AddSeconds(-1);

                //-----------------------------------------------
                //get opening time from calenders
                //-----------------------------------------------
                startOfDay = GetCalendarOpeningTime(currDate, activity.TimeBands);
                endOfDay = GetCalendarClosingTime(currDate, activity.TimeBands);


                // Example: activity 06:00–22:00, resources A 08:00–20:00 and B 07:00–21:00 give a
                // member-facing window of 08:00–20:00; staff-facing keeps 06:00–22:00.
                if (facingType == ApplicationFacingType.MemberFacing)
                {
                    DateTime? minOpeningTime = null;
                    DateTime? maxClosingTime = null;
                    foreach (var res in combination)
                    {
                        DateTime resourceOpeningTime = GetCalendarOpeningTime(currDate, res.TimeBands);
                        DateTime resourceClosingTime = GetCalendarClosingTime(currDate, res.TimeBands);
                        
                        // minOpeningTime ends up holding the latest resource opening and
                        // maxClosingTime the earliest resource closing. A resource with null
                        // TimeBands reports midnight for both, pulling the closing time back to
                        // the start of the day.
                        if (minOpeningTime == null || (minOpeningTime != null && minOpeningTime < resourceOpeningTime))
                            minOpeningTime = resourceOpeningTime;
                        if (maxClosingTime == null || (maxClosingTime != null && maxClosingTime > resourceClosingTime))
                            maxClosingTime = resourceClosingTime;
                    }
                    // The resource window can only shrink the activity window, never widen it.
                    if (minOpeningTime.HasValue && startOfDay < minOpeningTime.Value)
                        startOfDay = minOpeningTime.Value;
                    if (maxClosingTime.HasValue && endOfDay > maxClosingTime.Value)
                        endOfDay = maxClosingTime.Value;
                }

                // Both removals are limited to slots starting on currDate, so each day's window
                // affects only its own slots.
                activitysSlots.RemoveAll(d => d.DateFrom.Date == currDate && d.DateFrom < startOfDay);
                activitysSlots.RemoveAll(d => d.DateFrom.Date == currDate && d.DateTo > endOfDay);
                currDate = currDate.AddDays(1);
            }
        }

        /// <summary>
        /// Returns true only when no entry-blocking band overlaps the range and every whole minute
        /// from start up to, but not including, end falls inside some entry-allowed band, bounds
        /// included. A null calendar fails the check. Example: bands 10:00–10:30 and 10:31–11:00
        /// cover a 10:00–10:59:59 slot, but bands ending 10:29 and starting 10:31 leave 10:30
        /// uncovered and fail it.
        /// </summary>
        private bool CheckTimebandInRange(DateTime start, DateTime end, List<TimeBand> calendar)
        {
            if (calendar == null) return false;
            DateTime testedTime;
            if (calendar.Exists(tb => tb.AllowEntry == false && TimeSlotOverlaps(tb.DateFrom, tb.DateTo, start, end)))
                return false;
            testedTime = start;
            // The minute-by-minute walk scans the whole calendar once per minute, so a two-hour
            // slot costs 120 scans.
            while (testedTime < end)
            {
                if (!calendar.Exists(tb => tb.AllowEntry == true && tb.DateFrom <= testedTime && tb.DateTo >= testedTime))
                    return false;
                testedTime = testedTime.AddMinutes(1);
            }
            return true;

        }

        /// <summary>
        /// Marks a slot Unavailable with TimeBandRestriction unless the activity's bands, every
        /// resource's bands and every mandatory product's bands each cover it; the checks stop at
        /// the first level that fails. Status is overwritten whatever it was, including a booked
        /// status set by DealWithBookedSlots. Mandatory products of any type, retail included, take
        /// part, so one with null TimeBands closes every slot.
        /// </summary>
        private void DealWithTimeBandsForAvailablity(List<Slot> slots, ActivityProductDetails activity)
        {
            foreach (var slot in slots)
            {
                bool inTimeBand = true;
                inTimeBand = CheckTimebandInRange(slot.DateFrom, slot.DateTo, activity.TimeBands);
                if (!inTimeBand)
                {
                    slot.SlotStatus = SlotStatus.Unavailable;
                    slot.SlotDetailedStatus = SlotDetailedStatus.TimeBandRestriction;
                }
                else
                {
                    // Every resource is checked even after one fails; the flag only records that
                    // at least one did.
                    foreach (var resource in slot.ResourceProductIdsRequired)
                    {
                        if (!CheckTimebandInRange(slot.DateFrom, slot.DateTo, resource.TimeBands))
                        {
                            inTimeBand = false;
                        }
                    }
                    if (!inTimeBand)
                    {
                        slot.SlotStatus = SlotStatus.Unavailable;
                        slot.SlotDetailedStatus = SlotDetailedStatus.TimeBandRestriction;
                    }
                    else
                    {
                        foreach (var mandatoryProduct in activity.MandatoryProducts)
                        {
                            if (!CheckTimebandInRange(slot.DateFrom, slot.DateTo, mandatoryProduct.TimeBands))
                            {
                                inTimeBand = false;
                            }
                        }
                        if (!inTimeBand)
                        {
                            slot.SlotStatus = SlotStatus.Unavailable;
                            slot.SlotDetailedStatus = SlotDetailedStatus.TimeBandRestriction;
                        }
                    }
                }  //else
            } // Foreach slot in slots
        }

        /// <summary>
        /// Maps the two gender restrictions to the matching GenderType; any other restriction value
        /// becomes Unknown, which IsValidGender treats as no requirement.
        /// </summary>
        internal static GenderType ConvertRestrictGenderToGenderType(RestrictGender restrictGender)
        {
            GenderType genderType = GenderType.Unknown;
            switch (restrictGender)
            {
                case RestrictGender.Male_Restriction:
                    genderType = GenderType.Male;
                    break;
                case RestrictGender.Female_Restriction:
                    genderType = GenderType.Female;
                    break;
            }
            return genderType;
        }

        /// <summary>
        /// Prices a slot from its mandatory products plus any combination resources not already
        /// among them, using price rows whose window covers the slot's start. Slots that are
        /// Unavailable or under PurchaseRestrictions are left untouched and get null. With a price
        /// level, Price is rebuilt and returned; without one, MinPrice and MaxPrice are summed over
        /// all price levels and null is returned.
        /// </summary>
        private decimal? CalculatePriceForSingleSlot(Slot slot, ActivityProductDetails activity, String priceLevelId, bool shallSetSlotStatus, bool isPaidWithSub)
        {
            decimal? retVal = null;
            List<ProductWithPrice> products = new List<ProductWithPrice>();
            products.AddRange(activity.MandatoryProducts);
            // Contains decides duplicates, so a mandatory resource that also appears in the
            // combination is priced once.
            products.AddRange(slot.ResourceProductIdsRequired.Where(a => products.Contains(a) == false));
            if (slot.SlotStatus != SlotStatus.Unavailable && slot.SlotStatus != SlotStatus.PurchaseRestrictions)
            {
                if (!String.IsNullOrEmpty(priceLevelId))
                {
                    slot.Price = null;
                    foreach (var productToBePriced in products)
                    {
                        // The cheapest row for the price level whose From–To range contains
                        // DateFrom is used, comparing ToUpperIgnoreNull of both ids. A product
                        // without such a row adds nothing and does not stop the loop.
                        PriceWithTime priceWithTime = productToBePriced.Prices.Where
                            (e => slot.DateFrom >= e.From &&
                                  slot.DateFrom <= e.To &&
                                  e.PriceLevelId.ToUpperIgnoreNull() == priceLevelId.ToUpperIgnoreNull()).OrderBy(d => d.Price).FirstOrDefault();
                        if (priceWithTime != null)
                        {
                            // Without isPaidWithSub the total accumulates from zero: rows of 10
                            // and 5 give 15.
                            if (priceWithTime.PurchaseAllowed)
                            {
                                if (!slot.Price.HasValue || isPaidWithSub)
                                {
                                    slot.Price = 0;
                                }
                                slot.Price += priceWithTime.Price;
                            }
                            else
                            {
                                // A row that forbids purchase ends pricing for the remaining
                                // products. The status changes only on the final call from
                                // SetSlotsAvailabilityByAdvanceBookingPeriod, the one call that
                                // passes shallSetSlotStatus as true.
                                if (shallSetSlotStatus)
                                {
                                    slot.SlotStatus = SlotStatus.Unavailable;
                                    slot.SlotDetailedStatus = SlotDetailedStatus.PurchaseNotAllowed;
                                }
                                break;
                            }
                        }
                    }
                    retVal = slot.Price;
                }
                else
                {
                    slot.MinPrice = 0;
                    slot.MaxPrice = 0;
                    foreach (var productToBePriced in products)
                    {
                        // Every product here needs at least one price row covering the slot start,
                        // because Min and Max on an empty sequence throw
                        // InvalidOperationException. Example: rows of 8 and 12 for one product and
                        // 5 for another give MinPrice 13 and MaxPrice 17.
                        decimal minPrice = productToBePriced.Prices.Where
                            (e => slot.DateFrom >= e.From &&
                                  slot.DateFrom <= e.To).Min(e => e.Price);
                        slot.MinPrice += minPrice;

                        decimal maxPrice = productToBePriced.Prices.Where
                            (e => slot.DateFrom >= e.From &&
                                  slot.DateFrom <= e.To).Max(e => e.Price);
                        slot.MaxPrice += maxPrice;
                    }
                }
            }

            return retVal;
        }

        //Keep internal for testing;
        internal bool ValidateSubscriptionRestriction(ProductWithPrice productWithPrice, IMember member, DateTime selectedDateTime)
        {
            // Products without a subscription restriction list are always purchasable. Otherwise
            // the member's subscriptions are converted as of selectedDateTime, and the product is
            // allowed when any restricted type has one valid on that day. Time bands are built but
            // not checked, because HasValidSubMatchingRestrictions passes false. A member with
            // null MemberSubscriptions fails.
            bool shallPurchase = true;
            if (productWithPrice.SubscriptionRestrictionList != null && productWithPrice.SubscriptionRestrictionList.Count > 0)
            {
                return HasValidSubMatchingRestrictions(ConvertToValidSubscriptionsForMember(member.MemberSubscriptions, selectedDateTime, selectedDateTime, selectedDateTime), productWithPrice.SubscriptionRestrictionList, selectedDateTime);
            }
            return shallPurchase;
        }



        /// <summary>
        /// Returns null, not an empty list, for null input; otherwise one record per subscription
        /// in enumeration order, with all dates passed on to the time band builder.
        /// </summary>
        internal static List<ValidSubscriptionForMember> ConvertToValidSubscriptionsForMember(Business.Subscriptions memberSubscriptions, DateTime dateToCheck, DateTime? firstDateToCheck, DateTime? finalDateToCheck)
        {
            if (memberSubscriptions == null)
            {
                return null;
            }
            var retVal = new List<ValidSubscriptionForMember>();
            foreach (Subscription sub in memberSubscriptions)
            {
                retVal.Add(ConvertToValidSubscriptionForMember(sub, dateToCheck, firstDateToCheck, finalDateToCheck));
            }
            return retVal;
        }
        /// <summary>
        /// Flattens a subscription into the record IsSubscriptionValid reads. SalesInvoiceID is the
        /// first invoice enumerated, while StatusInd and SalesInvoiceDueDate come from the last
        /// invoice due on or before dateToCheck that is not Paid. Without such an invoice the
        /// status stays Paid and the due date null.
        /// </summary>
        internal static ValidSubscriptionForMember ConvertToValidSubscriptionForMember(Subscription memberSubscription, DateTime dateToCheck,
            DateTime? firstDateToCheck, DateTime? finalDateToCheck)
        {
            int? invoiceId = null;
            Constants.SaleInvoice.StatusInd invoiceIndicator = Constants.SaleInvoice.StatusInd.Paid;
            DateTime? invoiceDueDate = null;
            foreach (var invoice in memberSubscription.SubscriptionInvoices)
            {
                // Example: invoices due on day 1 (paid), day 10 (unpaid) and day 20, checked on
                // day 15, give StatusInd Unpaid with the day 10 due date; the day 20 invoice is
                // ignored.
                if (invoiceId == null)
                {
                    invoiceId = invoice.ID;
                }
                if (invoice.DueDate.Date <= dateToCheck.Date)
                {
                    if (invoice.StatusInd != Constants.SaleInvoice.StatusInd.Paid)
                    {
                        invoiceIndicator = invoice.StatusInd;
                        invoiceDueDate = invoice.DueDate.Date;
                    }
                }
            }
            // A missing EndDate becomes MinValue and a missing OriginalStartDate MaxValue, so such
            // a record fails the date range test in IsSubscriptionValid for any real slot, and a
            // missing start also fails SubCanAutoRenew. Missing usage numbers become 0, and a
            // MaximumUsage of 0 disables the usage check.
            ValidSubscriptionForMember retVal = new ValidSubscriptionForMember
            {
                AutoRenew = memberSubscription.AutoRenewInd,
                CollectionInterfaceInd = memberSubscription.CollectioninterfaceInd,
                Duration = memberSubscription.Duration,
                DurationType = memberSubscription.durationTypeind,
                MaximumUsage = memberSubscription.MaximumUsage.HasValue ? memberSubscription.MaximumUsage.Value : 0,
                PreventConcurrencyInd = 0,
                Priority = memberSubscription.Priority,
                RenewalStopDate = memberSubscription.RenewalStopDate,
                SalesInvoiceID = invoiceId,
                StatusInd = invoiceIndicator,
                SalesInvoiceDueDate = invoiceDueDate,
                SubscriptionRef = memberSubscription.SubscriptionRef,
                SubscriptionType = memberSubscription.SubTypeId,
                SubValidEnd = memberSubscription.EndDate != null ? memberSubscription.EndDate.Value : DateTime.MinValue,
                SubValidStart = memberSubscription.OriginalStartDate != null ? memberSubscription.OriginalStartDate.Value : DateTime.MaxValue,
                UsageRemaining = memberSubscription.UsageRemaining.HasValue ? memberSubscription.UsageRemaining.Value : 0,
            };

            // Time bands are built from the start and end computed above, widened by the check
            // dates.
            retVal.SubscriptionTimeBands = GetSubscriptionTimeBands(memberSubscription, memberSubscription.CalendarID, retVal.SubValidStart, retVal.SubValidEnd, firstDateToCheck, finalDateToCheck);

            return retVal;
        }

        /// <summary>
        /// Expands the subscription calendar's daily schedule exceptions into concrete bands,
        /// stepping one day at a time from start through endDate. Each band runs from the
        /// exception's start hour and minute to its end hour and minute plus 59 seconds, so
        /// 09:00–17:30 becomes 09:00:00–17:30:59. Offsets are added to start itself, so bands sit
        /// on those clock times only when start falls at midnight. Bands built here have
        /// IsDayException and IsRestrictEntry set to false.
        /// </summary>
        private static List<SubscriptionTimeBand> GetSubscriptionTimeBands(Subscription memberSubscription, String calendarId, DateTime startDate, DateTime endDate, DateTime? firstDateToCheck, DateTime? finalDateToCheck)
        {
            Calendar calendar = memberSubscription.GetCalendar(calendarId);

            List<SubscriptionTimeBand> timeBands = new List<SubscriptionTimeBand>();

            DateTime start = startDate;
            if (firstDateToCheck != null && firstDateToCheck < start)
            {
                start = finalDateToCheck.Value;
            }

            // endDate is pushed out to cover either check date lying past it, so bands exist for
            // the days being checked even after the subscription ends.
            if (finalDateToCheck != null && finalDateToCheck.Value > endDate)
            {
                endDate = finalDateToCheck.Value;
            }

            if (firstDateToCheck != null && firstDateToCheck.Value > endDate)
            {
                endDate = firstDateToCheck.Value;
            }

            while (start <= endDate)
            {
                CalendarException calendarException = calendar.GetTimeBandScheduleExceptionsFromDate(start);
                foreach (var exception in calendarException._timeBandScheduleExceptions)
                {
                    timeBands.Add(new SubscriptionTimeBand
                    {
                        DateFrom = start.AddHours(exception.StartTime.Hour).AddMinutes(exception.StartTime.Minute),
                        DateTo = start.AddHours(exception.EndTime.Hour).AddMinutes(exception.EndTime.Minute).AddSeconds(59),
                        IsDayException = false,
                        IsRestrictEntry = false
                    });
                }
                start = start.AddDays(1);
            }
            return timeBands;
        }

        /// <summary>
        /// True when any restricted subscription type, matched through ToUpperIgnoreNull, has a
        /// member subscription valid over the day of selectedDateTime; time bands are not
        /// consulted. Null subscriptions or an empty restriction list give false. The loops
        /// continue after a match, so the outcome does not depend on order.
        /// </summary>
        internal static bool HasValidSubMatchingRestrictions(List<ValidSubscriptionForMember> memberSubscriptions,
          List<String> subscriptionRestrictionList, DateTime selectedDateTime)
        {
            bool result=false;
            foreach (var subId in subscriptionRestrictionList)
            {
                if (memberSubscriptions != null)
                {
                    foreach (var subscription in memberSubscriptions.Where(x => x.SubscriptionType.ToUpperIgnoreNull() == subId.ToUpperIgnoreNull()))
                    {
                        if (subscription != null && IsSubscriptionValid(selectedDateTime, selectedDateTime, subscription, false))
                        {
                            result = true;
                        }
                    }
                }
              

            }
            return result;
        }

        /// <summary>
        /// For each slot, checks its resources and the activity's mandatory products. A product
        /// with a subscription restriction list needs a subscription of one of the listed types
        /// that is valid for the slot's dates and time bands. Failing that, an Available slot
        /// becomes PurchaseRestrictions with SubscriptionTypeRestriction; other statuses are left
        /// unchanged. Subscriptions are read from each product's ValidSubscriptionsForMembers, not
        /// from a member.
        /// </summary>
        internal void SetSubscriptionRestrictionForMembers(List<Slot> activitysSlots, ActivityProductDetails activity)
        {
            foreach (var slot in activitysSlots)
            {
                List<ProductWithPrice> productsInSlot = new List<ProductWithPrice>();
                if (slot.ResourceProductIdsRequired != null)
                {
                    productsInSlot.AddRange(slot.ResourceProductIdsRequired);
                }
                foreach (var product in activity.MandatoryProducts)
                {
                    // Contains keeps a mandatory product already present among the resources from
                    // being checked twice.
                    if (!productsInSlot.Contains(product))
                    {
                        productsInSlot.Add(product);
                    }
                }
                foreach (var product in productsInSlot)
                {
                    if (product.SubscriptionRestrictionList == null ||
                        product.SubscriptionRestrictionList.Count == 0)
                    {
                        continue;
                    }
                    var resultSlotAvailable = false;
                    foreach (var sub in product.SubscriptionRestrictionList)
                    {
                        // A restricted product with no member subscriptions at all restricts the
                        // slot at once and skips its remaining types.
                        if (product.ValidSubscriptionsForMembers == null ||
                            product.ValidSubscriptionsForMembers.Count == 0)
                        {
                            if (slot.SlotStatus == SlotStatus.Available)
                            {
                                slot.SlotStatus = SlotStatus.PurchaseRestrictions;
                                slot.SlotDetailedStatus = SlotDetailedStatus.SubscriptionTypeRestriction;
                            }
                            break;
                        }

                        foreach (var memberSub in product.ValidSubscriptionsForMembers.Where(x => x.SubscriptionType.ToUpperIgnoreNull() == sub.ToUpperIgnoreNull()))
                        {
                            if (memberSub != null && IsSubscriptionValid(slot, memberSub, true))
                            {
                                resultSlotAvailable = true;
                            }
                        }
                    }
                    // The first product that restricts a still-Available slot ends the checks for
                    // that slot.
                    if (!resultSlotAvailable)
                    {
                        if (slot.SlotStatus == SlotStatus.Available)
                        {
                            slot.SlotStatus = SlotStatus.PurchaseRestrictions;
                            slot.SlotDetailedStatus = SlotDetailedStatus.SubscriptionTypeRestriction;
                            break;
                        }
                    }
                }
            }

        }
        private static bool IsSubscriptionValid(Slot slot, ValidSubscriptionForMember validSub, bool shallCheckSubscriptionTimeBand = false)
        {
            return IsSubscriptionValid(slot.DateFrom, slot.DateTo, validSub, shallCheckSubscriptionTimeBand);
        }

        /// <summary>
        /// A subscription is valid when three checks pass in order: it covers the start and end
        /// dates or can auto-renew over them; its invoice state allows use; and it has usage left.
        /// Time bands are checked last and only when requested, using the start time alone.
        /// </summary>
        internal static bool IsSubscriptionValid(DateTime startDateTime, DateTime endDateTime, ValidSubscriptionForMember validSub, bool shallCheckSubscriptionTimeBand = false)
        {
            bool result = false;
            if ((validSub.SubValidStart.Date <= startDateTime.Date && validSub.SubValidEnd.Date >= endDateTime.Date)
                 || SubCanAutoRenew(startDateTime, endDateTime, validSub))
            {
                // Paid, Void and Credited invoices pass, as does having no invoice at all. Unpaid
                // passes only with a due date set, and then when that date is after the slot's day
                // or the collection interface is EFT or External; for example, a due date on day
                // 20 for a day 15 slot. Any other status fails unless SalesInvoiceID is null.
                if (validSub.StatusInd == Constants.SaleInvoice.StatusInd.Paid || validSub.StatusInd == Constants.SaleInvoice.StatusInd.Void ||
                                validSub.StatusInd == Constants.SaleInvoice.StatusInd.Credited ||
                                (validSub.StatusInd == Constants.SaleInvoice.StatusInd.Unpaid &&
                                validSub.SalesInvoiceDueDate.HasValue && (validSub.SalesInvoiceDueDate.Value.Date > startDateTime.Date
                                || Constants.Subscriptions.CollectionInterfaceInd.EFT == validSub.CollectionInterfaceInd
                                || Constants.Subscriptions.CollectionInterfaceInd.External == validSub.CollectionInterfaceInd))
                                || validSub.SalesInvoiceID == null)
                {
                    // MaximumUsage 0 means no cap here, so only a capped subscription with none
                    // remaining fails.
                    if (validSub.MaximumUsage > 0 && validSub.UsageRemaining == 0)
                    {
                        result = false;
                    }
                    else
                    {
                        if (shallCheckSubscriptionTimeBand)
                        {
                            result = IsSubscriptionWithTimeBand(startDateTime, validSub);
                        }
                        else
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// With no bands the subscription has no time limit. Otherwise startDateTime must fall
        /// inside a band, bounds included, and the first containing band must be neither a day
        /// exception nor restricted entry. Only the start is tested, so a slot may run past the
        /// band's end.
        /// </summary>
        private static bool IsSubscriptionWithTimeBand(DateTime startDateTime, ValidSubscriptionForMember validSub)
        {
            bool result = true;
            if (validSub.SubscriptionTimeBands != null && validSub.SubscriptionTimeBands.Count > 0)
            {
                var timeBand = validSub.SubscriptionTimeBands.Where(e => startDateTime >= e.DateFrom && startDateTime <= e.DateTo).FirstOrDefault();
                if (timeBand != null)
                {
                    if (timeBand.IsDayException || timeBand.IsRestrictEntry)
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. After the shared checks (auto-renew on, started by the
        /// slot's day, EFT or External collection), the last group holds when there is no
        /// RenewalStopDate, when the stop date is on or after the slot's day, or when it is after
        /// SubValidEnd and the next cycle end reaches the slot's end day. An EFT auto-renewing
        /// subscription with no stop date thus covers any slot from its start onwards.
        /// </summary>
        private static bool SubCanAutoRenew(DateTime startDateTime, DateTime endDateTime, ValidSubscriptionForMember validSub)
        {
            return validSub.AutoRenew && validSub.SubValidStart.Date <= startDateTime.Date &&
                     (validSub.CollectionInterfaceInd == Constants.Subscriptions.CollectionInterfaceInd.External ||
                      validSub.CollectionInterfaceInd == Constants.Subscriptions.CollectionInterfaceInd.EFT) &&
                     ((validSub.RenewalStopDate.HasValue && validSub.RenewalStopDate.Value.Date >= startDateTime.Date)
                      || (!validSub.RenewalStopDate.HasValue || validSub.RenewalStopDate.Value.Date > validSub.SubValidEnd.Date)
                      && validSub.SubValidStart.Date <= startDateTime.Date && NextCycleEndDate(validSub) >= endDateTime.Date
                      || !validSub.RenewalStopDate.HasValue);
        }

        /// <summary>
        /// End of the next renewal cycle as a date: a Monthly duration of 3 adds three months to
        /// SubValidEnd, and Weekly multiplies Duration by 7 days. Other duration types return
        /// SubValidEnd unchanged, with its time of day.
        /// </summary>
        private static DateTime NextCycleEndDate(ValidSubscriptionForMember validSub)
        {
            if (validSub.DurationType == Constants.Subscriptions.DurationType.Monthly)
            {
                return validSub.SubValidEnd.AddMonths(validSub.Duration).Date;
            }
            if (validSub.DurationType == Constants.Subscriptions.DurationType.Weekly)
            {
                return validSub.SubValidEnd.AddDays(validSub.Duration * 7).Date;
            }
            if (validSub.DurationType == Constants.Subscriptions.DurationType.Daily)
            {
                return validSub.SubValidEnd.AddDays(validSub.Duration).Date;
            }
            return validSub.SubValidEnd;
        }

        /// <summary>
        /// Discards the out value naming the required gender.
        /// </summary>
        internal static bool IsValidGender(RestrictGender restrictGender, GenderType memberGender, ApplicationFacingType facingType)
        {
            GenderType reqGender = ConvertRestrictGenderToGenderType(restrictGender);
            GenderType vangenderType;
            return IsValidGender(reqGender, memberGender, out vangenderType, facingType);
        }

        /// <summary>
        /// Fails only when a gender is required and differs from the member's. An Unknown member
        /// gender fails member-facing checks but passes staff-facing and any other facing type.
        /// Example: Female required with a Male member fails everywhere; with an Unknown member it
        /// fails only member-facing.
        /// </summary>
        internal static bool IsValidGender(GenderType requiredMemberGender, GenderType memberGender, out GenderType restrictGenderForErrorMessage,
            ApplicationFacingType facingType)
        {
            var retVal = true;
            restrictGenderForErrorMessage = GenderType.Unknown;
            if (requiredMemberGender != GenderType.Unknown && (memberGender !=GenderType.Unknown || facingType == ApplicationFacingType.MemberFacing) && requiredMemberGender != memberGender)
            {
                restrictGenderForErrorMessage = requiredMemberGender;
                retVal = false;
            }
            return retVal;
        }

        //Only for membes
        private void SetPurchaseRestrictionForSlots(List<Slot> slots, ActivityProductDetails activity, IMember member, ApplicationFacingType facingType)
        {
            // Gender rules apply only to members with a positive id, and a null MandatoryProducts
            // list skips group products too. A mismatched mandatory product restricts every slot
            // still Available; a mismatched group product restricts only Available slots whose
            // combination contains it.
            if (member.MemberId <= 0 || activity.MandatoryProducts == null) return;
            foreach (var mandatoryProduct in activity.MandatoryProducts)
            {
                if (mandatoryProduct != null)
                {
                    var genderType = member.Gender;
                    var result = IsValidGender(mandatoryProduct.RestrictGender, genderType, facingType);
                    // The query is lazy and evaluated in the loop below, so it sees statuses set
                    // for earlier products.
                    var filteredSlot = slots.Where(s => s.SlotStatus == SlotStatus.Available);
                    if (!result)
                    {
                        foreach (var slot in filteredSlot)
                        {
                            slot.SlotStatus = SlotStatus.PurchaseRestrictions;
                            slot.SlotDetailedStatus = SlotDetailedStatus.GenderRestriction;
                        }
                    }
                }
            }
            if (activity.ProductGroups != null)
            {
                foreach (var productsList in activity.ProductGroups)
                {
                    if (productsList != null)
                    {
                        foreach (var resourceProduct in productsList)
                        {
                            if (resourceProduct != null)
                            {
                                var genderType = member.Gender;
                                var result = IsValidGender(resourceProduct.RestrictGender, genderType, facingType);
                                var filteredSlot = slots.Where(s => s.SlotStatus == SlotStatus.Available);

                                if (!result)
                                {

                                    // Contains compares product entries, which matches because the
                                    // combinations are built from these same group entries.
                                    foreach (var slot in filteredSlot.Where(s => s.ResourceProductIdsRequired.Contains(resourceProduct)))
                                    {
                                        slot.SlotStatus = SlotStatus.PurchaseRestrictions;
                                        slot.SlotDetailedStatus = SlotDetailedStatus.GenderRestriction;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the cartesian product of the resource groups, each combination starting with
        /// resourceProducts: [M] with groups [[A,B],[C,D]] gives [M,A,C], [M,A,D], [M,B,C],
        /// [M,B,D]. With no groups, or a null first group, the single result is resourceProducts
        /// itself, or an ordered copy when orderByFunc is given; orderByFunc is not used otherwise.
        /// An empty group yields no combinations, so the activity produces no slots.
        /// </summary>
        public static List<List<T>> GetAllRequiredResourceProductCombinations<T, TKey>(List<List<T>> resourceProductGroups, List<T> resourceProducts, Func<T, TKey> orderByFunc)
        {
            var retVal = new List<List<T>>();
            if (resourceProductGroups == null || resourceProductGroups.Count == 0 || resourceProductGroups[0] == null)
            {
                if (orderByFunc == null)
                    retVal.Add(resourceProducts);
                else
                    retVal.Add(resourceProducts.OrderBy(orderByFunc).ToList());
            }
            else
            {
                CalculateResourceCombinations(0, resourceProductGroups, resourceProducts, retVal, new List<T>());
            }
            return retVal;
        }

        /// <summary>
        ///  Recursive method to get resource product combinations
        /// </summary>
        /// <param name="recursionNumber"></param>
        /// <param name="resourceProductGroups"></param>
        /// <param name="resourceProducts"></param>
        /// <param name="possibleCombinations"></param>
        /// <param name="currentCombination"></param>
        private static void CalculateResourceCombinations<T>(int recursionNumber, List<List<T>> resourceProductGroups,
            List<T> resourceProducts, List<List<T>> possibleCombinations, List<T> currentCombination)
        {
            // Snapshot of the prefix this level received. After each item the working list is
            // replaced by a fresh copy, not cleared, because the finished list is already stored
            // in possibleCombinations and must not change.
            var currCombCopy = new List<T>(currentCombination);
            foreach (var resource in resourceProductGroups[recursionNumber])
            {
                if (recursionNumber == 0)
                {
                    // resourceProducts are added only at the top level, once before each
                    // first-group item, so each combination begins with them.
                    currentCombination.AddRange(resourceProducts);
                }
                currentCombination.Add(resource);
                if (recursionNumber == resourceProductGroups.Count - 1)
                {
                    possibleCombinations.Add(currentCombination);
                }
                else
                {
                    // The deeper call appends to this same list object; this level then swaps in
                    // its own fresh copy at the loop end.
                    CalculateResourceCombinations(recursionNumber + 1, resourceProductGroups, resourceProducts, possibleCombinations, currentCombination);
                }
                currentCombination = new List<T>(currCombCopy);
            }
        }

        /// <summary>
        /// Applies only to activities with at least one mandatory Retail product, and only to slots
        /// that are Available or BookedBySelf with a density limit. For each slot it picks a price
        /// level, lets each retail product settle the advance booking period through payment
        /// subscriptions, price level overrides or the member's own level, and finally prices the
        /// slot at the chosen level with status updates on.
        /// </summary>
        private void SetSlotsAvailabilityByAdvanceBookingPeriod(List<Slot> slots, ActivityProductDetails activity, IMember member, int? futureDaysVisible,
            bool canInfringe, String nonMemberPriceLevelId)
        {
            var retailers = activity.MandatoryProducts.Where(e => e.Type == ProductType.Retail).ToList();
            foreach (var slot in slots.Where(e => e.SlotStatus == SlotStatus.Available || (e.SlotStatus == SlotStatus.BookedBySelf && e.DensityLimit != null)))
            {
                // Declared per slot but carried across retail products, and passed into the final
                // pricing call.
                var isPaidWithSub = false;
                if (retailers != null && retailers.Count > 0)
                {
                    // The infringement level replaces the member level when canInfringe is set,
                    // and a MemberId of zero or less uses nonMemberPriceLevelId even then.
                    String priceLevelId = member.PriceLevelId;
                    if (canInfringe)
                    {
                        priceLevelId = member.InfringementPriceLevelID;
                    }
                    if (member.MemberId <= 0)
                    {
                        priceLevelId = nonMemberPriceLevelId;
                    }
                    foreach (var priceProduct in retailers)
                    {
                        var slotPricesWithTimeAndPriceLevelId = new List<SlotPriceWithTimeAndPriceLevelId>();
                        // This call also writes slot.Price; the final call after the loop replaces
                        // that value.
                        var price = CalculatePriceForSingleSlot(slot, activity, priceLevelId, false, isPaidWithSub);
                        if (price.HasValue)
                        {
                            slotPricesWithTimeAndPriceLevelId.Add(new SlotPriceWithTimeAndPriceLevelId
                            {
                                DateFrom = slot.DateFrom,
                                DateTo = slot.DateTo,
                                Price = price,
                                PriceLevelId = priceLevelId
                            });
                        }

                        //Subscriptions
                        if (activity.SubTypeIds != null && activity.SubTypeIds.Count > 0 && member.MemberId > 0)
                        {
                            // isPaidWithSub is the result that matters here; the returned level is
                            // the one passed in.
                            priceLevelId = this.SetAvailabilityUsingPaymentSubscriptions(
                                priceProduct, slot, slotPricesWithTimeAndPriceLevelId, member, activity,
                                futureDaysVisible, priceLevelId, ref isPaidWithSub);
                        }

                        // A slot paid by subscription skips both checks below; its period may
                        // already have been applied inside the subscription path.
                        if (!isPaidWithSub)
                        {
                            //PLO
                            if (!canInfringe && priceProduct.ListOfPriceLevelOverides != null && priceProduct.ListOfPriceLevelOverides.Count > 0 && member.MemberId > 0)
                            {
                                // The override path can return a different price level, which then
                                // prices the slot in the final call and is used for any later
                                // retail product.
                                priceLevelId = this.SetAvailabilityUsingPLO(priceProduct, slot, slotPricesWithTimeAndPriceLevelId, member, activity, futureDaysVisible);
                            }
                            else
                            {
                                this.SetAdvanceBookingPeriodUsingMPL(slot, activity, member, futureDaysVisible, priceLevelId);
                                //Use activities advance booking period.
                            }
                        }
                    }
                    // Final pricing with status updates, so a purchase-forbidden row closes the
                    // slot with PurchaseNotAllowed here.
                    this.CalculatePriceForSingleSlot(slot, activity, priceLevelId, true, isPaidWithSub);
                }
            }
        }

        /// <summary>
        /// For each price level override whose SubTypeId matches a member subscription valid for
        /// the slot, time bands included, prices the slot at the override's level and appends that
        /// price to the list passed in, which is also returned.
        /// </summary>
        private List<SlotPriceWithTimeAndPriceLevelId> GetSlotPriceWithRespectToPLOPriceLevelId(ProductWithPrice priceProduct, Slot slot, List<SlotPriceWithTimeAndPriceLevelId> slotPriceWithTimeAndPriceLevelIds, ActivityProductDetails activity)
        {
            if (priceProduct.ListOfPriceLevelOverides != null)
            {
                foreach (var priceLevelOveride in priceProduct.ListOfPriceLevelOverides)
                {
                    if (priceProduct.ValidSubscriptionsForMembers != null && priceProduct.ValidSubscriptionsForMembers.Count > 0)
                    {
                        var validSubscriptions = priceProduct.ValidSubscriptionsForMembers.Where(e => e.SubscriptionType.ToUpperIgnoreNull() == priceLevelOveride.SubTypeId.ToUpperIgnoreNull());
                        if (validSubscriptions != null)
                        {
                            var validSubscription = validSubscriptions.Where(s => IsSubscriptionValid(slot, s, true)).FirstOrDefault();
                            if (validSubscription != null && !String.IsNullOrEmpty(validSubscription.SubscriptionType))
                            {
                                decimal? price = CalculatePriceForSingleSlot(slot, activity, priceLevelOveride.PriceLevelId, false, false);
                                if (price.HasValue)
                                {
                                    slotPriceWithTimeAndPriceLevelIds.Add(new SlotPriceWithTimeAndPriceLevelId
                                    {
                                        DateFrom = slot.DateFrom,
                                        DateTo = slot.DateTo,
                                        Price = price,
                                        PriceLevelId = priceLevelOveride.PriceLevelId
                                    });
                                }
                            }
                        }
                    }
                }
            }
            return slotPriceWithTimeAndPriceLevelIds;
        }

        /// <summary>
        /// Sets isPaidWithSub when any of the activity's subscription types has a matching member
        /// subscription valid for the slot, time bands included; every price collected so far is
        /// then set to 0 and the search stops. The flag is reset first, so a previous product's
        /// result does not carry into this check.
        /// </summary>
        private List<SlotPriceWithTimeAndPriceLevelId> GetSlotPriceWithRespectToPaymentSubscription(ProductWithPrice priceProduct, Slot slot, List<SlotPriceWithTimeAndPriceLevelId> slotPriceWithTimeAndPriceLevelIds,
                                                                                                    IMember member, ActivityProductDetails activity, ref Boolean isPaidWithSub)
        {
            isPaidWithSub = false;
            if (activity.SubTypeIds != null)
            {
                foreach (var subTypeId in activity.SubTypeIds)
                {
                    if (priceProduct.ValidSubscriptionsForMembers != null && priceProduct.ValidSubscriptionsForMembers.Count > 0)
                    {
                        var validSubscriptions = priceProduct.ValidSubscriptionsForMembers.Where(e => e.SubscriptionType.ToUpperIgnoreNull() == subTypeId.ToUpperIgnoreNull());
                        if (validSubscriptions != null)
                        {
                            var validSubscription = validSubscriptions.Where(s => IsSubscriptionValid(slot, s, true)).FirstOrDefault();
                            if (validSubscription != null && !String.IsNullOrEmpty(validSubscription.SubscriptionType))
                            {
                                isPaidWithSub = true;
                                foreach (var slotPriceWithTime in slotPriceWithTimeAndPriceLevelIds)
                                {
                                    slotPriceWithTime.Price = 0;
                                }
                                return slotPriceWithTimeAndPriceLevelIds;
                            }
                        }
                    }
                }
            }
            return slotPriceWithTimeAndPriceLevelIds;
        }

        /// <summary>
        /// Chooses between the member's price level and the override levels by cheapest price,
        /// breaking ties by the longest forward booking period. Choosing the member's own level
        /// applies the usual period through SetAdvanceBookingPeriodUsingMPL; choosing an override
        /// applies that level's period and returns it as the slot's price level.
        /// ActivityRestrictions must be non-null here.
        /// </summary>
        private String SetAvailabilityUsingPLO(ProductWithPrice priceProduct, Slot slot,
            List<SlotPriceWithTimeAndPriceLevelId> slotPriceWithTimeAndPriceLevelIds, IMember member, ActivityProductDetails activity, int? futureDaysVisible = null)
        {
            var priceLevelId = member.PriceLevelId;
            slotPriceWithTimeAndPriceLevelIds = this.GetSlotPriceWithRespectToPLOPriceLevelId(priceProduct, slot, slotPriceWithTimeAndPriceLevelIds, activity);
            var slotPricesWithAdvanceBookingPeriod = new List<SlotPriceWithTimeAndPriceLevelId>();
            foreach (var slotPriceWithTime in slotPriceWithTimeAndPriceLevelIds)
            {
                // Each candidate's forward booking period comes from the first restriction with
                // exactly that PriceLevelID, or 0 when none matches; unlike
                // GetAdvanceBookingPeriod this match is case-sensitive and ignores the activity
                // id.
                var acRestriction = activity.ActivityRestrictions.FirstOrDefault(i => i.PriceLevelID == slotPriceWithTime.PriceLevelId);
                if (acRestriction == null)
                {
                    slotPriceWithTime.ForwardBookingPeriod = 0;
                }
                else
                {
                    slotPriceWithTime.ForwardBookingPeriod = acRestriction.ForwardBookingPeriod;
                }
                slotPricesWithAdvanceBookingPeriod.Add(slotPriceWithTime);
            }

            // Example: the member level at 20 with 7 days and an override at 15 with 14 days picks
            // the override; at equal prices of 15, the 14-day level still wins the tie-break.
            var slotPriceWithTimeAndPriceLevelId =
                slotPricesWithAdvanceBookingPeriod
                .Where(e => e.DateFrom == slot.DateFrom && e.DateTo == slot.DateTo)
                .OrderBy(e => e.Price).ThenByDescending(e => e.ForwardBookingPeriod).FirstOrDefault();
            if (slotPriceWithTimeAndPriceLevelId != null)
            {
                if (slotPriceWithTimeAndPriceLevelId.PriceLevelId.ToUpperIgnoreNull() == member.PriceLevelId.ToUpperIgnoreNull())
                {
                    this.SetAdvanceBookingPeriodUsingMPL(slot, activity, member, futureDaysVisible, priceLevelId);
                }
                else
                {
                    // GetAdvanceBookingPeriod applies its own futureDaysVisible cap and fallbacks
                    // for the override level.
                    int advanceBookingPeriod = GetAdvanceBookingPeriod(activity, slotPriceWithTimeAndPriceLevelId.PriceLevelId, futureDaysVisible);
                    priceLevelId = slotPriceWithTimeAndPriceLevelId.PriceLevelId;
                    if (advanceBookingPeriod > 0)
                    {
                        this.SetSlotStatusUsingAdvanceBookingPeriod(advanceBookingPeriod, slot);
                    }
                }
            }
            return priceLevelId;
        }

        /// <summary>
        /// Applies a period only when the slot is paid by subscription and the cheapest collected
        /// price belongs to the selected level. As called from
        /// SetSlotsAvailabilityByAdvanceBookingPeriod, the list holds at most the selected level's
        /// own price, now zeroed, so the period is applied exactly when that price existed. The
        /// selected level is returned unchanged on every path.
        /// </summary>
        private String SetAvailabilityUsingPaymentSubscriptions(ProductWithPrice priceProduct, Slot slot,
          List<SlotPriceWithTimeAndPriceLevelId> slotPriceWithTimeAndPriceLevelIds, IMember member, ActivityProductDetails activity, int? futureDaysVisible, String selectedPriceLevelId, ref Boolean isPaidWithSub)
        {
            //Check if slot is paid with Sub
            slotPriceWithTimeAndPriceLevelIds = this.GetSlotPriceWithRespectToPaymentSubscription(priceProduct, slot, slotPriceWithTimeAndPriceLevelIds, member, activity, ref isPaidWithSub);
            if (!isPaidWithSub)
            {
                return selectedPriceLevelId;
            }

            var slotPriceWithTimeAndPriceLevelId =
                slotPriceWithTimeAndPriceLevelIds
                .Where(e => e.DateFrom == slot.DateFrom && e.DateTo == slot.DateTo)
                .OrderBy(e => e.Price).FirstOrDefault();

            if (slotPriceWithTimeAndPriceLevelId != null && slotPriceWithTimeAndPriceLevelId.PriceLevelId.ToUpperIgnoreNull() == selectedPriceLevelId.ToUpperIgnoreNull())
            {
                this.SetAdvanceBookingPeriodUsingMPL(slot, activity, member, futureDaysVisible, selectedPriceLevelId);
            }

            return selectedPriceLevelId;
        }

        /// <summary>
        /// Applies the advance booking period for the given price level; a result of 0 or less
        /// leaves the slot as it is.
        /// </summary>
        private void SetAdvanceBookingPeriodUsingMPL(Slot slot, ActivityProductDetails activity, IMember member, int? futureDaysVisible, String selectedPriceLevelId)
        {
            int advanceBookingPeriod = GetAdvanceBookingPeriod(activity, selectedPriceLevelId, futureDaysVisible);

            if (advanceBookingPeriod > 0)
            {
                this.SetSlotStatusUsingAdvanceBookingPeriod(advanceBookingPeriod, slot);
            }
        }

        /// <summary>
        /// The last bookable day is today plus the period minus one, using the server's local date
        /// rather than site time: with a period of 7 and today as day 1, a slot ending on day 8
        /// becomes Unavailable with BeyondAdvanceBookingPeriod. Any status is overwritten,
        /// BookedBySelf included.
        /// </summary>
        private void SetSlotStatusUsingAdvanceBookingPeriod(int advanceBookingPeriod, Slot slot)
        {
            DateTime advanceBookingPeriodDate = DateTime.Today.AddDays(advanceBookingPeriod - 1);
            if (slot.DateTo.Date > advanceBookingPeriodDate.Date)
            {
                slot.SlotStatus = SlotStatus.Unavailable;
                slot.SlotDetailedStatus = SlotDetailedStatus.BeyondAdvanceBookingPeriod;
            }
        }

        /// <summary>
        /// Starts from the forward booking period of the restriction matching both price level and
        /// activity id. A positive period above a positive futureDaysVisible is capped to it; a
        /// missing or zero period falls back to futureDaysVisible when positive, else to the
        /// activity's AdvanceBookingPeriod. Examples: 30 with 14 visible gives 14, 7 with 14
        /// visible gives 7, none with no visible limit gives the activity default.
        /// </summary>
        private int GetAdvanceBookingPeriod(ActivityProductDetails activity, String priceLevelId, int? futureDaysVisible = null)
        {
            var advanceBookingPeriod = 0;

            if (activity.ActivityRestrictions != null && activity.ActivityRestrictions.Count > 0)
            {
                var activityRestrictionForActivityAndPriceLevelId = activity.ActivityRestrictions.Where
                           (e => e.PriceLevelID.ToUpperIgnoreNull() == priceLevelId.ToUpperIgnoreNull()
                            && e.ActivityID.ToUpperIgnoreNull() == activity.Id.ToUpperIgnoreNull()).FirstOrDefault();

                if (activityRestrictionForActivityAndPriceLevelId != null &&
                    !String.IsNullOrEmpty(activityRestrictionForActivityAndPriceLevelId.PriceLevelID))
                {
                    advanceBookingPeriod = activityRestrictionForActivityAndPriceLevelId.ForwardBookingPeriod;
                }
            }

            // A negative restriction period matches neither branch and is returned as is, which
            // callers ignore because they act only on positive values.
            if (advanceBookingPeriod > 0 && futureDaysVisible.HasValue && futureDaysVisible.Value > 0 && advanceBookingPeriod > futureDaysVisible)
            {
                //For future days visiable in website advance booking period.
                advanceBookingPeriod = futureDaysVisible.Value;
            }
            else if (advanceBookingPeriod == 0)
            {
                if (futureDaysVisible.HasValue && futureDaysVisible.Value > 0)
                {
                    advanceBookingPeriod = futureDaysVisible.Value;
                }
                else
                {
                    advanceBookingPeriod = activity.AdvanceBookingPeriod;
                }
            }

            return advanceBookingPeriod;
        }

        /// <summary>
        /// Applies existing bookings to the candidate slots in place and returns the same list. A
        /// booking counts against a candidate when they share at least one resource id and either
        /// have identical times and activity or merely overlap in time. Exact matches update
        /// density and activity booking counts or copy the booking's status; overlaps add density
        /// counts or close the slot as HasBeenBooked. Afterwards, candidates matching one of the
        /// member's own consolidated bookings exactly are flagged BookedBySelf again. Later
        /// bookings can overwrite what earlier ones set.
        /// </summary>
        internal List<Slot> DealWithBookedSlots(List<Slot> allSlotsInRange, List<Slot> bookedSlots, DataTable densityLimits, int maxBookesInActivity, ApplicationFacingType facingType = ApplicationFacingType.StaffFacing)
        {
            // Consolidation happens once up front, and only BookedBySelf entries are merged.
            List<Slot> consolidatedBookedSlots = ConsolidateBookedBySelfSlots(bookedSlots);

            foreach (var foundSlot in allSlotsInRange)
            {
                foreach (var bookedSlot in bookedSlots)
                {
                    if ((bookedSlot.DateFrom == foundSlot.DateFrom) && (bookedSlot.DateTo == foundSlot.DateTo) &&
                        bookedSlot.ActivityId.ToUpperIgnoreNull() == foundSlot.ActivityId.ToUpperIgnoreNull() && HaveResourceProductsInCommon(bookedSlot, foundSlot))
                    {
                        // Density bookings on an activity taking more than one bookee. The density
                        // limit is looked up for the candidate's first resource, so
                        // ResourceProductIdsRequired must be non-empty. The count is raised to the
                        // booking's count, never lowered, and reaching the limit closes the slot:
                        // limit 10 with a booked density count of 10 closes it.
                        if (bookedSlot.DensityLimit != null && bookedSlot.DensityBookingCount != null && bookedSlot.ActivityBookingCount != null && maxBookesInActivity>1)
                        {
                            foundSlot.BookingDisplayName = bookedSlot.BookingDisplayName;
                            foundSlot.DensityLimit = SlotDatabaseHelper.GetDensityLimitForSlot(foundSlot.ResourceProductIdsRequired[0].Id, foundSlot.DateFrom, foundSlot.DateTo, densityLimits);
                            //Density limit not exceeded and therefore valid: Add density count in the slot
                            if (foundSlot.DensityBookingCount == null ||
                                foundSlot.DensityBookingCount.Value < bookedSlot.DensityBookingCount.Value)
                            {
                                foundSlot.DensityBookingCount = bookedSlot.DensityBookingCount.Value;
                            }
                            //density limit exceeded : make the slot unavailable
                            if (foundSlot.DensityLimit != null &&
                                !(foundSlot.DensityLimit.Value > foundSlot.DensityBookingCount.Value))
                            {
                                foundSlot.DensityBookingCount = foundSlot.DensityLimit.Value;
                                foundSlot.SlotStatus = SlotStatus.Unavailable;
                                if (bookedSlot.SlotStatus == SlotStatus.BookedBySelf)
                                {
                                    foundSlot.SlotStatus = SlotStatus.BookedBySelf;
                                    foundSlot.SlotDetailedStatus = SlotDetailedStatus.HasBeenBooked;
                                }
                                else
                                {
                                    foundSlot.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                                }
                            }

                            //Activity booking limit not exceeded and therefore valid: Add booking count in the slot
                            if (foundSlot.SlotStatus != SlotStatus.Unavailable)
                            {
                                // BookedBySelf is not Unavailable, so a slot the member booked
                                // still has its activity count checked and can keep BookedBySelf.
                                // Example: max bookees 4 with an activity count of 4 fixes the
                                // count at 4 and closes the slot.
                                foundSlot.ActivityBookingCount = bookedSlot.ActivityBookingCount;
                                foundSlot.BookingDisplayName = bookedSlot.BookingDisplayName;
                                if (maxBookesInActivity <= bookedSlot.ActivityBookingCount.Value)
                                {  //Reset booking count if it was set earlier by another slot
                                    foundSlot.ActivityBookingCount = maxBookesInActivity;
                                    foundSlot.SlotStatus = SlotStatus.Unavailable;
                                    if (bookedSlot.SlotStatus == SlotStatus.BookedBySelf)
                                    {
                                        foundSlot.SlotStatus = SlotStatus.BookedBySelf;
                                        foundSlot.SlotDetailedStatus = SlotDetailedStatus.HasBeenBooked;
                                    }
                                    else
                                    {
                                        foundSlot.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                                    }
                                }
                            }
                            // density Overrides the max bookees in activity
                            if (foundSlot.DensityLimit != null && foundSlot.DensityLimit.Value < maxBookesInActivity)
                            {
                                // A density limit below the activity's max bookees closes the slot
                                // outright, replacing any BookedBySelf or count-based status:
                                // limit 3 with max 4 closes it whatever the counts.
                                foundSlot.SlotStatus = SlotStatus.Unavailable;
                                foundSlot.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                            }
                        }
                        else if (bookedSlot.DensityLimit != null && bookedSlot.DensityBookingCount != null)
                        {
                            // Density-only case, also reached when max bookees is 1 or the booking
                            // has no activity count: the same limit lookup and count raise as
                            // above, without activity counting.
                            foundSlot.DensityLimit = SlotDatabaseHelper.GetDensityLimitForSlot(foundSlot.ResourceProductIdsRequired[0].Id, foundSlot.DateFrom, foundSlot.DateTo, densityLimits);
                            //Density limit not exceeded and therefore valid: Add density count in the slot
                            if (foundSlot.DensityBookingCount == null ||
                                foundSlot.DensityBookingCount.Value < bookedSlot.DensityBookingCount.Value)
                            {
                                foundSlot.DensityBookingCount = bookedSlot.DensityBookingCount.Value;
                            }
                            //density limit exceeded : make the slot unavailable
                            if (foundSlot.DensityLimit != null &&
                                !(foundSlot.DensityLimit.Value > foundSlot.DensityBookingCount.Value))
                            {
                                foundSlot.DensityBookingCount = foundSlot.DensityLimit.Value;
                                foundSlot.SlotStatus = SlotStatus.Unavailable;
                                if (bookedSlot.SlotStatus == SlotStatus.BookedBySelf)
                                {
                                    foundSlot.SlotStatus = SlotStatus.BookedBySelf;
                                    foundSlot.SlotDetailedStatus = SlotDetailedStatus.HasBeenBooked;
                                }
                                else
                                {
                                    foundSlot.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                                }
                            }

                        }
                        else if (bookedSlot.ActivityBookingCount != null && maxBookesInActivity > 1)
                        {
                            // Activity counts without density: member-facing requests close the
                            // slot on any matching booking, staff-facing ones only once the count
                            // reaches max bookees; other facing types keep it open with the count
                            // copied.
                            foundSlot.ActivityBookingCount = bookedSlot.ActivityBookingCount;
                            foundSlot.BookingDisplayName = bookedSlot.BookingDisplayName;

                            if (facingType == ApplicationFacingType.MemberFacing || (facingType == ApplicationFacingType.StaffFacing && maxBookesInActivity <= bookedSlot.ActivityBookingCount.Value))
                            {
                                foundSlot.ActivityBookingCount = maxBookesInActivity;
                                foundSlot.SlotStatus = SlotStatus.Unavailable;
                                if (bookedSlot.SlotStatus == SlotStatus.BookedBySelf)
                                {
                                    foundSlot.SlotStatus = SlotStatus.BookedBySelf;
                                    foundSlot.SlotDetailedStatus = SlotDetailedStatus.HasBeenBooked;
                                }
                                else
                                {
                                    foundSlot.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                                }
                            }
                        }
                        else
                        {
                            // A booking with no counts: the member's own booking is closed here
                            // and flagged BookedBySelf again below only if the resources match
                            // exactly; other bookings pass their status and reason straight
                            // through.
                            if (bookedSlot.SlotStatus == SlotStatus.BookedBySelf)
                            {
                                foundSlot.SlotStatus = SlotStatus.Unavailable;
                                foundSlot.SlotDetailedStatus = SlotDetailedStatus.HasBeenBooked;
                            }
                            else
                            {
                                foundSlot.SlotStatus = bookedSlot.SlotStatus;
                                foundSlot.SlotDetailedStatus = bookedSlot.SlotDetailedStatus;
                            }
                        }
                    }
                    else if (TimeSlotOverlaps(bookedSlot.DateFrom, bookedSlot.DateTo, foundSlot) && HaveResourceProductsInCommon(bookedSlot, foundSlot))
                    {
                        // density
                        if (bookedSlot.DensityLimit != null && bookedSlot.DensityBookingCount != null && bookedSlot.ActivityBookingCount != null && maxBookesInActivity > 1)
                        {
                            // An overlapping booking on a shared resource of an activity taking
                            // more than one bookee: the candidate takes the booking's density
                            // count and closes at its own limit, but is never marked BookedBySelf.
                            foundSlot.DensityLimit = SlotDatabaseHelper.GetDensityLimitForSlot(foundSlot.ResourceProductIdsRequired[0].Id, foundSlot.DateFrom, foundSlot.DateTo, densityLimits);

                            //Density limit not exceeded and therefore valid: Add density count in the slot
                            if (foundSlot.DensityBookingCount == null ||
                                foundSlot.DensityBookingCount.Value < bookedSlot.DensityBookingCount.Value)
                            {
                                foundSlot.DensityBookingCount = bookedSlot.DensityBookingCount.Value;
                            }
                            //density limit exceeded : make the slot unavailable
                            if (foundSlot.DensityLimit != null &&
                                !(foundSlot.DensityLimit.Value > foundSlot.DensityBookingCount.Value))
                            {
                                foundSlot.DensityBookingCount = foundSlot.DensityLimit.Value;
                                foundSlot.SlotStatus = SlotStatus.Unavailable;
                                foundSlot.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                            }
                            // density Overrides the max bookees in activity
                            if (foundSlot.DensityLimit != null && foundSlot.DensityLimit.Value < maxBookesInActivity)
                            {
                                foundSlot.SlotStatus = SlotStatus.Unavailable;
                                foundSlot.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                            }
                        }
                        else
                        {

                            // Single-bookee activity with density data on the overlapping booking.
                            // When the candidate's limit differs, it is charged only the part of
                            // its own limit that the booking's remaining capacity cannot cover:
                            // booking limit 10 with 4 booked leaves 6, so a candidate limit of 8
                            // gets a count of at least 2. A count equal to the limit closes the
                            // slot.
                            if (bookedSlot.DensityLimit != null && bookedSlot.DensityBookingCount != null && maxBookesInActivity == 1)
                            {
                                foundSlot.DensityLimit = SlotDatabaseHelper.GetDensityLimitForSlot(foundSlot.ResourceProductIdsRequired[0].Id, foundSlot.DateFrom, foundSlot.DateTo, densityLimits);
                                if (foundSlot.DensityLimit.HasValue && foundSlot.DensityLimit.Value != bookedSlot.DensityLimit.Value)
                                {
                                    int remainingLimit = bookedSlot.DensityLimit.Value - bookedSlot.DensityBookingCount.Value;
                                    if (remainingLimit < foundSlot.DensityLimit.Value)
                                    {
                                        int diffBookings = foundSlot.DensityLimit.Value - remainingLimit;
                                        //Density limit not exceeded and therefore valid: Add density count in the slot
                                        if (foundSlot.DensityBookingCount == null ||
                                            foundSlot.DensityBookingCount.Value < diffBookings)
                                        {
                                            foundSlot.DensityBookingCount = diffBookings;
                                        }
                                    }
                                }
                                else
                                {
                                    //Density limit not exceeded and therefore valid: Add density count in the slot
                                    if (foundSlot.DensityBookingCount == null ||
                                        foundSlot.DensityBookingCount.Value < bookedSlot.DensityBookingCount.Value)
                                    {
                                        foundSlot.DensityBookingCount = bookedSlot.DensityBookingCount.Value;
                                    }
                                }

                                //density limit exceeded : make the slot unavailable
                                if (foundSlot.DensityLimit != null && foundSlot.DensityBookingCount != null &&
                                    foundSlot.DensityLimit.Value <= foundSlot.DensityBookingCount.Value)
                                {
                                    foundSlot.DensityBookingCount = foundSlot.DensityLimit.Value;
                                    foundSlot.SlotStatus = SlotStatus.Unavailable;
                                    foundSlot.SlotDetailedStatus = SlotDetailedStatus.MaxBookeesExceeded;
                                }
                            }
                            else
                            {
                                // This includes overlapping bookings of other activities, because
                                // the overlap test does not compare activity ids.
                                foundSlot.SlotStatus = SlotStatus.Unavailable;
                                //Slot unavailable by the effect of overlapping slot being booked for some product or other.
                                foundSlot.SlotDetailedStatus = SlotDetailedStatus.HasBeenBooked;
                            }
                        }
                    }
                }

                // Add 'Booked By Self' slots flag back in preparation for return to user
                foreach (var bookedBySelfSlot in consolidatedBookedSlots)
                {
                    // Exact resource set equality is required here, unlike the shared-resource
                    // test above, so the member's merged booking must cover the same resources as
                    // the candidate combination. SlotDetailedStatus is copied from the
                    // consolidated slot, which ConsolidateBookedBySelfSlots leaves at its default.
                    if (bookedBySelfSlot.DateFrom == foundSlot.DateFrom && bookedBySelfSlot.DateTo == foundSlot.DateTo &&
                        bookedBySelfSlot.ActivityId.ToUpperIgnoreNull() == foundSlot.ActivityId.ToUpperIgnoreNull() && ResourceProductsAreSame(bookedBySelfSlot, foundSlot))
                    {
                        foundSlot.SlotStatus = bookedBySelfSlot.SlotStatus;
                        foundSlot.SlotDetailedStatus = bookedBySelfSlot.SlotDetailedStatus;
                    }
                }
            }
            return allSlotsInRange;
        }

        /// <summary>
        /// Merges the member's own bookings that share activity, start, end and first resource's
        /// BookingId into one slot holding every resource from the group. Example: two booked rows
        /// for one booking, one with resource A and one with resource C, become a single slot
        /// requiring A and C, which can then equal a candidate combination [A, C] by resource set.
        /// Each BookedBySelf booked slot needs at least one resource.
        /// </summary>
        private static List<Slot> ConsolidateBookedBySelfSlots(List<Slot> bookedSlots)
        {
            var bookedBySelfSlots = bookedSlots.Where(s => s.SlotStatus == SlotStatus.BookedBySelf);  //Need to get all bookings (e.g. multiple bookings) for this member

            // The key is a string concatenation, so the DateTime values contribute their
            // current-culture text.
            var consolidateBookedBySelfSlots = bookedBySelfSlots.GroupBy(s => s.ActivityId + s.DateFrom + s.DateTo + s.ResourceProductIdsRequired[0].BookingId);

            var retVal = new List<Slot>();

            foreach (var slotGroup in consolidateBookedBySelfSlots)
            {
                List<ProductWithPrice> allResourcesForSlot = new List<ProductWithPrice>();

                foreach (List<ProductWithPrice> resourcesForSlot in slotGroup.Select(s => s.ResourceProductIdsRequired))
                {
                    allResourcesForSlot.AddRange(resourcesForSlot);
                }

                retVal.Add(new Slot
                {
                    DateFrom = slotGroup.First().DateFrom,
                    DateTo = slotGroup.First().DateTo,
                    SlotStatus = SlotStatus.BookedBySelf,
                    ActivityId = slotGroup.First().ActivityId,
                    ResourceProductIdsRequired = allResourcesForSlot     //Set all resources of all slots
                });
            }
            return retVal;
        }

        private bool ResourceProductsAreSame(Slot bookedSlot, Slot testedSlot)
        {
            // Set comparison of ids ignores order and duplicates: [A, B, A] equals [B, A].
            var bookedResourceIds = new HashSet<string>(bookedSlot.ResourceProductIdsRequired.Select(rp => rp.Id));

            return bookedResourceIds.SetEquals(testedSlot.ResourceProductIdsRequired.Select(rp => rp.Id));
        }

        private bool HaveResourceProductsInCommon(Slot bookedSlot, Slot testedSlot)
        {
            // True when at least one resource id is shared: [A, B] and [B, C] share B.
            var bookedResourceIds = new HashSet<string>(bookedSlot.ResourceProductIdsRequired.Select(rp => rp.Id));

            return bookedResourceIds.Intersect(testedSlot.ResourceProductIdsRequired.Select(rp => rp.Id)).Count() > 0;
        }

        private bool TimeSlotOverlaps(DateTime from, DateTime to, Slot testedSlot)
        {
            return TimeSlotOverlaps(from, to, testedSlot.DateFrom, testedSlot.DateTo);
        }

        /// <summary>
        /// Treats both ranges as closed intervals, so touching endpoints overlap. Slots end one
        /// second before the next start, so back-to-back slots ending 10:59:59 and starting
        /// 11:00:00 do not overlap.
        /// </summary>
        public bool TimeSlotOverlaps(DateTime slotOneFrom, DateTime slotOneTo, DateTime slotTwoFrom, DateTime slotTwoTo)
        {
            //Leave millisecond precision out of the picture
            return ((slotOneFrom.AddMilliseconds(-slotOneFrom.Millisecond) <= ((slotTwoTo.AddMilliseconds(-slotTwoTo.Millisecond))) && (slotTwoFrom.AddMilliseconds(-slotTwoFrom.Millisecond) <= slotOneTo.AddMilliseconds(-slotOneTo.Millisecond))));
        }
        /// <summary>
        /// Generates Available slots from the activity's reconciled time bands, one every
        /// StartFrequency minutes from each band's start while the start is before the band's end.
        /// Each lasts Duration minutes minus one second and may run past its band's end. Only slots
        /// lying wholly within dateFrom to dateTo are returned. Example: band 09:00–11:00,
        /// frequency 30 and duration 60 give starts 09:00, 09:30, 10:00 and 10:30, the last ending
        /// 11:29:59.
        /// </summary>
        public List<Slot> GetAllSlotsInRange(ActivityProductDetails activity, DateTime dateFrom, DateTime dateTo, List<ProductWithPrice> requiredProductCombination)
        {
            if (dateFrom > dateTo) throw new ArgumentException("dateTo");
            // A zero StartFrequency is rejected because the loop below would never advance.
            if (activity.StartFrequency == 0) throw new ArgumentException("StartFrequency");
            List<Slot> availableSlots = new List<Slot>();
            var timeBands = activity.TimeBands;


            List<MergeTimeBand> resultedTimeBand = TimeBandHelper.ReconcileTimeBand(timeBands);
            foreach (var tb in resultedTimeBand)
            {
                // A band is skipped only when it disallows entry, starts exactly at midnight and
                // does not end within the last minute of its day; every other band, other
                // entry-blocking ones included, produces slots for the later steps to judge.
                if (!(tb.AllowEntry == false && (tb.StartTime == tb.StartTime.Date) && (tb.EndTime.AddMinutes(1).Date) <= (tb.EndTime.Date)))
                {
                    var sTime = tb.StartTime;
                    while (sTime < tb.EndTime)
                    {
                        // All slots from one call share the requiredProductCombination list
                        // instance, so changing one slot's resource list changes them all.
                        availableSlots.Add(new Slot
                        {
                            Activity = activity,
                            BackColor = activity.BackColor,
                            DateFrom = sTime,
                            DateTo = sTime.AddMinutes(activity.Duration).AddSeconds(-1),
                            SlotStatus = SlotStatus.Available,
                            ResourceProductIdsRequired = requiredProductCombination
                        });
                        sTime = sTime.AddMinutes(activity.StartFrequency);
                    }
                }
            }
            // Filtering happens after generation, so a slot starting inside the range but ending
            // after dateTo is dropped.
            var retVal = availableSlots.Where(s => s.DateFrom >= dateFrom && s.DateTo <= dateTo).ToList();
            return retVal;
        }

    }
}
