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
    }
}
