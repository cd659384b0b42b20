/*
 * Maps result table indexes: 0 product slots, 1 booking sheet slots.
 */
namespace MeldaRen.Core.Data
{
    internal enum ResultTableNames
    {
        ProductAvailableSlots = 0,
        BookingSheetSlots = 1,
    }
}
