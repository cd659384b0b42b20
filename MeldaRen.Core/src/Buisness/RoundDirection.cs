/*
 * Two rounding directions; Up is 0 and Down is 1 implicitly.
 */
using MeldaRen.Core.Business;

namespace MeldaRen.Core.Buisness
{
	public enum RoundDirection
	{
		Up,
		Down
	}
}
