namespace MeldaRen.Core.Constants
{
	//	DO NOT ADD TO THE STATUS ENUM, THIS IS A HARDCODED RELATIONSHIP TO THE DATABASE!!!
	public enum FilterType : byte
	{
		/// <summary>
		/// Byte-backed values tied to the database; None is 0.
		/// </summary>
		None = 0,
		CheckAtEntry = 1,
		Current = 2,
		Valid = 3,
		ValidOverlap = 4,
		AddedOrAdjusted = 5,
		ValidAndCapacity = 6
	}
}
