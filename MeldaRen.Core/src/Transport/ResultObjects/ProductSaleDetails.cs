using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Contains the details about the product sold to a member
    /// </summary>
    [Serializable]
    public class ProductSaleDetails
    {
        #region Public Members
        /// <summary>
        /// Gets or sets the member ID of the member to whom the product is sold
        /// </summary>
        public int MemberID { get; set; }
        /// <summary>
        /// Userfield value associated with the sale. 
        /// Defaulted value if userfield is not defined for the sale group.
        /// </summary>
        public string UserfieldValue { get; set; }
        /// <summary>
        /// Gets or sets the date when the sale is raised.
        /// </summary>
        public DateTime SaleRaisedDate { get; set; }
        /// <summary>
        /// Gets or sets the site at which the sale is raised.
        /// </summary>
        public string RaisedSiteId { get; set; }
        /// <summary>
        /// Gets or sets the product description of the product purchased
        /// </summary>
        public string ProductDescription { get; set; }

        /// <summary>
        /// Gets or sets the product Id of the product purchased
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// Gets or sets the product group description of the product purchased. This is relevant only for website.
        /// </summary>
        public string ProductGroupDescription { get; set; }

        /// <summary>
        /// Gets or sets the product group Id of the product purchased. This is relevant only for website.
        /// </summary>
        public string ProductGroupId { get; set; }

        #endregion
    }
}
