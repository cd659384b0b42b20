namespace MeldaRen.Core.Buisness
{
	using MeldaRen.Core.Data;
	using MeldaRen.Core.Data.BaseObjects;
	using MeldaRen.Core.Data.DataEntities;
	using MeldaRen.Core.Transport;
	using MeldaRen.Core.Errors;

	/// <summary>
	/// Attendance records are tied to an entry point, not only to a member.
	/// </summary>
	public interface IAttendance : IBaseDataObject
	{
		/// <summary>
		/// Record member attendance.
		/// This will record the date time for now and create an Attendance record against the member and the EntryPoint
		/// </summary>
		/// <param name="memberId">The member for which the attendance should be recorded.</param>
		/// <param name="entryPointId">The entry point against which the attendance should be recorded.</param>
		/// <param name="cardId">The card used in the swipe (if applicable). Can be null if no card used on entry</param>
		/// <param name="qty">The number of members to record for this attendance.</param>
		void RecordAttendanceAgainstEntryPoint(int memberId, string entryPointId, string cardId, int qty);
	}
}
