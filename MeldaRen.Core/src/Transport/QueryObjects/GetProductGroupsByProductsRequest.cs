/*
 * Carries the product ids whose product groups are wanted. Validation accepts any array, including
 * null or empty.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public sealed class GetProductGroupsByProductsRequest : BaseRequestObject
    {
        public string[] ProductIds { get; set; }

        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
