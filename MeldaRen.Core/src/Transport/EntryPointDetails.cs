using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Settings for a single entry point, holding the responses and timings applied when a card is
    /// presented there. Many members mirror those on EntryPointProfile, whose ProfileId links the
    /// two.
    /// </summary>
    public class EntryPointDetails
    {
        /// <summary>
        /// The filename of the sound to played after all the entry checks are performed and entry is determined to be denied.
        /// </summary>
        public string BookingEndingSoundFileName { get; set; }
        /// <summary>
        /// The number of minutes a member's booking can be checked-in(by swiping their card at the booking area) before
        /// the booking 
        /// </summary>
        public int BookingSwipeGracePeriod { get; set; }
        /// <summary>
        /// Defines the check-in window, in minutes, prior to the booking end time in which a card may be swiped at an exit 
        /// point in order to pass over the effects of a No Show.
        /// </summary>
        /// <remarks>
        /// The booking end time has to be greater than the current time (that is, the booking has not expired) and the
        /// null swipe time (that is, the time at the booking area where the booking was not swiped and considered a no 
        /// show) must be less than the current time.
        /// </remarks>
        public int BookingsExitSwipeGracePeriod { get; set; }
        /// <summary>
        /// A value indicating whether or not infringements (defined in the LoyaltyLink Database) restrict entry.
        /// </summary>
        public bool IgnoreInfringements { get; set; }
        /// <summary>
        /// Returns a free form string giving textual information about an entry point.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// When true, the card holder's photo is shown full screen on a swipe.
        /// </summary>
        public bool DisplayFullScreenMugshotInd { get; set; }
        /// <summary>
        /// Indicator to display the product POS dialog.
        /// </summary>
        public bool DisplayPOSInd { get; set; }
        /// <summary>
        /// When true, the reception display is shown for swipes at this entry point.
        /// </summary>
        public bool DisplayReceptionInd { get; set; }
        /// <summary>
        /// An 8-bit mask may be used to identify a particular type of entry point.
        /// </summary>
        public byte DoormanCode { get; set; }
        /// <summary>
        /// The length of the window (in seconds) during which a card may pass a certain type of access portal before
        /// the system considers that pass to be a duplicate.
        /// </summary>
        public int DuplicateSwipeDuration { get; set; }
        /// <summary>
        /// The type of access portals over which the system monitors passes by cards and considers them to be duplicates.
        /// </summary>
        /// <see cref="MeldaRen.Core.Constants.DuplicateSwipeScope"/>
        public int DuplicateSwipeScope { get; set; }
        /// <summary>
        /// The filename of the sound to be played after entry is determined to be allowed.
        /// </summary>
        public string EntryAllowedSoundFileName { get; set; }
        /// <summary>
        /// The filename of the sound to be played after entry is determined to be denied.
        /// </summary>
        public string EntryDeniedSoundFileName { get; set; }
        /// <summary>
        /// The filename of the sound to be played after all the entry checks are performed and entry is determined to be denied.
        /// </summary>
        public string EntryInfPLSoundFileName { get; set; }
        /// <summary>
        /// A unique identifier assigned internally.
        /// </summary>
        public string EquipmentLocationId { get; set; }
        /// <summary>
        /// When true, this entry point is treated as an exit rather than an entry.
        /// </summary>
        public bool ExitPointInd { get; set; }

        /// <summary>
        /// The response for a card holder who tried to enter a site with an expired subscription.
        /// </summary>
        /// 
        /// <seealso cref="MeldaRen.Core.Constants.EntrypointResponse"/>
        public EntrypointResponse ExpiredSubscriptionInd { get; set; }
        /// <summary>
        /// Identifier of this entry point; EntryPointRestrictions rows refer to it through their
        /// own EntryPointId.
        /// </summary>
        public string EntryPointId { get; set; }
        /// <summary>
        /// The response for a card holder who tried to enter a site outside their entitlement.
        /// </summary>
        /// 
        /// <seealso cref="MeldaRen.Core.Constants.EntrypointResponse"/>
        public EntrypointResponse InvalidEntryTimeInd { get; set; }
        /// <summary>
        /// The response for when a MessageOfficeConsplete event is received by the software.
        /// </summary>
        /// 
        /// <seealso cref="MeldaRen.Core.Constants.EntrypointResponse"/>
        public EntrypointResponse MessagesInd { get; set; }
        /// <summary>
        /// Response when a message intended for the office is held against the card holder.
        /// </summary>
        public EntrypointResponse MessagesOfficeInd { get; set; }
        /// <summary>
        /// The response for a card holder who tried to enter a site without any entitlement to do so.
        /// </summary>
        public EntrypointResponse NoSubscriptionInd { get; set; }
        /// <summary>
        /// The indicator for whether to simultaneously actuate all entry/exit barriers when an entry/exit event is detected.
        /// </summary>
        public bool OpenDoorsForDuplicateSwipes { get; set; }
        /// <summary>
        /// When true, a pass at this entry point is recorded as attendance.
        /// </summary>
        public bool RecordAttendance { get; set; }
        /// <summary>
        /// Identifies the response of the system if a card holder's product/subtype entitlement will be expired
        /// by the time they return to the facility.
        /// </summary>
        /// 
        /// <seealso cref="MeldaRen.Core.Constants.EntrypointResponse"/>
        public EntrypointResponse RestrictedProductInd { get; set; }
        /// <summary>
        /// The response for a card holder who tried to enter a site disallowed by the current product in which they
        /// have entitlement.
        /// </summary>
        /// 
        /// <seealso cref="MeldaRen.Core.Constants.EntrypointResponse"/>
        public EntrypointResponse RestrictedSubscriptionInd { get; set; }
        /// <summary>
        /// Site this entry point belongs to.
        /// </summary>
        public string SiteId { get; set; }
        /// <summary>
        /// Prefix carried by swipes from this entry point's reader, used to tell its swipes apart
        /// from those of other readers.
        /// </summary>
        public string SwipeDecoderPrefix { get; set; }
        /// <summary>
        /// The response for an MessageOfficeConspleteEvent, where the card holder has unpaid invoices in Link Office.
        /// </summary>
        /// 
        /// <seealso cref="MeldaRen.Core.Constants.EntrypointResponse"/>
        public EntrypointResponse UnpaidSalesInvoicesInd { get; set; }
        /// <summary>
        /// Door open time sent to the controller, limited to the 0 to 255 range of a byte.
        /// </summary>
        public byte CrcDoorOpenTime { get; set; }
        /// <summary>
        /// Barrier hardware actuated by this entry point.
        /// </summary>
        public BarrierDevice BarrierDevice { get; set; }
        /// <summary>
        /// Slave number of the controller on its shared line.
        /// </summary>
        public int CrcSlaveNo { get; set; }

        /// <summary>
        /// Response when unpaid sales invoices exist on the primary linked account.
        /// </summary>
        public EntrypointResponse PrimaryLinkUnpaidSalesInvoices { get; set; }
        /// <summary>
        /// Response when the card holder is not entitled to this site.
        /// </summary>
        public EntrypointResponse RestrictedSitesInd { get; set; }
        /// <summary>
        /// Indicates whether the response for an entry point is to be applied to all card ids. 
        /// </summary>
        public bool ApplyToAllCardIDs { get; set; }
        /// <summary>
        /// Tracks whether this record is new, changed or deleted when it is saved.
        /// </summary>
        public DataState DataState { get; set; }
        /// <summary>
        /// The entry point profile assigned to this entry point.
        /// </summary>
        public string ProfileId { get; set; }
        /// <summary>
        /// Non proxy card readers for Access doors.
        /// </summary>
        public string PelnorexReader { get; set; }
    }
}
