namespace MeldaRen.Core.Buisness
{
    using System.Collections.Generic;

    using MeldaRen.Core.Constants;
    using MeldaRen.Core.Errors;

    /// <summary>
    /// Class CancelTransferredCourseBookingResult.
    /// </summary>
    public class CancelTransferredCourseBookingResult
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

        /// <summary>
        /// Gets or sets the new sale invoice ids.
        /// </summary>
        /// <value>The new sale invoice ids.</value>
        public List<int> NewSaleInvoices { get; set; }

        /// <summary>
        /// Gets or sets from booking reference.
        /// </summary>
        /// <value>From booking reference.</value>
        public int FromBookingRef { get; set; }

        /// <summary>
        /// Gets or sets the original invoice status ind.
        /// </summary>
        /// <value>The original invoice status ind.</value>
        public Constants.SaleInvoice.StatusInd OriginalInvoiceStatusInd { get; set; }

        /// <summary>
        /// Gets or sets the original sales invoice identifier.
        /// </summary>
        /// <value>The original sales invoice identifier.</value>
        public int OriginalSalesInvoiceId { get; set; }

        /// <summary>
        /// Ids of the credit note invoices raised by the cancellation; no initializer, so it stays
        /// null until a caller assigns a list.
        /// </summary>
        public List<int> CreditNoteInvoices { get; set; }
    }
}
