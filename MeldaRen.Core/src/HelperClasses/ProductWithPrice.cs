using MeldaRen.Core.Constants;
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// A product with its price windows, gender and subscription restrictions, the member's valid
    /// subscriptions and any price level overrides.
    /// </summary>
    public class ProductWithPrice
    {
        public string Id { get; set; }
        public string Description { get; set; }

        public ProductType Type { get; set; }

        public RestrictGender RestrictGender { get; set; }

        public List<string> SubscriptionRestrictionList { get; set; }

        public List<PriceWithTime> Prices { get; set; }

        public List<ValidSubscriptionForMember> ValidSubscriptionsForMembers { get; set; }

        public List<PriceLevelOverride> ListOfPriceLevelOverides { get; set; }

        public string GroupId { get; set; }

        //this has be hidden because in ValidSubscriptionForMember, if audience price needed to be calculated then it should be called to isSpecialPriceProduct if product has override else ProductService.IsAudienceProduct if he is passed none, in assert default  subscription , so we should disable the priceType here, its never used.
        public PriceType PriceType { get { return PriceType.NotSet; } set { return; } }

        public bool PurchaseAllowed { get; set; }

        public override string ToString()
        {
            // For Id "12" and Description "Swim" this yields #12'Swim'.
            return string.Format("#{0}'{1}'", Id, Description);
        }

        public List<TimeBand> TimeBands { get; set; }

        public Int32 BookingId { get; set; }
    }

    public class SubscriptionValidity
    {
        public string SubTypeId { get; set; }
        public int SubscriptionReference { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
    }


    /// <summary>
    /// Ties a subscription type and a product to the price level that applies to them.
    /// </summary>
    public class PriceLevelOverride
    {
        public string PriceLevelId { get; set; }

        public string SubTypeId { get; set; }

        public string ProductId { get; set; }
    }
}
