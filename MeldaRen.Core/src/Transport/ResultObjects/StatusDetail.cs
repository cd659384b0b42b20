namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// It contains the status details.
    /// </summary>
    public class StatusDetail
    {
        #region Public Members

        /// <summary>
        /// Gets or sets the status id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the status description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the status indicator to check whether to collect invoices or not.
        /// <br/><br/>
        /// <br/>0 - Invoices need not to be collected.
        /// <br/>1 - Invoices need to be collected.
        /// </summary>
        public byte CollectInvoicesInd { get; set; }

        /// <summary>
        /// Gets or sets the status indicator to check whether it's an expired status or not.
        /// <br/><br/>
        /// <br/>0 - The status is not an expired status.
        /// <br/>1 - The staus is an expired status.
        /// </summary>
        public byte ExpiredInd { get; set; }

        /// <summary>
        /// Gets or sets the status indicator to check whether it's a freeze subscription status or not.
        /// <br/><br/>
        /// <br/>0 - The status is not a freeze subscription status.
        /// <br/>1 - The staus is a freeze subscription status.
        /// </summary>
        public byte FreezeSubInd { get; set; }

        /// <summary>
        /// Gets or sets the status indicator to check whether it's a prospect status or not.
        /// <br/><br/>
        /// <br/>0 - The status is not a prospect status.
        /// <br/>1 - The staus is a prospect status.
        /// </summary>
        public byte ProspectInd { get; set; }
        #endregion

        #region CTOR

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public StatusDetail()
        {
        }

        /// <summary>
        /// Constructor to initialize status id and its description.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="desc"></param>
        public StatusDetail(string id, string desc)
        {
            // The four indicator bytes stay 0 unless a caller sets them.
            Id = id;
            Description = desc;
        }

        #endregion
    }
}
