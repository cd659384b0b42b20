/*
 * Describes one priced line of a subscription, including its discount and whether it is one-off,
 * pro-rata or a price change.
 */
namespace MeldaRen.Core.HelperClasses
{
    public class PriceElement
    {
        public string Description { get; set; }

        public decimal Amount { get; set; }

        public bool IsOneOff { get; set; }

        public bool IsPriceChange { get; set; }

        public bool IsUntilFurtherNotice { get; set; }

        public PriceDiscount Discount { get; set; }

        public bool IsProRata { get; set; }

        public string ProductId { get; set; }

        public override string ToString()
        {
            // Formats the amount as currency using the current thread's culture.
            return string.Format("{0:C}", Amount);
        }
    }
}
