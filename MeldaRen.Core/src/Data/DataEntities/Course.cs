/*
 * Holds the settings of one course as a flat set of properties, with most value types nullable so
 * unset values stay null. It also carries session counters, a waiting list count, a locations
 * string and a nested ClassAvailiblity object, so one instance can hold both the course definition
 * and its current availability.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class Course
    {
        public string ActivityGroupID { get; set; }

        public bool? AllowMakeupSessionInd { get; set; }

        /// <summary>
        /// BackColor and ForeColor are int? here, while ActivityBySiteID keeps BackColor as a
        /// string.
        /// </summary>
        public int? BackColor { get; set; }

        public string BaseActivityID { get; set; }

        /// <summary>
        /// Indicator members are typed unevenly: BillingPeriodInd, DueDateInd and similar members
        /// are int?, while FrequencyInd, PartyInd and WaitingListInd are bool?, so compare each one
        /// with values of its own type.
        /// </summary>
        public int? BillingPeriodInd { get; set; }

        public int? BookAllSlotsInd { get; set; }

        public string CalendarID { get; set; }

        public int? ChargeProductsOnceInd { get; set; }

        public string Comments { get; set; }

        public string Description { get; set; }

        public string DishonourProduct { get; set; }

        public string DishonourRuleID { get; set; }

        public int? DueDateInd { get; set; }

        public int? Duration { get; set; }

        public int? ForeColor { get; set; }

        public int? FreeSearchPeriod { get; set; }

        public bool? FreeSearchReturnDuplicatesInd { get; set; }

        public bool? FreeSearchShowBookedInd { get; set; }

        public bool? FrequencyInd { get; set; }

        public int? HostID { get; set; }

        public string HostPaymentMethodID { get; set; }

        public string HostTicketLayout { get; set; }

        /// <summary>
        /// ID is a string key, unlike the int ID of ClassAvailiblity and the int Id of
        /// CourseSession.
        /// </summary>
        public string ID { get; set; }

        public bool? IgnoreForceBookingPaymentInd { get; set; }

        public bool? IgnoreStartedBookingsInd { get; set; }

        public bool? KioskBookable { get; set; }

        public string KioskComments { get; set; }

        public bool? KioskFreeSearchReturnDuplicatesInd { get; set; }

        public bool? KioskFreeSearchShowBookedInd { get; set; }

        public int? MaxBookees { get; set; }

        public bool? MergeConsecutiveSlotsInd { get; set; }

        public int? MinBookees { get; set; }

        public bool? OriginalDetailsKnown { get; set; }

        public DateTime? OriginalEndDate { get; set; }

        public DateTime? OriginalStartDate { get; set; }

        public DateTime? OriginalStartTime { get; set; }

        public bool? PartyInd { get; set; }

        public int? PaymentTypeInd { get; set; }

        public int? ProduceOneInvoiceInd { get; set; }

        public int? RegularDays { get; set; }

        public bool? RequestPaymentCard { get; set; }

        public DateTime? ReservedUntilDate { get; set; }

        public string SecondLanguageDescription { get; set; }

        public string SiteID { get; set; }

        public int? StartTimeFrequency { get; set; }

        public int? SwipeCheckPeriod { get; set; }

        public string TicketLayout { get; set; }

        public int? Type { get; set; }

        public string UsageSubTypeID { get; set; }

        public string VIPCode { get; set; }

        public bool? VIPPlaybackLocationsInd { get; set; }

        public bool? WaitingListInd { get; set; }

        public bool? WebBookable { get; set; }

        public string WebComments { get; set; }

        public bool? WebFreeSearchReturnDuplicatesInd { get; set; }

        public bool? WebFreeSearchShowBookedInd { get; set; }

        public string WristbandLayout { get; set; }

        /// <summary>
        ///Sessions related fields.
        /// </summary>
        public int? SessionNumber { get; set; }

        /// <summary>
        /// SessionCount is nullable like SessionNumber above, so a course without session data
        /// keeps both null.
        /// </summary>
        public int? SessionCount { get; set; }

        public int? WaitingListCount { get; set; }

        public string Locations { get; set; }

        /// <summary>
        /// This is a reference to a separate object and is null until assigned; changes made
        /// through it show in every holder of the same instance.
        /// </summary>
        public ClassAvailiblity ClassAvailability { get; set; }

        /// <summary>
        /// Nullable, so when there is no earlier slot date the value is null rather than a default
        /// DateTime.
        /// </summary>
        public DateTime? EarlierAvailableSlotDate { get; set; }

    }
}
