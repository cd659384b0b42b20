/*
 * Works out the discount on a subscription's products for one payment slot.
 * CalculateNonOneOffDiscount first picks a discount type and value from SubscriptionTypesDiscount,
 * using the regular or introductory terms depending on the slot. It uses up one of the caller's
 * remaining regular discounts through the ref counter. It then applies that type: a percentage per
 * product, an amount capped at the total, a fixed target price, or nothing for a fixed member
 * price. CalculateOneOffDiscount does the same for a single one-off product, using the product's
 * own indicator and value. Results that do not qualify come back as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.HelperClasses
{
    public class DetailedSubscriptionDiscountCalculator
    {
        /// <summary>
        /// These constants are matched alongside the literals "amount" and "percentage", and
        /// IsDiscountFixed counts them as fixed discount types.
        /// </summary>
        public const string FixMemberAmountOff = "fixmemberamountoff";
        public const string FixMemberPercentOff = "fixmemberpercentoff";

        /// <summary>
        /// Callers that walk collections in order and pass the same counter each time use up the
        /// limited regular discounts one slot at a time.
        /// </summary>
        public Discount CalculateNonOneOffDiscount(IEnumerable<SubscriptionProductDetail> products, SubscriptionTypesDiscount subDiscount, NonOneOffs paymentType, ref int remainingRegularDiscounts, bool isDd)
        {
            var discount = 0m;
            var type = discountType.None;
            string discountTypeForPaymentType = null;
            decimal discountValueForPaymentType = 0;
            decimal valueToCalculateDiscountFrom = 0;
            // Each price is rounded to two places before summing, while the calculations below use
            // the unrounded totals.
            var originalValue = products.Sum(p => System.Math.Round(p.AdjustedPrice, 2));
            decimal? newValue = null;

            switch (paymentType)
            {
                case NonOneOffs.RegularDD:
                    // A perpetual discount applies even when the counter is already zero, and it
                    // still decrements the counter, which can then go negative.
                    if ((remainingRegularDiscounts > 0 || subDiscount.IsPerpetual) && isDd)
                    {
                        discountTypeForPaymentType = subDiscount.DiscountTypeRegular;
                        discountValueForPaymentType = subDiscount.DiscountTypeRegularValue;
                        valueToCalculateDiscountFrom = products.Sum(p => p.AdjustedPrice);
                        remainingRegularDiscounts--;
                    }
                    break;
                case NonOneOffs.RegularImmediate:
                    // Immediate payments use the introductory terms, but only while the counter is
                    // positive; a perpetual flag does not help here.
                    if (remainingRegularDiscounts > 0 && !isDd)
                    {
                        discountTypeForPaymentType = subDiscount.DiscountTypeIntroductory;
                        discountValueForPaymentType = subDiscount.DiscountTypeIntroValue;
                        valueToCalculateDiscountFrom = products.Sum(p => p.AdjustedPrice);
                        remainingRegularDiscounts--;
                    }
                    break;
                case NonOneOffs.ProRataNext:
                    // An adjusted total above the original total makes this slot invalid, and the
                    // method throws ArgumentException.
                    if (products.Sum(p => p.AdjustedPrice) > products.Sum(p => p.OriginalProductPrice))
                    {
                        throw new ArgumentException("Remove pro-rata current term");
                    }
                    if (remainingRegularDiscounts > 0 || subDiscount.IsPerpetual)
                    {
                        discountTypeForPaymentType = subDiscount.DiscountTypeRegular;
                        discountValueForPaymentType = subDiscount.DiscountTypeRegularValue;
                        valueToCalculateDiscountFrom = products.Sum(p => p.AdjustedPrice);
                        remainingRegularDiscounts--;
                    }
                    break;
                // The current pro-rata term always gets the introductory terms and leaves the
                // counter unchanged.
                case NonOneOffs.ProRataCurrent:
                    if (products.Sum(p => p.AdjustedPrice) > products.Sum(p => p.OriginalProductPrice))
                    {
                        throw new ArgumentException("Remove pro-rata next term");
                    }
                    discountTypeForPaymentType = subDiscount.DiscountTypeIntroductory;
                    discountValueForPaymentType = subDiscount.DiscountTypeIntroValue;
                    valueToCalculateDiscountFrom = products.Sum(p => p.AdjustedPrice);

                    break;
            }

            // If no slot case picked a type, the type string is null, no case matches, the
            // discount stays zero with type None, and the method returns null.
            switch (discountTypeForPaymentType)
            {
                case "percentage":
                case FixMemberPercentOff:
                    // Each product's share is rounded on its own, so the total can differ from
                    // rounding 10% of the sum once.
                    for (var i = 0; i < products.Count(); i++)
                    {
                        var priceOfItem = products.ElementAt(i).AdjustedPrice;
                        discount += (priceOfItem * ((discountValueForPaymentType / 100m))).RoundToNearest(subDiscount.NearestToValue);
                    }
                    type = discountType.Percentage;
                    break;
                case "amount":
                case FixMemberAmountOff:
                    // The amount is capped at the total: a total of 8.00 with an amount of 10
                    // gives a discount of 8.00.
                    discount = valueToCalculateDiscountFrom < discountValueForPaymentType ? valueToCalculateDiscountFrom : discountValueForPaymentType;
                    type = discountType.Amount;
                    break;
                case "fixmemberprice":
                    // The type stays None, so this path always ends in a null result.
                    discount = 0m;
                    break;
                case "fix":
                    // For non-direct-debit payments with a positive DiscountUntilUnit, the
                    // discount is measured from the original prices: an original of 20.00 and a
                    // target of 15.00 give 5.00 before rounding, and NewValue becomes 15.00.
                    if (isDd == false && subDiscount.DiscountUntilUnit > 0)
                    {
                        originalValue= products.Sum(p => System.Math.Round(p.OriginalProductPrice, 2));
                        discount = (originalValue - discountValueForPaymentType).RoundToNearest(subDiscount.NearestToValue);
                        newValue = originalValue - discount;
                    }
                    else
                    {
                        // A target price above the total gives a negative discount, which the
                        // check below turns into null.
                        discount = (valueToCalculateDiscountFrom - discountValueForPaymentType).RoundToNearest(subDiscount.NearestToValue);
                    }
                    type = discountType.Fix;
                    break;
            }

            if (discount<0)
            {
               return null;
            }

            // A typed discount is returned even at zero, so a 0% percentage or a fixed target
            // equal to the total still produces a Discount object.
            if (discount > 0 || type!=discountType.None)
            { 
            return new Discount
            {
                PriceBeforeDiscount = originalValue,
                DiscountValue = discount,
                Type = type,
                NewValue = newValue
            };
            }
            return null;
        }

        public Discount CalculateOneOffDiscount(SubscriptionProductDetail product, SubscriptionTypesDiscount subDiscount)
        {
            // Only one-off products are accepted; anything else throws ArgumentException.
            if (!product.IsOneOff)
            {
                throw new ArgumentException(string.Format("product '{0}' is not one off", product.ProductId));
            }

            var discount = 0m;
            decimal? newValue = null;
            var type = discountType.None;

            if (type == discountType.None)
            {
                // A zero value forces fixed-price handling and changes the caller's product object
                // as well.
                if (product.DiscountToApply == 0)
                {
                    product.DiscountTypeInd = 3; //fixed price discount
                }
                switch (product.DiscountTypeInd)
                {
                    // P - P*(1 - d/100) equals P*d/100; for example, 40.00 at 25 gives 10.00
                    // before rounding to DiscountRoundTo.
                    case 1:
                        discount = (product.OriginalProductPrice - product.OriginalProductPrice * (1 - product.DiscountToApply / 100)).RoundToNearest(product.DiscountRoundTo);
                        type = discountType.Percentage;
                        break;
                    case 2:
                        // The amount is used as given and is not capped at the price.
                        discount = product.DiscountToApply;
                        type = discountType.Amount;
                        break;
                    case 3:
                        // Here DiscountToApply is the target price. When it equals the original
                        // price or is zero, the discount becomes the gap to AdjustedPrice instead.
                        discount = product.OriginalProductPrice - product.DiscountToApply;
                        if (product.DiscountToApply == product.OriginalProductPrice || product.DiscountToApply == 0)
                        {
                            discount = product.OriginalProductPrice - product.AdjustedPrice;
                            newValue = product.AdjustedPrice;
                        }
                        type = discountType.Fix;
                        break;
                }
            }

            // This catches an unknown indicator, which leaves the discount at zero, and also a
            // target price at or above the original price.
            if (discount <= 0)
            {
                return null;
            }
            return new Discount
            {
                PriceBeforeDiscount = product.OriginalProductPrice,
                DiscountValue = discount,
                NewValue = newValue,
                Type  = type
            };
        }

        public bool PerpetualDiscountApplies(SubscriptionDetailsResult sub)
        {
            // The discount must exist, have a regular type other than "none", and be flagged
            // perpetual.
            return sub.Discount != null && sub.Discount.DiscountTypeRegular != "none" && sub.Discount.IsPerpetual;
        }

        public static bool IsDiscountFixed(SubscriptionTypesDiscount discount)
        {
            string[] fixedStrings = { "fix", "fixmemberprice", FixMemberPercentOff, FixMemberAmountOff };
            // Only the regular type is checked, using exact, case-sensitive string equality.
            return discount != null && fixedStrings.Any(d=>d.Equals(discount.DiscountTypeRegular))  ;
        }
    }
}
