/*
 * Prices a subscription. GetDiscountedPrice walks the products one by one. For recurring products
 * it works out renewal prices with any regular discount. It then takes either a start-up/one-off
 * amount or a pro-rata amount for the first period and totals the results in a
 * SubscriptionProducts. Products charged on the first direct debit are cloned into
 * chargedOnDDProduct and then removed from the input list. The passed discount object is changed
 * while pricing and reset at the start of each product. SetRegularValueAndTypeForFixDiscounts
 * shares a running total with the main method through instance fields that are cleared at the end
 * of each call. The file also totals discounted one-offs, groups future price changes by
 * subscription type, passes calls through to Data.Subscriptions and provides a replaceable clock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Buisness
{
    public partial class Subscription : BaseBusinessObject, ISubscriptions
    {
        /// <summary>
        /// This method is used to calculate the new pay for subscriptions
        /// </summary>
        public SubscriptionProducts GetDiscountedPrice(List<SubscriptionProductResult> lstMrmSubProducts, DateTime SelectedDate, DateTime SelectedEndDate,
            int fixedSubStartDay, int cuttOffDay, int durationType, int duration, int proRata, int fixedSubStartMonth,
            Transport.SubscriptionTypesDiscount subscriptionTypesDiscount, int autoRenewal, out decimal proRataPrice, out decimal startupFee, DateTime? discountUntilDate, out int noOfTerms,
            ref List<SubscriptionProductResult> upFrontStartupProduct, ref List<SubscriptionProductResult> chargedOnDDProduct,
            ChargeSubscriptionExtrasOn chargeOneOffFeeOn, ChargeSubscriptionExtrasOn chargeProRataOn, DateTime NextDirectDebitDate, bool isSubscriptionViewOrRenewSelected = false, bool isMeldaren360FOH = false,
            int decimalPlaces = 2, IEnumerable<ProductSubscriptionTypesDiscount> individualOneOffDiscounts = null,bool useRealCutOff=false)
        {
            var finalSubProducts = new List<SubscriptionProductResult>();
            DiscountCalculator discountCalculatorForStandardProduct = null;
            var subscriptionProducts = new SubscriptionProducts();
            proRataPrice = 0;
            startupFee = 0;
            // The configured regular type and value are captured before the loop.
            // SetRegularValueAndTypeForFixDiscounts rewrites them per product, so they are put
            // back at the top of each iteration and every product starts from the configured
            // discount.
            var discountTypeRegular = subscriptionTypesDiscount?.DiscountTypeRegular;
            var discountTypeRegularValue = subscriptionTypesDiscount != null ? subscriptionTypesDiscount.DiscountTypeRegularValue : 0;
            int noOfTerm = 0;

            // A discount that is inactive, or whose date window excludes SelectedDate, is dropped
            // completely, so no discount category applies to any product.
            if (subscriptionTypesDiscount != null && (subscriptionTypesDiscount.IsActive == false ||
               subscriptionTypesDiscount.StartDate > SelectedDate ||
               subscriptionTypesDiscount.EndDate < SelectedDate))
            {
                subscriptionTypesDiscount = null;
            }
            // The loop indexes the list so each priced productInfo can be written back into its
            // slot after pricing.
            for (var i = 0; i <= lstMrmSubProducts.Count - 1; i++)
            {
                var productInfo = lstMrmSubProducts[i];
                var subscriptionProductDetail = new SubscriptionProductDetail(productInfo.ProductID);
                subscriptionProductDetail.Description = productInfo.Description;

                if (subscriptionTypesDiscount != null)
                {
                    subscriptionTypesDiscount.DiscountTypeRegular = discountTypeRegular;
                    subscriptionTypesDiscount.DiscountTypeRegularValue = discountTypeRegularValue;
                }
                // A fresh calculator is built per product from the restored discount. The discount
                // may be null here.
                discountCalculatorForStandardProduct = new DiscountCalculator(subscriptionTypesDiscount);
                // Only recurring products get renewal prices. The first is the price at the next
                // direct debit. For durationType 0 there is also a subsequent price at the next
                // term start, duration months later; for example, a next debit of 1 March with
                // duration 1 gives 1 April.
                if (productInfo.OneOffPaymentInd != 1)
                {
                    var price = CalculateFuturePriceChange(ref productInfo, NextDirectDebitDate);
                    var renewalPrice = price;
                    subscriptionProductDetail.ProductRenewalPrice = price;
                    subscriptionProductDetail.OriginalProductRenewalPrice = price;
                    var nextTermStartDate = NextDirectDebitDate.AddMonths(duration);
                    if (durationType == 0)
                        renewalPrice = CalculateFuturePriceChange(ref productInfo, nextTermStartDate);

                    subscriptionProductDetail.OriginalSubsequentProductRenewalPrice = renewalPrice;
                    subscriptionProductDetail.SubsequentProductRenewalPrice = renewalPrice;
                    // The regular discount applies only if the discount survived the date check,
                    // is active, and IsRegularDiscountApplied accepts the autoRenewal value.
                    bool isRegularDiscountApplied = subscriptionTypesDiscount != null && subscriptionTypesDiscount.IsActive == true && subscriptionTypesDiscount.IsRegularDiscountApplied(autoRenewal);
                    if (isRegularDiscountApplied)
                    {
                        // Member-based regular types are converted to a fix value using the
                        // product's list price, not the future price computed above.
                        SetRegularValueAndTypeForFixDiscounts(subscriptionTypesDiscount, productInfo.Price, isMeldaren360FOH);
                        if (subscriptionTypesDiscount.DiscountTypeRegular.StringToDiscountType() == DiscountType.FixMemberPrice && isMeldaren360FOH)
                        {
                            subscriptionTypesDiscount.DiscountTypeRegularValue = productInfo.Price;
                            subscriptionTypesDiscount.DiscountTypeRegular = DiscountType.Fix.ToString();

                            var discCalculator = new DiscountCalculator(subscriptionTypesDiscount);
                            discCalculator.SetCorrectDiscountByCategory(DiscountCategory.Regular);
                            subscriptionProductDetail.ProductRenewalPrice = discCalculator.GetDiscountedPrice(price);
                            discCalculator.SetCorrectDiscountByCategory(DiscountCategory.Regular);
                            subscriptionProductDetail.SubsequentProductRenewalPrice = discCalculator.GetDiscountedPriceAt(renewalPrice, SelectedDate, nextTermStartDate, durationType);
                            subscriptionTypesDiscount.DiscountTypeRegular = DiscountType.FixMemberPrice.ToString();
                        }
                        else
                        {
                            var discCalculator = new DiscountCalculator(subscriptionTypesDiscount);
                            discCalculator.SetCorrectDiscountByCategory(DiscountCategory.Regular);
                            subscriptionProductDetail.ProductRenewalPrice = discCalculator.GetDiscountedPrice(price);
                            discCalculator.SetCorrectDiscountByCategory(DiscountCategory.Regular);
                            subscriptionProductDetail.SubsequentProductRenewalPrice = discCalculator.GetDiscountedPriceAt(renewalPrice, SelectedDate, nextTermStartDate, durationType);
                        }
                    }
                }

                // Current-period path, taken when there is no pro-rata or the product is a
                // one-off. Every other product takes the pro-rata path below.
                if (proRata == 0 || productInfo.OneOffPaymentInd == 1)
                {
                    // The fee is the product's price as of SelectedDate.
                    var serviceFee = CalculateFuturePriceChange(ref productInfo, SelectedDate);
                    bool isFixedApplied = false;

                    if (productInfo.OneOffPaymentInd == 1)
                    {
                        // One-offs are priced only when not viewing or renewing. Otherwise their
                        // AllocatedAmount is left as it came in.
                        if (!isSubscriptionViewOrRenewSelected)
                        {
                            var originalServiceFee = serviceFee;
                            var discountInPounds = serviceFee;
                            // An overridden price is kept as is, and a null-discount calculator is
                            // used for the detail fill.
                            if (productInfo.PriceOverridden)
                            {
                                discountCalculatorForStandardProduct = new DiscountCalculator((Transport.SubscriptionTypesDiscount)null);
                            }
                            else
                            {
                                // A per-product one-off discount is matched by case-insensitive
                                // product ID. If none is found, and the subscription discount has
                                // no Id, the standard calculator is reused.
                                var individualDiscount = individualOneOffDiscounts?.FirstOrDefault(d => d.ProductId.ToLowerInvariant() == productInfo.ProductID.ToLowerInvariant());
                                var discountCalculatorForOneOff = GetDiscountedOneOffProduct(subscriptionTypesDiscount, productInfo.ProductID, ref discountInPounds, individualDiscount);
                                if (discountCalculatorForOneOff != null)
                                    discountCalculatorForStandardProduct = discountCalculatorForOneOff;

                                discountCalculatorForStandardProduct.SetCorrectDiscountByCategory(DiscountCategory.OneOff);
                                // The chosen calculator recomputes from the undiscounted fee, so
                                // the value the helper wrote into discountInPounds is replaced.
                                // For example, a fee of 50 with 10% off gives 45.
                                discountInPounds = discountCalculatorForStandardProduct.GetDiscountedPrice(serviceFee);
                                // With a fixed discount, the detail fill later uses the allocated
                                // amount instead of the list price.
                                if (discountCalculatorForStandardProduct.DiscountTypeApplied == DiscountType.Fix)
                                    isFixedApplied = true;
                            }

                            // startupFee sums the discounted one-off amounts across all products.
                            startupFee = startupFee + discountInPounds;

                            // For a one-off charged on the first debit, a clone carries the charge
                            // and a negative discount (fee 50 charged at 45 gives -5). The
                            // original is queued for removal and its charge is added to the total.
                            // continue then skips the detail and renewal fill, so no detail is
                            // added for it.
                            if (chargeOneOffFeeOn == ChargeSubscriptionExtrasOn.FirstDD)
                            {
                                chargedOnDDProduct = chargedOnDDProduct ?? new List<SubscriptionProductResult>();
                                var clonnedProduct = productInfo.Copy();
                                clonnedProduct.AllocatedAmount = discountInPounds;
                                clonnedProduct.discountedAmount = (originalServiceFee - discountInPounds) * -1;
                                chargedOnDDProduct.Add(clonnedProduct);
                                finalSubProducts.Add(lstMrmSubProducts[i]);
                                subscriptionProducts.SubscriptionPrice += discountInPounds;
                                continue;
                            }
                     
                                productInfo.AllocatedAmount = discountInPounds;
                                productInfo.discountedAmount = (originalServiceFee - discountInPounds) * -1;
                        }
                    }
                    else
                    {
                        // A recurring product without pro-rata is priced with the introductory
                        // category.
                        var discountInPounds = serviceFee;
                        discountCalculatorForStandardProduct.SetCorrectDiscountByCategory(DiscountCategory.Introductory);
                        discountInPounds = discountCalculatorForStandardProduct.GetDiscountedPrice(serviceFee);
                        //add one mo
                        if ((durationType == 0))//Check if its month
                        {
                            // The monthly case needs both a fixed start day and a cut-off. A start
                            // after the cut-off day adds the first renewal price and counts one
                            // term; for example, cut-off 20 with a start on the 25th charges the
                            // introductory price plus the renewal price, with noOfTerm set to 1.
                            if (cuttOffDay > 0 && fixedSubStartDay > 0 && SelectedDate.Day > cuttOffDay)//Check if DD date is >cuttoff
                            {
                                discountInPounds += subscriptionProductDetail.ProductRenewalPrice;
                                noOfTerm = 1;
                            }
                        }
                        productInfo.AllocatedAmount = discountInPounds;
                        productInfo.discountedAmount = ((discountInPounds - productInfo.AllocatedAmount) * -1);
                    }

                    // The priced copy is written back so the reconcile step and the removal list
                    // see the allocated amounts.
                    lstMrmSubProducts[i] = productInfo;
                    FillSubscriptionProductForCurrentPeriod(productInfo, discountCalculatorForStandardProduct, subscriptionProductDetail, isFixedApplied ? productInfo.AllocatedAmount : productInfo.Price);
                    subscriptionProducts.Add(subscriptionProductDetail);
                    subscriptionProducts.SubscriptionPrice = subscriptionProducts.SubscriptionPrice + productInfo.AllocatedAmount;
                    FillSubscriptionProductsForRenewal(productInfo, subscriptionProducts, subscriptionTypesDiscount, autoRenewal);

                    // A recurring product charged on the first debit is cloned and queued for
                    // removal. Unlike a one-off, it stays in the detail list and in the total.
                    if (productInfo.OneOffPaymentInd == 0 && chargeProRataOn == ChargeSubscriptionExtrasOn.FirstDD)
                    {
                        chargedOnDDProduct = chargedOnDDProduct ?? new List<SubscriptionProductResult>();
                        var clonnedProduct = productInfo.Copy();
                        chargedOnDDProduct.Add(clonnedProduct);
                        finalSubProducts.Add(lstMrmSubProducts[i]);
                    }
                }
                else
                {
                    var discountedAmount = (decimal)0.00;
                    var originalPrice = productInfo.Price;
                    // The price is swapped for the SelectedDate price while the pro-rata helpers
                    // run. Afterwards it is restored and re-priced at the next direct debit date
                    // for the renewal fill.
                    productInfo.Price = CalculateFuturePriceChange(ref productInfo, SelectedDate);
                    subscriptionProductDetail.ProductPriceOnStartOfSub = productInfo.Price;
                    // A 12-month monthly duration uses the yearly helper, which also reports
                    // noOfTerm.
                    if (durationType == 0 && duration == 12)
                    {
                        discountedAmount = GetProRataYearlyPrice(ref productInfo, subscriptionProductDetail, subscriptionTypesDiscount, duration,
                            fixedSubStartDay, cuttOffDay, fixedSubStartMonth, SelectedDate, SelectedEndDate, autoRenewal, out noOfTerm);
                    }
                    else if (durationType == 1)
                    {
                        if (productInfo.OneOffPaymentInd == 0)
                        {
                            var diff = SelectedEndDate.Subtract(SelectedDate);
                            // The price is divided by duration and multiplied by the inclusive day
                            // count. For example, a price of 365 with duration 365, from 10 to 19
                            // January (9 days apart, plus 1), gives 10.00.
                            discountedAmount = Math.Round(productInfo.Price / duration * (diff.Days + 1), 2, MidpointRounding.AwayFromZero);
                        }
                        else discountedAmount = productInfo.Price;
                        productInfo.ProRataCurrentTermPrice = discountedAmount;
                        productInfo.ProRataNextTermPrice = 0M;
                    }
                    else
                    {
                        // Every other duration uses the monthly helper, which also reports
                        // noOfTerm and uses decimalPlaces and useRealCutOff.
                        discountedAmount = GetProRataMonthlyPrice(ref productInfo, subscriptionProductDetail, subscriptionTypesDiscount, duration, fixedSubStartDay, cuttOffDay,
                            SelectedDate, SelectedEndDate, autoRenewal, out noOfTerm, decimalPlaces, useRealCutOff);
                    }

                    productInfo.AllocatedAmount = discountedAmount;
                    productInfo.discountedAmount = (decimal)0.00;
                    // proRataPrice sums the pro-rata amounts of all products.
                    proRataPrice = proRataPrice + discountedAmount;
                    lstMrmSubProducts[i] = productInfo;

                    // Both branches add the amount and the detail. The first-debit branch also
                    // clones the product and queues the original for removal.
                    if (chargeProRataOn == ChargeSubscriptionExtrasOn.FirstDD)
                    {                        
                        chargedOnDDProduct = chargedOnDDProduct ?? new List<SubscriptionProductResult>();
                        var clonnedProduct = productInfo.Copy();
                        chargedOnDDProduct.Add(clonnedProduct);
                        finalSubProducts.Add(lstMrmSubProducts[i]);
                        subscriptionProducts.SubscriptionPrice += discountedAmount;
                        subscriptionProducts.Add(subscriptionProductDetail);
                    }
                    else
                    {
                        
                        subscriptionProducts.SubscriptionPrice += discountedAmount;
                        subscriptionProducts.Add(subscriptionProductDetail);
                    }
           
                    productInfo.Price = originalPrice;
                    productInfo.Price = CalculateFuturePriceChange(ref productInfo, NextDirectDebitDate);                    
                    FillSubscriptionProductsForRenewal(productInfo, subscriptionProducts, subscriptionTypesDiscount, autoRenewal);
                }
            }
            if (subscriptionTypesDiscount != null && _DiscountTypeRegularValueTotalHasBeenSet)
            {
                subscriptionTypesDiscount.DiscountTypeRegularValue = _DiscountTypeRegularValueTotal;
            }
            _DiscountTypeRegularValueTotal = 0;
            _DiscountTypeRegularValueTotalHasBeenSet = false;
            // All is used only to call Remove on each queued product, and it stops at the first
            // Remove that returns false.
            finalSubProducts.All(lstMrmSubProducts.Remove);
            ReconcileSubscriptionProducts(subscriptionProducts, lstMrmSubProducts, subscriptionTypesDiscount, autoRenewal);
            FillDiscountReason(subscriptionProducts, subscriptionTypesDiscount);
            noOfTerms = noOfTerm;
            // Math.Round on a decimal with no mode rounds half to even, so 10.125 becomes 10.12.
            subscriptionProducts.SubscriptionPrice = Math.Round(subscriptionProducts.SubscriptionPrice, 2);
            return subscriptionProducts;
        }

        internal void SetRegularValueAndTypeForFixDiscounts(Transport.SubscriptionTypesDiscount subscriptionTypesDiscount, decimal price, bool isMeldaren360FOH)
        {
            var amount = price;
            if (subscriptionTypesDiscount.DiscountTypeRegular.StringToDiscountType() == DiscountType.FixMemberAmountOff)
            {
                subscriptionTypesDiscount.DiscountTypeRegularValue = new ConvertToFix().FromAmount(amount, subscriptionTypesDiscount.DiscountTypeRegularValue);
                subscriptionTypesDiscount.DiscountTypeRegular = "fix";
            }
            else if (subscriptionTypesDiscount.DiscountTypeRegular.StringToDiscountType() == DiscountType.FixMemberPercentOff)
            {
                subscriptionTypesDiscount.DiscountTypeRegularValue = amount - (amount * subscriptionTypesDiscount.DiscountTypeRegularValue / 100);
                subscriptionTypesDiscount.DiscountTypeRegular = "fix";
            }
            else if (subscriptionTypesDiscount.DiscountTypeRegular.StringToDiscountType() == DiscountType.FixMemberPrice && !isMeldaren360FOH)
            {
                subscriptionTypesDiscount.DiscountTypeRegularValue = amount;
                subscriptionTypesDiscount.DiscountTypeRegular = "fix";
                _DiscountTypeRegularValueTotal += subscriptionTypesDiscount.DiscountTypeRegularValue;
                _DiscountTypeRegularValueTotalHasBeenSet = true;
            }
        }
        
        /// <summary>
        /// Loads the subscription's one-off products with their prices for the price level and
        /// member, and sums their discounted amounts. A subscription-wide one-off type other than
        /// "none" (case-insensitive) applies to every product. Otherwise each product's own
        /// discount is looked up, and a product without one keeps its full price. subDiscount must
        /// be non-null.
        /// </summary>
        public decimal CalculateDiscountedOneOffs(Transport.SubscriptionTypesDiscount subDiscount, SubscriptionDetailsResult sub, int memberId, string priceLevelId, IEnumerable<ProductSubscriptionTypesDiscount> individualOneOffs = null)
        {
            var discountedOneOffTotal = 0M;
            var subscriptionOneOff = new MeldaRen.Core.Data.Subscriptions().GetSubscriptionOneOffProductsWithPrices(sub.SubId, priceLevelId, memberId);
            foreach (var oneOff in subscriptionOneOff)
            {
                var amountSpecified = oneOff.Price;
                if (subDiscount.DiscountTypeOneOff.ToLower() != "none")
                {
                    var discountCalculator = new DiscountCalculator(subDiscount);
                    discountCalculator.SetCorrectDiscountByCategory(DiscountCategory.OneOff);
                    amountSpecified = discountCalculator.GetDiscountedPrice(amountSpecified);
                }
                else
                {
                    GetDiscountedOneOffProduct(subDiscount, oneOff.ProductId, ref amountSpecified, null);
                }
                discountedOneOffTotal += amountSpecified;
            }
            return discountedOneOffTotal;
        }

        private DiscountCalculator GetDiscountedOneOffProduct(Transport.SubscriptionTypesDiscount subscriptionTypesDiscount, string productId, ref decimal defaultPrice, ProductSubscriptionTypesDiscount individualDiscount)
        {
            DiscountCalculator discountCalculator = null;
            // && binds tighter than ||, so the test is "discount present with an Id" or
            // "individual discount supplied". A supplied individual discount wins over the lookup
            // by the discount's Id.
            if (subscriptionTypesDiscount != null && subscriptionTypesDiscount.Id != null || individualDiscount != null)
            {
                var productDiscounts = individualDiscount ?? GetSubscriptionTypesDiscountsForProduct(subscriptionTypesDiscount.Id.Value, productId);
                individualDiscount = productDiscounts;
                if (individualDiscount != null)
                {
                    var oneOffDiscount = subscriptionTypesDiscount.Copy();
                    oneOffDiscount.DiscountTypeOneOff = individualDiscount.DiscountTypeOneOff;
                    oneOffDiscount.DiscountTypeOneOffValue = individualDiscount.DiscountTypeOneOffValue;

                    discountCalculator = new DiscountCalculator(oneOffDiscount);
                    discountCalculator.SetCorrectDiscountByCategory(DiscountCategory.OneOff);
                    defaultPrice = discountCalculator.GetDiscountedPrice(defaultPrice);
                }
            }
            // Returns null and leaves defaultPrice unchanged when no product discount is found.
            // Otherwise it returns the calculator already set to the OneOff category.
            return discountCalculator;
        }
   

        public void UpdateNewMembershipEmailSent(int subref)
        {
            new MeldaRen.Core.Data.Subscriptions().UpdateNewMembershipEmailSent(subref);
        }
        /// <summary>
        /// GetGroupIds
        /// </summary>
        public List<string> GetGroupIds(string subTypeId)
        {
            var dp = new Data.Subscriptions();
            return dp.GetGroupIds(subTypeId);
        }
        /// <summary>
        /// Change member ship  
        /// </summary>
        public ChangeMembershipUpdateResponse ChangeMembership(ChangeMembershipUpdateRequest request)
        {
            var dp = new Data.Subscriptions();
            var updateResponse = dp.ChangeMembership(request);
            return updateResponse;
        }
      
        /// <summary>
        /// Groups price-change rows by subscription type. A new entry is added only when a row's
        /// change date differs from the last entry added for that type, so consecutive rows sharing
        /// a date collapse into one entry, and the result depends on row order. Each entry's price
        /// is the type's total from GetPrice at that date.
        /// </summary>
        public Dictionary<string, List<FuturePriceChange>> GetFuturePriceChanges(string subscriptionTypeGroupId,string priceLevelId)
        {
            var dataRows = SubscriptionData.GetFuturePriceChanges(subscriptionTypeGroupId, priceLevelId);
            var bus = new Dictionary<string, List<FuturePriceChange>>();
            for (int i = 0; i < dataRows.Count; i++)
            {
                var dr = dataRows[i];
                if (bus.ContainsKey(dr.SubTypeId))
                {
                    if (bus[dr.SubTypeId].Last().FuturePriceChangeDate != dr.PriceChangeDate)
                    {
                        bus[dr.SubTypeId].Add(new FuturePriceChange()
                        {
                            FuturePrice = GetPrice(dataRows, dr.SubTypeId, dr.PriceChangeDate),
                            FuturePriceChangeDate = dr.PriceChangeDate
                        });
                    }
                }
                else
                {
                    var futurePriceChanges = new List<FuturePriceChange>()
                    {
                        new FuturePriceChange()
                        {
                            FuturePrice = GetPrice(dataRows, dr.SubTypeId, dr.PriceChangeDate),
                            FuturePriceChangeDate = dr.PriceChangeDate
                        }
                    };
                    bus[dr.SubTypeId] = futurePriceChanges;
                }
            }
            return bus;
        }
        /// <summary>
        /// For every row of the type, this takes PriceChange when the row's change date is on or
        /// before priceDate, and Price otherwise, including when either date is null. For example,
        /// row A has price 10, changing to 12 on 1 January, and row B has price 5, changing to 6 on
        /// 1 March; priceDate 1 February gives 12 + 5 = 17.
        /// </summary>
        private decimal GetPrice(List<Data.Subscriptions.PriceChangeRow> dataRows, string subTypeId, DateTime? priceDate)
        {
            return dataRows
                .Where(dr => dr.SubTypeId == subTypeId)
                .Sum(dr => (priceDate != null && dr.PriceChangeDate != null && priceDate >= dr.PriceChangeDate) ? dr.PriceChange : dr.Price);  
        }


        public bool AddSubscriptionIsPermitted(SubscriptionParameters subscription,DateTime? earliestEndDate, 
            DateTime? renewalStopDate, bool? primaryPays, out string errorMessage)
        {
            var sp = new Data.Subscriptions();
            return sp.AddSubscriptionIsPermitted(subscription, earliestEndDate, renewalStopDate, primaryPays, 
                out errorMessage);
        }

        public DateTime? LatestRenewal
        {
            get
            {
                return _latestRenewal;
            }
            set
            {
                _latestRenewal = value;
            }
        }

        public DateTime? EarliestRenewal
        {
            get
            {
                return _earliestRenewal;
            }
            set
            {
                _earliestRenewal = value;
            }
        }

        /// <summary>
        /// Adds a new ChangeMembership job for the BPM Agent
        /// </summary>
        public int AddChangeMembershipBPMJob(DateTime scheduleDate, string spParameter, int? bpmJobConfigId = null)
        {
            var sp = new MeldaRen.Core.Data.Subscriptions();
            return sp.AddChangeMembershipBPMJob(scheduleDate, spParameter, bpmJobConfigId);
        }

        /// <summary>
        /// Adds a new ChangeMembership job BPM Step
        /// </summary>
        public bool AddChangeMembershipBPMJobStep(string spParameter, int bpmJobConfigId)
        {
            var sp = new MeldaRen.Core.Data.Subscriptions();
            return sp.AddChangeMembershipBPMJobStep(spParameter, bpmJobConfigId);
        }
    }

    [Serializable]
    public class Collection
    {
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// Now returns whatever DateProvider yields. The default is today's local date at midnight, and
    /// since DateProvider is a public static field, replacing it changes Now for every caller in
    /// the process.
    /// </summary>
    public static class SystemTime
    {
        public static DateTime Now { get { return DateProvider(); } }

        public static Func<DateTime> DateProvider = () => DateTime.Now.Date;
    }
}
