/*
 * Carries one site id whose site groups are wanted. Validation accepts any value, including null
 * or empty.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public sealed class GetSiteGroupsBySiteIDRequest : BaseRequestObject
    {
        public string SiteId { get; set; }

        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
