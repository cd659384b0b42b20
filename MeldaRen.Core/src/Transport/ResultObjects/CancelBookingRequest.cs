using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Request to Cancel Classes.
    /// </summary>
    public class CancelBookingRequest
    {
        #region Properties

        /// <summary>
        /// BookingRef here is a string, while CancelClassBookingRequest holds it as an int.
        /// </summary>
        public int BookingId { get; set; }
        public int MemberId { get; set; }
        public string BookingRef { get; set; }
        public string AppId { get; set; }
        public string SiteId { get; set; }
        public string PriceLevelId { get; set; }
        public short PcId { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// Flag to indicate overriding late cancellation.
        /// </summary>
        public bool OverrideLateCancellation { get; set; }
        /// <summary>
        /// Comments for cancellation.
        /// </summary>
        public string CancellationComments { get; set; }
        /// <summary>
        /// Travels back to the caller inside the request itself.
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Date above which activities are to be cancelled.
        /// </summary>
        public DateTime? BookingCancelFrom { get; set; }
        /// <summary>
        /// Flag to specify whether or not we want to skip the Session date time checks i.e
        /// for checking whether we want to cancel a particular booking prior to start of the booking.
        /// </summary>
        public bool SkipValidations { get; set; }

        /// <summary>
        /// Holds several booking ids in one string alongside the single BookingId.
        /// </summary>
        public string BookingIds { get; set; }
        public string ActivityId { get; set; }
        public string ActivityDesc { get; set; }
        public string SessionNo { get; set; }
        public string ActivityType { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// Not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime StartDateTimes { get; set; }
        public byte StatusInd { get; set; }
        #endregion

        #region clone method

        /// <summary>
        /// Copies every property field by field. All of them are value types or strings, so the
        /// copy shares no mutable state with the original.
        /// </summary>
        public CancelBookingRequest CreateCopy()
        {
            CancelBookingRequest copy = new CancelBookingRequest();
            copy.BookingId = this.BookingId;
            copy.MemberId = this.MemberId;
            copy.BookingRef = this.BookingRef;
            copy.AppId = this.AppId;
            copy.SiteId = this.SiteId;
            copy.PriceLevelId = this.PriceLevelId;
            copy.PcId = this.PcId;
            copy.UserId = this.UserId;
            copy.OverrideLateCancellation = this.OverrideLateCancellation;
            copy.CancellationComments = this.CancellationComments;
            copy.ErrorMessage = this.ErrorMessage;
            copy.BookingCancelFrom = this.BookingCancelFrom;
            copy.SkipValidations = this.SkipValidations;

            copy.BookingIds = this.BookingIds;
            copy.ActivityId = this.ActivityId;
            copy.ActivityDesc = this.ActivityDesc;
            copy.SessionNo = this.SessionNo;
            copy.ActivityType = this.ActivityType;
            copy.Location = this.Location;
            copy.StartDateTimes = this.StartDateTimes;
            copy.StatusInd = this.StatusInd;

            return copy;
        }

        #endregion
    }
}
