/*
 * Pairs a price level id with its description, set either through the two-argument constructor or
 * through the properties.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
	public class PriceLevel
	{
		public PriceLevel()
		{
		}

		public PriceLevel(string id, string description)
		{
			Id = id;
			Description = description;
		}

		public string Id { get; set; }
		public string Description { get; set; }
	}
}
