/*
 * Carries the product group ids whose products are wanted. Validation accepts any array, including
 * null or empty.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public sealed class GetProductsByProductGroupsRequest : BaseRequestObject
    {
        public string[] ProductGroupIds { get; set; }

        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
