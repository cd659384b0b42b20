/*
 * Lists seven reading kinds with explicit values 0 to 6, so reordering members keeps their
 * numbers.
 */
namespace MeldaRen.Core.Data.DataEntities
{
    public enum EnumReadingType
    {
        ShiftReading = 0,
        TerminalReading = 1,
        XReading = 2,
        ZReading = 3,
        AutoZReading = 4,
        ReprintZReading = 5,
        ReprintArchivedReading = 6,
    }
}
