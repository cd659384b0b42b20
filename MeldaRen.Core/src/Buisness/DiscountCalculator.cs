/*
 * Works out discounted subscription prices and the dates a discount runs until. A calculator is
 * built from a SubscriptionTypesDiscount record, and SetCorrectDiscountByCategory picks the
 * one-off, introductory or regular type and value from it, normalises the value and stores both in
 * state that GetDiscountedPrice and GetDiscountedPriceAt read. The date methods do not use that
 * state, except that their yearly fixed-month branches write ProRataDate. Both date methods rely
 * on the DateIsCutoff overloads to decide whether a start date falls outside the
 * fixed-day-to-cut-off window and so moves to a later anchor date.
 */
using System;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Utilities;
using System.Diagnostics.CodeAnalysis;

namespace MeldaRen.Core.Buisness
{
    public class DiscountCalculator
    {
        /// <summary>
        /// Lower-case type names; SetCorrectDiscountType lower-cases its input before comparing, so
        /// "Percentage" and "PERCENTAGE" both match.
        /// </summary>
        public const string None = "none";
        public const string Amount = "amount";
        public const string Percentage = "percentage";
        public const string Fix = "fix";
        public const string FixMemberPrice = "fixmemberprice";

        /// <summary>
        /// Category and value chosen by SetCorrectDiscountByCategory; the value is kept
        /// non-negative and, for percentages, at most 100.
        /// </summary>
        private DiscountCategory _category;
        private Decimal _discountValue;

        /// <summary>
        /// Set by SetCorrectDiscountType; decides which formula GetDiscountedPrice applies.
        /// </summary>
        public DiscountType DiscountTypeApplied { get; set; }
        /// <summary>
        /// Only set once GetDiscountedPrice runs with a type other than None.
        /// </summary>
        public Decimal DiscountRoundToApplied { get; set; }
        public Decimal DiscountValueApplied { get; set; }

        /// <summary>
        /// Written only by the yearly fixed-month branches of GetDiscountUntilDate and
        /// GetProRataEndDate.
        /// </summary>
        public DateTime ProRataDate { get; set; }


        public Transport.SubscriptionTypesDiscount DiscountsInfo { get; private set; }

        public DiscountCalculator(DiscountCategory category, Transport.SubscriptionTypesDiscount discountInfo)
        {
            _category = category;
            this.DiscountsInfo = discountInfo;
            // DiscountsInfo is assigned first because the selection below reads it and does
            // nothing while it is null.
            this.SetCorrectDiscountByCategory(category);
        }

        /// <summary>
        /// Selects no discount: SetCorrectDiscountByCategory must be called before pricing,
        /// otherwise category, type and value keep their default values.
        /// </summary>
        public DiscountCalculator(Transport.SubscriptionTypesDiscount discountInfo)
        {
            this.DiscountsInfo = discountInfo;
        }

        public void SetCorrectDiscountByCategory(DiscountCategory category)
        {
            // With no discount record nothing changes, so any type and value from an earlier call
            // stay in force.
            if (this.DiscountsInfo != null)
            {
                this._category = category;
                switch (category)
                {
                    case DiscountCategory.OneOff:
                        // SetCorrectDiscountType returns false for "none", so the value is not
                        // copied; an unrecognised name returns true with type None, so its value
                        // is copied but no pricing branch uses it.
                        if (this.SetCorrectDiscountType(this.DiscountsInfo.DiscountTypeOneOff))
                        {
                            this._discountValue = this.DiscountsInfo.DiscountTypeOneOffValue;
                        }
                        break;
                    case DiscountCategory.Introductory:
                        if (this.SetCorrectDiscountType(this.DiscountsInfo.DiscountTypeIntroductory))
                        {
                            this._discountValue = this.DiscountsInfo.DiscountTypeIntroValue;
                        }
                        break;
                    case DiscountCategory.Regular:
                        if (this.SetCorrectDiscountType(this.DiscountsInfo.DiscountTypeRegular))
                        {
                            this._discountValue = this.DiscountsInfo.DiscountTypeRegularValue;
                        }
                        break;
                }
                // A negative value is taken as its magnitude, e.g. -15 becomes 15; a percentage is
                // then capped, so 150 becomes 100 and can at most bring the price to zero.
                if (this._discountValue < 0)
                {
                    this._discountValue = Math.Abs(this._discountValue);
                }
                if (DiscountTypeApplied == DiscountType.Percentage)
                {
                    if (this._discountValue > 100)
                        this._discountValue = 100;
                }
                DiscountValueApplied = _discountValue;
            }
        }


        public Decimal GetDiscountedPriceAt(Decimal actualPrice, DateTime startDate, DateTime @when, Int32 durationType)
        {
            // A perpetual regular discount applies at any date; every other case applies only from
            // startDate to the computed end date, both ends inclusive.
            if (this._category == DiscountCategory.Regular && this.DiscountsInfo.IsPerpetual)
                return GetDiscountedPrice(actualPrice);
            else
            {
                DateTime discountEndDate = startDate;
                switch (durationType)
                {
                    // durationType 1 counts DiscountUntilUnit in days, any other value in months;
                    // e.g. a start of 10 Jan with 3 months ends 10 Apr, and a when of 10 Apr still
                    // gets the discount.
                    case 1:
                        discountEndDate = startDate.AddDays(this.DiscountsInfo.DiscountUntilUnit);
                        break;
                    default:
                        discountEndDate = startDate.AddMonths(this.DiscountsInfo.DiscountUntilUnit);
                        break;
                }
                if (when >= startDate && when <= discountEndDate)
                    return GetDiscountedPrice(actualPrice);
                else
                    return actualPrice;
            }
        }

        /// <summary>
        /// Applies the current type and value to one price and floors the result at zero.
        /// </summary>
        public Decimal GetDiscountedPrice(Decimal actualPrice)
        {
            Decimal discountedPrice = actualPrice;

            if (DiscountTypeApplied != DiscountType.None)
            {
                if (DiscountTypeApplied == DiscountType.Amount)
                {
                    // Amount subtracts the value, e.g. 40 - 15 = 25; 10 - 15 gives -5, which the
                    // floor below turns into 0.
                    discountedPrice = actualPrice - _discountValue;
                }
                else if (DiscountTypeApplied == DiscountType.Fix)
                {
                    // Fix makes the price the fixed value; the stored value is kept, so a second
                    // call on the same instance gives the same fixed price.
                    if (actualPrice > 0)
                    {
                        // Any positive price is replaced by the value, e.g. 40 becomes 25, even
                        // when the value is larger than the price; a zero or negative price passes
                        // through.
                        discountedPrice = _discountValue;
                    }
                    else
                    {
                        discountedPrice = actualPrice;
                    }
                }
                else if (DiscountTypeApplied == DiscountType.Percentage)
                {
                    // The reduction itself is rounded with RoundToNearest to NearestToValue and
                    // only then subtracted; e.g. 40 at 15% gives a reduction of 6 before rounding.
                    Decimal _discountRoundUp = actualPrice * (_discountValue / 100);
                    _discountRoundUp = _discountRoundUp.RoundToNearest(this.DiscountsInfo.NearestToValue);
                    discountedPrice = discountedPrice - _discountRoundUp;
                }
                // Recorded for every type other than None, including Amount and Fix, where nothing
                // was rounded.
                DiscountRoundToApplied = DiscountsInfo.NearestToValue;
                
            }
            if (discountedPrice < 0)
            {
                discountedPrice = 0;
            }
  
            return discountedPrice;
        }


        /// <summary>
        /// Returns the last day of the discount: first an anchor date is found from the fixed day
        /// (and, for yearly terms, fixed month), then discountUntilPeriod further durations are
        /// added and one day taken off. A fixDay or fixMonth of 0 means the start date's own day or
        /// month.
        /// </summary>
        public DateTime GetDiscountUntilDate(DateTime startDate, Int32 discountUntilPeriod, Int32 durationType, int duration, int fixDay, int fixMonth, int cutOffDay, int cutOffMonth)
        {
            if (durationType == 1)
            {
                // Day-based terms, e.g. start 1 Mar, duration 7, period 2: the first period ends 7
                // Mar, then 14 more days give 21 Mar.
                startDate = startDate.AddDays(duration).AddDays(-1);
                return startDate.AddDays(duration * discountUntilPeriod);
            }

            // Every monthly duration other than 12 anchors on the fixed day of the start month.
            if (duration != 12)
            {

                DateTime fixDate;
                // Inside the cut-off case the anchor is this month's fixed day, moved on a month
                // when fixDay is not after cutOffDay; otherwise the anchor is next month's fixed
                // day.
                if (DateIsCutoff(startDate, fixDay, cutOffDay))
                {
                    if (fixDay.Equals(0))
                        fixDay = startDate.Day;
                    // Only 29 February in a non-leap year is corrected; a fixDay of 30 or 31 in a
                    // shorter month makes the DateTime constructor throw.
                    if (fixDay == 29 && startDate.Month == 2 && !DateTime.IsLeapYear(startDate.Year))
                        fixDay = 28;
                    fixDate = new DateTime(startDate.Year, startDate.Month, fixDay);
                    if (!(fixDay > cutOffDay))
                        fixDate = fixDate.AddMonths(1);
                }
                else
                {
                    if (fixDay.Equals(0))
                        fixDay = startDate.Day;
                    if (fixDay == 29 && startDate.Month == 2 && !DateTime.IsLeapYear(startDate.Year))
                        fixDay = 28;
                    fixDate = new DateTime(startDate.Year, startDate.Month, fixDay).AddMonths(1);
                }
                // Example: start 20 Jan, fixDay 1, cutOffDay 15, duration 1, period 3; 20 lies
                // outside 1 to 15, so the anchor is 1 Jan moved to 1 Feb, plus 3 months is 1 May,
                // less a day gives 30 Apr.
                return fixDate.AddMonths(discountUntilPeriod * duration).AddDays(-1);
            }
            else if (duration == 12 && fixMonth == 0)
            {
                // Yearly terms with no fixed month also anchor on a day; here the cut-off case
                // moves on one month, while the other case moves a full duration of 12 months.
                DateTime fixDate;
                if (DateIsCutoff(startDate, fixDay, cutOffDay))
                {
                    if (fixDay.Equals(0))
                        fixDay = startDate.Day;
                    fixDate = new DateTime(startDate.Year, startDate.Month, fixDay);
                    if (!(fixDay > cutOffDay))
                        fixDate = fixDate.AddMonths(1);
                }
                else
                {
                    if (fixDay.Equals(0))
                        fixDay = startDate.Day;
                    fixDate = new DateTime(startDate.Year, startDate.Month, fixDay).AddMonths(duration);
                }
                return fixDate.AddMonths(discountUntilPeriod * duration).AddDays(-1);
            }
            else
            {
                // Yearly terms with a fixed month compare dates as month*100+day, so 15 March is
                // 315.
                DateTime fixDate;
                // if month and cutoff is month restrict until date to 24 months laters
                if (DateIsCutoff(startDate, fixDay, fixMonth, cutOffDay, cutOffMonth))
                {
                    if (fixDay.Equals(0))
                        fixDay = startDate.Day;
                    if (fixMonth.Equals(0))
                        fixMonth = startDate.Month;
                    // Example: fix 1 Apr (401), cut-off 1 Mar (301), start 15 Mar 2024 (315)
                    // counts as cut-off; 401 is after 301, so the anchor stays 1 Apr 2024, and
                    // with period 1 the result is 31 Mar 2025.
                    fixDate = new DateTime(startDate.Year, fixMonth, fixDay);
                    if (!(fixDay + (fixMonth * 100) > cutOffDay + (cutOffMonth * 100)))
                        fixDate = fixDate.AddMonths(24);
                }
                else
                {
                    if (fixDay.Equals(0))
                        fixDay = startDate.Day;
                    if (fixMonth.Equals(0))
                        fixMonth = startDate.Month;
                    fixDate = new DateTime(startDate.Year, fixMonth, fixDay).AddMonths(12);
                }
                // Only this branch records the anchor in ProRataDate.
                this.ProRataDate = fixDate;
                return fixDate.AddMonths(discountUntilPeriod * duration).AddDays(-1);
            }
        }



        /// <summary>
        /// Finds the anchor in the same way as GetDiscountUntilDate but returns the end of the
        /// first, pro-rata period. Day-based and yearly-without-month cases return the same date as
        /// GetDiscountUntilDate, monthly terms return the anchor less one day, and yearly
        /// fixed-month terms return the anchor itself.
        /// </summary>
        public DateTime GetProRataEndDate(DateTime startDate, Int32 discountUntilPeriod, Int32 durationType, int duration, int fixDay, int fixMonth, int cutOffDay, int cutOffMonth)
        {
            if (durationType == 1)
            {
                startDate = startDate.AddDays(duration).AddDays(-1);
                return startDate.AddDays(duration * discountUntilPeriod);
            }
            if (duration != 12)
            {

                DateTime fixDate;
                if (DateIsCutoff(startDate, fixDay, cutOffDay))
                {
                    if (fixDay.Equals(0))
                        fixDay = startDate.Day;
                    if (fixDay == 29 && startDate.Month == 2 && !DateTime.IsLeapYear(startDate.Year))
                        fixDay = 28;
                    fixDate = new DateTime(startDate.Year, startDate.Month, fixDay);
                    if (!(fixDay > cutOffDay))
                        fixDate = fixDate.AddMonths(1);
                }
                else
                {
                    if (fixDay.Equals(0))
                        fixDay = startDate.Day;
                    if (fixDay == 29 && startDate.Month == 2 && !DateTime.IsLeapYear(startDate.Year))
                        fixDay = 28;
                    fixDate = new DateTime(startDate.Year, startDate.Month, fixDay).AddMonths(1);
                }
                // With the 20 Jan example the anchor is 1 Feb, so the pro-rata period ends 31 Jan.
                return fixDate.AddDays(-1);
            }
            else if (duration == 12 && fixMonth == 0)
            {
                DateTime fixDate;
                if (DateIsCutoff(startDate, fixDay, cutOffDay))
                {
                    if (fixDay.Equals(0))
                        fixDay = startDate.Day;
                    fixDate = new DateTime(startDate.Year, startDate.Month, fixDay);
                    if (!(fixDay > cutOffDay))
                        fixDate = fixDate.AddMonths(1);
                }
                else
                {
                    if (fixDay.Equals(0))
                        fixDay = startDate.Day;
                    fixDate = new DateTime(startDate.Year, startDate.Month, fixDay).AddMonths(duration);
                }
                return fixDate.AddMonths(discountUntilPeriod * duration).AddDays(-1);
            }
            else
            {
                DateTime fixDate;
                // if month and cutoff is month restrict until date to 24 months laters
                if (DateIsCutoff(startDate, fixDay, fixMonth, cutOffDay, cutOffMonth))
                {
                    if (fixDay.Equals(0))
                        fixDay = startDate.Day;
                    if (fixMonth.Equals(0))
                        fixMonth = startDate.Month;
                    fixDate = new DateTime(startDate.Year, fixMonth, fixDay);
                    if (!(fixDay + (fixMonth * 100) > cutOffDay + (cutOffMonth * 100)))
                        fixDate = fixDate.AddMonths(24);
                }
                else
                {
                    if (fixDay.Equals(0))
                        fixDay = startDate.Day;
                    if (fixMonth.Equals(0))
                        fixMonth = startDate.Month;
                    fixDate = new DateTime(startDate.Year, fixMonth, fixDay).AddMonths(12);
                }
                this.ProRataDate = fixDate;
                return fixDate;
            }
        }

        /// <summary>
        /// Returns true when the start day lies outside the window that runs from fixdate to
        /// cutoffdate, wrapping past month end when fixdate is after cutoffdate; equal values
        /// always give false.
        /// </summary>
        public bool DateIsCutoff(DateTime startdate, Int32 fixdate, Int32 cutoffdate)
        {
            // Wrapping window, e.g. fix 25, cut-off 10: day 15 gives true, days 5 and 28 give
            // false.
            if (fixdate > cutoffdate)
            {
                if (startdate.Day >= fixdate)
                {
                    return false;
                }
                else if (startdate.Day > cutoffdate)
                {
                    return true;
                }
                else
                    return false;
            }

            else if (cutoffdate > fixdate)
            {
                if (startdate.Day >= fixdate && startdate.Day <= cutoffdate)
                    return false;
                else
                    return true;
            }
            else
                return false;
        }


        /// <summary>
        /// Yearly form of the same test with dates encoded as month*100+day; a fixMonth of 0 falls
        /// back to the day-only test, and equal encoded values reach the final true.
        /// </summary>
        public bool DateIsCutoff(DateTime startdate, Int32 fixdate, int fixMonth, int cutoffdate, int cutoffMonth)
        {
            if (fixMonth == 0)
                return DateIsCutoff(startdate, fixdate, cutoffdate);

            fixdate += (fixMonth * 100);
            cutoffdate += (cutoffMonth * 100);

            // E.g. fix 401, cut-off 301: a start of 315 gives true, while 215 and 515 give false.
            if (fixdate > cutoffdate && fixMonth >= cutoffMonth)
            {
                // This compares the start date, encoded the same way, against the encoded values,
                // and the branches after it follow from that comparison.
                if ((startdate.Day + (startdate.Month * 100) >= fixdate) && (startdate.Month >= fixMonth))
                {
                    return false;
                }
                else
                    if (startdate.Day + (startdate.Month * 100) > cutoffdate && startdate.Month >= cutoffMonth)
                    {
                        return true;
                    }
                    else
                        return false;
            }
            else if (cutoffdate > fixdate && cutoffMonth >= fixMonth)
            {
                if ((startdate.Day + (startdate.Month * 100) >= fixdate) && (startdate.Day + (startdate.Month * 100) <= cutoffdate))
                    return false;
                else
                    return true;
            }
            return true;
        }


        /// <summary>
        /// Maps a type name to DiscountTypeApplied; returns false only for "none", while an unknown
        /// name also sets None but returns true. A null name throws on ToLower.
        /// </summary>
        private Boolean SetCorrectDiscountType(String discountType)
        {
            Boolean discountTypeExists = true;

            switch (discountType.ToLower())
            {
                case None:
                    this.DiscountTypeApplied = DiscountType.None;
                    discountTypeExists = false;
                    break;
                case DiscountCalculator.Percentage:
                    this.DiscountTypeApplied = DiscountType.Percentage;
                    break;
                case DiscountCalculator.Amount:
                    this.DiscountTypeApplied = DiscountType.Amount;
                    break;
                case DiscountCalculator.Fix:
                    this.DiscountTypeApplied = DiscountType.Fix;
                    break;
                case FixMemberPrice:
                    this.DiscountTypeApplied = DiscountType.FixMemberPrice;
                    break;
                default:
                    this.DiscountTypeApplied = DiscountType.None;
                    break;
            }
            return discountTypeExists;
        }
    }
}
