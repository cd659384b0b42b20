namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Tax detail
    /// </summary>
    public class TaxDetail
    {
        /// <summary>
        /// Tax code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Tax description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Tax rate
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// Tax amount
        /// </summary>
        public decimal Amount { get; set; }
    }
}
