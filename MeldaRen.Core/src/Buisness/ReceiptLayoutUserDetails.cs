/*
 * Three options numbered implicitly 0 to 2, so order matters.
 */
namespace MeldaRen.Core.Buisness
{
	public enum ReceiptLayoutUserDetails
	{
		IdWithName,
		Id,
		None
	}
}
