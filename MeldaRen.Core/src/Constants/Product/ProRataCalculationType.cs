namespace MeldaRen.Core.Constants.Product
{
    /// <summary>
    /// How a pro rata daily price is worked out.
    /// </summary>
    public enum ProRataCalculationType : byte
    {
        /// <summary>
        /// The product price spread evenly over the days of the period.
        /// </summary>
        Prn = 1
    }
}
