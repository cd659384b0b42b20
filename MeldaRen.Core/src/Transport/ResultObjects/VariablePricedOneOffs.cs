namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// This is used for subscriptions that have one off fees associated.
    /// </summary>
    public class VariablePricedOneOffs
    {
        /// <summary>
        /// The product id that has a variable price
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// The Price of the one off
        /// </summary>
        public decimal Price { get; set; }

    }
}
