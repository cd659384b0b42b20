using System;
using System.Collections.Generic;
using MeldaRen.Core.Transport.ResultObjects.Base;



namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Each run in the list holds its own site id, so a caller can group the dates by site.
    /// </summary>
    public sealed class GetEFTCollectionRunDatesReponse : BaseResponseObject
    {
        /// <summary>
        /// Gets or sets the estimated run dates.
        /// </summary>
        /// <value>
        /// The estimated run dates.
        /// </value>
        public List<EFTCollectionRun> EFTCollectionRuns { get; set; }
    }

    /// <summary>
    /// DurationBetweenEFTRuns is a count of days. EftCollectionDates may hold several future runs
    /// for the one site, and a CollectionRunDate passed in the subscription parameters is expected
    /// to be one of these dates.
    /// </summary>
    public sealed class EFTCollectionRun:BaseResponseObject
    {
        /// <summary>
        /// Gets or sets the site id.
        /// </summary>
        /// <value>
        /// The site id.
        /// </value>
        public string SiteID { get; set; }

        /// <summary>
        /// Gets or sets the duration between EFT runs.
        /// </summary>
        /// <value>
        /// The duration between EFT runs need to be measured in days.
        /// </value>
        public int DurationBetweenEFTRuns { get; set; }
        
        /// <summary>
        /// Gets or sets the EFT collection dates.
        /// </summary>
        /// <value>
        /// The EFT collection dates.
        /// </value>
        public List<DateTime> EftCollectionDates { get; set; }
    }
}
