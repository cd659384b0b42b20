/*
 * Groups resource products under one resource group id.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
	public class ResourceGroup
	{
		public string ID { get; set; }
		public Product[] ResourceProducts { get; set; }
	}
}
