/*
 * Holds settable values that tie a sales invoice id to a product counter, a quantity and a string
 * product id, with no logic of its own.
 */
namespace MeldaRen.Core.Buisness
{
    public class SalesInvoiceIDWithProductCounter
    {
        public int SalesInvoiceId { get; set; }
        public int ProductCounter { get; set; }

        public int Quantity { get; set; }
        public string ProductId { get; set; }

    }
}
