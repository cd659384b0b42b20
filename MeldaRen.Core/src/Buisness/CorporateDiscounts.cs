using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;


namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Builds the "Corporate" discount for a corporate member's subscription type from the discount
    /// rows stored against that member and subscription type.
    /// </summary>
    public class CorporateDiscounts
    {
        /// <summary>
        /// PurchaseDiscount description is equal to text "Corporate"
        /// </summary>
        private const string Description = "Corporate";

        /// <summary>
        /// Return corporate discount object
        /// </summary>
        /// <param name="corporateMemberId">Corporate Member Identifier</param>
        /// <param name="subTypeId">Subscription type identifier</param>
        /// <param name="products">Products</param>
        /// <param name="discountLength">Discount length</param>
        /// <returns>CorporateDiscount object</returns>
        public CorporateDiscount GetCorporateDiscount(int corporateMemberId, string subTypeId,
            IEnumerable<SubscriptionProductResult> products,
            DiscountLength discountLength = DiscountLength.Perpetual)
        {
            // Materialised with ToArray inside the using block so the rows are read before the
            // data provider is disposed; a lazy query would run against a disposed provider.
            IEnumerable<DiscountProduct> corporateDiscountProducts = null;
            using (var dataProvider = new Data.CorporateDiscounts())
            {
                corporateDiscountProducts = dataProvider.GetProducts(corporateMemberId, subTypeId).ToArray();
            }
            // No discount rows for this member and subscription type means no corporate discount
            // at all, so callers must handle a null result.
            if (corporateDiscountProducts == null || !corporateDiscountProducts.Any())
            {
                return null;
            }
            // The regular discount decides whether any discount applies; if the regular products
            // cannot share one percentage, the one-off discounts are dropped too.
            Transport.SubscriptionTypesDiscount regularDiscount = ToSubscriptionTypeDiscount(corporateDiscountProducts, products, discountLength);

            if (regularDiscount == null)
            {
                return null;
            }

            var oneOffDiscounts = ToIndividualOneOffDiscount(corporateDiscountProducts, products);

            return new CorporateDiscount
                {
                    RegularDiscount = regularDiscount,
                    OneOffDiscounts = oneOffDiscounts,
                };
        }

        /// <summary>
        /// Yields one discount per corporate row whose product is a one-off payment product;
        /// product ids are compared case-insensitively.
        /// </summary>
        public IEnumerable<ProductSubscriptionTypesDiscount> ToIndividualOneOffDiscount(IEnumerable<DiscountProduct> corporateDiscountProducts, IEnumerable<SubscriptionProductResult> products)
        {
            // Lazy query; it is re-run for each corporate row tested by Contains below, so the
            // products sequence must stay unchanged while this is enumerated.
            IEnumerable<string> oneOffs = products.Where(p => p.OneOffPaymentInd == 1).Select(p => p.ProductID.ToLowerInvariant());
            var oneOffCorporateDiscountProducts = corporateDiscountProducts.Where(d => oneOffs.Contains(d.ProductId.ToLowerInvariant()));
            foreach (var discount in oneOffCorporateDiscountProducts)
            {
                yield return new ProductSubscriptionTypesDiscount
                    {
                        Description = Description,
                        DiscountTypeOneOff = discount.DiscountType == DiscountType.Amount ? "amount" : "percentage",
                        DiscountTypeOneOffValue = discount.DiscountAmount,
                        ProductId = discount.ProductId
                    };
            }

        }

        /// <summary>
        /// Transfer the corporateDiscountProducts to SubscriptionTypeDiscount object by adding required
        /// values for an example DiscountTypeOneOff is set to "none". If the discount for the products
        /// are not same null is returned.
        /// </summary>
        /// <param name="corporateDiscountProducts">Corporate DiscountProducts</param>
        /// <param name="products">Products</param>
        /// <param name="discountLength">Discount length</param>
        /// <returns>SubscriptionTypeDiscount object</returns>
        public Transport.SubscriptionTypesDiscount ToSubscriptionTypeDiscount(IEnumerable<DiscountProduct> corporateDiscountProducts, IEnumerable<SubscriptionProductResult> products, DiscountLength discountLength)
        {

            // Regular products are those with OneOffPaymentInd 0; only their discounts can feed
            // the single intro and regular value.
            var regularPrice = products.Where(p => p.OneOffPaymentInd == 0);
            var nonOneOffIds = regularPrice.Select(p => p.ProductID.ToLowerInvariant());
            var nonOneOffDiscounts = corporateDiscountProducts.Where(d => nonOneOffIds.Contains(d.ProductId.ToLowerInvariant()));

            Transport.SubscriptionTypesDiscount systemTypeDiscount = new Transport.SubscriptionTypesDiscount
            {
                DiscountText = Description,
                IsPerpetual = discountLength == DiscountLength.Perpetual,
                DiscountUntilUnit = discountLength == DiscountLength.OneMonth ? 1
                    : discountLength == DiscountLength.TwelveMonth ? 11
                    : discountLength == DiscountLength.Yearly ? 12 : 0,
                IsActive = true,
                DiscountTypeOneOff = "none"
            };

            // With no discount rows for regular products, the result is still an active discount
            // with every type set to "none", not null.
            if (nonOneOffDiscounts.Any())
            {
                // Every regular product must have a corporate row; for example, 3 regular products
                // but only 2 matching rows gives null. A duplicate row for one product also
                // changes the count.
                if (nonOneOffDiscounts.Count() != regularPrice.Count())
                {
                    return null;
                }

                if (nonOneOffDiscounts.Any(d => d.DiscountAmount != nonOneOffDiscounts.First().DiscountAmount))
                {
                    // Because the Value in the database for the intro and regular value are set to the same
                    // we cannot differentiate between these two discounts if the discount amount differ for them.
                    return null;
                }
                if (nonOneOffDiscounts.Any(d => d.DiscountType != nonOneOffDiscounts.First().DiscountType))
                {
                    // Because the Type in the database for the intro and regular value are set to the same
                    // we cannot differentiate between these two discounts if discount type differ for them.
                    return null;
                }

                // Any amount discount returns null here, so every value that reaches the code
                // below is a percentage.
                if (nonOneOffDiscounts.Any(d => d.DiscountType == DiscountType.Amount))
                {
                    // Because discount value for SystemTypeDiscount attribute DiscountTypeRegularValue needs
                    // percentage value
                    return null;
                }

                // The intro and regular values come from the first row, which the checks above
                // show matches all the others.
                systemTypeDiscount.DiscountTypeIntroductory = nonOneOffDiscounts.First().DiscountType == DiscountType.Amount ? "amount" : "percentage";
                systemTypeDiscount.DiscountTypeIntroValue = nonOneOffDiscounts.First().DiscountAmount;
                // IntroductoryOnly keeps the intro discount but turns off the regular one;
                // OneMonth only differs from Perpetual through DiscountUntilUnit and IsPerpetual.
                if (discountLength == DiscountLength.IntroductoryOnly)
                {
                    systemTypeDiscount.DiscountTypeRegular = "none";
                }
                else
                {
                    systemTypeDiscount.DiscountTypeRegular = nonOneOffDiscounts.First().DiscountType == DiscountType.Amount ? "amount" : "percentage";
                    systemTypeDiscount.DiscountTypeRegularValue = nonOneOffDiscounts.First().DiscountAmount;
                }
                // Discounted prices are rounded to the nearest 0.01.
                systemTypeDiscount.NearestToValue = 0.01m;
            }
            else
            {
                systemTypeDiscount.DiscountTypeRegular = "none";
                systemTypeDiscount.DiscountTypeIntroductory = "none";
            }


            return systemTypeDiscount;
        }

        public enum DiscountType
        {
            Percentage,
            Amount
        }

        public class DiscountProduct
        {
            public decimal DiscountAmount;
            public DiscountType DiscountType;
            public string ProductId;
        }

        public enum DiscountLength
        {
            Perpetual,
            IntroductoryOnly,
            OneMonth,
            /// <summary>
            /// Twelve months for a start on or after the cut-off day: the first payment already
            /// covers the month after the start, so 11 periods follow the renewal date.
            /// </summary>
            TwelveMonth,
            /// <summary>
            /// Twelve months counted off the renewal date, for a start before the cut-off day.
            /// </summary>
            Yearly
        }
    }
}
