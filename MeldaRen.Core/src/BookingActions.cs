namespace MeldaRen.Core
{
    using System;

    /// <summary>
    /// This enumeration represents whether or no a booking operation is premitted.
    /// </summary>
    [Flags]
    public enum BookingActions
    {
        /// <summary>
        /// Zero flag for no state; test the other members with bitwise checks, since several can be
        /// combined, e.g. 2 | 8 = 10.
        /// </summary>
        None = 0,

        /// <summary>
        /// Means the action is possible.
        /// </summary>
        WithinCutOffPeriod = 1,

        /// <summary>
        /// Means action is impossible because sales or parts of them have been paid.
        /// </summary>
        PaidRestriction = 2,

        /// <summary>
        /// Means action is impossible because the booking is for a free activity.
        /// </summary>
        PaidFree = 4,

        /// <summary>
        /// Means action is impossible because sales or parts of them have been part paid.
        /// </summary>
        PartPaidRestriction = 8,

        /// <summary>
        /// Means action is impossible because booking datetime is past time\date.
        /// </summary>
        CanNotAction = 16,

        /// <summary>
        /// Action is impossible because booking is part of a reservation.
        /// </summary>
        ReservationRestriction = 32,

        /// <summary>
        /// Means action is impossible because the booking is a waiting list.
        /// </summary>
        WaitingList = 64,

        /// <summary>
        /// The user may cancel inside the cut off period.
        /// </summary>
        OverrideCutOffPeriod = 128,

        /// <summary>
        /// The booking may be seen but the cancel is only shown, not allowed to change anything.
        /// </summary>
        ReadOnlyCancellation = 256,

        /// <summary>
        /// Means cancel is impossible; the same flag as CanNotAction.
        /// </summary>
        CanNotCancel = CanNotAction
    }
}
