/*
 * Three weights, implicitly 0 to 2: Error, Warning, Message.
 */
namespace MeldaRen.Core.Constants
{
	public enum ErrorWeights
	{
		Error,
		Warning,
		Message
	}
}
