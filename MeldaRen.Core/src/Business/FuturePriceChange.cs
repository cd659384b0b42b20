using System;

namespace MeldaRen.Core.Business
{
	/// <summary>
	/// Details of Future change to Product Price
	/// </summary>
	public class FuturePriceChange
	{
		/// <summary>
		/// Retrieve the future price v2 change date if the product has a future price change.
		/// </summary>
		public DateTime? FuturePriceChangeDate
		{
			// Null means no future price change is scheduled for the product.
			get; set;
		}

		/// <summary>
		/// Retrieve the future price v2 if product has future price change.
		/// </summary>
		public decimal FuturePrice
		{
			get; set;
		}
	}
}
