/*
 * Four template lookup and insert outcomes, implicitly numbered 0 to 3.
 */
namespace MeldaRen.Core.Constants
{
	public enum EmailTemplateStatus
	{
		Found,
		NotFound,
		InsertSuccessfully,
		InsertFailure
	}
}
