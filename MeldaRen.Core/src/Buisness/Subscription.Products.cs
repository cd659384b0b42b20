/*
 * Builds the priced product lines and the dates for a subscription period. The fill methods turn
 * product and discount data into SubscriptionProductDetail lines: a prorata line for the current
 * period, and a renewal line for each product that is not one-off. ReconcileSubscriptionProducts
 * then brings every line to one discount type, using the AllocationTypeInd, AdjustedPrice and
 * DiscountToApply those lines hold. The date helpers set the start day, the end date and the next
 * debit date, with today taken from the class's Now member. Because GetNextDebitDate reads
 * SelectedEndDate, running AdjustEndDate first changes the debit date it starts from.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Convert = System.Convert;
using MeldaRen.Core.Buisness.BaseObjects;

namespace MeldaRen.Core.Buisness
{
    public partial class Subscription : BaseBusinessObject, ISubscriptions
    {
        #region BusinessMethods

        /// <summary>
        /// FillSubscriptionProductForCurrentPeriod
        /// </summary>
        /// <param name="productInfo"></param>
        /// <param name="discountCalculator"></param>
        /// <param name="subscriptionProduct"></param>
        /// <param name="adjustedPrice"></param>
        private void FillSubscriptionProductForCurrentPeriod(SubscriptionProductResult productInfo, DiscountCalculator discountCalculator, SubscriptionProductDetail subscriptionProduct, decimal adjustedPrice)
        {
            // With a null detail nothing is written. The discount fields are read from the
            // calculator as they stand, so it must already hold the discount chosen for the
            // current period.
            if (subscriptionProduct != null)
            {
                //prorata product
                subscriptionProduct.AdjustedPrice = adjustedPrice;
                // ReconcileSubscriptionProducts uses this Prorata mark to treat the line
                // differently from Renewal lines.
                subscriptionProduct.AllocationTypeInd = (short)SubscriptionAllocationType.Prorata;
                subscriptionProduct.DiscountRoundTo = discountCalculator.DiscountRoundToApplied;
                subscriptionProduct.DiscountToApply = discountCalculator.DiscountValueApplied;
                subscriptionProduct.DiscountTypeInd = Convert.ToInt16(discountCalculator.DiscountTypeApplied);
                subscriptionProduct.OriginalProductPrice = productInfo.Price;
                // IsOneOff is true only when the indicator equals OneOffPayment.Yes, and
                // ReconcileSubscriptionProducts leaves such lines unchanged.
                subscriptionProduct.IsOneOff = productInfo.OneOffPaymentInd == (short)OneOffPayment.Yes;
                subscriptionProduct.VariablePriceInd = productInfo.VariablePriceInd;
            }
        }

        /// <summary>
        /// this add new subscriptionProduct -  we should not have done mutation here, better to return new one
        /// </summary>
        /// <param name="productInfo"></param>
        /// <param name="discountInfo"></param>
        /// <param name="subscriptionProducts"></param>
        /// <param name="autoRenewal"></param>
        /// <param name="addInRenewalPrices"></param>
        private void FillSubscriptionProductsForRenewal(SubscriptionProductResult productInfo, SubscriptionProducts subscriptionProducts, MeldaRen.Core.Transport.SubscriptionTypesDiscount discountInfo, int autoRenewal, bool addInRenewalPrices = false)
        {
            // A null collection means no line is added and nothing else happens.
            if (subscriptionProducts != null)
            {
                // One-off products get no renewal line at all, so the collection keeps its size
                // for them.
                if (productInfo.OneOffPaymentInd != (short)OneOffPayment.Yes)
                {
                    // Each call builds its own calculator from the discount info, so a category
                    // switch made here does not reach other products.
                    DiscountCalculator discountCalculator = new DiscountCalculator(discountInfo);
                    decimal renewalPrice = productInfo.Price;
                    // The calculator moves to the Regular category only when the discount info
                    // says a regular discount applies for this autoRenewal value.
                    if (discountCalculator.DiscountsInfo != null && discountCalculator.DiscountsInfo.IsRegularDiscountApplied(autoRenewal))
                    {
                        discountCalculator.SetCorrectDiscountByCategory(DiscountCategory.Regular);
                    }

                    renewalPrice = discountCalculator.GetDiscountedPrice(renewalPrice);

                    SubscriptionProductDetail subProduct = new SubscriptionProductDetail(productInfo.ProductID);
                    // Renewal lines are keyed by product id and marked Renewal, which
                    // ReconcileSubscriptionProducts checks when it zeroes or keeps a Fix value.
                    subProduct.AllocationTypeInd = (short)SubscriptionAllocationType.Renewal;
                    //set regular price without discount
                    subProduct.AdjustedPrice = productInfo.Price;
                    // Both the adjusted and the original price hold the undiscounted list price.
                    // The discount lives only in the separate discount fields.
                    subProduct.OriginalProductPrice = productInfo.Price;

                    // The three renewal price fields are filled with the list price only on
                    // request; otherwise they keep whatever the new detail starts with.
                    if (addInRenewalPrices)
                    {
                        subProduct.ProductRenewalPrice = productInfo.Price;
                        subProduct.OriginalProductRenewalPrice = productInfo.Price;
                        subProduct.OriginalSubsequentProductRenewalPrice = productInfo.Price;
                    }


                    // Without discount info the line keeps the default discount fields of a new
                    // SubscriptionProductDetail.
                    if (discountCalculator.DiscountsInfo != null)
                    {
                        if (discountCalculator.DiscountsInfo.IsRegularDiscountApplied(autoRenewal))
                        {
                            discountCalculator.SetCorrectDiscountByCategory(DiscountCategory.Regular);
                        }

                        // By default DiscountToApply is the raw discount value the calculator
                        // settled on.
                        decimal discountToApplyRenewal = discountCalculator.DiscountValueApplied;
                        // For a regular discount of type Fix, DiscountToApply holds the price
                        // GetDiscountedPrice returns for the list price, not the raw discount
                        // value. ReconcileSubscriptionProducts later carries that value over for
                        // Fix lines.
                        if (discountCalculator.DiscountsInfo.IsRegularDiscountApplied(autoRenewal) && !string.IsNullOrEmpty(discountCalculator.DiscountsInfo.DiscountTypeRegular))
                        {
                            DiscountType regularDiscountType = discountCalculator.DiscountsInfo.DiscountTypeRegular.StringToDiscountType(true);
                            if (regularDiscountType == DiscountType.Fix)
                            {
                                discountToApplyRenewal = discountCalculator.GetDiscountedPrice(productInfo.Price);
                            }
                        }

                        subProduct.DiscountRoundTo = discountCalculator.DiscountRoundToApplied;
                        subProduct.DiscountToApply = discountToApplyRenewal;
                        subProduct.DiscountTypeInd = Convert.ToInt16(discountCalculator.DiscountTypeApplied);
                    }

                    // The line is added only after all fields are set.
                    subscriptionProducts.Add(subProduct);
                }
            }
        }

        /// <summary>
        /// CreateSubDate
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <param name="isFixedStartDay"></param>
        /// <returns></returns>
        private DateTime CreateSubDate(int year, int month, int day, bool isFixedStartDay)
        {
            DateTime curDate;
            // Only day 29 gets month-length handling. Any other day goes to the last branch
            // unchanged.
            if (29 == day & isFixedStartDay)
            {
                // A fixed start day of 29 moves to the month's last day: February 2023 gives 28
                // February, April gives 30 April, and January gives 31 January.
                curDate = new DateTime(year, month, DateTime.DaysInMonth(year, month));
            }
            else if (29 == day && !isFixedStartDay)
            {
                // A non-fixed 29 stays if the month has it, and otherwise rolls to the first of
                // the next month, so February 2023 gives 1 March 2023. Only February can be short,
                // so month + 1 never reaches 13 here.
                if (DateTime.DaysInMonth(year, month) >= 29)
                    curDate = new DateTime(year, month, day);
                else
                    curDate = new DateTime(year, month + 1, 1);
            }
            else
            {
                // Months above 12 are carried past December. For year 2023, month 14 and day 10,
                // the date becomes 10 December 2023 plus two months, which is 10 February 2024.
                int newMonth = 0;
                if (month > 12)
                {
                    newMonth = month - 12;
                    month = 12;
                }
                curDate = new DateTime(year, month, day);
                // AddMonths clamps the day to the target month's length. With day 31 and month 14
                // in 2023, 31 December plus two months becomes 29 February 2024.
                curDate = curDate.AddMonths(newMonth);
            }
            return curDate;
        }


        /// <summary>
        /// SetSubscriptionProductDetailsOnOverride
        /// </summary>
        /// <param name="subProduct"></param>
        /// <param name="prod"></param>
        /// <param name="subDate"></param>
        private void SetSubscriptionProductDetailsOnOverride(ref SubscriptionProductResult subProduct, Product prod, DateTime subDate)
        {
            // The list price and its scheduled change are stored first, because
            // CalculateFuturePriceChange reads them from subProduct.
            subProduct.Price = (decimal)prod.Price;
            subProduct.PriceChange = Convert.ToDecimal(prod.PriceChange);
            subProduct.PriceChangeDate = prod.PriceChangeDate;

            // Price may be replaced by the scheduled change price when that change is due by
            // subDate and the price is not overridden.
            subProduct.Price = CalculateFuturePriceChange(ref subProduct, subDate);

            // The daily rates are twelve times prod.Price spread over 366 or 365 days, using the
            // product's list price, not the possibly replaced Price. For a price of 30, 360/366
            // rounds to 0.98 and 360/365 rounds to 0.99. decimal.Round with two places rounds
            // midpoints to the even digit.
            subProduct.DayPriceLeapYear = decimal.Round(12 * (decimal)prod.Price / 366, 2);
            subProduct.DayPriceNormalYear = decimal.Round(12 * (decimal)prod.Price / 365, 2);
            subProduct.TimeBandID = prod.TimeBandID;
            subProduct.Reference = prod.Reference;
            subProduct.TaxCodeID = prod.TaxCodeID;
            subProduct.Rate = (decimal)prod.TaxRate;
            subProduct.PurchaseAllowed = prod.PurchaseAllowed;
            subProduct.Description = prod.ProductDescription;
            subProduct.SecondLanguageDescription = prod.SecondLanguageDescription;
            subProduct.WebComments = prod.WebComments;
            subProduct.KioskComments = prod.KioskComments;
            subProduct.PriceChange = (decimal)prod.PriceChange;
            subProduct.PriceChangeDate = prod.PriceChangeDate;
            subProduct.VariablePriceInd = prod.VariablePrice;
        }


        /// <summary>
        /// Checks the price changes dates if set
        /// Compares it to the subscription start date, and replaces the price if necessary
        /// </summary>
        /// <param name="subProduct"></param>
        /// <param name="subDate"></param>
        /// <returns></returns>
        private decimal CalculateFuturePriceChange(ref SubscriptionProductResult subProduct, DateTime subDate)
        {
            // A null PriceChangeDate fails the check, and so does an overridden price. For a
            // change dated 1 March and a subDate of 15 March, the change price is returned.
            if (subProduct.PriceChangeDate != null && subProduct.PriceChangeDate <= subDate && subProduct.PriceOverridden == false)
            {
                // Setting IncludesPriceChanges is a side effect on the passed product, seen by the
                // caller through ref.
                subProduct.IncludesPriceChanges = true;
                return subProduct.PriceChange;
            }
            // When no change applies, the stored Price is returned unchanged, so the caller's
            // assignment keeps it.
            return subProduct.Price;
        }

        /// <summary>
        /// FillDiscountReason
        /// </summary>
        /// <param name="subscriptionProducts"></param>
        /// <param name="discountInfo"></param>
        private void FillDiscountReason(SubscriptionProducts subscriptionProducts, Core.Transport.SubscriptionTypesDiscount discountInfo)
        {
            // If either argument is null, nothing is set. Otherwise Reason is copied as it is,
            // null included.
            if (discountInfo != null && subscriptionProducts != null)
            {
                subscriptionProducts.DiscountsReason = discountInfo.Reason;
            }
        }


        /// <summary>
        /// Adjust SubDetails EndDate only for DD subscriptions
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="subDetails"></param>
        private void AdjustEndDate(MeldaRen.Core.Transport.ResultObjects.SubscriptionDetailsParameters req, DateTime startDate,ref SubscriptionDetailsResult subDetails)
        {
            // this operation is only for DD subscriptions
            if (!(subDetails.collectionInterface == (int)MeldaRen.Core.Utilities.PaymentMethodInternalType.PaymentOrder))
                return;

            // All three conditions must hold: the request asks for adjustment, the duration is
            // monthly, and a cut-off day is set. Otherwise SelectedEndDate stays unchanged.
            if (req.AdjustStartAndDebitDate && subDetails.durationType == (int)DurationType.Month && subDetails.cutOffDay > 0)
            {
                DateTime date = startDate;
                // A start in the current month or later makes today the base date. If today is 10
                // May and the start is 1 June, the end date is worked from 10 May, while a start
                // in April keeps its own date.
                if (startDate.Year > Now.Year || (startDate.Year == Now.Year && startDate.Month >= Now.Month))
                {
                    date = Now.Date;
                }
                // The first attempt passes the cut-off day and cut-off month to getEndDate.
                DateTime subEnd = getEndDate(subDetails.duration, (DurationType)subDetails.durationType, subDetails.subStartDay, subDetails.cutOffDay, date, subDetails.SubStartMonth, subDetails.CutOffMonth, false);
                // The cut-off result is used only if it does not fall before the start date.
                if (subEnd.Date >= startDate.Date)
                {
                    subDetails.SelectedEndDate = subEnd;
                }
                else
                {
                    // Otherwise the end date is recomputed from the start date itself, with
                    // cut-off day and month both zero.
                    subEnd = getEndDate(subDetails.duration, (DurationType)subDetails.durationType, subDetails.subStartDay, 0, startDate, subDetails.SubStartMonth, 0, false);
                    subDetails.SelectedEndDate = subEnd;
                }
            }
        }

        /// <summary>
        /// Get Next Debit Date
        /// </summary>
        /// <param name="adjustDate"></param>
        /// <param name="endDate"></param>
        /// <param name="isNotChargingUpFront"></param>
        /// <param name="subDetails"></param>
        /// <returns></returns>
        private DateTime? GetNextDebitDate(bool adjustDate, DateTime endDate,ref Boolean isNotChargingUpFront, SubscriptionDetailsResult subDetails)
        {
            // Today comes from the class's Now member with the time of day dropped, so the
            // comparisons below are by date.
            DateTime curDate = Now.Date;
            // The default debit is the day after the selected end date, so an end on 31 March
            // gives 1 April.
            DateTime nextDebitDate = subDetails.SelectedEndDate.AddDays(1);

            // Without adjustDate the default is returned and isNotChargingUpFront is left as the
            // caller passed it.
            if(!adjustDate)
                return nextDebitDate;
            else if (subDetails.collectionInterface == (int)MeldaRen.Core.Utilities.PaymentMethodInternalType.PaymentOrder && subDetails.autoRenew != 0)
            {
                // Only monthly durations on auto-renewing payment-order subscriptions are changed;
                // all others return the default.
                if (subDetails.durationType == (int)DurationType.Month)
                {
                    // The twelve-month branch and the other-duration branch take the same steps.
                    if (12 == subDetails.duration)
                    {
                        // This applies only when today is before SelectedDate and SelectedDate
                        // lies in a later calendar month. With today on 10 January 2024, a
                        // selected date of 5 February 2024 qualifies but 25 January 2024 does not.
                        if (curDate.CompareTo(subDetails.SelectedDate.Date) < 0 && ((curDate.Year == subDetails.SelectedDate.Year && subDetails.SelectedDate.Month > curDate.Month) || curDate.Year < subDetails.SelectedDate.Year))
                        {
                            if (subDetails.subStartDay > 0 && subDetails.cutOffDay > 0 && curDate.Day <= subDetails.cutOffDay)
                            {
                                // A subStartDay that does not exist in the target month, such as
                                // 31 in April, falls on that month's last day.
                                nextDebitDate = new DateTime(curDate.AddMonths(subDetails.duration).Year,
                                                             curDate.AddMonths(subDetails.duration).Month, Math.Min(subDetails.subStartDay, DateTime.DaysInMonth(curDate.AddMonths(subDetails.duration).Year, curDate.AddMonths(subDetails.duration).Month)));
                            }
                            else if (subDetails.subStartDay > 0)
                            {
                                // Past the cut-off day, one extra month is added. With today on 20
                                // January 2024, a duration of 1 and a subStartDay of 31, the debit
                                // falls on 31 March 2024. With a subStartDay of 0, neither branch
                                // runs and the default stays.
                                nextDebitDate = new DateTime(curDate.AddMonths(subDetails.duration + 1).Year,
                                                             curDate.AddMonths(subDetails.duration + 1).Month, Math.Min(subDetails.subStartDay, DateTime.DaysInMonth(curDate.AddMonths(subDetails.duration + 1).Year, curDate.AddMonths(subDetails.duration + 1).Month)));
                            }
                        }
                    }
                    else
                    {
                        if (curDate.CompareTo(subDetails.SelectedDate.Date) < 0 && ((curDate.Year == subDetails.SelectedDate.Year && subDetails.SelectedDate.Month > curDate.Month) || curDate.Year < subDetails.SelectedDate.Year))
                        {
                            if (subDetails.subStartDay > 0 && subDetails.cutOffDay > 0 && curDate.Day <= subDetails.cutOffDay)
                            {
                                // On or before the cut-off day, the month is today plus the
                                // duration. With today on 10 January 2024, a duration of 1 and a
                                // subStartDay of 31, the debit is clamped to 29 February 2024.
                                nextDebitDate = new DateTime(curDate.AddMonths(subDetails.duration).Year,
                                                             curDate.AddMonths(subDetails.duration).Month, Math.Min(subDetails.subStartDay, DateTime.DaysInMonth(curDate.AddMonths(subDetails.duration).Year, curDate.AddMonths(subDetails.duration).Month)));
                            }
                            else if (subDetails.subStartDay > 0)
                            {
                                nextDebitDate = new DateTime(curDate.AddMonths(subDetails.duration + 1).Year,
                                                             curDate.AddMonths(subDetails.duration + 1).Month, Math.Min(subDetails.subStartDay, DateTime.DaysInMonth(curDate.AddMonths(subDetails.duration + 1).Year, curDate.AddMonths(subDetails.duration + 1).Month)));
                            }
                        }
                    }
                    // The flag is only ever set to true here, when the debit falls on or before
                    // the selected start. In every other case the caller's value stands.
                    if (nextDebitDate.Date <= subDetails.SelectedDate.Date)
                    {
                        isNotChargingUpFront = true;
                    }
                }
                return nextDebitDate;
            }
            else
            {
                return nextDebitDate;
            }
        }

        /// <summary>
        /// Get details of subscription taking start date, price level id, and subscription id as required parameter
        /// </summary>
        /// <param name="subID"></param>
        /// <param name="startDate"></param>
        /// <param name="priceLevelID"></param>
        /// <param name="memberID"></param>
        /// <param name="useCache"></param>
        /// <param name="uniqueID"></param>
        /// <param name="renewRequested"></param>
        /// <param name="siteID"></param>
        /// <returns></returns>
        private SubscriptionDetailsResult GetSubDetailsWithoutPrice(string subID, ref DateTime startDate, string priceLevelID, int memberID, bool useCache, ref Guid uniqueID, bool renewRequested, string siteID, bool showSites, bool useMemberPriceLevel)
        {
            // Forwards to the fuller overload with true and false appended as its two last
            // arguments.
            return GetSubDetailsWithoutPrice(subID, ref startDate, priceLevelID, memberID, useCache, ref uniqueID, renewRequested, siteID, showSites, useMemberPriceLevel, true, false);
        }

        /// <summary>
        /// Reconcile discount methods if cutoff date is true discount
        /// </summary>
        /// <param name="subscriptionProducts"></param>
        /// <param name="productResults"></param>
        /// <param name="discountInfo"></param>
        /// <param name="autoRenewal"></param>
        private void ReconcileSubscriptionProducts(SubscriptionProducts subscriptionProducts, List<SubscriptionProductResult> productResults, MeldaRen.Core.Transport.SubscriptionTypesDiscount discountInfo, int autoRenewal)
        {
            // Both lists must be non-null and non-empty. Otherwise nothing changes, including the
            // collection's own DiscountTypeInd.
            if (subscriptionProducts != null
                       && subscriptionProducts.Count > 0
                     && productResults != null
                && productResults.Count > 0)
            {
                // The target type starts as Percentage when there is no discount info, and as 0
                // when there is, so that the later steps can fill it in.
                int discountTypeIndToApply = discountInfo == null ? Convert.ToInt32(DiscountType.Percentage) : 0;
                IEnumerable<int> distinctdiscountIncators = subscriptionProducts.Select(c => c.DiscountTypeInd).Distinct();

                if (discountInfo != null)
                {
                    // The regular type wins when a regular discount applies for this autoRenewal
                    // value and its type text is present and not "none", compared
                    // case-insensitively.
                    bool isDiscountRenewalApplied = discountInfo.IsRegularDiscountApplied(autoRenewal) && !string.IsNullOrEmpty(discountInfo.DiscountTypeRegular) && discountInfo.DiscountTypeRegular.ToLower() != "none";
                    if (isDiscountRenewalApplied)
                    {
                        DiscountType regularDiscountType = discountInfo.DiscountTypeRegular.StringToDiscountType(true);
                        discountTypeIndToApply = Convert.ToInt32(regularDiscountType);
                    }
                    else
                    {
                        // The introductory type is considered only when DiscountUntilUnit is 0.
                        // With any other unit, the target stays 0 and falls through to Percentage
                        // below.
                        if (discountInfo.DiscountUntilUnit == 0)
                        {
                            DiscountType finalDiscountType = discountInfo.DiscountTypeIntroductory.StringToDiscountType(true);
                            // A Fix introductory type is mapped to 0, so it also ends as
                            // Percentage.
                            if (finalDiscountType == DiscountType.Fix)
                            {
                                discountTypeIndToApply = 0;
                            }
                            else
                            {
                                discountTypeIndToApply = Convert.ToInt32(finalDiscountType);
                            }
                        }

                        // A zero left over from any path becomes Percentage, so a regular-type
                        // target is the only way Fix can be chosen.
                        if (discountTypeIndToApply == 0)
                        {
                            discountTypeIndToApply = Convert.ToInt32(DiscountType.Percentage);
                        }
                    }

                }

                decimal newTmpPrice = 0;
                //assuming the list should be already filtered
                foreach (SubscriptionProductDetail subDetailItem in subscriptionProducts)
                {
                    // A line is converted only if it is not one-off and either its type differs
                    // from the target or the target is Fix. Non-Fix lines already on the target
                    // type stay as they are.
                    if (!subDetailItem.IsOneOff && (subDetailItem.DiscountTypeInd != discountTypeIndToApply
                                      || discountTypeIndToApply == Convert.ToInt32(DiscountType.Fix)))
                    {
                        DiscountType renewalDiscountType = ConvertToDiscountType(discountTypeIndToApply);
                        DiscountType prodDiscountType = ConvertToDiscountType(subDetailItem.DiscountTypeInd);

                        // The converter is chosen by the target type, while the line's current
                        // type picks which of its conversions runs on AdjustedPrice and
                        // DiscountToApply.
                        MeldaRen.Core.Utilities.IConvertTo prodDiscountCalculator = MeldaRen.Core.Utilities.ConverterFactory.Create(renewalDiscountType);

                        switch (prodDiscountType)
                        {
                            case DiscountType.Percentage:
                                newTmpPrice = prodDiscountCalculator.FromPercentage(subDetailItem.AdjustedPrice, subDetailItem.DiscountToApply);
                                break;
                            case DiscountType.Amount:
                                newTmpPrice = prodDiscountCalculator.FromAmount(subDetailItem.AdjustedPrice, subDetailItem.DiscountToApply);
                                break;
                            case DiscountType.None:
                                if (discountTypeIndToApply == Convert.ToInt32(DiscountType.Fix) && subDetailItem.AllocationTypeInd == (int)SubscriptionAllocationType.Prorata && subDetailItem.IsOneOff)
                                {
                                    newTmpPrice = subDetailItem.OriginalProductPrice;
                                }
                                else
                                {
                                    newTmpPrice = prodDiscountCalculator.FromNone();
                                }
                                break;
                            case DiscountType.Fix:
                                if (discountTypeIndToApply == Convert.ToInt32(DiscountType.Fix))
                                {
                                    // When both the target and the line are Fix, the line keeps
                                    // its own fixed value.
                                    newTmpPrice = subDetailItem.DiscountToApply;
                                    // starting prorata fix, as a check rule we need prorata can never be discounted 
                                    if (subDetailItem.AllocationTypeInd == (int)SubscriptionAllocationType.Prorata)
                                    {
                                        if (subDetailItem.IsOneOff)
                                        {
                                            subDetailItem.AdjustedPrice = subDetailItem.OriginalProductPrice;
                                        }
                                        else if (subDetailItem.AdjustedPrice > subDetailItem.OriginalProductPrice)
                                        {
                                            // For a prorata line priced above its original price,
                                            // when both the introductory and regular types are
                                            // "fix", the value becomes their sum. For example, 5
                                            // and 10 give 15.
                                            if (discountInfo.DiscountTypeIntroductory.ToLower() == "fix" && discountInfo.DiscountTypeRegular.ToLower() == "fix")
                                            {
                                                newTmpPrice = discountInfo.DiscountTypeIntroValue + discountInfo.DiscountTypeRegularValue;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //something no matching values zero the price
                                    if (subDetailItem.AllocationTypeInd == (int)SubscriptionAllocationType.Renewal)
                                    {
                                        // With a non-Fix target, a Fix renewal line keeps its
                                        // value, while a Fix line of any other allocation is
                                        // zeroed.
                                        newTmpPrice = subDetailItem.DiscountToApply;
                                    }
                                    else
                                    {
                                        newTmpPrice = 0;
                                    }
                                }
                                break;
                        }

                        // The line takes the target type, and its value is rounded to two places
                        // with Math.Round's default midpoint-to-even rule, so 2.345 becomes 2.34.
                        subDetailItem.DiscountTypeInd = discountTypeIndToApply;
                        subDetailItem.DiscountToApply = Math.Round(newTmpPrice, 2);
                    }
                }
                // The collection records the target type even when no line needed converting.
                subscriptionProducts.DiscountTypeInd = discountTypeIndToApply;
            }
        }

        /// <summary>
        /// Casting an int to an enum does not check that the value is a defined member, so an
        /// undefined number comes back as an enum value carrying that number.
        /// </summary>
        private static DiscountType ConvertToDiscountType(int discountType)
        {
            try
            {
                return (DiscountType)discountType;
            }
            catch (Exception ex)
            {
                MeldaRen.Core.Errors.AppException.LogError("Error in ConvertToDiscountType", ex);
                // The new exception carries only the number. The original exception is kept only
                // in the log call above.
                throw new Exception(string.Format("Error in ConvertToDiscountType while converting {0} into DiscountType", discountType));
            }
        }

        /// <summary>
        /// SetRenewalSubscriptionDetails
        /// </summary>
        /// <param name="subDetailsParams"></param>
        /// <param name="subscriptionDetail"></param>
        private void SetRenewalSubscriptionDetails(SubscriptionDetailsParameters subDetailsParams, SubscriptionDetails subscriptionDetail)
        {
            DateTime startDate;
            // With no end date, the renewal starts at DateTime.Now, time of day included, unlike
            // the Now.Date used elsewhere. Otherwise it starts the day after the current end date.
            if (!subscriptionDetail.EndDate.HasValue)
                startDate = DateTime.Now;
            else
                startDate = subscriptionDetail.EndDate.Value.AddDays(1);
            // The request takes the subscription type and site from the detail itself, and the
            // price level, member and roll flag from the caller's parameters.
            SubscriptionDetailsParameters req = new SubscriptionDetailsParameters()
            {
                SubDetails = subscriptionDetail,
                SubTypeId = subscriptionDetail.SubTypeId,
                StartDate = startDate,
                PriceLevelId = subDetailsParams.PriceLevelId,
                MemberId = subDetailsParams.MemberId,
                SiteId = subscriptionDetail.SiteID,
                RollSubscription = subDetailsParams.RollSubscription
            };

            // Only four values from the priced renewal result are copied into the renewal
            // information below.
            SubscriptionDetailsResult subDetailsWithPrice = GetRenewalSubscriptionDetails(req);
            // update the SubscriptionInfo object for the renewable subscription
            SubscriptionDetailsResult subscriptionRenewalInformation = subscriptionDetail.SubscriptionRenewalInformation;
            subscriptionRenewalInformation.SelectedDate = startDate;
            subscriptionRenewalInformation.SelectedEndDate = subDetailsWithPrice.SelectedEndDate;
            subscriptionRenewalInformation.OneOffFee = subDetailsWithPrice.OneOffFee;
            subscriptionRenewalInformation.FinalPrice = subDetailsWithPrice.FinalPrice;

            if (subscriptionDetail.EarliestRenewalDuration.HasValue)
            {
                // The earliest renewal date counts back from the new end date. An end of 31
                // December with a duration of 30 gives 1 December.
                subscriptionRenewalInformation.EarliestRenewalDate = subDetailsWithPrice.SelectedEndDate.AddDays(
                    -1 * subscriptionDetail.EarliestRenewalDuration.Value);
            }

            // The updated renewal information is written back onto the detail.
            subscriptionDetail.SubscriptionRenewalInformation = subscriptionRenewalInformation;
        }

        /// <summary>
        /// GetDiscountedPrice
        /// </summary>
        /// <param name="lstMrmSubProducts"></param>
        /// <param name="SelectedDate"></param>
        /// <param name="SelectedEndDate"></param>
        /// <param name="fixedSubStartDay"></param>
        /// <param name="durationType"></param>
        /// <param name="duration"></param>
        /// <param name="proRata"></param>
        /// <param name="fixedSubStartMonth"></param>
        /// <param name="subscriptionTypesDiscount"></param>
        /// <param name="autoRenewal"></param>
        /// <param name="proRataPrice"></param>
        /// <param name="startupFee"></param>
        /// <returns></returns>
        public SubscriptionProducts GetDiscountedPrice(List<SubscriptionProductResult> lstMrmSubProducts, DateTime SelectedDate, DateTime SelectedEndDate, int fixedSubStartDay, int durationType, int duration, int proRata,  int fixedSubStartMonth, MeldaRen.Core.Transport.SubscriptionTypesDiscount subscriptionTypesDiscount, int autoRenewal, out decimal proRataPrice, out decimal startupFee)
        {
            int noOfTerms;
            List<SubscriptionProductResult> dummyStartupProduct = null;
            // Uses cut-off day 0, no discount-until date and chargeOneOff true. The startup
            // product list and the term count are thrown away.
            return GetDiscountedPrice(lstMrmSubProducts, SelectedDate, SelectedEndDate, fixedSubStartDay, 0, durationType, duration, proRata,  fixedSubStartMonth, subscriptionTypesDiscount, autoRenewal, out proRataPrice, out startupFee, null, out noOfTerms, true,ref dummyStartupProduct);
        }


        /// <summary>
        /// GetDiscountedPrice
        /// </summary>
        /// <param name="lstMrmSubProducts"></param>
        /// <param name="SelectedDate"></param>
        /// <param name="SelectedEndDate"></param>
        /// <param name="fixedSubStartDay"></param>
        /// <param name="durationType"></param>
        /// <param name="duration"></param>
        /// <param name="proRata"></param>
        /// <param name="fixedSubStartMonth"></param>
        /// <param name="subscriptionTypesDiscount"></param>
        /// <param name="autoRenewal"></param>
        /// <param name="proRataPrice"></param>
        /// <param name="startupFee"></param>
        /// <param name="discountUntilDate"></param>
        /// <param name="noOfTerms"></param>
        /// <param name="chargeOneOff"></param>
        /// <returns></returns>
        public SubscriptionProducts GetDiscountedPrice(
            List<SubscriptionProductResult> lstMrmSubProducts, 
            DateTime SelectedDate, 
            DateTime SelectedEndDate, 
            int fixedSubStartDay,
            int cuttOffDay,
            int durationType,
            int duration,
            int proRata, 
            int fixedSubStartMonth,
            MeldaRen.Core.Transport.SubscriptionTypesDiscount subscriptionTypesDiscount, 
            int autoRenewal, 
            out decimal proRataPrice, 
            out decimal startupFee,
            DateTime? discountUntilDate, 
            out int noOfTerms, 
            bool chargeOneOff,
            ref List<SubscriptionProductResult> upFrontStartupProduct)
        {
            List<SubscriptionProductResult> dummyUpFrontProduct = null;
            // Fills in fixed defaults for the fuller overload: InitialPayment for both extras
            // settings, the selected date again, false, false, 2 and no product discounts. The
            // upfront startup list is passed by reference so the caller sees what the callee sets.
            // The second list the callee may fill is discarded.
            return GetDiscountedPrice(lstMrmSubProducts, SelectedDate, SelectedEndDate, fixedSubStartDay, cuttOffDay, durationType, duration, proRata, fixedSubStartMonth, subscriptionTypesDiscount, autoRenewal, out proRataPrice, out startupFee, discountUntilDate, out noOfTerms, ref upFrontStartupProduct, ref dummyUpFrontProduct, ChargeSubscriptionExtrasOn.InitialPayment, ChargeSubscriptionExtrasOn.InitialPayment,SelectedDate,false,false,2,(IEnumerable<ProductSubscriptionTypesDiscount>)null,false);
        }
        #endregion
    }
}
