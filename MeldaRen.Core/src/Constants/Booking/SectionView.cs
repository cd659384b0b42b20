/*
 * Names the booking sections a view can show, stored as a byte.
 */
namespace MeldaRen.Core.Constants.Booking
{
    public enum SectionView : byte
    {
        None = 0,

        WaitingList = 1,

        Confirmed = 2,

        Unconfirmed = 3
    }
}
