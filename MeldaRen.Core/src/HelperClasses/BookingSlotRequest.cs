/*
 * Carries the inputs for a booking slot search as one mutable object that callers fill through its
 * properties. Some values sit on private backing fields with explicit starting values: future
 * booking days and booking id read -1 and facing reads member facing until a caller sets them, and
 * the unpaid basket flag starts true. The auto-properties start at their type defaults.
 */
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// A class which procures details to find booking slot for a client request
    /// </summary>
    public class BookingSlotRequest
    {
        string _entryPointId = null;
        /// <summary>
        /// Both this and the booking id start at -1 rather than 0, so a request that never set them
        /// can be told apart from one set to zero.
        /// </summary>
        int _futureBookingDays = -1;
        int _bookingId = -1;
        MeldaRen.Core.Constants.ApplicationFacingType _memberFacing = MeldaRen.Core.Constants.ApplicationFacingType.MemberFacing;
        /// <summary>
        /// Unlike the other flags, this one starts true, so a new request has it on unless a caller
        /// clears it.
        /// </summary>
        bool _infringeOnUnpaidSalesInBasket = true;
        /// <summary>
        /// Stays null until assigned, so a request can carry no current time at all.
        /// </summary>
        DateTime? _currentDateTime = null;
        bool _showBeyondForwardBookingPeriod = false;
        bool _overrideSubscriptionRestriction = false;
        public ActivityDetails DetailsOfActivity { get; set; }
        public DateTime UserSelectedStartDateTime { get; set; }
        public DateTime UserSelectedEndDateTime { get; set; }
        public MeldaRen.Core.Buisness.Member MemberDetails { get; set; }
        public List<string> ProductIds { get; set; }
        public bool IsFreeActivity { get; set; }
        public bool ConsiderAllProdsFromResourceGroup { get; set; }
        /// <summary>
        /// Nullable, so it holds no status unless a caller assigns one.
        /// </summary>
        public BookingSheetSlot.SlotStatuses? EarlyExitOnStatus { get; set; }
        public string EntryPointId
        {
            get { return _entryPointId; }
            set { _entryPointId = value; }
        }
        public int FutureBookingDays
        {
            get { return _futureBookingDays; }
            set { _futureBookingDays = value; }
        }
        public int BookingId
        {
            get { return _bookingId; }
            set { _bookingId = value; }
        }
        public MeldaRen.Core.Constants.ApplicationFacingType MemberFacing
        {
            get { return _memberFacing; }
            set { _memberFacing = value; }
        }
        public bool InfringeOnUnpaidSalesInBasket
        {
            get { return _infringeOnUnpaidSalesInBasket; }
            set { _infringeOnUnpaidSalesInBasket = value; }
        }
        public DateTime? CurrentDateTime
        {
            get { return _currentDateTime; }
            set { _currentDateTime = value; }
        }
        public bool ShowBeyondForwardBookingPeriod
        {
            get { return _showBeyondForwardBookingPeriod; }
            set { _showBeyondForwardBookingPeriod = value; }
        }
        public bool OverrideSubscriptionRestriction
        {
            get { return _overrideSubscriptionRestriction; }
            set { _overrideSubscriptionRestriction = value; }
        }
    }
}
