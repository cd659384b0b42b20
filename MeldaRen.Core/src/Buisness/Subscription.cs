/*
 * Prices the products of a subscription and works out the last day of its first period, then packs
 * both into detail results loaded through the data-layer Subscriptions class. The detail builders
 * load a subscription, re-price each product through Product overrides, and take an end date from
 * getEndDate or from a direct-debit collection date. They then pass the product list to a GetPrice
 * overload, which writes each product's allocated amount back into the list and returns the total,
 * with pro-rata and startup-fee figures as out values. The remaining members answer questions
 * about an existing subscription: unpaid invoices, whether it can renew, whether it is current on
 * a date, and whether its calendar allows a time range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Data.BaseObjects;
using System.ServiceModel;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Constants.Product;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.Buisness
{
    public partial class Subscription : BaseBusinessObject, ISubscriptions
    {
        /// <summary>
        /// GetPrice for multiple Products
        /// </summary>
        public decimal GetPrice(List<SubscriptionProductResult> lstMrmSubProducts, DateTime selectedDate, DateTime selectedEndDate, int fixedSubStartDay, int durationType, int duration, int proRata, int fixedSubStartMonth, bool useEFTDateModule, out decimal proRataPrice, out decimal startupFee)
        {
            // The totals and both out values start at zero, so an empty list returns 0 with
            // proRataPrice and startupFee also 0.
            decimal productTotalPrice = 0;
            proRataPrice = 0;
            startupFee = 0;
            // Each product is priced on its own and its slot in the list is overwritten, so
            // callers read per-product amounts from the same list they passed in.
            for (int i = 0; i <= lstMrmSubProducts.Count - 1; i++)
            {
                SubscriptionProductResult mrmSubsciptionProduct = lstMrmSubProducts[i];
                #region If pro rata is off, no OneOffPayment Ind, no Fixed Day for DrD, when fix day not valid

                // Full price is charged when pro-rata is off, when the product is a one-off
                // payment, when the subscription is direct debit without the EFT date module, or
                // when neither a fixed start day nor a fixed start month is set. Every other
                // product is prorated in the else branch.
                if (proRata == 0 || mrmSubsciptionProduct.OneOffPaymentInd == 1 ||
                   ((DurationType)durationType == DurationType.DirectDebit && useEFTDateModule == false) ||
                   (fixedSubStartDay == 0 && fixedSubStartMonth == 0))
                {
                    // One-off products add to startupFee and are also included in the returned
                    // total, so startupFee is a share of the total and not an extra charge on top.
                    if (mrmSubsciptionProduct.OneOffPaymentInd == 1)
                    {
                        startupFee = startupFee + mrmSubsciptionProduct.Price;
                    }
                    mrmSubsciptionProduct.AllocatedAmount = mrmSubsciptionProduct.Price;
                    // Writing the local back into the slot keeps the list in step with the changed
                    // AllocatedAmount, even if the element type is a value type.
                    lstMrmSubProducts[i] = mrmSubsciptionProduct;
                    productTotalPrice += mrmSubsciptionProduct.AllocatedAmount;
                }
                else
                #endregion
                {
                    decimal proratedUpgradePrice = 0;

                    // With the EFT date module the charge covers the selected date up to the end
                    // date, counted in whole days.
                    if (useEFTDateModule)
                    {
                        // Price divided by duration gives the per-day rate; a duration of 0 makes
                        // this decimal division throw DivideByZeroException.
                        decimal proratedDrDPrice = (mrmSubsciptionProduct.Price / duration);
                        // Rebuilding both dates from year, month and day drops any time of day, so
                        // the difference is a whole number of days and the end day itself is not
                        // counted. Example: start 1 Mar, end 15 Mar gives 14 days; price 30 over
                        // duration 30 gives 1.00 a day and 14.00 in all.
                        var tdays= (new DateTime(selectedEndDate.Year, selectedEndDate.Month, selectedEndDate.Day) - new DateTime(selectedDate.Year,selectedDate.Month,selectedDate.Day)).TotalDays;
                        // Math.Round with two places and no mode uses banker's rounding (to even
                        // at a midpoint), unlike the away-from-zero rounding in the daily overload
                        // below.
                        proratedUpgradePrice = Math.Round(Convert.ToDecimal(tdays) * proratedDrDPrice, 2);
                    }
                    else
                    {
                        // Only a duration of exactly 12 is treated as yearly; any other duration
                        // goes to the monthly helper, with 2 and false as its last arguments. Both
                        // helpers take the product by ref, so they can change its fields before it
                        // is stored back.
                        if (12 == duration)
                            proratedUpgradePrice = GetProRataYearlyPrice(ref mrmSubsciptionProduct, duration, fixedSubStartDay, fixedSubStartMonth, selectedDate, selectedEndDate);
                        else
                            proratedUpgradePrice = GetProRataMonthlyPrice(ref mrmSubsciptionProduct, duration, fixedSubStartDay, selectedDate, selectedEndDate, 2, false);
                    }
                    // Prorated amounts feed both proRataPrice and the total, while startupFee is
                    // not touched in this branch.
                    proRataPrice += proratedUpgradePrice;
                    lstMrmSubProducts[i] = mrmSubsciptionProduct;
                    productTotalPrice += proratedUpgradePrice;

                }
            }
            return productTotalPrice;

        }

        /// <summary>
        /// Act Date Today & Called By Subcription Renewal Service
        /// </summary>
        public decimal GetPrice(List<SubscriptionProductResult> lstMrmSubProducts, DateTime selectedDate, DateTime selectedEndDate, int duration, int proRata, out decimal proRataPrice, out decimal startupFee)
        {
            // proratedPrn first holds the daily rate and then that rate applied to the day count.
            decimal productTotalPrice = 0;
            decimal proratedPrn = 0;
            proRataPrice = 0;
            startupFee = 0;
            for (int i = 0; i <= lstMrmSubProducts.Count - 1; i++)
            {
                SubscriptionProductResult mrmSubsciptionProduct = lstMrmSubProducts[i];
                // Only proRata and the one-off flag decide full price here; fixed start days,
                // duration type and the EFT module play no part.
                if (proRata == 0 || mrmSubsciptionProduct.OneOffPaymentInd == 1)
                {
                    if (mrmSubsciptionProduct.OneOffPaymentInd == 1)
                        startupFee = startupFee + mrmSubsciptionProduct.Price;

                    mrmSubsciptionProduct.AllocatedAmount = mrmSubsciptionProduct.Price;
                    lstMrmSubProducts[i] = mrmSubsciptionProduct;
                    productTotalPrice += mrmSubsciptionProduct.AllocatedAmount;
                    // continue skips the daily pro-rata steps for full-price items.
                    continue;
                }

                // The helper gets the product by ref and returns a per-day amount for the given
                // duration, using the Prn calculation type.
                proratedPrn = GetProRataDailyPrice(ref mrmSubsciptionProduct, duration, (int)ProRataCalculationType.Prn);

                // The day count includes both ends: 1 Mar to 10 Mar is 9 + 1 = 10 days, so a daily
                // rate of 1.50 gives 15.00. Subtract(...).Days drops any part-day, and rounding to
                // two places goes away from zero, so 2.345 becomes 2.35.
                proratedPrn = Math.Round(proratedPrn * (selectedEndDate.Subtract(selectedDate).Days + 1), 2, MidpointRounding.AwayFromZero);

                mrmSubsciptionProduct.AllocatedAmount = proratedPrn;
                // The discount is cleared only for prorated items; full-price items keep whatever
                // discountedAmount they came with.
                mrmSubsciptionProduct.discountedAmount = decimal.Zero;
                proRataPrice = proRataPrice + proratedPrn;
                lstMrmSubProducts[i] = mrmSubsciptionProduct;

                productTotalPrice += proratedPrn;

            }
            return productTotalPrice;
        }

        /// <summary>
        /// Returns the last day of the first subscription period starting on SelectedDate. Daily
        /// subscriptions count days. Otherwise the result depends on whether a fixed start day or
        /// month and a cut-off day or month are set, and the cut-off cases go to the yearly or
        /// monthly pro-rata helpers. The arithmetic relies on DateTime.AddMonths clamping to the
        /// last day of a shorter month.
        /// </summary>
        public DateTime getEndDate(int duration, DurationType durationType, int fixedSubStartDay, int cutOffDay, DateTime SelectedDate, int fixedSubStartMonth, int cutOffMonth, bool useRealCutOff = false)
        {
            DateTime newEndate = SelectedDate;

            DateTime EndDate = default(DateTime);
            int originalDuration = duration;

            if (SelectedDate.Month == 2 && SelectedDate.Day == 29 && DateTime.IsLeapYear(SelectedDate.Year) == false)
            {
                SelectedDate = new DateTime(SelectedDate.Year, SelectedDate.Month, 28);
            }

            if (durationType == DurationType.Daily)
            {
                // Both ends count, so a duration of 7 starting 1 Mar ends on 7 Mar.
                return SelectedDate.AddDays(duration - 1);
            }

            #region MONTHLY, DIRECT DEBIT, YEARLY, WEEKLY

            //if fixee day is not there then

            if (fixedSubStartDay <= 0 && fixedSubStartMonth <= 0)
            {
                // Without a fixed day, the period ends the day before the same day of the month,
                // duration months later.
                if (SelectedDate.Day == 31)
                {
                    // From the 31st, AddMonths lands on the last day of a shorter month, and that
                    // day is kept as the end: 31 Jan plus 1 month gives 28 Feb in a non-leap year.
                    // When the target month has 31 days the usual minus-one applies: 31 Jan plus 2
                    // months gives 31 Mar, ending 30 Mar.
                    EndDate = SelectedDate.AddMonths(duration);
                    var days = DateTime.DaysInMonth(EndDate.Year, EndDate.Month);
                    if (days != 31)
                        EndDate = new DateTime(EndDate.Year, EndDate.Month, days);
                    else
                        EndDate = EndDate.AddDays(-1);
                }
                else
                {
                    // A yearly period starting 29 Feb ends on 28 Feb of the next year, the date
                    // AddMonths(12) clamps to, with no day subtracted.
                    if (SelectedDate.Day == 29 && SelectedDate.Month == 2 && duration == 12)
                        EndDate = SelectedDate.AddMonths(duration);
                    else
                    {
                        // Example: 15 Jan with duration 1 ends on 14 Feb.
                        var endDate1 = SelectedDate.AddMonths(duration);
                        EndDate = endDate1.AddDays(-1);
                    }
                }
                return EndDate;
            }
            else
            {
                #region

                //if cutOff day is not defined then
                if (cutOffDay <= 0 && cutOffMonth <= 0)
                {
                    // With a fixed month and a fixed day below 29, the period ends the day before
                    // the next anniversary, whatever the duration. Example: selected 10 Jun 2023
                    // with fixed 1 Apr gives 31 Mar 2023, which is already past, so the end moves
                    // to 31 Mar 2024.
                    if (fixedSubStartDay > 0 && fixedSubStartMonth > 0 && fixedSubStartDay < 29)
                    {
                        var endDate1 = new DateTime(SelectedDate.Year, fixedSubStartMonth, fixedSubStartDay);
                        var endDate2 = endDate1.AddDays(-1);

                        if (endDate2 < SelectedDate)
                        {
                            endDate1 = new DateTime(SelectedDate.Year + 1, fixedSubStartMonth, fixedSubStartDay);
                            return endDate1.AddDays(-1);
                        }
                        else
                        {
                            return endDate2;
                        }


                    }

                    else if (fixedSubStartMonth > 0 && fixedSubStartDay == 29)
                    {
                        // A fixed month with fixed day 29 ends two days before the first of the
                        // following month, that is the second-to-last day of the fixed month.
                        // Fixed month 4 gives 29 Apr, and February gives 27 Feb, or 28 Feb in a
                        // leap year. If that date is past, the same date a year later is used.
                        var endDate1 = new DateTime(SelectedDate.Year, fixedSubStartMonth, 1);
                        endDate1 = endDate1.AddMonths(1);
                        var endDate2 = endDate1.AddDays(-2);

                        if (endDate2 < SelectedDate)
                        {
                            endDate1 = new DateTime(SelectedDate.Year + 1, fixedSubStartMonth, 1);
                            endDate1 = endDate1.AddMonths(1);
                            return endDate1.AddDays(-2);
                        }
                        else
                        {
                            return endDate2;
                        }
                    }

                    else
                    {
                        // Months to add before anchoring on the fixed day. A start exactly on the
                        // fixed day and month moves a full duration, a fixed month at or after the
                        // current month moves to that month, and otherwise a yearly duration
                        // subtracts the months already passed. With no fixed month the yearly case
                        // adds 12. A fixed day on or before the selected day adds a full duration.
                        // A later fixed day adds a duration only when the duration is above 1,
                        // leaving 0 for one-month terms.
                        int addMonths = 0;

                        if (fixedSubStartMonth == SelectedDate.Month && fixedSubStartDay == SelectedDate.Day)
                        {
                            addMonths = duration;
                        }
                        else if (fixedSubStartMonth >= SelectedDate.Month)
                        {
                            addMonths = fixedSubStartMonth - SelectedDate.Month;
                        }
                        else if (duration == 12)
                        {
                            addMonths = duration - (SelectedDate.Month - (fixedSubStartMonth > 0 ? fixedSubStartMonth : SelectedDate.Month));
                        }
                        else if (fixedSubStartDay <= SelectedDate.Day)
                        {
                            addMonths = duration;
                        }
                        else
                        {
                            if (duration > 1 && SelectedDate.Day < fixedSubStartDay && fixedSubStartMonth <= 0)
                                addMonths = duration;
                        }

                        // Day 29 does not exist in a non-leap February, so the fixed day is
                        // treated as 28 for the checks below.
                        if (fixedSubStartDay == 29 && SelectedDate.Month == 2 && DateTime.IsLeapYear(SelectedDate.Year) == false)
                        {
                            fixedSubStartDay = 28;
                        }

                        // Starting in February on fixed day 28 or 29 counts as a start on the
                        // anchor, so a full duration is added.
                        if ((fixedSubStartDay == 28 || fixedSubStartDay == 29) && SelectedDate.Month == 2 && SelectedDate.Day == fixedSubStartDay)
                        {
                            addMonths = duration;
                        }

                        // Fixed days 28 and 29 end on the second-to-last day of the target month.
                        // Example: 10 Mar with fixed day 28 and duration 1 adds 0 months, takes 31
                        // Mar and ends on 30 Mar.
                        if ((fixedSubStartDay == 29 || fixedSubStartDay == 28))
                        {

                            var endDate1 = SelectedDate.AddMonths(addMonths);
                            SelectedDate = endDate1.Date;
                            var cp = DateTime.DaysInMonth(SelectedDate.Year, SelectedDate.Month);
                            SelectedDate = new DateTime(SelectedDate.Year, SelectedDate.Month, cp);
                            SelectedDate = SelectedDate.AddDays(-1);
                            return SelectedDate;
                        }
                        else
                        {
                            // The fixed day is capped at the last day of the selected month, so
                            // day 30 in February becomes the 28th or 29th.
                            SelectedDate = new DateTime(SelectedDate.Year, SelectedDate.Month, Math.Min(fixedSubStartDay, DateTime.DaysInMonth(SelectedDate.Year, SelectedDate.Month)));
                            // Example with fixed day 15 and duration 1: starting 10 Mar adds 0
                            // months and ends 14 Mar; starting 20 Mar adds 1 month, reaches 15 Apr
                            // and ends 14 Apr.
                            var endDate1 = SelectedDate.AddMonths(addMonths);
                            return endDate1.AddDays(-1);
                        }
                    }
                }// if cut
                else
                {
                    // With a cut-off set but no fixed day, the selected day serves as both fixed
                    // day and cut-off day.
                    if (fixedSubStartDay == 0 && cutOffDay == 0)
                    {
                        fixedSubStartDay = SelectedDate.Day;
                        cutOffDay = fixedSubStartDay;
                    }

                    // Besides moving fixed day 29 to 28 in a non-leap February, this sets the
                    // _isDateModified field, a side effect that stays on the instance after the
                    // call returns.
                    if (fixedSubStartDay == 29 && SelectedDate.Month == 2 && DateTime.IsLeapYear(SelectedDate.Year) == false)
                    {
                        fixedSubStartDay = 28;
                        _isDateModified = true;
                    }

                    // new DateTime throws ArgumentOutOfRangeException when the fixed day or
                    // cut-off day does not exist in the selected month, for example 30 in
                    // February; a cut-off of 29 is handled by taking the month's last day instead.
                    var startDate = new DateTime(SelectedDate.Year, SelectedDate.Month, fixedSubStartDay);
                    DateTime endDate;

                    if (cutOffDay == 29)
                    {
                        endDate = new DateTime(SelectedDate.Year, SelectedDate.Month, DateTime.DaysInMonth(SelectedDate.Year, SelectedDate.Month));
                    }
                    else
                    {
                        endDate = new DateTime(SelectedDate.Year, SelectedDate.Month, cutOffDay);
                    }

                    // Only a duration of exactly 12 uses the yearly helper, which also takes the
                    // fixed and cut-off months; every other duration uses the monthly helper with
                    // useRealCutOff passed through.
                    if (12 == duration)
                        EndDate = GetEndDateYearlyProrata(duration, fixedSubStartDay, cutOffDay, SelectedDate, fixedSubStartMonth, cutOffMonth);
                    else
                        EndDate = GetEndDateMonthlyProrata(duration, fixedSubStartDay, cutOffDay, SelectedDate, useRealCutOff);
                    return EndDate;
                }
                #endregion
            }
            #endregion MOnthly, DD, Yearly


        }

        /// <summary>
        /// Gives the end date for a number of units (days, weeks, fortnights, months or years). It
        /// returns DateTime.MinValue where the unit does not fit the duration or startup type.
        /// Cases the unit checks do not settle fall through to fixed-day and cut-off logic that
        /// follows getEndDate but counts units instead of duration.
        /// </summary>
        public DateTime getEarliestEndDate(int units, int duaration, SubUnitType unitType, SubStartupType startupType, DurationType durationType, int fixedSubStartDay, int cutOffDay, DateTime SelectedDate, int fixedSubStartMonth, int cutOffMonth)
        {
            DateTime EndDate = default(DateTime);

            int originalUnits = units;

            // Any 29 Feb start, leap year or not, is moved to 28 Feb before counting.
            if (SelectedDate.Month == 2 && SelectedDate.Day == 29)
            {
                SelectedDate = new DateTime(SelectedDate.Year, SelectedDate.Month, 28);
            }

            if (unitType == SubUnitType.Days)
            {
                // Example: 3 units from 1 Mar ends 3 Mar.
                return SelectedDate.AddDays(units - 1);
            }

            if (unitType == SubUnitType.Weeks)
            {
                // Weeks are counted from the start for the Earliest startup type, or for Regular
                // when the duration is 7 with a daily duration type: 2 weeks from 1 Mar end 14
                // Mar.
                if (startupType == SubStartupType.Earliest || (startupType == SubStartupType.Regular && duaration == 7 && durationType == DurationType.Daily))
                {
                    return SelectedDate.AddDays(7 * units - 1);
                }
                else if ((startupType == SubStartupType.Regular && duaration != 7) || durationType != DurationType.Daily)
                {
                    return DateTime.MinValue;
                }
            }

            if (unitType == SubUnitType.FortNights)
            {

                // Same rules as weeks, with 14-day units: 1 fortnight from 1 Mar ends 14 Mar.
                if (startupType == SubStartupType.Earliest || (startupType == SubStartupType.Regular && duaration == 14 && durationType == DurationType.Daily))
                {

                    return SelectedDate.AddDays(14 * units - 1);
                }
                else if ((startupType == SubStartupType.Regular && duaration != 14) || durationType != DurationType.Daily)
                {
                    return DateTime.MinValue;
                }
            }
            //MONTHLY, DIRECT DEBIT, YEARLY

            //Defensive checks - 2 checks here
            if (unitType == SubUnitType.Months)
            {
                // Month units never apply to a daily duration type.
                if (durationType == DurationType.Daily)
                    return DateTime.MinValue;

                if (durationType == DurationType.Monthly)
                {
                    // FromStartDay ends the day before the same date, units months later.
                    if (startupType == SubStartupType.FromStartDay)
                    {
                        var endDate = SelectedDate.AddMonths(units);
                        return endDate.AddDays(-1);

                    }
                    else if (cutOffDay >= SelectedDate.Day && duaration == 1)
                    {
                        // Starting on or before the cut-off day of a one-month duration adds an
                        // extra month, and the end is the day before the fixed day (or the
                        // selected day if none), capped to the month's length. Example: 5 Mar, 1
                        // unit, cut-off 10, fixed day 1 gives 5 May, then 1 May, ending 30 Apr.
                        var endDate = SelectedDate.AddMonths(units + 1);
                        var nextMonthEndDate = new DateTime(endDate.Year, endDate.Month, Math.Min(fixedSubStartDay > 0 ? fixedSubStartDay : SelectedDate.Day, DateTime.DaysInMonth(endDate.Year, endDate.Month)));
                        return nextMonthEndDate.AddDays(-1);
                    }

                }


            }

            if (unitType == SubUnitType.Years)
            {
                // Year units need a non-daily duration type whose duration is a whole number of
                // years, such as 12 or 24.
                if (durationType == DurationType.Daily || duaration % 12 != 0)
                    return DateTime.MinValue;

                if (durationType == DurationType.Monthly)
                {
                    if (startupType == SubStartupType.FromStartDay)
                    {
                        // Example: 2 units from 10 Mar 2023 end 9 Mar 2025.
                        var endDate = SelectedDate.AddYears(units);
                        return endDate.AddDays(-1);
                    }
                }
            }

            //if fixee day is not there then

            if (fixedSubStartDay <= 0 && fixedSubStartMonth <= 0)
            {
                // Without a fixed day or month, units are counted as months.
                var endDate = SelectedDate.AddMonths(units);
                return endDate.AddDays(-1);
            }
            else
            {
                #region

                //if cutOff day is not defined then
                if (cutOffDay <= 0 && cutOffMonth <= 0)
                {
                    // Days from the selected day to the day before the fixed day. The value is
                    // negative when the fixed day has passed, which pulls the result back inside
                    // the month added below.
                    var remainingSubDays = (fixedSubStartDay - SelectedDate.Day) - 1;

                    // addMonths is chosen as in getEndDate but from units; here there is no final
                    // else, so a later fixed day with no fixed month adds 0 months whatever the
                    // units.
                    int addMonths = 0;

                    if (fixedSubStartMonth == SelectedDate.Month && fixedSubStartDay == SelectedDate.Day)
                    {
                        addMonths = units;
                    }
                    else if (fixedSubStartMonth >= SelectedDate.Month)
                    {
                        addMonths = fixedSubStartMonth - SelectedDate.Month;
                    }
                    else if (units == 12)
                    {
                        addMonths = units - (SelectedDate.Month - (fixedSubStartMonth > 0 ? fixedSubStartMonth : SelectedDate.Month));
                    }
                    else if (fixedSubStartDay <= SelectedDate.Day)
                    {
                        addMonths = units;
                    }

                    // For fixed day 29 the end is the second-to-last day of the month reached:
                    // endDate becomes that month's last day and remainingSubDays is recomputed
                    // from it. Example: 10 Mar with 0 months gives 31 Mar, remainingSubDays 31 -
                    // 10 - 1 = 20, ending 30 Mar.
                    if (fixedSubStartDay == 29)
                    {
                        var nm = SelectedDate.AddMonths(addMonths + 1).Year;
                        var endDate = SelectedDate.AddMonths(addMonths + 1);
                        endDate = new DateTime(nm, endDate.Month, 1);

                        endDate = endDate.AddDays(-1);

                        remainingSubDays = (endDate.Day - SelectedDate.Day) - 1;

                    }

                    // Example with fixed day 15 and 1 unit: 10 Mar adds 0 months and 4 days,
                    // ending 14 Mar; 20 Mar adds 1 month and -6 days, ending 14 Apr.
                    var endDate1 = SelectedDate.AddMonths(addMonths);
                    return endDate1.AddDays(remainingSubDays);
                }
                else
                {
                    // As in getEndDate, the selected day fills in a missing fixed day and cut-off
                    // day, but there is no February 29 adjustment here.
                    if (fixedSubStartDay == 0 && cutOffDay == 0)
                    {
                        fixedSubStartDay = SelectedDate.Day;
                        cutOffDay = fixedSubStartDay;
                    }

                    var startDate = new DateTime(SelectedDate.Year, SelectedDate.Month, fixedSubStartDay);

                    DateTime endDate;

                    if (cutOffDay == 29)
                    {
                        endDate = new DateTime(SelectedDate.Year, SelectedDate.Month, DateTime.DaysInMonth(SelectedDate.Year, SelectedDate.Month));
                    }
                    else
                    {
                        endDate = new DateTime(SelectedDate.Year, SelectedDate.Month, cutOffDay);
                    }

                    // Years are turned into months before going to
                    // GetEndDateYearlyProrataDepreciated; other units go to the monthly helper
                    // with useRealCutOff false.
                    if (unitType == SubUnitType.Years)
                    {
                        units = 12 * units;
                        EndDate = GetEndDateYearlyProrataDepreciated(units, fixedSubStartDay, cutOffDay, SelectedDate, fixedSubStartMonth, cutOffMonth);
                    }
                    else
                        EndDate = GetEndDateMonthlyProrata(units, fixedSubStartDay, cutOffDay, SelectedDate, false);
                    return EndDate;
                }
                #endregion
            }


        }

        public SubscriptionDetailsResult GetSubScriptionDetails(string subID, DateTime startDate, string priceLevelID, int memberID, string siteID)
        {
            // Fills in no cache, an empty unique ID and no renewal, then goes through the
            // eight-argument overload to GetSubDetails with showSites false.
            return GetSubScriptionDetails(subID, startDate, priceLevelID, memberID, false, Guid.Empty, false, siteID);


        }

        public SubscriptionDetailsResult GetSubScriptionDetails(string subID, bool showSites)
        {
            MeldaRen.Core.Data.Subscriptions objSubscripition = new MeldaRen.Core.Data.Subscriptions();
            // Loads the subscription record only; no product override, end date or price is
            // applied, unlike the overloads that take a start date.
            SubscriptionDetailsResult mrmSubscription = objSubscripition.GetSubScriptionDetails(subID, showSites);
            return mrmSubscription;


        }
        public SubscriptionDetailsResult GetSubScriptionDetails(string subID)
        {
            MeldaRen.Core.Data.Subscriptions objSubscripition = new MeldaRen.Core.Data.Subscriptions();
            SubscriptionDetailsResult mrmSubscription = objSubscripition.GetSubScriptionDetails(subID);
            return mrmSubscription;


        }
        public SubscriptionDetailsResult GetSubScriptionDetails(string subID, DateTime startDate, string priceLevelID, int memberID, string siteID, bool showSites)
        {
            return GetSubScriptionDetails(subID, startDate, priceLevelID, memberID, false, Guid.Empty, false, siteID, showSites);
        }

        public SubscriptionDetailsResult GetSubScriptionDetailsWithPLandStatus(string subID, DateTime startDate, string priceLevelID, int memberID, string siteID, bool showSites, bool useMemberPriceLevel)
        {
            return GetSubScriptionDetailsWithPLandStatus(subID, startDate, priceLevelID, memberID, false, Guid.Empty, false, siteID, showSites, useMemberPriceLevel);
        }

        /// <summary>
        /// Passes the gender, price level and subscription check to the data layer and returns its
        /// restriction result unchanged.
        /// </summary>
        public SubRestriction CheckSubscriptionValid(int genderId, string priceLevelId, string subId)
        {
            var checkSubResult = new MeldaRen.Core.Data.Subscriptions();
            return checkSubResult.CheckSubscriptionValid(genderId, priceLevelId, subId);
        }

        public List<SubscriptionDetailsResult> GetSubScriptionTypeDetails(string siteID, int memberId, string subTypeGroupId)
        {
            MeldaRen.Core.Data.Subscriptions objSubscripition = new MeldaRen.Core.Data.Subscriptions();
            List<SubscriptionDetailsResult> mrmSubScriptionType = objSubscripition.GetSubScriptionTypeDetails(siteID, memberId, subTypeGroupId);
            return mrmSubScriptionType;
        }

        public SubscriptionDetailsResult GetSubScriptionDetails(string subID, DateTime startDate, string priceLevelID, int memberID, bool useCache, Guid uniqueID, bool renewRequested, string siteID, bool showSites)
        {
            // The EFT module flag is false, so GetSubDetails takes the getEndDate branch.
            return GetSubDetails(subID, startDate, priceLevelID, memberID, useCache, uniqueID, renewRequested, siteID, showSites, false, null, 0);
        }

        public List<MemberSubscriptionTypeGroup> GetValidSubscriptionTypesForLinksOnly(Int32 memberId)
        {
            MeldaRen.Core.Data.Subscriptions objSubscripition = new MeldaRen.Core.Data.Subscriptions();
            return objSubscripition.GetValidSubscriptionTypesForLinksOnly(memberId);
        }

        public List<MemberSubscriptionTypeGroup> GetValidSubscriptionTypesForMemberAndLinks(Int32 memberId)
        {
            var objSubscripition = new MeldaRen.Core.Data.Subscriptions();
            return objSubscripition.GetValidSubscriptionTypesForMemberAndLinks(memberId);
        }

        public SubscriptionDetailsResult GetSubScriptionDetails(string subID, DateTime startDate, string priceLevelID, int memberID,
            string siteID, bool? useEFTDateModule, DateTime? collectionRunDate, int noOfEFTDates)
        {
            // Passes the EFT module flag, collection run date and number of EFT dates through,
            // which can route pricing through upcoming direct-debit collection dates.
            return GetSubDetails(subID, startDate, priceLevelID, memberID, false, Guid.Empty, false, siteID, false, useEFTDateModule, collectionRunDate, noOfEFTDates);
        }

        /// <summary>
        /// Builds a priced subscription in a fixed order: load, re-price products, set the start
        /// date, find the end date, then price. GetPrice reads the overridden product prices and
        /// the end date set just before it.
        /// </summary>
        private SubscriptionDetailsResult GetSubDetails(string subID, DateTime startDate, string priceLevelID, int memberID, bool useCache, Guid uniqueID, bool renewRequested, string siteID, bool showSites, bool? useEFTDateModule, DateTime? collectionRunDate, int noOfEFTDates)
        {
            var objSubscripition = new MeldaRen.Core.Data.Subscriptions();
            SubscriptionDetailsResult mrmSubscription = objSubscripition.GetSubScriptionDetails(subID, showSites);

            // On renewal, one-off products are removed before pricing, so they add nothing to
            // startupFee or FinalPrice.
            if (renewRequested)
                mrmSubscription.lstMrmSubProducts.RemoveAll(p => p.OneOffPaymentInd == 1);

            for (int i = 0; i < mrmSubscription.lstMrmSubProducts.Count; i++)
            {
                SubscriptionProductResult mrmSubsciptionProduct = mrmSubscription.lstMrmSubProducts[i];

                Buisness.Product nativeProduct = null;

                var mrmProduct = new Product();
                // Each product's price is looked up from its native source for the given price
                // level, start date, member and site, and copied onto the subscription product
                // before any pricing.
                nativeProduct = mrmProduct.GetProductDetailsOnOverride(mrmSubsciptionProduct.ProductID,
                    (int)Constants.Product.Source.Native, priceLevelID, startDate, memberID, false, useCache, uniqueID,
                    siteID);

                SetSubscriptionProductDetailsOnOverride(ref mrmSubsciptionProduct, nativeProduct, startDate);
                mrmSubscription.lstMrmSubProducts[i] = mrmSubsciptionProduct;
            }

            //set SelectedDate
            mrmSubscription.SelectedDate = startDate;

            decimal proRataPrice = 0;
            decimal startupFee = 0;

            // The EFT date branch needs a direct-debit duration type, collection interface 9 and
            // the module flag set to true; a null flag counts as off.
            if (mrmSubscription.durationType == (int)DurationType.DirectDebit
                   && mrmSubscription.collectionInterface == 9 && useEFTDateModule == true)
            {
                if (useEFTDateModule == true)
                {
                    // This branch throws a plain Exception for a missing collection run date, for
                    // a site without the module configured, or for a run date that is not one of
                    // the upcoming dates after the start.
                    if (collectionRunDate != null)
                    {
                        var dateHelper = new EFTDatesSettingsHelper(siteID);

                        if (dateHelper.IsDirectDebitDateModuleConfigured())
                        {
                            IList<DateTime> nextDdDates;
                            nextDdDates = dateHelper.GetNextDirectDebitDates(noOfEFTDates);

                            // If the helper returns no dates, nothing is thrown. SelectedEndDate
                            // and FinalPrice keep the values loaded with the subscription, and
                            // proRataPrice and startupFee stay 0.
                            if (nextDdDates != null && nextDdDates.Count > 0)
                            {
                                bool isvalidDate = nextDdDates.ToList().Exists(a => a.Date > startDate.Date &&
                                                a.Date == collectionRunDate.Value.Date);

                                if (isvalidDate)
                                {
                                    // The period ends the day before the chosen collection date.
                                    // Pricing then uses the daily overload with pro-rata forced
                                    // on, so non-one-off products are charged per day, counting
                                    // both ends.
                                    mrmSubscription.SelectedEndDate = nextDdDates.
                                        OrderBy(a => a.Date).
                                        Where(a => a.Date > startDate.Date && a.Date == collectionRunDate.Value.Date).First().AddDays(-1);
                                    mrmSubscription.FinalPrice = GetPrice(mrmSubscription.lstMrmSubProducts,
                                        mrmSubscription.SelectedDate, mrmSubscription.SelectedEndDate,
                                        mrmSubscription.duration, 1,
                                        out proRataPrice, out startupFee);
                                }

                                else
                                {
                                    throw new Exception("Invalid CollectionRunDate.");
                                }

                            }
                        }

                        else
                        {
                            throw new Exception(string.Format("DirectDebitDateModule not Configured for site: '{0}'.", siteID));
                        }
                    }
                    else
                    {
                        throw new Exception("CollectionRunDate required.");
                    }
                }
            }
            else
            {
                // Outside the EFT module, the end date comes from getEndDate with useRealCutOff
                // false, and pricing uses the overload that takes the fixed start day and month.
                mrmSubscription.SelectedEndDate = getEndDate(mrmSubscription.duration,
                                                                 (DurationType)mrmSubscription.durationType,
                                                                 mrmSubscription.subStartDay, mrmSubscription.cutOffDay,
                                                                 mrmSubscription.SelectedDate, mrmSubscription.SubStartMonth,
                                                                 mrmSubscription.CutOffMonth,false);


                mrmSubscription.FinalPrice = GetPrice(mrmSubscription.lstMrmSubProducts,
                    mrmSubscription.SelectedDate, mrmSubscription.SelectedEndDate, mrmSubscription.subStartDay,
                    mrmSubscription.durationType, mrmSubscription.duration, mrmSubscription.proRata,
                    mrmSubscription.SubStartMonth, out proRataPrice, out startupFee);

            }


            // The out values are copied onto the result so callers get the pro-rata and startup
            // figures along with FinalPrice.
            mrmSubscription.proRataPrice = proRataPrice;
            mrmSubscription.startupFee = startupFee;

            return mrmSubscription;
        }

        public SubscriptionDetailsResult GetSubScriptionDetails(string subID, DateTime startDate, string priceLevelID,
            int memberID, string siteID, DateTime nextCollectionRunDate)
        {
            var objSubscripition = new MeldaRen.Core.Data.Subscriptions();
            // Prices a period that ends on nextCollectionRunDate itself, not the day before, with
            // the same product override step as GetSubDetails.
            SubscriptionDetailsResult mrmSubscription = objSubscripition.GetSubScriptionDetails(subID, false);

            for (int i = 0; i < mrmSubscription.lstMrmSubProducts.Count; i++)
            {
                SubscriptionProductResult mrmSubsciptionProduct = mrmSubscription.lstMrmSubProducts[i];

                Buisness.Product nativeProduct = null;

                var mrmProduct = new Product();
                nativeProduct = mrmProduct.GetProductDetailsOnOverride(mrmSubsciptionProduct.ProductID,
                    (int)Core.Constants.Product.Source.Native, priceLevelID, startDate, memberID, false, false,
                    Guid.Empty, siteID);

                SetSubscriptionProductDetailsOnOverride(ref mrmSubsciptionProduct, nativeProduct, startDate);
                mrmSubscription.lstMrmSubProducts[i] = mrmSubsciptionProduct;
            }

            //set SelectedDate
            mrmSubscription.SelectedDate = startDate;

            //override end date
            mrmSubscription.SelectedEndDate = nextCollectionRunDate;
            // The start day is taken from the date duration days before the collection date, and
            // the month from the collection date itself. Because that month is never 0, GetPrice
            // does not take its no-fixed-day full-price path.
            mrmSubscription.subStartDay = nextCollectionRunDate.AddDays(mrmSubscription.duration * -1).Day;
            mrmSubscription.SubStartMonth = nextCollectionRunDate.Month;

            decimal proRataPrice = 0;
            decimal startupFee = 0;
            // Pro-rata and the EFT module flag are forced on, so every non-one-off product is
            // charged Price / duration per whole day between the dates. Example: price 30,
            // duration 30, start 10 Mar, collection 25 Mar gives 15 days and 15.00.
            mrmSubscription.FinalPrice = GetPrice(mrmSubscription.lstMrmSubProducts,
             mrmSubscription.SelectedDate, mrmSubscription.SelectedEndDate,
             mrmSubscription.subStartDay, mrmSubscription.durationType,
             mrmSubscription.duration, 1,
             mrmSubscription.SubStartMonth, true, out proRataPrice, out startupFee);

            mrmSubscription.proRataPrice = proRataPrice;
            mrmSubscription.startupFee = startupFee;

            return mrmSubscription;


        }

        public SubscriptionDetailsResult GetSubScriptionDetailsWithPLandStatus(string subID, DateTime startDate, string priceLevelID, int memberID, bool useCache, Guid uniqueID, bool renewRequested, string siteID, bool showSites, bool useMemberPriceLevel)
        {
            // startDate and uniqueID are passed by ref, so the loader can change them; pricing
            // then reads the dates and fields stored on the returned result.
            SubscriptionDetailsResult mrmSubscription = GetSubDetailsWithoutPrice(subID, ref startDate, priceLevelID, memberID, useCache, ref uniqueID, renewRequested, siteID, showSites, useMemberPriceLevel);
            decimal proRataPrice = 0;
            decimal startupFee = 0;
            mrmSubscription.FinalPrice = GetPrice(mrmSubscription.lstMrmSubProducts,
                mrmSubscription.SelectedDate, mrmSubscription.SelectedEndDate, mrmSubscription.subStartDay,
                mrmSubscription.durationType, mrmSubscription.duration, mrmSubscription.proRata,
                mrmSubscription.SubStartMonth, out proRataPrice, out startupFee);


            mrmSubscription.proRataPrice = proRataPrice;
            mrmSubscription.startupFee = startupFee;


            return mrmSubscription;
        }

        public SubscriptionDetailsResult GetSubScriptionDetails(string subID, DateTime startDate, string priceLevelID, int memberID, bool useCache, Guid uniqueID, bool renewRequested, string siteID)
        {
            return GetSubScriptionDetails(subID, startDate, priceLevelID, memberID, useCache, uniqueID, renewRequested, siteID, false);
        }

        public List<SaleInvoice> GetUnpaidInvoices()
        {
            // Keeps unpaid and part-paid invoices, leaving out those collected by EFT or an
            // external interface; ToList runs the filter once and returns a new list.
            var invoices = SubscriptionInvoices.Where(
                                                             s => ((s.StatusInd == MeldaRen.Core.Constants.SaleInvoice.StatusInd.UnPaid ||
                                                                 s.StatusInd == MeldaRen.Core.Constants.SaleInvoice.StatusInd.Part_Paid)
                                                                  && (s.CollectioninterfaceInd != CollectionInterfaceInd.EFT)
                                                                  && s.CollectioninterfaceInd != CollectionInterfaceInd.External
                                                                 )
                                                            );

            return invoices.ToList();
        }

        public bool CanRenew(int NoOfDays, UsageRenewSetting UsageRenewSetting)
        {
            // Whole days from today to the end date; this is used only when NoOfDays is neither -1
            // nor 0.
            var diff = EndDate.Value.Subtract(System.DateTime.Today).Days;

            bool canUseSub = false;

            // Every path needs the subscription to be web-bookable and not yet ended; usage
            // subscriptions are also blocked when renewal requires them to be fully used.
            if (WebBookable)
            {
                if (IsUsageSub() == false || UsageRenewSetting != UsageRenewSetting.AllowRenewalOnlyIfItHasBeenFullyUtilised)
                {
                    if (EndDate.Value.Date >= DateTime.Now.Date)
                    {
                        // EFT and externally collected subscriptions never renew through this
                        // check.
                        if (CollectioninterfaceInd == CollectionInterfaceInd.External || CollectioninterfaceInd == CollectionInterfaceInd.EFT)
                        {
                            return false;
                        }
                        else if (IsUsageSub() && (Status & SubscriptionStatus.Both_CancelRenewal_Usage_Completed) > 0)
                        {
                            // A usage subscription can renew only when Status shares a flag with
                            // Both_CancelRenewal_Usage_Completed.
                            return true;
                        }
                        else if (IsUsageSub())
                        {
                            return false;
                        }
                        else
                        {
                            // NoOfDays -1 turns renewal off, and 0 allows it when the end date is
                            // within one duration of today.
                            if (NoOfDays == -1)
                            {
                                canUseSub = false;
                            }
                            else if (NoOfDays == 0)
                            {
                                switch (_durationTypeind)
                                {
                                    case DurationType.Monthly:
                                        // Example: monthly with duration 1 and an end date 20 days
                                        // away is before today plus one month, so renewal is
                                        // allowed. Duration types other than monthly, daily and
                                        // weekly fall to the default and cannot renew this way.
                                        if (_EndDate.Value.Date < DateTime.Now.Date.AddMonths(_Duration))
                                            canUseSub = true;
                                        break;

                                    case DurationType.Daily:
                                        if (_EndDate.Value.Date < DateTime.Now.Date.AddDays(_Duration))
                                            canUseSub = true;
                                        break;

                                    case DurationType.Weekly:
                                        if (_EndDate.Value.Date < DateTime.Now.Date.AddDays(_Duration * 7))
                                            canUseSub = true;
                                        break;

                                    default:
                                        canUseSub = false;
                                        break;
                                }
                            }

                            else
                            {
                                // Any other NoOfDays is a window: an end date 10 days away with
                                // NoOfDays 14 gives 10 <= 14, so renewal is allowed.
                                if (diff <= NoOfDays)
                                    canUseSub = true;
                            }
                        }
                    }
                }
            }
            return canUseSub;
        }

        public int GetMemberSubscriptionReference(int memberID, string subscriptionID, DateTime selectedDate)
        {
            // Returns the reference from the data layer, or -1 when it is DBNull or cannot be
            // converted to an integer.
            int MemberSubscriptionReference = -1;
            object objMemberSubscriptionReference = null;

            Data.Subscriptions objData = new Data.Subscriptions();

            objMemberSubscriptionReference = objData.GetMemberSubscriptionReference(memberID, subscriptionID, selectedDate);

            if (objMemberSubscriptionReference is System.DBNull)
                return -1;

            try
            {
                // Convert.ToInt32 turns a null reference into 0, so a null result gives 0 and not
                // -1. Exceptions other than the two caught here reach the caller.
                MemberSubscriptionReference = Convert.ToInt32(objMemberSubscriptionReference);
            }
            catch (FormatException)
            {
                return -1;
            }
            catch (InvalidCastException)
            {
                return -1;
            }

            return MemberSubscriptionReference;
        }

        internal bool IsCurrentSub(DateTime checkDateTime)
        {
            var getResEndDate = _EndDate.Value;

            // For auto-renewing EFT or external subscriptions, the effective end date extends to
            // the renewal stop date when that is later.
            if (_AutoRenewInd)
            {
                switch (_CollectionInterfaceInd)
                {
                    case CollectionInterfaceInd.External:
                    case CollectionInterfaceInd.EFT:

                        // A missing stop date is set on the instance to ten years from today, and
                        // the field keeps that value after this call.
                        if (_RenewalStopDate == null)
                            _RenewalStopDate = DateTime.Now.Date.AddYears(10);

                        if (_RenewalStopDate.Value.Date > getResEndDate.Date)
                            getResEndDate = _RenewalStopDate.Value;

                        break;
                }
            }

            // && binds tighter than ||, so a date is rejected when it is after the effective end,
            // or before both the start date and the original start date; being before only one of
            // them still counts as current.
            if (checkDateTime.Date > getResEndDate.Date || checkDateTime.Date < _StartDate.Value.Date && checkDateTime.Date < _OriginalStartDate.Value.Date)
                return false;

            // Usage subscriptions with no uses left are not current, even inside their dates.
            if (IsUsage && _UsageRemaining <= 0)
                return false;

            return true;
        }

        public bool IsValid(DateTime startDateTime, DateTime endDateTime)
        {
            // Looks up the calendar for _calendarID and requires the whole range to be available.
            var calender = GetCalendar(_calendarID);

            if (calender.IsTimeAvailable(startDateTime, endDateTime, true) == false)
                return false;

            return true;
        }

        public bool IsAnyPartValid(DateTime startDateTime, DateTime endDateTime)
        {
            // Unlike IsValid, this accepts the range when any part of it is available in the
            // calendar.
            var calender = GetCalendar(_calendarID);

            if (calender.IsAnyPartOfTimeAvailable(startDateTime, endDateTime, true) == false)
                return false;

            return true;
        }
    }
}
