using System.Runtime.Serialization;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport.QueryObjects
{
    /// <summary>
    /// SiteId has no [DataMember], so the DataContract serializer leaves it out.
    /// </summary>
    [DataContract]
    public class GetEntryPointListRequest
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the Site Id.
        /// </summary>
        public string SiteId { get; set; }

        #endregion
    }
}
