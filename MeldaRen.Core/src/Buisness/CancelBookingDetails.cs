namespace MeldaRen.Core.Buisness
{
    using System;
    using System.Linq;

    using MeldaRen.Core.Constants;
    using MeldaRen.Core.Transport;

    /// <summary>
    /// Class CancelBookingDetails.
    /// </summary>
    public class CancelBookingDetails
    {
        #region Private Variables

        /// <summary>
        /// The return past bookings
        /// </summary>
        private bool returnPastBookings = false;

        /// <summary>
        /// The booking reference parameter
        /// </summary>
        private int? bookingRefParam = null;

        /// <summary>
        /// The remove loyalty points
        /// </summary>
        private bool removeLoyaltyPoints = true;

        #endregion Private Variables

        #region Public Properties

        /// <summary>
        /// Gets or sets the member identifier.
        /// </summary>
        /// <value>The member identifier.</value>
        public int MemberId { get; set; }

        /// <summary>
        /// Gets or sets the booking identifier.
        /// </summary>
        /// <value>The booking identifier.</value>
        public int BookingId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [return usage].
        /// </summary>
        /// <value><c>true</c> if [return usage]; otherwise, <c>false</c>.</value>
        public bool ReturnUsage { get; set; }

        /// <summary>
        /// Gets or sets the web user identifier.
        /// </summary>
        /// <value>The web user identifier.</value>
        public string WebUserId { get; set; }

        /// <summary>
        /// Gets or sets the application identifier.
        /// </summary>
        /// <value>The application identifier.</value>
        public string AppId { get; set; }

        /// <summary>
        /// Gets or sets the pc id.
        /// </summary>
        /// <value>The pc id.</value>
        public int PcId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use financials].
        /// </summary>
        /// <value><c>true</c> if [use financials]; otherwise, <c>false</c>.</value>
        public bool UseFinancials { get; set; }

        /// <summary>
        /// Gets or sets the site identifier for logging.
        /// </summary>
        /// <value>The site identifier for logging.</value>
        public string SiteIdForLogging { get; set; }

        /// <summary>
        /// Gets or sets the cancellation cut off period.
        /// </summary>
        /// <value>The cancellation cut off period.</value>
        public int? CancellationCutOffPeriod { get; set; }

        /// <summary>
        /// Gets or sets the refund identifier.
        /// </summary>
        /// <value>The refund identifier.</value>
        public int? RefundId { get; set; }

        /// <summary>
        /// Gets or sets the booking ids.
        /// </summary>
        /// <value>The booking ids.</value>
        public string BookingIds { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use transactions].
        /// </summary>
        /// <value><c>true</c> if [use transactions]; otherwise, <c>false</c>.</value>
        public bool UseTransactions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [override late cancellation].
        /// </summary>
        /// <value><c>true</c> if [override late cancellation]; otherwise, <c>false</c>.</value>
        public bool OverrideLateCancellation { get; set; }

        /// <summary>
        /// Gets or sets the cancellation comments.
        /// </summary>
        /// <value>The cancellation comments.</value>
        public string CancellationComments { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [skip validations].
        /// </summary>
        /// <value><c>true</c> if [skip validations]; otherwise, <c>false</c>.</value>
        public bool SkipValidations { get; set; }

        /// <summary>
        /// Gets or sets the booking cancel from.
        /// </summary>
        /// <value>The booking cancel from.</value>
        public DateTime? BookingCancelFrom { get; set; }

        /// <summary>
        /// Gets or sets the type of the facing.
        /// </summary>
        /// <value>The type of the facing.</value>
        public ApplicationFacingType FacingType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [return past bookings].
        /// </summary>
        /// <value><c>true</c> if [return past bookings]; otherwise, <c>false</c>.</value>
        public bool ReturnPastBookings
        {
            // Defaults to false, so past bookings are left out unless the caller sets this
            // explicitly.
            get
            {
                return this.returnPastBookings;
            }

            set
            {
                this.returnPastBookings = value;
            }
        }

        /// <summary>
        /// Gets or sets the booking reference parameter.
        /// </summary>
        /// <value>The booking reference parameter.</value>
        public int? BookingRefParam
        {
            // Null by default; a caller that never sets it passes no booking reference.
            get
            {
                return this.bookingRefParam;
            }

            set
            {
                this.bookingRefParam = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [remove loyalty points].
        /// </summary>
        /// <value><c>true</c> if [remove loyalty points]; otherwise, <c>false</c>.</value>
        public bool RemoveLoyaltyPoints
        {
            get
            {
                return this.removeLoyaltyPoints;
            }

            // Defaults to true, so a cancellation removes loyalty points unless the caller turns
            // this off.
            set
            {
                this.removeLoyaltyPoints = value;
            }
        }

        #endregion Public Properties
    }
}
