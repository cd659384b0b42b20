/*
 * Carries a member id, a date range with the date field to search, the invoice types to include
 * and a product id, for listing a member's invoice details.
 */
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;
using MeldaRen.Core.Constants.SaleInvoice;
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public sealed class GetMembersInvoiceDetailsRequest : BaseRequestObject
    {
        public int MemberID { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public SearchDateType DateSearchType { get; set; }
        public SearchType TypesToInclude { get; set; }
        public string ProductID { get; set; }

        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            bool valid = true;
            errorMessage = null;

            // Only zero fails; a negative MemberID passes, and the other fields are not checked.
            if (MemberID == 0)
            {
                errorMessage = new ErrorMessage(CustomErrorMessages.ValidationFieldRequired, "MemberID");
                valid = false;
            }
            
            return valid;
        }
    }
}
