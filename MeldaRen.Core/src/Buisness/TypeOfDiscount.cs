/*
 * Internal enum: discount by fixed value (1) or percentage (2).
 */
namespace MeldaRen.Core.Buisness
{
	enum TypeOfDiscount
	{
		Value = 1,
		Percentage = 2
	}
}
