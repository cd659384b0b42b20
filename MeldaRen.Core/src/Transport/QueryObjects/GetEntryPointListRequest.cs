using System.Runtime.Serialization;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport.QueryObjects
{
    /// <summary>
    /// Request carrying the SiteId for which the entry point list is wanted.
    /// </summary>
    [DataContract]
    public class GetEntryPointListRequest
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the Site Id.
        /// </summary>
        [DataMember]
        public string SiteId { get; set; }

        #endregion
    }
}
