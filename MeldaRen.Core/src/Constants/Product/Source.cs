namespace MeldaRen.Core.Constants.Product
{
    /// <summary>
    /// Where a subscription product's details are read from; the value is passed on as the
    /// quantity of the product looked up.
    /// </summary>
    public enum Source
    {
        /// <summary>
        /// The product as set up natively, one of it.
        /// </summary>
        Native = 1
    }
}
