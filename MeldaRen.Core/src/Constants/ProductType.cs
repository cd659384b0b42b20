namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// Retail is 0, so None is set to -1 to stay apart from every real product type; the values are
    /// fixed numbers and must not be renumbered.
    /// </summary>
    public enum ProductType
    {
        None = -1,
        /// <summary>
        /// normal retail
        /// </summary>
        Retail = 0,
        Resource = 1,
        /// <summary>
        /// Resource with Density Checking.
        /// </summary>
        DensityResource = 2,
        /// <summary>
        /// The product type of a sold product (TypeInd): a standard product, or a cashless credit
        /// top up (2, as the procedures that split top ups expect).
        /// </summary>
        Standard = 0,
        CashlessCredit = 2,
    }
}
