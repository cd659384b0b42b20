/*
 * Identifies a product by id, with descriptions in two languages.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
	public class Product
	{
		public string ID { get; set; }
		public string Description { get; set; }
        public string SecondLanguageDescription { get; set; }
	}
}
