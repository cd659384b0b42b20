namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// The different statuses a slot on the schedule can have.
    /// </summary>
    public enum SlotStatus
    {
        /// <summary>
        /// The general state of a slot; SlotDetailedStatus says why it has that state.
        /// </summary>
        Unavailable,
        Available,
        BookedBySelf,
        BookedOnWaitingList,
        PurchaseRestrictions
    }

    /// <summary>
    /// The different statuses a slot on the schedule can have.
    /// </summary>
    public enum SlotDetailedStatus
    {
        /// <summary>
        /// Gives the reason behind a SlotStatus; NoStatus means there is no reason to report.
        /// </summary>
        NoStatus,
        FullyBooked,
        EntryPointRestriction,
        GenderRestriction,
        SubscriptionTypeRestriction,
        PurchaseNotAllowed,
        WithinCutOffTime,
        TimeBandRestriction,
        BeyondAdvanceBookingPeriod,
        HasBeenBooked,
        MaxBookeesExceeded
    }
}
