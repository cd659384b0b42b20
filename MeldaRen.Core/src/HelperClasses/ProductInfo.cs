/*
 * Serializable product line used in transport, carrying pricing, tax, time band, price level and
 * ledger codes, a reference, and two flags. Its one method ignores the instance's own values and
 * delegates to a new Product to fetch archivable products.
 */
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MeldaRen.Core.HelperClasses
{
    [DataContract]
    public class ProductInfo
    {

        /// <summary>
        /// Identifier for the specified product associated with the entry list.
        /// </summary>
        [DataMember]
        public string ProductId { get; set; }
        /// <summary>
        /// Price and TaxRate are stored separately and nothing here combines them, so any tax
        /// arithmetic is done by code that reads this object.
        /// </summary>
        [DataMember]
        public double Price { get; set; }
        [DataMember]
        public int Quantity { get; set; }
        [DataMember]
        public string ProductDescription { get; set; }
        [DataMember]
        public MeldaRen.Core.Constants.ProductType Type { get; set; }
        [DataMember]
        public string TaxCodeId { get; set; }
        [DataMember]
        public double TaxRate { get; set; }
        [DataMember]
        public string TimeBandId { get; set; }

        [DataMember]
        public string PricelevelId { get; set; }
        [DataMember]
        public string CostCenterId { get; set; }
        [DataMember]
        public string DepartmentId { get; set; }

        /// <summary>
        /// Reference 
        /// </summary>
        [DataMember]
        public string Reference { get; set; }


        /// <summary>
        /// PurchaseAllowed and Selected default to false when a producer does not set them.
        /// </summary>
        [DataMember]
        public Boolean PurchaseAllowed
        { get; set; }

        /// <summary>
        /// Flag to say if product is selected, used on timetable screen
        /// </summary>
        [DataMember]
        public Boolean Selected { get; set; }

        /// <summary>
        /// No property of this instance is read; a new Product is created and its
        /// GetArchivableProducts result is returned unchanged, so any empty ProductInfo can serve
        /// as the caller.
        /// </summary>
        public List<ProductInfo> GetArchivableProducts()
        {
            var b = new Product();
            return b.GetArchivableProducts();
        }
    }

    
}
