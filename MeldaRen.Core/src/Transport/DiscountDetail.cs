using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// A point of sale discount open to a member: buying QualifyingQuantity of the qualifying products
    /// discounts DiscountedQuantity of the discountable ones by DiscountValue, read as DiscType says.
    /// </summary>
    public class DiscountDetail
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsApplyOnce { get; set; }
        public decimal DiscountValue { get; set; }
        public DiscountType DiscType { get; set; }
        public DiscountEntityType DiscountEntity { get; set; }
        public int QualifyingQuantity { get; set; }
        public int DiscountedQuantity { get; set; }
        public string QualifyingProduct { get; set; }
        public string QualifyingRecipeDescription { get; set; }
        public List<string> QualifyingDiscountProducts { get; set; }
        public List<string> DiscountableProducts { get; set; }
    }
}
