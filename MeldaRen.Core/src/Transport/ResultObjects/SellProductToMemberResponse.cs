using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class SellProductToMemberResponse : BaseResponseObject
    {
        /// <summary>
        /// Identifies the invoice raised for the sale.
        /// </summary>
        public int SalesInvoiceId { get; set; }

        /// <summary>
        /// Recipt Id for the hosted representsing total payments made against this sale
        /// </summary>
        public int SaleReceiptId { get; set; }

        /// <summary>
        /// The Total Cost of the product/Sale
        /// </summary>
        public decimal TotalPrice { get; set; }
    }
}
