using System;

namespace MeldaRen.Core.Utilities
{
	/// <summary>
	/// A range with a start and an end. This enables comparisons of the overlap of time periods.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class Range<T>
	{
		public readonly T Start;
		public readonly T End;

		public Range(T start, T end)
		{
			this.Start = start;
			this.End = end;
		}
	}

	/// <summary>
	/// method to check whether two ranges are overlapping or not.
	/// </summary>
	internal static class Range
	{
		public static bool Overlap<T>(Range<T> left, Range<T> right) where T : IComparable<T>
		{
			// A left range whose end comes before its start never overlaps.
			if (left.End.CompareTo(left.Start) < 0) return false;
			if (left.Start.CompareTo(right.Start) == 0) return true;
			// Endpoints are inclusive, so ranges that only touch still count as overlapping.
			if (left.Start.CompareTo(right.Start) > 0) return left.Start.CompareTo(right.End) <= 0;
			return right.Start.CompareTo(left.End) <= 0;
		}

		static public bool fitsInRange<T>(Range<T> left, Range<T> right) where T : IComparable<T>
		{
			// True only when left lies wholly inside right, endpoints included.
			if (left.Start.CompareTo(right.Start) >= 0 && left.End.CompareTo(right.End) <= 0) return true;
			else return false;
		}

	}
}
