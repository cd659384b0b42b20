using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
    /// <summary>
    /// One product line in a sale. A null Price leaves the price to be decided elsewhere.
    /// </summary>
    [Serializable]
    public class PurchasedProduct
    {
        public string Id { get; set; }
        public Int32 Quantity { get; set; }
        public decimal? Price { get; set; }
    }

    /// <summary>
    /// Holds request parameters for sell product to member functionality
    /// </summary>
    [Serializable]
    public class SellProductToMemberRequest : BaseRequestObject
    {
        /// <summary>
        /// Gets / sets the purchased products
        /// </summary>
        public PurchasedProduct[] PurchasedProducts { get; set; }
        /// <summary>
        /// Gets / sets the member id
        /// </summary>
        public int? MemberId { get; set; }
        /// <summary>
        /// Gets / sets the due date for payment
        /// </summary>
        public DateTime? DueDate { get; set; }
        /// <summary>
        /// Gets / sets the price level to be used
        /// </summary>
        public string PriceLevel { get; set; }
        /// <summary>
        /// Gets / sets the site where sale is raised
        /// </summary>
        public string SalesRaisedSiteId { get; set; }
        /// <summary>
        /// Gets / sets the site where member pays
        /// </summary>
        public string SalesDueSiteId { get; set; }
        /// <summary>
        /// Gets / sets the user id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// Gets / sets the entrypoint id
        /// </summary>
        public string EntryPointId { get; set; }
        /// <summary>
        /// Gets / sets the external reference
        /// </summary>
        public string ExternalRef { get; set; }
        /// <summary>
        /// Gets / sets the system name
        /// </summary>
        public string SystemName { get; set; }
        /// <summary>
        /// Gets / sets the location indentifier
        /// </summary>
        public int?LocationInd { get; set; }

        /// <summary>
        /// Validates the parameters
        /// </summary>
        /// <param name="errorMessage">error message</param>
        /// <returns>true if validations are successful, false otherwise</returns>
        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            // Only the products and the site where the member pays are required. MemberId, DueDate
            // and the other fields may be null.
            if (null == PurchasedProducts || PurchasedProducts.Length == 0)
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.ValidationFieldRequired, "PurchasedProducts");
                return false;
            }

            // SalesDueSiteId is required, but SalesRaisedSiteId is not checked.
            if (String.IsNullOrEmpty(SalesDueSiteId))
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.ValidationFieldRequired, "SalesDueSiteId");
                return false;
            }

            errorMessage = null;
            return true;
        }
    }
}
