/*
 * Carries site group ids for listing resources. Validation accepts any array, including null or
 * empty.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class GetResourcesBySiteGroupRequest : Base.BaseRequestObject
    {
        public string[] SiteGroupIds { get; set; }

        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
