/*
 * Byte flag: whether a product is a stock item, zero meaning not.
 */
namespace MeldaRen.Core.Constants
{
    public enum StockItemInd : byte
    {
        Non_Stock,

        Stock_Product
    }
}
