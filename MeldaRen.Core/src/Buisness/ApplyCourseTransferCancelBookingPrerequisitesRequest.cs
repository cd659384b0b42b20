namespace MeldaRen.Core.Buisness
{
    using MeldaRen.Core.Constants;
    using MeldaRen.Core.Errors;

    /// <summary>
    /// Class ApplyCourseTransferCancelBookingPrerequisitesRequest.
    /// </summary>
    public class ApplyCourseTransferCancelBookingPrerequisitesRequest
    {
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
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public ErrorMessage Message { get; set; }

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
        public System.Nullable<System.DateTime> BookingCancelFrom { get; set; }

        /// <summary>
        /// Gets or sets the cancellation ref no.
        /// </summary>
        /// <value>The cancellation ref no.</value>
        public int CancellationRefNo { get; set; }

        /// <summary>
        /// Gets or sets the type of the facing.
        /// </summary>
        /// <value>The type of the facing.</value>
        public ApplicationFacingType FacingType { get; set; }

        /// <summary>
        /// Gets or sets the booking ref.
        /// </summary>
        /// <value>The booking ref.</value>
        public System.Nullable<int> BookingRef
        {
            // Backed by a private field that starts as null, so an unset booking reference reads
            // as no value rather than zero.
            get
            {
                return this.bookingRef;
            }

            set
            {
                this.bookingRef = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [return past bookings].
        /// </summary>
        /// <value><c>true</c> if [return past bookings]; otherwise, <c>false</c>.</value>
        public bool ReturnPastBookings { get; set; }

        /// <summary>
        /// The booking reference
        /// </summary>
        private System.Nullable<int> bookingRef = null;
    }
}
