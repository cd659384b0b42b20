namespace MeldaRen.Core.Buisness
{
    using MeldaRen.Core.Errors;

    /// <summary>
    /// Class CancelBookingResult.
    /// </summary>
    public class CancelBookingResult
    {
        /// <summary>
        /// Gets or sets the cancellation ref no.
        /// </summary>
        /// <value>The cancellation ref no.</value>
        public int CancellationRefNo { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public ErrorMessage Message { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [cancel booking successful].
        /// </summary>
        /// <value><c>true</c> if [cancel booking successful]; otherwise, <c>false</c>.</value>
        public bool CancelBookingSuccessful { get; set; }
    }
}
