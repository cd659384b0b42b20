/*
 * Returns prices for a set of products beside an outcome; each entry gives the price, the price
 * level it was calculated at, its price type, and whether the price varies and purchase is
 * allowed.
 */
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class ProductPrice
    {
        public string ProductID { get; set; }
        public decimal Price { get; set; }
        public string CalculatedPriceLevel { get; set; }
        public PriceTypes PriceType { get; set; }
        public bool IsPriceVariable { get; set; }
        public bool IsPurchaseAllowed { get; set; }
    }

    public class RetrieveProductPricesResponse
    {
        public ProductPrice[] ProductPrices { get; set; }
        public SuccessFailureWithMessage SuccessFailureWithMessage { get; set; }
    }
}
