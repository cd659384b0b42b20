/*
 * Fits strings to an exact width by cutting or padding with spaces, left-aligned for text and
 * right-aligned for numbers.
 */
namespace MeldaRen.Core.Buisness
{
	public static class StringExtensions
	{
		public static string LimitLength(this string source, int length)
		{
			var returnValue = source;

			if (source.Length > length)
			{
				returnValue = source.Substring(0, length);
			}
			else if (source.Length < length)
			{
				var padChar = ' ';
				returnValue = source.PadRight(length, padChar);
			}

			return returnValue;
		}

		/// <summary>
		/// Over-long input is still cut from the right, keeping the leading characters. Short input
		/// is right-aligned, e.g. "42" at length 5 gives "   42".
		/// </summary>
		public static string LimitLengthNumber(this string source, int length)
		{
			var returnValue = source;

			if (source.Length > length)
			{
				returnValue = source.Substring(0, length);
			}
			else if (source.Length < length)
			{
				var padChar = ' ';
				returnValue = source.PadLeft(length, padChar);
			}

			return returnValue;
		}
	}
}
