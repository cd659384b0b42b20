/*
 * Links a product and subscription type to an overriding price level and an infringement price
 * level, with descriptions for display.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class ProductSubsTypePriceLevelOverride
    {
        public string PriceLevelId { get; set; }

        public string ProductId { get; set; }

        public string SubsTypeId { get; set; }

        public string InfringementPriceLevelId { get; set; }

        public string PriceLevelDescription { get; set; }

        public string SubTypeDescription { get; set; }
    }
}
