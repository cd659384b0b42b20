/*
 * Seven reading kinds, pinned to fixed values 0 through 6.
 */
namespace MeldaRen.Core.Buisness
{
	public enum ReadingType
	{
		ShiftReading = 0,
		TerminalReading = 1,
		XReading = 2,
		ZReading = 3,
		AutoZReading = 4,
		ReprintZReading = 5,
		ReprintArchivedReading = 6
	}
}
