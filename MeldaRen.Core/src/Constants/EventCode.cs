namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// Event log type ids written by the booking data layer.
    /// </summary>
    public enum EventCode
    {
        CancelMoveBooking = 401
    }
}
