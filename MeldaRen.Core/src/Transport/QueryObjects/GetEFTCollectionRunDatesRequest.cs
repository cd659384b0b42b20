/*
 * Carries the site ids whose EFT collection run dates are wanted. Validation accepts any array,
 * including null or empty.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public sealed class GetEFTCollectionRunDatesRequest : BaseRequestObject
    {
        public string[] SiteIDs { get; set; }
        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
