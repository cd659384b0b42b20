/*
 * Turns subscription price levels into annualised prices, and splits period prices around a change
 * date into a before-change and an after-change amount. Both public calculations go through each
 * request detail in turn and return one item per detail, copying its Order so callers can match
 * results. CalculateProratedPrice first gets a daily rate from CalculateDailyRate, then picks one
 * of three paths: refund, change before the period start, or change inside the period. Each amount
 * is rounded to two decimals by RoundValue in the detail's rounding direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Transport.QueryObjects;

namespace MeldaRen.Core.Buisness
{
	public class PricingCalculator
	{
		/// <summary>
		/// Gets a yearly figure by dividing Price by Duration and scaling to a year, e.g. Price 30,
		/// Duration 3, Monthly gives 30 / 3 * 12 = 120. Weekly scales by 52 and Daily by 365. A
		/// Duration of zero or less leaves Price unchanged. A duration type not in the switch is
		/// divided but not scaled.
		/// </summary>
		public List<AnnualPriceItem> CalculateAnnualPrice(CalculateAnnualPriceRequest request)
		{
			var annualPriceItemList = new List<AnnualPriceItem>();

			foreach (var priceLevelDetail in request.PriceLevelDetails)
			{
				var annualPrice = priceLevelDetail.Price;

				if (priceLevelDetail.Duration > 0)
				{
					annualPrice = annualPrice / priceLevelDetail.Duration;

					switch (priceLevelDetail.DurationType)
					{
						case DurationType.Monthly:
							annualPrice = annualPrice * 12;
							break;
						case DurationType.Daily:
							annualPrice = annualPrice * 365;
							break;
						case DurationType.Weekly:
							annualPrice = annualPrice * 52;
							break;
					}
				}

				// Rounding happens once per item, after scaling, so intermediate division results
				// keep full decimal precision.
				annualPrice = RoundValue(annualPrice, priceLevelDetail.Rounding);

				annualPriceItemList.Add(new AnnualPriceItem() { Order = priceLevelDetail.Order, Price = annualPrice });
			}
			return annualPriceItemList;
		}

		public List<ProratedPriceItem> CalculateProratedPrice(CalculateProratedPriceRequest request)
		{
			var proratedPriceItemList = new List<ProratedPriceItem>();

			foreach (var periodPriceDetail in request.PeriodPriceDetails)
			{
				var periodPrice = periodPriceDetail.PeriodPrice;
				var periodPayment = periodPriceDetail.PeriodPayment;

				// The same daily rate serves all three paths below.
				var dailyRate = CalculateDailyRate(periodPrice, periodPriceDetail.DurationType, periodPriceDetail.Duration);

				// Start and end may arrive in either order; after this, startDate is never later
				// than endDate, and .Date drops any time of day.
				var orderedDates = OrderPeriodDates(periodPriceDetail.StartDate, periodPriceDetail.EndDate);
				var startDate = orderedDates[0].Date;
				var endDate = orderedDates[1].Date;
				var totalPeriodDays = (endDate - startDate).Days;
				// The count is inclusive, so a period from day 1 to day 10 gives 9 + 1 = 10 days.
				totalPeriodDays++; //need to add the day of the change to the calc
				var preChangePeriodDays = 0;
				var postChangePeriodDays = 0;
				var changeDatePrice = 0M;
				var changeDayPrice = 0M;

				// In the refund path the after-change amount is whatever remains of PeriodPayment
				// once the used days are charged, so the two amounts add up to the payment before
				// rounding.
				if (periodPriceDetail.IsRefundCalculation)
				{
					preChangePeriodDays = CalculateRefundPreChangePeriodDays(startDate, periodPriceDetail.ChangeDate);
					changeDatePrice = CalculateRefundPreChangePrice(dailyRate, preChangePeriodDays, periodPriceDetail.Rounding);
					changeDayPrice = CalculateRefundPostChangePrice(periodPayment, changeDatePrice, periodPriceDetail.Rounding);
				}

				else
				{
					// ChangeDate is not truncated to .Date here, so a change on the start date
					// with a time of day falls into the else branch.
					if (periodPriceDetail.ChangeDate < startDate)
					{
						var prorataedStartDate = new DateTime();
						var proRataEndDate = startDate.AddDays(-1); 

						// The prorated window is the one full duration just before startDate,
						// ending the day before it, e.g. Daily with Duration 10 covers
						// startDate-10 to startDate-1, which is 10 days.
						prorataedStartDate = CalculateProratedStartDate(startDate, prorataedStartDate, periodPriceDetail);
						var proRataPeriodDays = CalculateMultiPrePeriodDays(prorataedStartDate, proRataEndDate);

						// Actual amount based on change date
						preChangePeriodDays = (periodPriceDetail.ChangeDate - prorataedStartDate).Days;
						changeDatePrice = CalculateMultiPeriodPreChangePrice(dailyRate, preChangePeriodDays, periodPriceDetail.Rounding);

						// Difference from the Period Price
						postChangePeriodDays = proRataPeriodDays - preChangePeriodDays;
						changeDayPrice = CalculateMultiPeriodPostChangePrice(dailyRate, postChangePeriodDays, periodPriceDetail);
					}
					else
					{
						// TotalPeriodDays is passed in already made inclusive, and the day split
						// relies on that.
						var changePeriodItem = new ChangePeriodItem() { StartDate = startDate, ChangeDate = periodPriceDetail.ChangeDate, EndDate = endDate, TotalPeriodDays = totalPeriodDays };
						var changePeriodDaysList = CalculateChangePeriodDays(changePeriodItem);
						preChangePeriodDays = changePeriodDaysList[0];
						postChangePeriodDays = changePeriodDaysList[1];

						var changePeriodPriceItem = new ChangePeriodPriceItem() { PreChangePeriodDays = preChangePeriodDays, PostChangePeriodDays = postChangePeriodDays, PeriodPrice = periodPrice, DailyRate = dailyRate, Rounding = periodPriceDetail.Rounding };
						var changePeriodPriceList = CalculateChangePeriodPrice(changePeriodPriceItem);
						changeDatePrice = changePeriodPriceList[0];
						changeDayPrice = changePeriodPriceList[1];

					}

				}

				proratedPriceItemList.Add(new ProratedPriceItem()
				{
					Order = periodPriceDetail.Order,
					PreChangeDatePrice = changeDatePrice,
					PostChangeDatePrice = changeDayPrice
				});
			}

			return proratedPriceItemList;
		}

		/// <summary>
		/// Splits the inclusive day count at the change date and returns [pre, post]. A change on
		/// the start day puts every day after the change. A change on the end day leaves exactly
		/// one day after it. Otherwise, with 10 total days and a change 3 days after start, the
		/// split is 3 and 7. The equality tests compare full DateTime values, so they match only
		/// when ChangeDate has no time of day.
		/// </summary>
		private static List<int> CalculateChangePeriodDays(ChangePeriodItem changePeriodItem)
		{
			var preChangePeriodDays = 0;
			var postChangePeriodDays = 0;
			var changePeriodDaysList = new List<int>();

			if (changePeriodItem.StartDate == changePeriodItem.ChangeDate)
			{
				preChangePeriodDays = 0;
				postChangePeriodDays = changePeriodItem.TotalPeriodDays;
			}
			else if (changePeriodItem.EndDate == changePeriodItem.ChangeDate)
			{
				preChangePeriodDays = changePeriodItem.TotalPeriodDays - 1;
				postChangePeriodDays = 1;
			}
			else
			{
				preChangePeriodDays = (changePeriodItem.ChangeDate - changePeriodItem.StartDate).Days;
				postChangePeriodDays = changePeriodItem.TotalPeriodDays - preChangePeriodDays;
			}

			changePeriodDaysList.Add(preChangePeriodDays);
			changePeriodDaysList.Add(postChangePeriodDays);

			return changePeriodDaysList;
		}

		/// <summary>
		/// Returns [pre, post] prices. When one side has no days, the other side gets the exact
		/// PeriodPrice with no rounding. Otherwise each side is days × DailyRate, rounded on its
		/// own, so the two may not add up to PeriodPrice. Post is 0 when the change falls the day
		/// after the end, because pre then equals the total days.
		/// </summary>
		private static List<decimal> CalculateChangePeriodPrice(ChangePeriodPriceItem changePeriodPriceItem)
		{
			var preChangePrice = 0M;
			var postChangePrice = 0M;
			var changePeriodPriceList = new List<decimal>();

			// if the whole prepaid period is post change date
			if (changePeriodPriceItem.PreChangePeriodDays.Equals(0))
			{
				preChangePrice = 0M;
				postChangePrice = changePeriodPriceItem.PeriodPrice;
			}

			// if no days are left after the change date then the whole prepaid period is pre change date
			else if (changePeriodPriceItem.PostChangePeriodDays.Equals(0))
			{
				preChangePrice = changePeriodPriceItem.PeriodPrice;
				postChangePrice = 0M;
			}

			else
			{
				preChangePrice = changePeriodPriceItem.PreChangePeriodDays * changePeriodPriceItem.DailyRate;
				preChangePrice = RoundValue(preChangePrice, changePeriodPriceItem.Rounding);

				postChangePrice = changePeriodPriceItem.PostChangePeriodDays * changePeriodPriceItem.DailyRate;
				postChangePrice = RoundValue(postChangePrice, changePeriodPriceItem.Rounding);
			}

			changePeriodPriceList.Add(preChangePrice);
			changePeriodPriceList.Add(postChangePrice);
		
			return changePeriodPriceList;
		}

		/// <summary>
		/// The full PeriodPrice is added on top of the prorated remaining days, and then the sum is
		/// rounded once.
		/// </summary>
		private static decimal CalculateMultiPeriodPostChangePrice(decimal dailyRate, int postChangePeriodDays, PeriodPriceDetails periodPriceDetails)
		{
			var postChangePrice = postChangePeriodDays * dailyRate;
			postChangePrice += periodPriceDetails.PeriodPrice;
			postChangePrice = RoundValue(postChangePrice, periodPriceDetails.Rounding);
			return postChangePrice;
		}

		private static decimal CalculateMultiPeriodPreChangePrice(decimal dailyRate, int preChangePeriodDays, RoundDirection roundDirection)
		{
			var preChangePrice = preChangePeriodDays * dailyRate;
			preChangePrice = RoundValue(preChangePrice, roundDirection);
			return preChangePrice;
		}

		private static int CalculateMultiPrePeriodDays(DateTime proRatedStartDate, DateTime proRatedEndDate)
		{
			var proRataPeriodDays = (proRatedEndDate - proRatedStartDate).Days;
			proRataPeriodDays++;
			return proRataPeriodDays;
		}

		/// <summary>
		/// The proRatedStartDate argument is returned unchanged for any duration type not handled
		/// here. AddMonths clamps to the last valid day, so one month before the 31st of a month
		/// may land on the 30th or earlier.
		/// </summary>
		private static DateTime CalculateProratedStartDate(DateTime startDate, DateTime proRatedStartDate, PeriodPriceDetails periodPriceDetails)
		{
			const int WEEK_DAYS = 7;

			switch (periodPriceDetails.DurationType)
			{
				case DurationType.Monthly:
					proRatedStartDate = startDate.AddMonths(periodPriceDetails.Duration * -1);
					break;
				case DurationType.Daily:
					proRatedStartDate = startDate.AddDays(periodPriceDetails.Duration * -1);
					break;
				case DurationType.Weekly:
					proRatedStartDate = startDate.AddDays((periodPriceDetails.Duration * WEEK_DAYS) * -1);
					break;
			}

			return proRatedStartDate;
		}

		private static decimal CalculateRefundPostChangePrice(decimal periodPayment, decimal preChangePrice, RoundDirection roundDirection)
		{
			var postChangePrice = periodPayment - preChangePrice;
			postChangePrice = RoundValue(postChangePrice, roundDirection);
			return postChangePrice;			
		}

		private static decimal CalculateRefundPreChangePrice(decimal dailyRate, int preChangePeriodDays, RoundDirection roundDirection)
		{
			var preChangePrice = preChangePeriodDays * dailyRate;
			preChangePrice = RoundValue(preChangePrice, roundDirection);
			return preChangePrice;
		}

		/// <summary>
		/// Math.Abs makes the count independent of whether the change comes before or after the
		/// start.
		/// </summary>
		private static int CalculateRefundPreChangePeriodDays(DateTime startDate, DateTime changeDate)
		{
			var preChangePeriodDays = (changeDate - startDate).Days;

			// handle date difference where no time selected (default midnight) but the change time parameter has a mid day time
			preChangePeriodDays = Math.Abs(preChangePeriodDays);

			return preChangePeriodDays;
		}

		/// <summary>
		/// Returns [earlier, later]. When the two dates are equal, the else branch adds them in
		/// swapped order, which gives the same values.
		/// </summary>
		private static List<DateTime> OrderPeriodDates(DateTime startDate, DateTime endDate)
		{
			var dateList = new List<DateTime>();

			if (startDate < endDate)
			{
				dateList.Add(startDate);
				dateList.Add(endDate);
			}
			else
			{
				dateList.Add(endDate);
				dateList.Add(startDate);
			}

			return dateList;
		}

		/// <summary>
		/// Turns a period price into a per-day rate. Monthly periods are annualised first, e.g. 30
		/// for 1 month gives 30 × 12 / 365 ≈ 0.9863. Weekly 70 for 1 week gives 10. A duration of
		/// zero throws DivideByZeroException for these three types, and an unlisted type gives 0.
		/// </summary>
		public decimal CalculateDailyRate(decimal periodPrice, DurationType durationType, int duration)
		{
			var dailyRate = 0M;

			switch (durationType)
			{
				case DurationType.Monthly:
					dailyRate = periodPrice * 12 / (365 * duration);
					break;
				case DurationType.Daily:
					dailyRate = periodPrice / duration;
					break;
				case DurationType.Weekly:
					dailyRate = periodPrice / (7 * duration);
					break;
			}

			return dailyRate;
		}

		/// <summary>
		/// Math.Round(decimal, 2) rounds midpoints to even. Up then adds 0.01 when that rounding
		/// went down, e.g. 10.005 → 10.00 → 10.01. Down subtracts 0.01 when it went up, e.g. 10.006
		/// → 10.01 → 10.00. Other directions keep the nearest value.
		/// </summary>
		private static decimal RoundValue(decimal unroundedValue, RoundDirection roundDirection)
		{
			var roundedValue = 0M;

			roundedValue = Math.Round(unroundedValue, 2);

			switch (roundDirection)
			{
				case RoundDirection.Up:
					roundedValue += (roundedValue < unroundedValue) ? .01M : 0;
					break;
				case RoundDirection.Down:
					roundedValue -= (unroundedValue < roundedValue) ? .01M : 0;
					break;
			}

			return roundedValue;
		}
	}

	public class AnnualPriceItem
	{
		public int Order { get; set; }
		public decimal Price { get; set; }
	}

	public class ProratedPriceItem
	{
		public int Order { get; set; }
		public decimal PreChangeDatePrice { get; set; }
		public decimal PostChangeDatePrice { get; set; }
	}

	public class ChangePeriodItem
	{
		public DateTime StartDate { get; set; }
		public DateTime ChangeDate { get; set; }
		public DateTime EndDate { get; set; }
		public int TotalPeriodDays { get; set; }
	}

	public class ChangePeriodPriceItem
	{
		public int PreChangePeriodDays { get; set; }
		public int PostChangePeriodDays { get; set; }
		public decimal PeriodPrice { get; set; }
		public decimal DailyRate { get; set; }
		public RoundDirection Rounding { get; set; }
	}
}
