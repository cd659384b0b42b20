/*
 * Two fixed indicator values: Retail is 0, ResourceProduct is 1.
 */
namespace MeldaRen.Core.Business
{
	public enum ResourceTypeIndicator
	{
		Retail = 0,
		ResourceProduct = 1
	}
}
