/*
 * Records one discount applied on a sales invoice: the invoice id, the product line it hits by
 * ProductId and ProductCounter, amount and quantity, discount ids, descriptions and type.
 */
namespace MeldaRen.Core.Transport
{
    public class SaleInvoiceDiscount
    {
        public int SalesInvoiceId { get; set; }

        public string ProductId { get; set; }
        public int ProductCounter { get; set; }

        public decimal DiscountAmount { get; set; }
        public int DiscountQuantity { get; set; }

        public int DiscountId { get; set; }
        public string DiscountDescription { get; set; }
        public string DiscountRecipeDescription { get; set; }

        public DiscountType DiscountType { get; set; }
    }
}
