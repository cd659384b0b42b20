/*
 * Describes a discount on a subscription type: where and when it applies, regular, introductory
 * and one-off discount types with values, display texts, and the promotion code applied. Copy
 * builds a new instance from the current values, so a caller can change the copy without touching
 * the source.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class SubscriptionTypesDiscount
    {
        /// <summary>
        /// Id is nullable, so a discount that has not been stored yet can carry null.
        /// </summary>
        public int? Id { get; set; }
        public string SubTypeID { get; set; }

        public string SiteID { get; set; }
        public string AppID { get; set; }
        public string AppIDs { get; set; }

        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public bool? IsActive { get; set; }

        /// <summary>
        /// Each discount kind is a pair of a type string and a decimal value, and Copy carries both
        /// halves of every pair.
        /// </summary>
        public string DiscountTypeRegular { get; set; }
        public decimal DiscountTypeRegularValue { get; set; }

        public string DiscountTypeIntroductory { get; set; }
        public decimal DiscountTypeIntroValue { get; set; }

        public string DiscountTypeOneOff { get; set; }
        public decimal DiscountTypeOneOffValue { get; set; }

        public int DiscountUntilUnit { get; set; }

        public decimal NearestToValue { get; set; }

        public string Reason { get; set; }

        public string DiscountBanner { get; set; }

        public bool IsPerpetual { get; set; }

        public string DiscountText { get; set; }
        public string DiscountSecondLanguageText { get; set; }

        public bool? OverrideWebPromotion { get; set; }

        public DateTime? SubStartDate { get; set; }

        /// <summary>
        /// A copy starts with null, null and 0 for these three, so any promotion must be applied to
        /// the copy again.
        /// </summary>
        public bool? IncludePromotions { get; set; }
        public string PromotionCodeApplied { get; set; }
        public int PromotionId { get; set; }

        /// <summary>
        /// Creates a copy of this object.
        /// </summary>
        /// <returns>A shallow copy of this source object. The promotion properties are not copied.
        /// </returns>
        public SubscriptionTypesDiscount Copy()
        {
            // Every property is a string, a value type or a nullable value type, so copying values
            // leaves nothing shared that could be mutated. Example: a source with PromotionId 12
            // and a code applied yields a copy with PromotionId 0 and a null code, with every
            // other property equal.
            return new SubscriptionTypesDiscount
            {
                Id = this.Id,
                SubTypeID = this.SubTypeID,
                SiteID = this.SiteID,
                AppID = this.AppID,
                AppIDs = this.AppIDs,
                StartDate = this.StartDate,
                EndDate = this.EndDate,
                IsActive = this.IsActive,
                DiscountTypeIntroductory = this.DiscountTypeIntroductory,
                DiscountTypeIntroValue = this.DiscountTypeIntroValue,
                DiscountTypeOneOff = this.DiscountTypeOneOff,
                DiscountTypeOneOffValue = this.DiscountTypeOneOffValue,
                DiscountTypeRegular = this.DiscountTypeRegular,
                DiscountTypeRegularValue = this.DiscountTypeRegularValue,
                DiscountUntilUnit = this.DiscountUntilUnit,
                NearestToValue = this.NearestToValue,
                Reason = this.Reason,
                DiscountBanner = this.DiscountBanner,
                IsPerpetual = this.IsPerpetual,
                DiscountText = this.DiscountText,
                DiscountSecondLanguageText = this.DiscountSecondLanguageText,
                OverrideWebPromotion = this.OverrideWebPromotion,
                SubStartDate = this.SubStartDate

            };
        }
    }
}
