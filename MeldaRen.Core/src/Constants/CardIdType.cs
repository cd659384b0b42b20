/*
 * Card id kinds 0 to 3; New8Digit carries the Obsolete attribute.
 */
namespace MeldaRen.Core.Constants
{
	public enum CardIdType
	{
		None = 0,
		Plus2 = 1,
		[System.Obsolete]New8Digit = 2,
		Fingerprint = 3
	}
}
