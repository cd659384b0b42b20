/*
 * Holds one payment method's identifier, description and counted amount.
 */
namespace MeldaRen.Core.Buisness
{
	public class CountedTotal
	{
		public string PaymentMethodId { get; set; }
		public string PaymentMethodDesc { get; set; }
		public decimal Amount { get; set; }
	}
}
