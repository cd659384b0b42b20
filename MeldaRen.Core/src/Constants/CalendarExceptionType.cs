namespace MeldaRen.Core.Constants
{
	public enum CalendarExceptionType
	{
		/// <summary>
		/// Sunday is 1 through Saturday 7, one above DayOfWeek. For example, DayOfWeek.Monday (1)
		/// maps to Monday (2).
		/// </summary>
		Exception = 0,
		Sunday = 1,
		Monday = 2,
		Tuesday = 3,
		Wednesday = 4,
		Thursday = 5,
		Friday = 6,
		Saturday = 7,
		/// <summary>
		/// A special day on one date: the Exception rows (0).
		/// </summary>
		DatedSpecialDay = Exception
	}
}
