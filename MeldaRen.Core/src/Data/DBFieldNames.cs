/*
 * Holds string constants for database column names, so code reading rows can index columns without
 * repeating the literals.
 */
namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Each constant's value equals its own name, for example Total is "Total".
    /// </summary>
    class DbFieldNames
    {
        public const string SalesInvoiceID = "SalesInvoiceID";
        public const string ProductID = "ProductID";
        public const string ProductDescription = "ProductDescription";
        public const string ProductSecondLangDescription = "ProductSecondLangDescription";
        public const string PriceLevelID = "PriceLevelID";
        public const string TimebandID = "TimebandID";


        public const string Amount = "Amount";
        public const string Quantity = "Quantity";
        public const string Total = "Total";

        public const string ResourceInd = "ResourceInd";

        public const string ProductTypeInd = "ProductTypeInd";
    }
}
