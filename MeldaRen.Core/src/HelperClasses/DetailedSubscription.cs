/*
 * Builds the pricing for a subscription as a SubscriptionPricing whose Price is a schedule: a
 * dictionary keyed by "now" or by a collection date in DateFormat, each key holding the
 * PriceElements charged then. Cash subscriptions put everything under "now". Direct debit
 * subscriptions place one-offs, pro-rata parts and the first regular charge, then add one dated
 * entry per further collection while discounted payments remain or a price change period lasts. A
 * single remaining-discount counter is passed by ref through each element call in collection
 * order, so reordering those calls changes which collections get the discount. Price changes come
 * from DetailedSubscriptionPriceChanges, built on the lazily created SubBO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using SubscriptionTypesDiscount = MeldaRen.Core.Transport.SubscriptionTypesDiscount;

namespace MeldaRen.Core.HelperClasses
{
    public class DetailedSubscription : IDetailedSubscription
    {
        /// <summary>
        /// Month and day are not zero-padded, so month 3 and day 5 end in "-3-5"; every dated key
        /// in the schedule uses this format.
        /// </summary>
        public const string DateFormat = "yyyy-M-d";
        /// <summary>
        /// After the first two lines start always equals sub.SelectedDate, so the start argument
        /// only decides IsAdjustedStartDate. The list price is taken from the computed schedule and
        /// falls back to sub.FinalPrice when the schedule has no "regular" element.
        /// </summary>
        public SubscriptionPricing GetSubscriptionPricingInformation(SubscriptionDetailsResult sub, DateTime start, string defaultPriceLevel,
                                                                     int defaultStartDays, string priceLevelId, string siteId, string defaultConcessionMessage = null, ChargeSubscriptionExtrasOn chargeProRataOn = ChargeSubscriptionExtrasOn.FirstDD)
        {

            var wasStartDateAdjusted = sub.SelectedDate != start;
            start = wasStartDateAdjusted ? sub.SelectedDate : start;
            var priceInfo = GetPriceInformation(sub, defaultPriceLevel, start, chargeProRataOn);

            DateTime? earliestEndDate = null;
            // An earliest end date is computed only when the subscription has a positive unit
            // count and a non-zero unit type; otherwise it stays null.
            if (sub.Units > 0 && sub.UnitType != 0)
            {
                earliestEndDate = sub.GetEarliestEndDate(start, SubBO);
            }

            var discountDescription = sub.Discount != null ? sub.Discount.DiscountText : null;

            string concessionMessage = null;
            var isConcession = false;
            // Any ConcessionType of -1 or lower means no concession; otherwise the subscription's
            // own message is used unless it is null or empty.
            if (sub.ConcessionType > -1)
            {
                isConcession = true;
                concessionMessage = string.IsNullOrEmpty(sub.ConcessionMessage) ? defaultConcessionMessage : sub.ConcessionMessage;
            }
            var listPrice = GetListPrice(priceInfo, sub.FinalPrice);
            string promotionCodeApplied = null;
            // An empty promotion code is treated as none and left null.
            if(sub.Discount != null && sub.Discount.PromotionCodeApplied != "")
            {
                promotionCodeApplied = sub.Discount.PromotionCodeApplied;
            }
            return new SubscriptionPricing
                {
                    Id = sub.SubId,
                    Description = sub.SubDescription,
                    WebComments = sub.WebComments,
                    Duration = sub.duration,
                    durationType = (durationType)sub.durationType,
                    StartDate = start,
                    IsAdjustedStartDate = wasStartDateAdjusted,
                    MaxAge = sub.MaximumAge,
                    MinAge = sub.MinimumAge,
                    ListPrice = listPrice,
                    Price = priceInfo,
                    EarliestEndDate = earliestEndDate,
                    PriceLevel = string.IsNullOrEmpty(sub.SubscriptionPriceLevel) ? defaultPriceLevel : sub.SubscriptionPriceLevel,
                    EndDate = sub.SelectedEndDate,
                    CollectionType = (collectionType)(sub.IsDDSub() ? 1 : 0),
                    DiscountDescription = discountDescription,
                    NoOfStartDays = sub.LookAheadPeriodNotSet ? defaultStartDays : sub.LookAheadPeriod,
                    IsConcession = isConcession,
                    ConcessionMessage = concessionMessage,
                    PromotionCodeApplied = promotionCodeApplied
                };
        }

        //list price is the price before any discounts are applied
        internal decimal GetListPrice(Dictionary<string, IEnumerable<PriceElement>> priceElements, decimal finalSubPrice)
        {
            // Scans entries in enumeration order and uses the last one holding a "regular"
            // element. A found entry can never equal the default pair because dictionary keys
            // cannot be null, so the comparison only detects "nothing found".
            var returnValue = finalSubPrice;
            var kvp = priceElements.LastOrDefault(p => p.Value.Any(v => v.Description == "regular"));
            if (!kvp.Equals(default(KeyValuePair<string, IEnumerable<PriceElement>>)))
            {
                returnValue = kvp.Value.First(v => v.Description == "regular").Amount;
            }
            return returnValue;
        }

        private Dictionary<string, IEnumerable<PriceElement>> GetPriceInformation(SubscriptionDetailsResult sub, string defaultPriceLevel, DateTime startDate, ChargeSubscriptionExtrasOn chargeProRataOn)
        {
            // With no products the schedule is empty, which makes GetListPrice fall back to the
            // subscription's final price.
            if (sub.SubscriptionProducts == null)
            {
                return new Dictionary<string, IEnumerable<PriceElement>>(0);
            }

            return sub.IsDDSub()
                       ? GetDdSubPrices(sub, defaultPriceLevel, startDate, chargeProRataOn)
                       : GetCashSubPrices(sub, defaultPriceLevel, startDate);
        }
        

        private ISubscriptions _subBO;
        /// <summary>
        /// The first read creates a Subscription and keeps it; the setter replaces it, and both the
        /// earliest-end-date lookup and every price-change helper use whatever is set.
        /// </summary>
        public ISubscriptions SubBO { get { return _subBO ?? (_subBO = new Subscription()); } set { _subBO = value; } }


        private Dictionary<string, IEnumerable<PriceElement>> GetDdSubPrices(SubscriptionDetailsResult sub, string defaultPriceLevel, DateTime startDate, ChargeSubscriptionExtrasOn chargeProRataOn)
        {
            var priceElements = new Dictionary<string, IEnumerable<PriceElement>>();

            // This guard also covers GetNextInstallmentDate, which reads NextDebitDate.Value
            // unconditionally.
            if (sub.NextDebitDate == null)
            {
                return priceElements;
            }

            var payNow = new List<PriceElement>();

            var oneOffs = sub.SubscriptionProducts.Where(p => p.IsOneOff);
            if (oneOffs.Any())
            {
                // One-off charges are gathered here and end up under "now", or stay out of the
                // schedule entirely when there are none and extras are charged on the first DD.
                payNow.AddRange(oneOffs.Select(p => GetPriceElementForOneOffProduct(p, sub.Discount)));
            }
            var nonOneOffs = sub.SubscriptionProducts.Where(p => !p.IsOneOff);

            var collectionDate = sub.NextDebitDate.Value;

            // Collection 1 is the NextDebitDate itself; the counter is advanced before each later
            // date is computed.
            var paymentIntervalCounter = 1;

            var dsPriceChange = new DetailedSubscriptionPriceChanges(SubBO, sub, defaultPriceLevel);

            var lastpriceChange = dsPriceChange.GetLastChange();

            // A price change already in effect on the start date marks every element built below
            // as a price change.
            var isPriceChange = lastpriceChange != null && lastpriceChange <= startDate.Date;

            // Zero unless the discount is explicitly active. It is passed by ref to each element
            // calculation, so the calculator's changes carry into the later collections, and the
            // loop below runs while it stays positive.
            var discountRemainingPayments = sub.Discount == null || sub.Discount.IsActive != true ? 0 : sub.Discount.DiscountUntilUnit;

            // Stays at MinValue without a discount; it is then only reached through the after-loop
            // check when no discount was applied.
            var discountUntilDate = DateTime.MinValue;

            // Calculate the discount until date, to work out if the final price should be different because of a price change.
            if (sub.Discount != null)
            {
                var dc = new DiscountCalculator(sub.Discount);
                discountUntilDate = dc.GetDiscountUntilDate(collectionDate, sub.Discount.DiscountUntilUnit, sub.durationType, 
                    sub.duration, sub.subStartDay, sub.SubStartMonth, sub.cutOffDay, sub.CutOffMonth);
            }

            var firstInstallment = nonOneOffs.Where(p => p.IsProRataProduct());
            
            // Pro Rata Current

            var proRataProducts = GetProRataCurrentProducts(firstInstallment);

            // The pro-rata current element goes first so it uses up discounted payments before the
            // next-period and regular elements.
            var priceElement = GetPriceElementForNonOneOffProducts(proRataProducts, sub.Discount, NonOneOffs.ProRataCurrent, isPriceChange, ref discountRemainingPayments, true);

            // Pro Rata Next
            var nextProductsCost = GetProRataNextProducts(firstInstallment);

            // The next-period portion is repriced only when it has a positive price and a change
            // applies at the start date.
            if (nextProductsCost.Any(p => p.AdjustedPrice > 0) && dsPriceChange.HasPriceChanged(startDate))
            {
                nextProductsCost = dsPriceChange.GetChangedPrice(nextProductsCost, collectionDate);
                isPriceChange = true;
            }


            var priceElementNext = GetPriceElementForNonOneOffProducts(nextProductsCost, sub.Discount, NonOneOffs.ProRataNext, isPriceChange, ref discountRemainingPayments, true);


            // Regular
            var regularProducts = nonOneOffs.Where(p => !p.IsProRataProduct());

            // Regular products take any price in effect by the first collection date; later
            // reprices build on this changed set.
            if (dsPriceChange.HasPriceChanged(collectionDate))
            {
                regularProducts = dsPriceChange.GetChangedPrice(regularProducts, collectionDate);
                isPriceChange = true;
            }

            var priceElementRegular = GetPriceElementForNonOneOffProducts(regularProducts, sub.Discount, NonOneOffs.RegularDD, isPriceChange, ref discountRemainingPayments, true);

            AddPaymentsToPriceElements(chargeProRataOn, priceElements, payNow, collectionDate, priceElement, priceElementNext, priceElementRegular);

            var dsCalc = new DetailedSubscriptionDiscountCalculator();

            // Charge

            paymentIntervalCounter++;
            // Counter 2 gives the second collection date; if the loop never runs the counter is
            // still 2 afterwards.
            collectionDate = GetNextInstallmentDate(sub, paymentIntervalCounter);

            // set to true if any of the collections have the full discount, this is used to determine if the price after the discount will be different if there is a price change scheduled after
            var isDiscountApplied = false;


            // Each pass writes one dated entry with the indexer, so a repeated date would
            // overwrite rather than duplicate.
            while (discountRemainingPayments > 0 || dsPriceChange.IsWithinPriceChangePeriod(collectionDate, lastpriceChange))
            {
                // A collection is discounted while discounted payments remain, or for any
                // collection where the perpetual discount applies.
                var discountToGive = discountRemainingPayments > 0 || dsCalc.PerpetualDiscountApplies(sub) ? sub.Discount : null;

                // With a fixed discount the prices are not changed inside the loop, keeping each
                // collection at the price set before it.
                if (!DetailedSubscriptionDiscountCalculator.IsDiscountFixed(sub.Discount) && dsPriceChange.HasPriceChanged(collectionDate))
                {
                    regularProducts = dsPriceChange.GetChangedPrice(regularProducts, collectionDate);
                    isPriceChange = true;
                }

                priceElements[collectionDate.ToString(DateFormat)] = new[] { GetPriceElementForNonOneOffProducts(regularProducts, discountToGive, NonOneOffs.RegularDD, isPriceChange, ref discountRemainingPayments, true) };
                paymentIntervalCounter++;
                collectionDate = GetNextInstallmentDate(sub, paymentIntervalCounter);

                isDiscountApplied = isDiscountApplied || discountToGive != null;
            }


            // If the priceChangeDate fell within the duration on the subscription, offer it. Otherwise, if discount is still in place with a price change before the discount expires OR if we havent offered any charges - offer the full price.
            var addCharge = (isDiscountApplied && !sub.Discount.IsPerpetual && WasLastPriceChangeAfterDiscount(lastpriceChange, discountUntilDate)) || paymentIntervalCounter == 2;

            if (addCharge)
            {
                if (dsPriceChange.HasPriceChanged(collectionDate))
                {
                    regularProducts = dsPriceChange.GetChangedPrice(regularProducts, collectionDate);
                    isPriceChange = true;
                }
                // This closing charge keeps only a perpetual discount; any other discount has
                // ended by then.
                var discount = (sub.Discount != null && sub.Discount.IsPerpetual) ? sub.Discount : null;
                priceElements[collectionDate.ToString(DateFormat)] = new[] { GetPriceElementForNonOneOffProducts(regularProducts, discount, NonOneOffs.RegularDD, isPriceChange, ref discountRemainingPayments, true) };
            }


            return priceElements;
        }

        private bool WasLastPriceChangeAfterDiscount(DateTime? lastPriceChange, DateTime discountUntil)
        {
            // For example, a change one month before the discount ends returns true, as does no
            // scheduled change; a change on or after the end returns false.
            return !lastPriceChange.HasValue || lastPriceChange < discountUntil;
        }

        private static void AddPaymentsToPriceElements(ChargeSubscriptionExtrasOn chargeProRataOn, Dictionary<string, IEnumerable<PriceElement>> priceElements, List<PriceElement> payNow, DateTime collectionDate, PriceElement proRataCurrentPrice, PriceElement proRataNextPrice, PriceElement regularPrices)
        {
            // Charging on the first DD puts pro-rata parts together with the regular price at the
            // first collection date, and "now" only appears when there are one-offs.
            if (chargeProRataOn == ChargeSubscriptionExtrasOn.FirstDD)
            {
                if (payNow.Count > 0)
                {
                    priceElements["now"] = payNow;
                }
                // The next-period element is shown only when it costs something or carries a
                // discount, so a zero undiscounted element is left out.
                priceElements[collectionDate.ToString(DateFormat)] = (proRataNextPrice.Amount > 0 || proRataNextPrice.Discount != null)
                                                                         ? new[] { proRataCurrentPrice, proRataNextPrice, regularPrices }
                                                                         : new[] { proRataCurrentPrice, regularPrices };
                return;
            }

            // Otherwise the pro-rata parts join the one-offs under "now", which is then always
            // present even if empty, and the first collection holds only the regular price.
            payNow.Add(proRataCurrentPrice);
            if (proRataNextPrice.Amount > 0 || proRataNextPrice.Discount != null)
            {
                payNow.Add(proRataNextPrice);
            }
            priceElements["now"] = payNow;
            priceElements[collectionDate.ToString(DateFormat)] = new[] { regularPrices };
        }


        private Dictionary<string, IEnumerable<PriceElement>> GetCashSubPrices(SubscriptionDetailsResult sub, string defaultPriceLevel, DateTime startDate)
        {
            var priceElements = new Dictionary<string, IEnumerable<PriceElement>>();

            var dsPriceChange = new DetailedSubscriptionPriceChanges(SubBO, sub, defaultPriceLevel);

            var isPriceChange = false;

            // Deferred LINQ: the one-off elements are built each time the "now" sequence is
            // enumerated.
            var oneOffs = sub.SubscriptionProducts.Where(p => p.IsOneOff).Select(p => GetPriceElementForOneOffProduct(p, sub.Discount));

            // Non-one-off products without a description are excluded from the cash price.
            var nonOneOffs = sub.SubscriptionProducts.Where(p => !p.IsOneOff && p.Description != null);

            // Regular
            if (dsPriceChange.HasPriceChanged(startDate))
            {
                nonOneOffs = dsPriceChange.GetChangedPrice(nonOneOffs, startDate);
                isPriceChange = true;
            }

            SubscriptionTypesDiscount discount = null;

            // The discount is applied only when it has a positive intro value.
            var applyDiscount = sub.Discount != null && sub.Discount.DiscountTypeIntroValue > 0M && !sub.IsDDSub();

            if(applyDiscount)
                discount = sub.Discount;

            // A local counter feeds the by-ref parameter; its updated value is not used
            // afterwards.
            var newCounter = 1;
            var regularPrice = GetPriceElementForNonOneOffProducts(nonOneOffs, discount, NonOneOffs.RegularImmediate, isPriceChange,  ref newCounter, false);



            // One-off elements come first, with the single regular element last.
            priceElements["now"] = oneOffs.Concat(new[] { regularPrice});

            return priceElements;
        }

        public PriceElement GetPriceElementForNonOneOffProducts(IEnumerable<SubscriptionProductDetail> products, SubscriptionTypesDiscount subDiscount, NonOneOffs isProRata, bool hasPriceChanged, ref int remainingRegularDiscounts, bool isDd)
        {
            decimal amount;
            PriceDiscount discount = null;

            // Without an active discount, or with no products, the amount is the sum of each price
            // rounded to two places, e.g. 9.996 and 5.004 give 10.00 + 5.00 = 15.00.
            if (subDiscount == null || !subDiscount.IsActive.HasValue || !subDiscount.IsActive.Value || !products.Any())
            {
                amount = products.Sum(p => Math.Round(p.AdjustedPrice, 2));
            }
            else
            {
                var dsCalc = new DetailedSubscriptionDiscountCalculator();
                var disc = dsCalc.CalculateNonOneOffDiscount(products, subDiscount, isProRata, ref remainingRegularDiscounts, isDd);
                discount = ToDiscount(disc);
                if (disc == null)
                {
                    amount = products.Sum(p => Math.Round(p.AdjustedPrice, 2));
                }
                else
                {
                    // A NewValue from the calculator wins; otherwise the rounded sum minus the
                    // discount value is rounded again, e.g. 20.00 - 2.50 = 17.50.
                    amount = disc.NewValue ?? Math.Round(products.Sum(p => Math.Round(p.AdjustedPrice, 2)) - discount.DiscountValue, 2);
                }
            }

            string description = null;

            // Both regular kinds share the "regular" description, which is what GetListPrice
            // searches for.
            switch (isProRata)
            {
                case NonOneOffs.RegularDD:
                    description = "regular";
                    break;
                case NonOneOffs.RegularImmediate:
                    description = "regular";
                    break;
                case NonOneOffs.ProRataCurrent:
                    description = "pro-rata current";
                    break;
                case NonOneOffs.ProRataNext:
                    description = "pro-rata next";
                    break;
            }

            var element = new PriceElement
            {
                Description = description,
                Amount = amount, 
                Discount = discount,
                IsPriceChange = hasPriceChanged,
            };

            element.IsProRata = isProRata == NonOneOffs.ProRataCurrent || isProRata == NonOneOffs.ProRataNext;

            return element;
        }

        public PriceElement GetPriceElementForOneOffProduct(SubscriptionProductDetail product, SubscriptionTypesDiscount subDiscount)
        {
            decimal amount;
            PriceDiscount discount = null;
            // A product-level DiscountToApply other than zero sends the product through the
            // calculator even when the subscription discount is inactive or absent.
            if ((subDiscount == null || !subDiscount.IsActive.HasValue || !subDiscount.IsActive.Value) && product.DiscountToApply == 0)
            {
                amount = product.AdjustedPrice;
            }
            else
            {
                var dsCalc = new DetailedSubscriptionDiscountCalculator();
                var disc = dsCalc.CalculateOneOffDiscount(product, subDiscount);
                discount = ToDiscount(disc);
                // A fixed-type discount is attached to the element but leaves its amount at the
                // adjusted price.
                if (disc == null || (disc.Type == discountType.Fix))
                {
                    amount = product.AdjustedPrice;

                }
                else
                {
                    // Unlike non-one-off elements, this amount is not rounded.
                    amount = disc.NewValue ?? product.AdjustedPrice - discount.DiscountValue;
                }
            }

            var element = new PriceElement
            {
                Description = product.Description,
                Amount = amount,
                Discount = discount,
                ProductId = product.ProductId,
                IsOneOff = product.IsOneOff
            };

            return element;
        }

        public IEnumerable<SubscriptionProductDetail> GetProRataNextProducts(IEnumerable<SubscriptionProductDetail> nonOneOffs)
        {
            // When the adjusted total exceeds the original total, the excess is treated as the
            // current pro-rata part and each product is copied at its original price for the next
            // period. For adjusted 15 and original 10 this returns copies priced 10; with adjusted
            // 10 or less it returns nothing.
            var adjustedPrice = nonOneOffs.Sum(p => p.AdjustedPrice);
            
            var originalPrice = nonOneOffs.Sum(p => p.OriginalProductPrice);

            if (adjustedPrice <= originalPrice)
            {
                return new SubscriptionProductDetail[0];
            }
            return nonOneOffs.Select(p => p.CopyWithNewPrice(p.OriginalProductPrice));
        }

        public IEnumerable<SubscriptionProductDetail> GetProRataCurrentProducts(IEnumerable<SubscriptionProductDetail> nonOneOffs)
        {
            var adjustedPrice = nonOneOffs.Sum(p => p.AdjustedPrice);
            
            var originalPrice = nonOneOffs.Sum(p => p.OriginalProductPrice);

            // Totals within the original price return the products unchanged; otherwise each copy
            // keeps only its excess over the original price, so adjusted 15 and original 10 give
            // 5.
            if (adjustedPrice <= originalPrice)
            {
                return nonOneOffs;
            }

            return nonOneOffs.Select(p => p.CopyWithNewPrice(p.AdjustedPrice - p.OriginalProductPrice));
        }

        private DateTime GetNextInstallmentDate(SubscriptionDetailsResult sub, int collectionNumber)
        {

            // Collection n falls (n - 1) periods after NextDebitDate; weekly with duration 2 puts
            // collection 3 at 28 days later, and any type other than daily or weekly steps by
            // months.
            switch ((Constants.Subscriptions.DurationType)(sub.durationType))
            {
                case Constants.Subscriptions.DurationType.Daily:
                    return sub.NextDebitDate.Value.AddDays((collectionNumber - 1) * sub.duration);

                case Constants.Subscriptions.DurationType.Weekly:
                    return sub.NextDebitDate.Value.AddDays((collectionNumber - 1) * sub.duration * 7);

                default:
                    return sub.NextDebitDate.Value.AddMonths((collectionNumber - 1) * sub.duration);
            }

        }

        private PriceDiscount ToDiscount(Discount discount)
        {
            if (discount == null)
            {
                return null;
            }

            // Only PriceBeforeDiscount is rounded here; DiscountValue is copied as the calculator
            // produced it.
            return new PriceDiscount
            {
                DiscountValue = discount.DiscountValue,
                PriceBeforeDiscount = Math.Round(discount.PriceBeforeDiscount, 2),
                DiscountType = (int)discount.Type
            };
        }
    }

    /// <summary>
    /// Result of a discount calculation; when NewValue is set it replaces subtracting DiscountValue
    /// from the price.
    /// </summary>
    public class Discount
    {
        public decimal PriceBeforeDiscount;
        public decimal DiscountValue;
        public decimal? NewValue;
        public discountType Type;
    }
}
