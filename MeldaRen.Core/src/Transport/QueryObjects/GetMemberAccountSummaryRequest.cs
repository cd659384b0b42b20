/*
 * Carries a member id and a site id for fetching an account summary. Validation accepts any
 * values, including zero and null.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public sealed class GetMemberAccountSummaryRequest : BaseRequestObject
    {
        public int MemberId { get; set; }
        public string SiteId { get; set; }
        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
