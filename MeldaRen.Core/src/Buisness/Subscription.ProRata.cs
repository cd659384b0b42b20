/*
 * Works out prorated end dates and prorated prices for subscriptions that bill on a fixed day or
 * month with a cut-off. The two end-date methods take a selected start date, a fixed start day
 * (and month, for yearly billing) and a cut-off, and build the date the first charged period ends;
 * the older yearly variant hands its final step to the monthly one. The price methods charge a
 * daily rate from the selected date to the end of the current period, add a charge for whole
 * periods up to the selected end date, and pass both parts through
 * ApplyDiscountOnPeriodAndProrata. The results are written back into the SubscriptionProductResult
 * passed by ref. Calendars are cached per ID in _calendarList, built from _calendarData.
 */
using System;
using System.Linq;
using MeldaRen.Core.Data;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Buisness
{
    public partial class Subscription : BaseBusinessObject, ISubscriptions
    {
        /// <summary>
        /// Returns the cached Calendar for calendarID, building one from _calendarData and adding
        /// it to _calendarList when needed, so later calls with the same ID reuse the instance.
        /// </summary>
        internal Calendar GetCalendar(string calendarID)
        {
            var needCal = false;

            // needCal is set when the ID is absent from the dictionary or its stored entry is
            // null.
            if (!_calendarList.ContainsKey(calendarID))
                needCal = true;
            else
            {
                if (_calendarList[calendarID] == null)
                    needCal = true;
            }

            if (needCal)
                _calendarList.Add(calendarID, new Calendar(calendarID, _calendarData));

            return _calendarList[calendarID];
        }

        /// <summary>
        /// Returns the last day of the first charged period for yearly billing. A zero day or month
        /// means that value isn't fixed. _adhereToPlus2ProRataLogic and _isDateModified change the
        /// outcome, so the result depends on instance state as well as on the arguments.
        /// </summary>
        private DateTime GetEndDateYearlyProrata(int duration, int fixedSubStartDay, int cutOffDay, DateTime SelectedDate, int fixedSubStartMonth, int cutOffMonth)
        {
            DateTime? returnDate = null;

            // Nothing fixed and no cut-off: the period runs duration months from the selected
            // date, e.g. 15 Mar 2020 with duration 12 ends on 14 Mar 2021.
            if (fixedSubStartDay.Equals(0) && cutOffDay.Equals(0) && fixedSubStartMonth.Equals(0) && cutOffMonth.Equals(0))
            {
                var tempSelectedDate = SelectedDate.AddMonths(duration);
                returnDate = tempSelectedDate.AddDays(-1);
            }
            else if (cutOffDay.Equals(0) && cutOffMonth.Equals(0) && !fixedSubStartDay.Equals(0) && !fixedSubStartMonth.Equals(0))
            {
                // Fixed day and month but no cut-off: the period starts on the fixed date in the
                // selected year, e.g. fixed 1 Jul, selected in 2020, duration 12, ends on 30 Jun
                // 2021.
                DateTime selectedDate = new DateTime(SelectedDate.Year, fixedSubStartMonth, fixedSubStartDay);
                selectedDate = selectedDate.AddMonths(duration);
                returnDate = selectedDate.AddDays(-1);
            }
            else
            {
                // Only days are given. This branch just picks the month and leaves returnDate
                // null, so the block below that checks returnDate.HasValue builds the date.
                if (fixedSubStartMonth.Equals(0) && cutOffMonth.Equals(0))
                {
                    // The period moves to next month when the selected day is past the cut-off and
                    // the fixed day is before it, or when the selected day falls between the
                    // cut-off and a later fixed day. Example: selected 20 Mar, cut-off 15, fixed
                    // 10 gives April.
                    if (SelectedDate.Day > cutOffDay && fixedSubStartDay < cutOffDay || (SelectedDate.Day > cutOffDay && SelectedDate.Day < fixedSubStartDay && fixedSubStartDay > cutOffDay))
                    {
                        fixedSubStartMonth = cutOffMonth = SelectedDate.AddMonths(1).Month;
                    }
                    else
                    {
                        fixedSubStartMonth = cutOffMonth = SelectedDate.Month;
                    }
                }
                else
                {
                    // With a cut-off month set, the period length comes from whole years here and
                    // duration is not used.
                    if (fixedSubStartMonth.Equals(0))
                        fixedSubStartMonth = SelectedDate.Month;
                    // A day of 29 for either the cut-off or the fixed day stands for the last day
                    // of that month, so February gets 28 or 29 as the year allows.
                    DateTime cutOffDate = new DateTime(SelectedDate.Year, cutOffMonth, 1);
                    if (cutOffDay == 29)
                        cutOffDate = cutOffDate.AddMonths(1).AddDays(-1); //setting cutoffday for February
                    else                    
                        cutOffDate = new DateTime(SelectedDate.Year, cutOffMonth, cutOffDay);

                    DateTime fixedDate = new DateTime(SelectedDate.Year, fixedSubStartMonth, 1);
                    if (fixedSubStartDay == 29)
                        fixedDate = fixedDate.AddMonths(1).AddDays(-1); //setting fixedday for February
                    else
                        fixedDate = new DateTime(SelectedDate.Year, fixedSubStartMonth, fixedSubStartDay);


                    // When the fixed date comes after the cut-off in the calendar year, the pair
                    // is moved so the cut-off follows the fixed date. The fixed date goes back a
                    // year if it is still ahead of the selected date; otherwise the cut-off goes
                    // forward a year.
                    if (fixedDate > cutOffDate)
                    {
                        if (fixedDate > SelectedDate)
                            fixedDate = fixedDate.AddYears(-1);
                        else
                            cutOffDate = cutOffDate.AddYears(1);
                    }

                    // A selected date past the cut-off charges through the following term too, so
                    // the end is two years after the fixed date. Otherwise it is one year, each
                    // less a day.
                    if (SelectedDate.Date > cutOffDate.Date)
                    {                             
                        returnDate = fixedDate.AddYears(2);
                        returnDate = returnDate.Value.AddDays(-1);
                    }
                    else
                    {
                        returnDate = fixedDate.AddYears(1);
                        returnDate = returnDate.Value.AddDays(-1);
                    }
                }
            }
            // Only the day-only branch reaches here. Example: fixed 10 April from a 20 March 2021
            // selection, duration 12, builds 10 Apr 2021 and returns 9 Apr 2022.
            if (!returnDate.HasValue)
            {
                // A month that rolled over from December into January belongs to the next year. When
                // the fixed day comes after the cut-off, the plus-2 rule below adds that year itself.
                int startYear = (fixedSubStartMonth < SelectedDate.Month && !(_adhereToPlus2ProRataLogic && fixedSubStartDay > cutOffDay)) ? SelectedDate.Year + 1 : SelectedDate.Year;
                returnDate = new DateTime(startYear, fixedSubStartMonth, fixedSubStartDay);
                returnDate = returnDate.Value.AddMonths(duration);
                returnDate = returnDate.Value.AddDays(-1);
            }
            // The plus-2 rule pushes the end date out when the selected day is past the cut-off.
            // Each time it adds a month, it keeps a month-end date on the month end: 30 Apr
            // becomes 31 May rather than 30 May.
            if (_adhereToPlus2ProRataLogic && returnDate.HasValue)
            {
                    // When the fixed day equals the cut-off, a selection after that day adds one
                    // month.
                    if (fixedSubStartDay == cutOffDay)
                    {
                        if (SelectedDate.Day > cutOffDay)
                        {
                            bool isCutOffMonthLastDay = false;
                            if (DateTime.DaysInMonth(returnDate.Value.Year, returnDate.Value.Month) == returnDate.Value.Day)
                            {
                                isCutOffMonthLastDay = true;
                            }
                            returnDate = returnDate.Value.AddMonths(1);
                            if (isCutOffMonthLastDay)
                            {
                                int noOfDays = DateTime.DaysInMonth(returnDate.Value.Year, returnDate.Value.Month);
                                returnDate = new DateTime(returnDate.Value.Year, returnDate.Value.Month, noOfDays);
                            }
                        }
                    }
                    else if (fixedSubStartDay < cutOffDay)
                    {
                        // monthDifference counts calendar months from the selected date to the
                        // current end date, e.g. 20 Mar 2021 to 9 Apr 2022 is 13.
                        bool  isSelectDateMonthLastDay = ((DateTime.DaysInMonth(SelectedDate.Year, SelectedDate.Month) == SelectedDate.Day));
                        var monthDifference = ((returnDate.Value.Year - SelectedDate.Year) * 12) + returnDate.Value.Month - SelectedDate.Month;
                        // A selection on the last day of its month is left alone by this rule,
                        // even when that day is past the cut-off.
                        if ((!isSelectDateMonthLastDay && SelectedDate.Day > cutOffDay))
                        {
                            // An end date still in the selected year moves a whole year; an end
                            // less than 12 months away moves one month.
                            if (SelectedDate.Year == returnDate.Value.Year)
                                returnDate = returnDate.Value.AddYears(1);
                            else if (monthDifference < 12)
                            {
                                bool isCutOffMonthLastDay = false;
                                if (DateTime.DaysInMonth(returnDate.Value.Year, returnDate.Value.Month) == returnDate.Value.Day)
                                {
                                    isCutOffMonthLastDay = true;
                                }
                                returnDate = returnDate.Value.AddMonths(1);
                                if (isCutOffMonthLastDay)
                                {
                                    int noOfDays = DateTime.DaysInMonth(returnDate.Value.Year, returnDate.Value.Month);
                                    returnDate = new DateTime(returnDate.Value.Year, returnDate.Value.Month, noOfDays);
                                }
                            }
                        }
                        else if ((monthDifference > 12 && cutOffDay == 29))
                        {
                            // With the last-day cut-off (29), an end 13 or more months out is
                            // pulled back a month, and one under 12 months out is moved forward to
                            // exactly 12 months from the selection.
                            returnDate = returnDate.Value.AddMonths(-1);
                        }
                        else if ((monthDifference < 12 && cutOffDay == 29))
                        {
                            returnDate = returnDate.Value.AddMonths(12 - monthDifference);
                        }
                    }
                    else if (fixedSubStartDay > cutOffDay)
                    {
                        // The branch for a fixed day after the cut-off mirrors the one above,
                        // except for the December case and the _isDateModified rule.
                        bool isSelectDateMonthLastDay = ((DateTime.DaysInMonth(SelectedDate.Year, SelectedDate.Month) == SelectedDate.Day));
                        var monthDifference = ((returnDate.Value.Year - SelectedDate.Year) * 12) + returnDate.Value.Month - SelectedDate.Month;
                        if ((!isSelectDateMonthLastDay && SelectedDate.Day > cutOffDay))
                        {
                            //this block deals with case when selected date is Dec and cutoff day is also Dec but after fixed sub day e.g. selected date: 20-12-2017, cutoff day: 22-12(default), fixed sub date: 21-12(last day of Dec)
                            if (SelectedDate.Day > cutOffDay && SelectedDate.Month == 12 && SelectedDate.Day < fixedSubStartDay)
                            {
                                // In December, a selected day between the cut-off and the fixed
                                // day moves the end a full year, not a month.
                                returnDate = returnDate.Value.AddYears(1);
                            }
                            else if (monthDifference < 12)  
                            {
                                // Otherwise an end date less than 12 months from the selection
                                // moves forward one month, keeping a month end on the month end as
                                // above.
                                bool isCutOffMonthLastDay = false;
                                if (DateTime.DaysInMonth(returnDate.Value.Year, returnDate.Value.Month) == returnDate.Value.Day)
                                {
                                    isCutOffMonthLastDay = true;
                                }
                                returnDate = returnDate.Value.AddMonths(1);
                                if (isCutOffMonthLastDay)
                                {
                                    int noOfDays = DateTime.DaysInMonth(returnDate.Value.Year, returnDate.Value.Month);
                                    returnDate = new DateTime(returnDate.Value.Year, returnDate.Value.Month, noOfDays);
                                }
                            }
                        }
                        else if (_isDateModified & isSelectDateMonthLastDay)
                        {
                            // A selection on the last day of its month moves the end one month
                            // only when _isDateModified is set.
                            returnDate = returnDate.Value.AddMonths(1);
                        }                        
                    }
                }
            // returnDate has a value on every path by this point, either from the branches above
            // or from the day-only block.
            return returnDate.Value;
        }

        /// <summary>
        /// Yearly end date built through the monthly calculation. It finds the yearly term around
        /// the selected date, may drop the months charged, and then calls GetEndDateMonthlyProrata
        /// for a one-month period with cut-off 29.
        /// </summary>
        private DateTime GetEndDateYearlyProrataDepreciated(int duration, int fixedSubStartDay, int cutOffDay, DateTime SelectedDate, int fixedSubStartMonth, int cutOffMonth)
        {
            DateTime date = new DateTime();
            int noOfMonthsToProrate = duration;
            Range<DateTime> range1, range3;
            range1 = range3 = null;

            bool isLeapDateCheck = true;
            // isLeapDateCheck goes to CreateSubDate as false only when neither month is fixed.
            if (fixedSubStartMonth.Equals(0) && cutOffMonth.Equals(0))
            {
                //this block is for case where start date not fixed. For fixed start date fixedSubStartMonth != 0
                fixedSubStartMonth = cutOffMonth = SelectedDate.Month;
                isLeapDateCheck = false;
            }

            Range<DateTime> requiretTermRange;
            // If the selected date comes before this year's fixed start date, the term began a
            // year earlier. Otherwise it begins this year. In both cases the term ends a month
            // before the next start date.
            if (SelectedDate.Month < fixedSubStartMonth || (SelectedDate.Month.Equals(fixedSubStartMonth) && SelectedDate.Day < fixedSubStartDay))
            {
                requiretTermRange = new Range<DateTime>(CreateSubDate(SelectedDate.Year, fixedSubStartMonth,fixedSubStartDay, isLeapDateCheck).AddYears(-1), CreateSubDate(SelectedDate.Year, fixedSubStartMonth, fixedSubStartDay, isLeapDateCheck).AddMonths(-1));
            }
            else
            {
                requiretTermRange = new Range<DateTime>(CreateSubDate(SelectedDate.Year, fixedSubStartMonth, fixedSubStartDay, isLeapDateCheck), CreateSubDate(SelectedDate.Year + 1, fixedSubStartMonth, fixedSubStartDay, isLeapDateCheck).AddMonths(-1));
            }

            //cutoff>fixed,cutoff<=fixed
            if (cutOffMonth < fixedSubStartMonth || (cutOffMonth.Equals(fixedSubStartMonth) && cutOffDay < fixedSubStartDay))
            {
                // paid less than or equal cutoff month
                range1 = new Range<DateTime>(requiretTermRange.Start, CreateSubDate(requiretTermRange.Start.Year + 1, cutOffMonth, cutOffDay, isLeapDateCheck));
            }
            else
            {
                // paid greater than cutoff month
                range1 = new Range<DateTime>(requiretTermRange.Start, CreateSubDate(requiretTermRange.Start.Year, cutOffMonth, cutOffDay, isLeapDateCheck));
            }

            // range3 is a single-day range at the selected date, so the check below tests one date
            // against the paid range.
            range3 = new Range<DateTime>(CreateSubDate(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, isLeapDateCheck), CreateSubDate(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, isLeapDateCheck));

            // price lies in previously paid range, hence decrement number of months to charge
            if (Range.fitsInRange(range3, range1))
            {
                // When the selected date lies in range1, noOfMonthsToProrate drops to zero,
                // leaving only duration months counted from the term start.
                noOfMonthsToProrate -= duration;
            }

            // tempDate is the first of the month reached after noOfMonthsToProrate plus duration
            // months from the term start. For example, a term starting in July with 12 months and
            // no overlap gives July two years on.
            DateTime tempDate = CreateSubDate((requiretTermRange.Start.AddMonths(noOfMonthsToProrate + duration)).Year, (requiretTermRange.Start.AddMonths(noOfMonthsToProrate + duration)).Month, 1, isLeapDateCheck);
            int subYear = (new DateTime(tempDate.Year, tempDate.Month, SelectedDate.Day)).AddMonths(-1).Year;
            int subMonth = (new DateTime(tempDate.Year, tempDate.Month, SelectedDate.Day)).AddMonths(-1).Month;
            int day = SelectedDate.Day;
            // subDate is one month before tempDate on the selected day. A day of 31 becomes 30 in
            // April, June, September and November.
            if (day == 31 && (subMonth == 4 || subMonth == 6 || subMonth == 9 || subMonth == 11))
            {
                day--;
            }
            DateTime subDate = new DateTime(subYear, subMonth, day);
            // The cut-off of 29 makes the monthly calculation treat the last day of a month as the
            // cut-off.
            DateTime cutOffDate = GetEndDateMonthlyProrata(1, fixedSubStartDay, 29, subDate); // used in yearly to get cutoff date range

            date = new DateTime(tempDate.Year, cutOffDate.Month, cutOffDate.Day);

            // The value returned is the end date from the monthly calculation for subDate.
            date = cutOffDate;
            return date;
        }

        /// <summary>
        /// Returns the last day of the charged period for monthly billing, where a fixed start day
        /// of 0 together with a cut-off of 0 means "bill from the selected day". With
        /// useRealCutOff, the current time from SystemTime.Now replaces the selected date as the
        /// point tested against the paid range and as that range's start.
        /// </summary>
        internal DateTime GetEndDateMonthlyProrata(int duration, int fixedSubStartDay, int cutOffDay, DateTime SelectedDate, bool useRealCutOff = false)
        {
            DateTime date = new DateTime();
            int noOfMonthsToProrate = duration;
            Range<DateTime> range1, range3;
            range1 = range3 = null;

            DateTime CutOffDT = SystemTime.Now;

            bool isLeapDateCheck = true;
            // Neither day is fixed, so both take the selected day. That makes the cut-off equal to
            // the fixed day and selects the equal-day branch below.
            if (fixedSubStartDay.Equals(0) && cutOffDay.Equals(0))
            {
                //this block is for case where start date not fixed. For fixed start date fixedSubStartDay != 0
                fixedSubStartDay = cutOffDay = SelectedDate.Day;
                isLeapDateCheck = false;
            }

            // case when subsDate lies in start to sub date
            Range<DateTime> requiretTermRange;
            // requiretTermRange is the monthly term holding the selected date. A day before the
            // fixed day falls in the term that began last month. Otherwise the term began this
            // month and ends the day before the fixed day next month, or on the last day of next
            // month when that month is too short for the fixed day.
            if (SelectedDate.Day < fixedSubStartDay)
            {
                //Eg. lastpaid sub date :10/aug/2010 - present sub date :15/oct/2010, sub day:10
                requiretTermRange = new Range<DateTime>(CreateSubDate(SelectedDate.Year, SelectedDate.Month, fixedSubStartDay, isLeapDateCheck).AddMonths(-1), CreateSubDate(SelectedDate.Year, SelectedDate.Month, fixedSubStartDay, isLeapDateCheck).AddDays(-1));
            }
            else
            {
                //Eg. subday 10, last paid sub date 15/aug/2010
                requiretTermRange = new Range<DateTime>(CreateSubDate(SelectedDate.Year, SelectedDate.Month, fixedSubStartDay, isLeapDateCheck), (DateTime.DaysInMonth(SelectedDate.Year, SelectedDate.AddMonths(1).Month) < fixedSubStartDay) ? CreateSubDate(SelectedDate.Year, SelectedDate.AddMonths(1).Month, DateTime.DaysInMonth(SelectedDate.Year, SelectedDate.AddMonths(1).Month), isLeapDateCheck) : CreateSubDate(SelectedDate.AddMonths(1).Year, SelectedDate.AddMonths(1).Month, fixedSubStartDay, isLeapDateCheck).AddDays(-1));
            }

            // cutoff>fixed,cutoff<=fixed
            if (cutOffDay < fixedSubStartDay)
            {
                // i.e last paid date:15/sep/2010,sub day:10, next paid date:12/10/2010

                // since for February it's weird, either it will be 28 or multiple of 28 - it gets corrupted by the next line
                // so sending it out in an if-else

                if (SelectedDate.Month == 2 && SelectedDate.Day == 28 && !DateTime.IsLeapYear(SelectedDate.Year) && fixedSubStartDay == 28) // solves February corruption
                {
                    range1 = new Range<DateTime>(useRealCutOff ? CutOffDT : requiretTermRange.Start, CreateSubDate(requiretTermRange.Start.Year, requiretTermRange.Start.Month, cutOffDay, isLeapDateCheck)); //12/sep/2010 - 12/oct/2010 (range in which last paid month lies)
                }
                else
                {
                    range1 = new Range<DateTime>(useRealCutOff ? CutOffDT : requiretTermRange.Start, CreateSubDate(requiretTermRange.Start.AddMonths(1).Year, requiretTermRange.Start.AddMonths(1).Month, cutOffDay, isLeapDateCheck)); //12/sep/2010 - 12/oct/2010 (range in which last paid month lies)
                }
            }
            else
            {
                // i.e last paid date:15/aug/2010,sub day:10, next paid date:15/10/2010
                range1 = new Range<DateTime>(useRealCutOff ? CutOffDT : requiretTermRange.Start, CreateSubDate(requiretTermRange.Start.Year, requiretTermRange.Start.Month, cutOffDay, isLeapDateCheck)); //12/aug/2010 - 12/sep/2010 (range in which last paid month lies)
            }

            // range3 is a single-day range at the selected date, or at the current time when
            // useRealCutOff is set.
            range3 = new Range<DateTime>(CreateSubDate(useRealCutOff ? CutOffDT.Year : SelectedDate.Year, useRealCutOff ? CutOffDT.Month: SelectedDate.Month , useRealCutOff ? CutOffDT.Day : SelectedDate.Day, isLeapDateCheck), CreateSubDate(useRealCutOff ? CutOffDT.Year : SelectedDate.Year, useRealCutOff ? CutOffDT.Month : SelectedDate.Month, useRealCutOff ? CutOffDT.Day : SelectedDate.Day, isLeapDateCheck)); //time t.s (processing date, ranges between)

            // price lies in previously paid range, hence decrement number of months to charge
            if (Range.fitsInRange(range3, range1))
            {
                // A point inside the paid range drops one month from the count, so the end date
                // comes one month earlier.
                noOfMonthsToProrate -= 1;
            }

            // The end is counted noOfMonthsToProrate plus one months from the term start, on the
            // fixed day less a day, or on that month's last day less a day when the month is
            // shorter. For example, a 10 Oct term start with one month gives December and 9 Dec.
            if (DateTime.DaysInMonth((requiretTermRange.Start.AddMonths(noOfMonthsToProrate + 1)).Year, (requiretTermRange.Start.AddMonths(noOfMonthsToProrate + 1)).Month) < fixedSubStartDay)
            {

                date = CreateSubDate((requiretTermRange.Start.AddMonths(noOfMonthsToProrate + 1)).Year, (requiretTermRange.Start.AddMonths(noOfMonthsToProrate + 1)).Month, DateTime.DaysInMonth((requiretTermRange.Start.AddMonths(noOfMonthsToProrate + 1)).Year, (requiretTermRange.Start.AddMonths(noOfMonthsToProrate + 1)).Month),isLeapDateCheck).AddDays(-1);//creating middle range for calculating num of terms
            }
            else
            {
                date = CreateSubDate((requiretTermRange.Start.AddMonths(noOfMonthsToProrate + 1)).Year, (requiretTermRange.Start.AddMonths(noOfMonthsToProrate + 1)).Month, (fixedSubStartDay), isLeapDateCheck).AddDays(-1);//creating middle range for calculating num of terms
            }

            // For multi-month durations, a selected day between the cut-off and a later fixed day
            // pushes the end one more month.
            if (((cutOffDay < fixedSubStartDay) && (SelectedDate.Day >= cutOffDay)) && (SelectedDate.Day < fixedSubStartDay))
            {
                if (!(duration == 1))
                {
                    date = date.AddMonths(1);
                }
            }

            return date;
        }

        /// <summary>
        /// Convenience overload with no product detail, no discounts, no cut-off and autoRenewal 0;
        /// the term count is discarded.
        /// </summary>
        private decimal GetProRataYearlyPrice(ref SubscriptionProductResult productInfo, int duration, int fixedSubStartDay, int fixedSubStartMonth, DateTime SelectedDate, DateTime SelectedEndDate)
        {
            int terms = 0;
            return GetProRataYearlyPrice(ref productInfo, null, null, duration, fixedSubStartDay, 0, fixedSubStartMonth, SelectedDate, SelectedEndDate, 0, out terms);
        }

        /// <summary>
        /// Yearly prorated price. It charges a daily rate from SelectedDate to the end of the
        /// current term, adds whole-duration charges up to SelectedEndDate, applies discounts, and
        /// writes the amounts into productInfo. noOfTerms returns the count of whole years charged,
        /// or 0 when there is no prorated part.
        /// </summary>
        private decimal GetProRataYearlyPrice(ref SubscriptionProductResult productInfo, SubscriptionProductDetail subscriptionProduct, Transport.SubscriptionTypesDiscount discountInfo, int duration, int fixedSubStartDay, int cutOffDay, int fixedSubStartMonth, DateTime SelectedDate, DateTime SelectedEndDate, int autoRenewal, out int noOfTerms)
        {
            int terms = 0, numberOfTerms = 0; DiscountCalculator discountCalculator = new DiscountCalculator(discountInfo);
            decimal price = 0m, dailyProRataPriceNextTerm = 0m, dailyProRataPrice = 0m, dailyPrice = 0m, amountToPay = 0m, amountToPayNextTerm = 0m;
            decimal gross;
            int daysToBeConsideredInProrata = 0;
            gross = 0m;
            // The daily rate spreads a year's worth of the price over 365 days. With Price 120 and
            // duration 12 that is 10 a month, 120 a year, about 0.3288 a day.
            price = (12 * (productInfo.Price / duration)) / 365;
            dailyPrice = price;

            bool introDiscountApplied = false;
            decimal tempProductPrice = productInfo.Price;

            // Apply regular discount on daily prorata price
            if (discountCalculator.DiscountsInfo != null && discountCalculator.DiscountsInfo.IsRegularDiscountApplied(autoRenewal))
            {
                // A Fix-type regular discount replaces the base price for the discounted rate
                // while dailyPrice keeps the undiscounted rate. introDiscountApplied then stops
                // ApplyDiscountOnPeriodAndProrata from applying the regular discount a second
                // time.
                discountCalculator.SetCorrectDiscountByCategory(DiscountCategory.Regular);
                if (discountCalculator.DiscountTypeApplied == DiscountType.Fix)
                {
                    tempProductPrice = discountCalculator.GetDiscountedPrice(productInfo.Price);
                    price = (12 * (tempProductPrice / duration)) / 365;
                    introDiscountApplied = true;
                }
            }

            // Next financial year starts at begining of next year.             

            DateTime nextFinYear;
            // hasTime is passed to CreateSubDate and is cleared only when the fixed day defaults
            // to the selected day.
            bool hasTime = true;
            // Same day-only test as in GetEndDateYearlyProrata. When it holds, the term runs to
            // the day before the fixed day in the next month, with 29 taken as the month's last
            // day.
            if (fixedSubStartMonth.Equals(0) && cutOffDay > 0 && ((SelectedDate.Day > cutOffDay && fixedSubStartDay < cutOffDay) || (SelectedDate.Day > cutOffDay && SelectedDate.Day < fixedSubStartDay && fixedSubStartDay > cutOffDay)))
            {
                //if fixed sub start date is not mentioned then fixedSubStartMonth = 0
                if (fixedSubStartDay == 29)
                {
                    //setting date for February
                    nextFinYear = CreateSubDate(SelectedDate.Year, SelectedDate.Month, 1, hasTime).AddMonths(1).AddDays(-1);
                }
                else
                {
                    nextFinYear = CreateSubDate(SelectedDate.Year, SelectedDate.Month, fixedSubStartDay, hasTime);
                }
                nextFinYear = nextFinYear.AddMonths(1).AddDays(-1);
            }
            else
            {
                // Zero day or month defaults to the selected one, so a selection with nothing
                // fixed starts its own yearly term.
                if (fixedSubStartDay.Equals(0))
                {
                    fixedSubStartDay = SelectedDate.Day;
                    hasTime = false;
                }
                if (fixedSubStartMonth.Equals(0))
                {
                    //this if block runs when same day and month fixed subday but cutoff day and month selected from dropdown
                    fixedSubStartMonth = SelectedDate.Month;
                }
                // A selection before this year's fixed start date is charged only up to the day
                // before that start.
                if (SelectedDate.Month < fixedSubStartMonth || (SelectedDate.Month.Equals(fixedSubStartMonth) && SelectedDate.Day < fixedSubStartDay))
                {
                    nextFinYear = CreateSubDate(SelectedDate.Year, fixedSubStartMonth, fixedSubStartDay, hasTime).AddDays(-1);
                    //The required price is the amount that can be profiled for the year. Eg. fixed sustart day: 30/06/2009,  processing day 15/05/2009
                }
                else
                {
                    // Under the plus-2 rule the prorated part runs to SelectedEndDate. Otherwise
                    // it runs to the day before next year's start date.
                    if (_adhereToPlus2ProRataLogic)
                    {
                        nextFinYear = SelectedEndDate;
                    }
                    else
                    {
                        nextFinYear = CreateSubDate(SelectedDate.Year + 1, fixedSubStartMonth, fixedSubStartDay, hasTime).AddDays(-1);
                    }
                }
            }
            // Calculate number of days we need to calculate prorata for.
            
            daysToBeConsideredInProrata = DateTimeUtil.DateDiff(DateInterval.Day, SelectedDate, nextFinYear) + 1;
            // The daily rate assumes 365 days, so a 29 February inside the charged span is not
            // counted. Example: 15 Feb 2016 to 14 Feb 2017 is 366 days counting both ends, and 29
            // Feb 2016 lies within it, giving 365.
            bool isLeapYear = DateTime.IsLeapYear(SelectedDate.Year);
            bool isLeapYear2 = DateTime.IsLeapYear(nextFinYear.Year);
            DateTime leapyrdaycheck = DateTime.Now;

            if (isLeapYear)
            {
                //setting leapyrdaycheck for February of from date year
                //ex. selected date = 15 / 02 / 2016 and nextFinYear = 14 / 02 /2018 then we need to use leapyrdaycheck = 29 / 02 / 2016 as to from date we are adding one year
                leapyrdaycheck = new DateTime(SelectedDate.Year, 2, 29);
            }
            if (isLeapYear2)
            {
                //setting leapyrdaycheck for February of to date year
                leapyrdaycheck = new DateTime(nextFinYear.Year, 2, 29);
            }
            if (isLeapYear2 || isLeapYear)
            {
                // When both years are leap years, leapyrdaycheck holds the later year's 29
                // February, and only that date is tested.
                if (leapyrdaycheck.Date >= SelectedDate.Date && leapyrdaycheck.Date <= nextFinYear.Date)
                {
                    daysToBeConsideredInProrata--;
                }
            }
            if (daysToBeConsideredInProrata > 0)
            {
                dailyProRataPriceNextTerm = dailyPrice * daysToBeConsideredInProrata;
                dailyProRataPrice = price * daysToBeConsideredInProrata;
            }

            // Determine if months have been consumed
            terms = DateTimeUtil.DateDiff(DateInterval.Month, nextFinYear, SelectedEndDate);
            // terms is the count of months from the prorated end to SelectedEndDate. A negative
            // count means nothing beyond the prorated part.
            if (terms < 0)
            {
                terms = 0;
            }
            // numberOfTerms counts whole years. terms / duration is integer division, so with
            // duration 12 a count of 24 charges two full prices and 11 charges none.
            if (terms > 0)
            {
                // Calculate the whole terms that can be consumed in pre paid period. Eg pays for Sep - Prepaid time. then if he pays first day in new cycle(Oct - Cutoff day) he is consumed two months. 
                numberOfTerms = ExtensionMethods.ToInt(Math.Floor(terms / (decimal)12));
                // amountToPayNextTerm uses the list price and amountToPay the possibly discounted
                // price, so the two totals can be compared to get the discount shown.
                amountToPayNextTerm = (terms / duration) * productInfo.Price;
                amountToPay = (terms / duration) * tempProductPrice;
            }

            // Whole terms count only alongside a prorated part. With no daily charge the term
            // count is reported as 0.
            numberOfTerms = (dailyProRataPrice > 0 && numberOfTerms > 0) ? numberOfTerms : 0;

            // proRataTotalAmount is the discount-base total handed to
            // FillSubscriptionProductForCurrentPeriod. proRataTotalPriceAmount is the list-price
            // total used for discountedAmount.
            decimal proRataTotalAmount = Math.Round(dailyProRataPrice + amountToPay, 2);
            decimal proRataTotalPriceAmount = Math.Round(dailyProRataPriceNextTerm + amountToPayNextTerm, 2);

            // After this call amountToPay holds the discounted whole-period amount and
            // dailyProRataPrice the discounted prorated amount.
            ApplyDiscountOnPeriodAndProrata(ref amountToPay, ref dailyProRataPrice, numberOfTerms, discountCalculator, autoRenewal, introDiscountApplied);

            FillSubscriptionProductForCurrentPeriod(productInfo, discountCalculator, subscriptionProduct, proRataTotalAmount);

            // Each part is rounded to 2 places before adding, so AllocatedAmount is the sum of the
            // two rounded prices stored just below.
            productInfo.AllocatedAmount = Math.Round(dailyProRataPrice, 2) + Math.Round(amountToPay, 2);
            // discountedAmount is the allocated total less the list-price total, so it is negative
            // when a discount lowered the price. Example: list 100, allocated 90 gives -10.
            productInfo.discountedAmount = Math.Round((Math.Round(proRataTotalPriceAmount, 2) - (Math.Round(dailyProRataPrice, 2) + Math.Round(amountToPay, 2))) * -1, 2);
            productInfo.ProRataCurrentTermPrice = Math.Round(dailyProRataPrice, 2);
            productInfo.ProRataNextTermPrice = Math.Round(amountToPay, 2);

            // When the fixed regular discount was used, the product detail is given the allocated
            // amount as DiscountToApply, with DiscountTypeInd 3.
            if (introDiscountApplied)
            {
                if(subscriptionProduct != null)
                {
                    subscriptionProduct.DiscountToApply = productInfo.AllocatedAmount;
                    subscriptionProduct.DiscountTypeInd = 3;
                }
            }

            gross += productInfo.AllocatedAmount;

            noOfTerms = numberOfTerms;

            // gross holds only AllocatedAmount here, rounded through
            // TaxAndRoundingHelper.SafeRound.
            return TaxAndRoundingHelper.SafeRound(gross, 2);

        }

        /// <summary>
        /// Convenience overload with no product detail, no discounts, no cut-off and autoRenewal 0;
        /// the term count is discarded.
        /// </summary>
        private decimal GetProRataMonthlyPrice(ref SubscriptionProductResult productInfo, int duration, int fixedSubStartDay,DateTime SelectedDate, DateTime selectedEndDate, int decimalPlaces = 2, bool useRealCutOff = false)
        {
            int terms = 0;
            return GetProRataMonthlyPrice(ref productInfo, null, null, duration, fixedSubStartDay, 0, SelectedDate, selectedEndDate, 0, out terms, decimalPlaces, useRealCutOff);
        }

        /// <summary>
        /// Monthly prorated price. It charges the daily rate up to the day before the next fixed
        /// start day, then full prices or a day-based charge up to SelectedEndDate. The parts are
        /// discounted and stored in productInfo, and the count of whole periods goes out through
        /// noOfTerms.
        /// </summary>
        internal decimal GetProRataMonthlyPrice(ref SubscriptionProductResult productInfo, SubscriptionProductDetail subscriptionProduct, Transport.SubscriptionTypesDiscount discountInfo, int duration, int fixedSubStartDay, int cutOffDay, DateTime SelectedDate, DateTime SelectedEndDate, int autoRenewal, out int noOfTerms, int decimalPlaces = 2, bool useRealCutOff = false)
        {
            DiscountCalculator discountCalculator = new DiscountCalculator(discountInfo);
            decimal gross;
            gross = 0m;
            decimal price;
            price = 0m;
            decimal dailyProRataPrice;
            dailyProRataPrice = 0m;
            decimal dailyProRataPriceNextTerm;
            dailyProRataPriceNextTerm = 0m;
            decimal dailyPrice;
            dailyPrice = 0m;
            decimal amountToPay;
            amountToPay = 0m;
            decimal proRataTotalAmount;
            proRataTotalAmount = 0m;
            decimal proRataTotalPriceAmount;
            proRataTotalPriceAmount = 0m;
            int numberOfTerms;
            numberOfTerms = 0;
            int terms = 0;
            // Same daily rate as the yearly method: a year of the price over 365 days.
            price = (12 * (productInfo.Price / duration)) / 365;
            dailyPrice = price;

            bool introDiscountApplied = false;
            decimal tempProductPrice = productInfo.Price;

            if (fixedSubStartDay == 0)
            {
                //this if block runs when same day and month fixed subday but cutoff day and month selected from dropdown
                fixedSubStartDay = SelectedDate.Day;
            }
            DateTime subDate;
            // subDate ends the current partial period. For example, selected day 5 with fixed day
            // 10 adds 4 days to give the 9th, and selected day 15 with fixed day 10 gives the 9th
            // of next month. On the fixed day itself it is the day before, so no partial period
            // exists.
            if (SelectedDate.Day < fixedSubStartDay)
            {
                subDate = SelectedDate.AddDays(fixedSubStartDay - SelectedDate.Day - 1);
            }
            else
            {                
                if (fixedSubStartDay == SelectedDate.Day)
                {
                    //this if block covers LY case also
                    subDate = new DateTime(SelectedDate.Year, SelectedDate.Month, fixedSubStartDay).AddDays(-1);
                }
                else
                {
                    subDate = new DateTime(SelectedDate.Year, SelectedDate.Month, fixedSubStartDay).AddMonths(1).AddDays(-1);
                }
            }
            decimal diffNum;
            diffNum = (DateTimeUtil.DateDiff(DateInterval.Day, SelectedDate, subDate) + 1);
            // On the fixed day, one period's share of the price, Price / duration, is charged
            // instead of a daily amount.
            if (SelectedDate.Day == fixedSubStartDay)
            {
                amountToPay = amountToPay + (productInfo.Price / duration);
                proRataTotalAmount = proRataTotalAmount + (tempProductPrice / duration);
            }
            else
            {
                if (diffNum > 0)
                {
                    dailyProRataPriceNextTerm = dailyPrice * diffNum;
                    dailyProRataPrice = price * diffNum;
                }
            }
            // Determine if months have been consumed                        
            terms = DateTimeUtil.DateDiff(DateInterval.Month, subDate, SelectedEndDate);
            // diff is the day count from subDate to SelectedEndDate, used when whole periods don't
            // fit.
            int diff;
            diff = DateTimeUtil.DateDiff(DateInterval.Day, subDate, SelectedEndDate);
            if (terms < 0)
            {
                terms = 0;
            }

            numberOfTerms = 0;
            // These assignments replace the Price / duration amounts set above rather than adding
            // to them.
            if (terms > 0)
            {
                decimal terms2 = ((decimal)(terms)) / Convert.ToDecimal(duration);
                // One whole duration is charged at the full price when there is no cut-off, when
                // the selection doesn't fall after a cut-off at or before the fixed day, or when
                // the duration is a single month.
                if (duration == terms && (cutOffDay == 0 || !(cutOffDay <= fixedSubStartDay && SelectedDate.Day != fixedSubStartDay) || duration == 1))
                {
                    amountToPay = productInfo.Price;
                    proRataTotalAmount = tempProductPrice;
                }
                else if (useRealCutOff && terms % duration == 0 && (cutOffDay == 0 || !(cutOffDay <= fixedSubStartDay && SelectedDate.Day != fixedSubStartDay) || duration == 1))
                {
                    // With useRealCutOff, an exact multiple of the duration is charged in whole
                    // prices. For example, terms 6 at duration 3 gives 2 prices.
                    amountToPay = productInfo.Price * (terms / duration);     
                    proRataTotalAmount = tempProductPrice * (terms / duration);                
                }
                else
                {
                    // Otherwise the days after subDate are charged at the daily rates.
                    amountToPay = diff * dailyPrice;
                    proRataTotalAmount = diff * price;
                }
                // numberOfTerms is the whole count of durations in terms, e.g. 7 months at
                // duration 3 gives 2.
                numberOfTerms = ExtensionMethods.ToInt(Math.Floor(terms2));
            }

            // As in the yearly method, whole terms count only when there is also a prorated daily
            // part.
            numberOfTerms = (dailyProRataPrice > 0 && numberOfTerms > 0) ? numberOfTerms : 0;

            // proRataTotalPriceAmount uses the given decimalPlaces and goes to
            // FillSubscriptionProductForCurrentPeriod. The list-price total below is always
            // rounded to 2 places.
            proRataTotalPriceAmount = Math.Round(dailyProRataPrice + proRataTotalAmount, decimalPlaces);
            //to round off the leftover value
            decimal proRataTotalAmountPriceAmount_ForComponent = Math.Round((dailyProRataPriceNextTerm + amountToPay), 2);

            // proRataTotalAmount is passed as the period price, so after this call it holds the
            // discounted whole-period amount.
            ApplyDiscountOnPeriodAndProrata(ref proRataTotalAmount, ref dailyProRataPrice, numberOfTerms, discountCalculator, autoRenewal, introDiscountApplied);

            productInfo.AllocatedAmount = Math.Round(dailyProRataPrice, 2) + Math.Round(proRataTotalAmount, 2);
            // discountedAmount is the allocated total less the list-price total, negative when a
            // discount lowered the price.
            productInfo.discountedAmount = (Math.Round(proRataTotalAmountPriceAmount_ForComponent, 2) - (Math.Round(dailyProRataPrice, 2) + Math.Round(proRataTotalAmount, 2))) * -1;
            productInfo.ProRataCurrentTermPrice = Math.Round(dailyProRataPrice, 2);
            productInfo.ProRataNextTermPrice = Math.Round(proRataTotalAmount, 2);
            FillSubscriptionProductForCurrentPeriod(productInfo, discountCalculator, subscriptionProduct, proRataTotalPriceAmount);

            if (introDiscountApplied)
            {
                if (subscriptionProduct != null)
                {
                    subscriptionProduct.DiscountToApply = productInfo.AllocatedAmount;
                    subscriptionProduct.DiscountTypeInd = 3;
                }
            }

            // gross holds only AllocatedAmount, rounded through TaxAndRoundingHelper.SafeRound.
            gross = gross + productInfo.AllocatedAmount;
                
            noOfTerms = numberOfTerms;
            return TaxAndRoundingHelper.SafeRound(gross, 2);
        }

        /// <summary>
        /// Returns one period's share of the price. A duration of 0 makes the decimal division
        /// throw DivideByZeroException.
        /// </summary>
        private decimal GetProRataDailyPrice(ref SubscriptionProductResult productInfo, int duration, byte rounding)
        {
            decimal price = 0m;
            price = productInfo.Price / duration;      
            return price;
        }
        /// <summary>
        /// Discounts both parts in place: periodPrice is the whole-period amount and proRataPrice
        /// the daily prorated amount. It also leaves a single effective type and value on
        /// discountCalculator. Nothing changes when DiscountsInfo is null.
        /// </summary>
        private void ApplyDiscountOnPeriodAndProrata(ref decimal periodPrice, ref decimal proRataPrice, int numberOfTerms, DiscountCalculator discountCalculator, int autoRenewal, bool dontApplyRegular)
        {
            if (discountCalculator.DiscountsInfo != null)
            {
                DiscountType discountAppliedOnProrataCalTyp = DiscountType.Amount;

                // The period price takes the introductory discount when there is no prorated part
                // but there is a period charge, or when there are no whole terms. It takes the
                // regular discount when one applies and isn't suppressed. Otherwise the period
                // price is discounted with whatever category the calculator last held.
                if ((proRataPrice == 0 && periodPrice > 0) || numberOfTerms == 0)
                {
                    //do not apply regular discount on prorata
                    discountCalculator.SetCorrectDiscountByCategory(DiscountCategory.Introductory);
                    discountAppliedOnProrataCalTyp = discountCalculator.DiscountTypeApplied;
                }
                else if (discountCalculator.DiscountsInfo.IsRegularDiscountApplied(autoRenewal) && !dontApplyRegular)
                {
                    discountCalculator.SetCorrectDiscountByCategory(DiscountCategory.Regular);
                    discountAppliedOnProrataCalTyp = discountCalculator.DiscountTypeApplied;
                }

                //periodprice is standard amount, apply regular discounts on this amount
                decimal dailyProRataPrice = (dontApplyRegular) ? periodPrice : discountCalculator.GetDiscountedPrice(periodPrice);
                // discountAmountApplied starts as the period discount's value and may be combined
                // with the prorated discount below.
                decimal discountAmountApplied = discountCalculator.DiscountValueApplied;

                 //adding intro discount on prorata amount
                DiscountType discountTypeAppliedOnProrataAmt = DiscountType.None;
                decimal amountToPay = 0;

                // The prorated part always takes the introductory discount. Locally, amountToPay
                // holds the discounted prorated price and dailyProRataPrice the discounted period
                // price.
                if (proRataPrice > 0)
                {
                    discountCalculator.SetCorrectDiscountByCategory(DiscountCategory.Introductory);
                    amountToPay = discountCalculator.GetDiscountedPrice(proRataPrice);
                    discountTypeAppliedOnProrataAmt = discountCalculator.DiscountTypeApplied;
                }
               
                // Two Amount discounts of the same type, with whole terms present, add up to one
                // value. Otherwise the last value applied stands until the recalculation below.
                if(discountAppliedOnProrataCalTyp == discountTypeAppliedOnProrataAmt && discountCalculator.DiscountTypeApplied == DiscountType.Amount && numberOfTerms > 0)
                {
                    discountAmountApplied = discountAmountApplied + discountCalculator.DiscountValueApplied;
                }
                else
                {
                    discountAmountApplied = discountCalculator.DiscountValueApplied;
                }


                // Mixed types, or percentages, are restated as one effective figure over both
                // parts combined.
                if (discountAppliedOnProrataCalTyp != discountTypeAppliedOnProrataAmt || discountAppliedOnProrataCalTyp == DiscountType.Percentage)
                {
                    switch (discountAppliedOnProrataCalTyp)
                    {
                        case DiscountType.Percentage:
                            // Example: parts worth 100 and 50, discounted to a total of 135, give
                            // (1 - 135/150) × 100 = 10 percent.
                            if (proRataPrice + periodPrice > 0)
                            {
                                discountAmountApplied = (1m - (amountToPay + dailyProRataPrice) / (proRataPrice + periodPrice)) * 100;
                            }
                            break;

                        case DiscountType.Amount:
                            // regular discount and intro disc 
                            discountAmountApplied = (proRataPrice + periodPrice) - (amountToPay + dailyProRataPrice);
                            break;

                        case DiscountType.None:
                            // Nothing was applied
                            discountAmountApplied = (proRataPrice + periodPrice) - (amountToPay + dailyProRataPrice);
                            break;

                        case DiscountType.Fix:
                            // For Fix, the recorded value is the discounted total itself rather
                            // than a reduction.
                            discountAmountApplied = amountToPay + dailyProRataPrice;
                            break;

                    }
                }
                      

                // The calculator keeps the period's discount type and the combined value rounded
                // to 2 places.
                discountCalculator.DiscountTypeApplied = discountAppliedOnProrataCalTyp;
              
                discountCalculator.DiscountValueApplied = Math.Round(discountAmountApplied,2);
                // The ref arguments receive the discounted prorated and period prices. A prorated
                // price of 0 stays 0.
                proRataPrice = amountToPay;
                periodPrice = dailyProRataPrice;
            }
        }
    }
}
